/*
 * Serializable per-channel app version strings, each defaulting to 1.0.0, plus a static Info
 * property that returns the stored instance.
 */
using System;
using UnityEngine;

[Serializable]
public class AppChannelVersionInfo
{
    public string app_dev = "1.0.0"; //开发包
    public string app_4399 = "1.0.0"; //4399渠道
    public string app_audit = "1.0.0"; //车牌审核包
}

public class AppChannelVersion
{
    private const string KEY_APP_CHANNEL_CONFIG = "KEY_APP_CHANNEL_CONFIG";
    private static AppChannelVersionInfo _info;
    public static AppChannelVersionInfo Info
    {
        get
        {
            return _info;
        }
    }
}
