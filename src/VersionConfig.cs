/*
 * Version data for hot updates. BuildVersionInfo is the build's record, fetched as JSON from
 * ResPathHelper.VersionFilePath. LocalVersionInfo is the device's record, stored as JSON in
 * PlayerPrefs, and holds per-file md5, download and unzip flags. It mirrors those entries in a
 * name-keyed dictionary that InitInfo rebuilds after loading. VersionConfig compares the two
 * records to tell whether the packaged resources were already unpacked, and copies the build
 * record into the local one once they are. LoadBuildConfig must complete before anything reads
 * buildVersionInfo.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Easy.Framework;

[Serializable]
public class BuildResVersionInfo
{
    /// <summary>
    /// 文件名
    /// </summary>
    public string name;
    /// <summary>
    /// md5验证码
    /// </summary>
    public string md5;
}
    [Serializable]
/// <summary>
/// 本地资源中包含的信息，是否已经下载
/// </summary>
public class LocalResVersionInfo
{
    /// <summary>
    /// 文件名
    /// </summary>
    public string name = string.Empty;
    /// <summary>
    /// md5验证码
    /// </summary>
    public string md5 = string.Empty;
    /// <summary>
    /// 是否已经下载
    /// </summary>
    public bool isDownload;
    /// <summary>
    /// 是否已经解压
    /// </summary>
    public bool isUnzip;
}

[Serializable]
public class BuildVersionInfo
{
    /// <summary>
    /// apk更新版本
    /// </summary>
    public int app_version = 1;
    /// <summary>
    /// 代码热更新版本
    /// </summary>
    public int code_version = 0;
    /// <summary>
    /// 资源整体热更新版本
    /// </summary>
    public int res_version = 0;
    /// <summary>
    /// 打包时解压到持久化目录的依赖资源版本
    /// </summary>
    public int build_res_version = 0;
    /// <summary>
    /// 打包时解压到持久化目录的依赖资源设备ID
    /// </summary>
    public string build_device_id = string.Empty;
    /// <summary>
    /// 资源小补丁排除已经整体热更新的资源补丁 列表（小补丁，用于下载更新）
    /// </summary>
    public List<BuildResVersionInfo> resVersionInfos;

    /// <summary>
    /// Creates the list on first add, so a record with no list can still be filled.
    /// </summary>
    public void AddResVersion(BuildResVersionInfo info)
    {
        if (resVersionInfos == null)
        {
            resVersionInfos = new List<BuildResVersionInfo>();
        }
        resVersionInfos.Add(info);
    }

    public void ClearResVersion()
    {
        if (resVersionInfos != null)
        {
            resVersionInfos.Clear();
        }
    }
}

[Serializable]
public class LocalVersionInfo
{
    /// <summary>
    /// apk更新版本
    /// </summary>
    public int app_version = 1;
    /// <summary>
    /// 代码热更新版本
    /// </summary>
    public int code_version = 0;
    /// <summary>
    /// 资源热更新版本
    /// </summary>
    public int res_version = 0;
    /// <summary>
    /// 打包时解压到持久化目录的依赖资源版本
    /// </summary>
    public int build_res_version = 0;
    /// <summary>
    /// 打包时解压到持久化目录的依赖资源设备ID
    /// </summary>
    public string build_device_id = string.Empty;

    /// <summary>
    /// 本地小补丁资源列表（小补丁，用于下载更新）
    /// </summary>
    public List<LocalResVersionInfo> resVersionInfos;

    /// <summary>
    /// Name index over resVersionInfos. JsonUtility does not store private fields or dictionaries,
    /// so InitInfo must rebuild it before AddResVersion or UpdateResVersion can use it.
    /// </summary>
    private Dictionary<string, LocalResVersionInfo> resDic;

    public void InitInfo()
    {
        if (resDic == null)
        {
            resDic = new Dictionary<string, LocalResVersionInfo>();
        }
        // Cleared and refilled from the list to keep both in step; a repeated name in the list
        // makes Add throw.
        resDic.Clear();
        if (resVersionInfos != null)
        {
            foreach (LocalResVersionInfo item in resVersionInfos)
            {
                resDic.Add(item.name, item);
            }
        }
    }

    public void AddResVersion(string name, string md5, bool isDownload = false, bool isUnzip = false)
    {
        // Suppose 'a' exists with md5 X and both flags true. Calling with md5 Y stores Y and
        // clears both flags, so 'a' is fetched and unzipped again. Calling with X changes nothing.
        // For existing names, the flag arguments are ignored.
        if (resDic.ContainsKey(name))
        {
            LocalResVersionInfo info = resDic[name];
            if (info.md5 != md5)
            {
                info.md5 = md5;
                info.isDownload = false;
                info.isUnzip = false;
            }
            return;
        }
        if (resVersionInfos == null)
        {
            resVersionInfos = new List<LocalResVersionInfo>();
        }
        // The same object goes into the list and the dictionary, so flag changes made through the
        // dictionary show up when the list is serialized.
        LocalResVersionInfo newInfo = new LocalResVersionInfo();
        newInfo.name = name;
        newInfo.md5 = md5;
        newInfo.isDownload = isDownload;
        newInfo.isUnzip = isUnzip;
        resVersionInfos.Add(newInfo);
        resDic.Add(newInfo.name, newInfo);
    }

    public void UpdateResVersion(string name, bool isDownload, bool isUnzip)
    {
        if (resDic.ContainsKey(name))
        {
            LocalResVersionInfo info = resDic[name];
            info.isDownload = isDownload;
            info.isUnzip = isUnzip;
        }
    }

    public void ClearResVersion()
    {
        if (resVersionInfos != null)
        {
            resVersionInfos.Clear();
        }
        if (resDic != null)
        {
            resDic.Clear();
        }
    }

    /// <summary>
    /// Entries with isDownload false, in list order; an empty array when there is no list.
    /// </summary>
    public LocalResVersionInfo[] GetNeedDownloadResArray()
    {
        List<LocalResVersionInfo> result = new List<LocalResVersionInfo>();
        if (resVersionInfos != null)
        {
            foreach (var info in resVersionInfos)
            {
                if (!info.isDownload)
                {
                    result.Add(info);
                }
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// A file can be downloaded yet still pending unzip, so this scan is separate.
    /// </summary>
    public LocalResVersionInfo[] GetNeedUnzipResArray()
    {
        List<LocalResVersionInfo> result = new List<LocalResVersionInfo>();
        if (resVersionInfos != null)
        {
            foreach (var info in resVersionInfos)
            {
                if (!info.isUnzip)
                {
                    result.Add(info);
                }
            }
        }
        return result.ToArray();
    }
}

public class VersionConfig
{
    private const string KEY_LOCAL_VERSION_CONFIG = "KEY_LOCAL_VERSION_CONFIG";
    /// <summary>
    /// Null until LoadBuildConfig succeeds; its getter never loads it.
    /// </summary>
    private static BuildVersionInfo _buildVersionInfo;
    private static LocalVersionInfo _localVersionInfo;

    public static BuildVersionInfo buildVersionInfo
    {
        get
        {
            return _buildVersionInfo;
        }
    }

    public static LocalVersionInfo localVersionInfo
    {
        get
        {
            if (_localVersionInfo == null)
            {
                // Read once and cached. A missing key gives a fresh record with app_version 1 and
                // the other versions 0.
                string strLocalVersionInfo = PlayerPrefs.GetString(KEY_LOCAL_VERSION_CONFIG, string.Empty);
                if (string.IsNullOrEmpty(strLocalVersionInfo))
                {
                    _localVersionInfo = new LocalVersionInfo();
                }
                else
                {
                    _localVersionInfo = JsonUtility.FromJson<LocalVersionInfo>(strLocalVersionInfo);
                }
                // Rebuilds the name index that the JSON does not carry.
                _localVersionInfo.InitInfo();
            }
            return _localVersionInfo;
        }
    }
    public static void LoadBuildConfig(Action<float> progressAction, Action<BuildVersionInfo> completeAction, Action<string> failedAction)
    {
        var url = ResPathHelper.VersionFilePath;
        // The parsed record is stored before completeAction runs; failedAction goes to HttpMgr.Get
        // unchanged.
        HttpMgr.Get(url, progressAction, (result) => {
            _buildVersionInfo = JsonUtility.FromJson<BuildVersionInfo>(result);
            if (completeAction != null)
            {
                completeAction(_buildVersionInfo);
            }
        }, failedAction);
    }

    /// <summary>
    /// 判断是否已经解压了打包时的资源版本
    /// </summary>
    /// <returns></returns>
    public static bool IsUnzipBuildRes()
    {
        // Both fields must match. A local device id equal to the build's but build_res_version 3
        // against 4 gives false, so the packaged resources count as not yet unpacked.
        return localVersionInfo.build_device_id == buildVersionInfo.build_device_id &&
            localVersionInfo.build_res_version == buildVersionInfo.build_res_version;
    }

    /// <summary>
    /// 保存本地资源已经解压完成的版本信息
    /// </summary>
    public static void SaveUnzipBuildResState()
    {
        localVersionInfo.app_version = buildVersionInfo.app_version;
        localVersionInfo.code_version = buildVersionInfo.code_version;
        localVersionInfo.res_version = buildVersionInfo.res_version;
        localVersionInfo.build_device_id = buildVersionInfo.build_device_id;
        localVersionInfo.build_res_version = buildVersionInfo.build_res_version;
        // Cleared first so files absent from the build do not linger as pending downloads.
        localVersionInfo.ClearResVersion();
        if (buildVersionInfo.resVersionInfos != null)
        {
            foreach (BuildResVersionInfo info in buildVersionInfo.resVersionInfos)
            {
                // The true, true arguments mark each packaged file as present. If a name repeats
                // with a different md5, the later one wins and resets both flags to false.
                localVersionInfo.AddResVersion(info.name, info.md5, true, true);
            }
        }
        // Persisted at once so the unpacked state survives a restart.
        SaveLocalVersionConfig();
    }

    /// <summary>
    /// 通过服务器下载更新，保存资源版本号
    /// </summary>
    /// <param name="res_version"></param>
    public static void SaveResVersion(int res_version)
    {
        // Only res_version changes; the file entries stay as they are.
        localVersionInfo.res_version = res_version;
        SaveLocalVersionConfig();
    }

    public static void SaveLocalVersionConfig()
    {
        // Written under the key the localVersionInfo getter reads.
        PlayerPrefs.SetString(KEY_LOCAL_VERSION_CONFIG, JsonUtility.ToJson(localVersionInfo));
    }

    /// <summary>
    /// Writes buildVersionInfo as JSON to the StreamingAssets file that LoadBuildConfig reads.
    /// </summary>
    public static void SaveBuildVersionConfig()
    {
        System.IO.File.WriteAllText(System.IO.Path.Combine(Application.streamingAssetsPath, "Version.json"), JsonUtility.ToJson(buildVersionInfo, true));
    }
}
