using System;
using UnityEngine;
using Easy.Framework;
public class AppConfigInfo
{
    /// <summary>
    /// When the JSON is parsed these defaults apply to any field the JSON does not contain.
    /// </summary>
    public bool open_version_update = true; //强制版本更新
    /// <summary>
    /// Log信息
    /// </summary>
    public int open_log_all = 1; //开启所有日志
    public int open_log_info = 1; //Log
    public int open_log_print = 1; //Debug.Log
    public int open_log_warning = 1; //Debug.LogWarning
    public int open_log_error = 1; //Debug.LogError
    public int open_error_window = 1; //输出LogError展示窗口
    /// <summary>
    /// Version server that VersionManager checks.
    /// </summary>
    public string server_url = "https://cdn.example/minifps_dev";//服务器URL
}

public class AppConfig
{
    public enum EAppType
    {
        Default              = 0,//平飞控: 鱼塘菜单 - 通过引擎设置打包需要使用（默认）
        PlateNumberAudit     = 1,//车牌审核: 在地图界面会有一个菜单
        Online4399           = 2,//上线4399
    }

    /// <summary>
    /// 引擎设置使用的打包分类 
    /// 警告： 如果是多渠道打包必须要改为0
    /// </summary>
    public const EAppType APP_TYPE = EAppType.Default;
    private const string KEY_APP_CONFIG = "KEY_APP_CONFIG";
    private static AppConfigInfo _info;

    /// <summary>
    /// Null until LoadConfig succeeds.
    /// </summary>
    public static AppConfigInfo Info
    {
        get
        {
            return _info;
        }
    }

    /// <summary>
    /// Replaces Info only on success. On failure Info keeps its old value.
    /// </summary>
    public static void LoadConfig(Action<float> progressAction, Action<AppConfigInfo> completeAction, Action<string> failedAction)
    {
        var url = ResPathHelper.AppConfigPath;
        HttpMgr.Get(url, progressAction, (result) => {
            _info = JsonUtility.FromJson<AppConfigInfo>(result);
            if (completeAction != null) {
                completeAction(_info);
            }
               
        }, failedAction);
    }
    /// <summary>
    /// Writes Info as JSON to the StreamingAssets file that LoadConfig reads.
    /// </summary>
    public static void SaveConfig()
    {
        System.IO.File.WriteAllText(System.IO.Path.Combine(Application.streamingAssetsPath, "AppConfig.json"), JsonUtility.ToJson(Info, true));
    }

    public static void CreateConfig()
    {
        // Throws if called before LoadConfig has succeeded, because Info is still null.
        Log.Info(Info.ToString());
        SaveConfig();
    }

    /// <summary>
    /// Always returns 0, which ignores APP_TYPE.
    /// </summary>
    public static int GetAppPackType()
    {
        return 0;
    }
}
