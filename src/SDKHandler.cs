using System;
using UnityEngine;

/// <summary>
/// Receiver of the platform's messages; as a MonoSingleton its GameObject is named "SDKHandler", the
/// name the Java side sends to.
/// </summary>
public class SDKHandler : MonoSingleton<SDKHandler>
{
    /// <summary>
    /// The game's handler of an ads result: scene name, then ads type.
    /// </summary>
    public static Action<string, string> AdsResultCallback;

    [Serializable]
    private class AdsResult
    {
        public string senceName;
        public string adsType;
    }

    public void AdsCallback(string json)
    {
        var result = JsonUtility.FromJson<AdsResult>(json);
        if (AdsResultCallback != null)
        {
            AdsResultCallback(result.senceName, result.adsType);
        }
    }
}
