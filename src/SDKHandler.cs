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

    [Serializable]
    private class PayResultData
    {
        public string productId;
        public bool result;
        public string failResult = "0";
    }

    [Serializable]
    private class RestoreResultData
    {
        public string productIds;
        public bool result;
    }

    [Serializable]
    private class ShareResultData
    {
        public bool result;
    }

    public void AdsCallback(string json)
    {
        var result = JsonUtility.FromJson<AdsResult>(json);
        if (AdsResultCallback != null)
        {
            AdsResultCallback(result.senceName, result.adsType);
        }
    }

    public void PayCallback(string json)
    {
        var data = JsonUtility.FromJson<PayResultData>(json);
        MimeZa.PayManager.Instance.PayResult(data.productId, data.result, data.failResult);
    }

    public void RestoreCallback(string json)
    {
        var data = JsonUtility.FromJson<RestoreResultData>(json);
        MimeZa.PayManager.Instance.PayRestore(data.productIds, data.result);
    }

    public void ShareCallback(string json)
    {
        MimeZa.ShareManager.Instance.ShareResult(JsonUtility.FromJson<ShareResultData>(json).result);
    }

    public void UserIdCallback(string userId)
    {
        SDKManager.Instance.UserId = userId;
    }
}
