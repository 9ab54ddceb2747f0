using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ImportItemInfo
{
    /// <summary>
    /// 原始
    /// </summary>
    public string formPath = string.Empty;
    /// <summary>
    /// 移动到
    /// </summary>
    public string toPath = string.Empty;
    /// <summary>
    /// 导入后删除文件夹原文件
    /// </summary>
    public bool isDeleteOld = true;
}

[Serializable]
public class ImportConfigInfo
{
    // 英雄法线贴图导入
    public List<ImportItemInfo> heroFbxAndTexture;

    // 武器法线贴图导入
    public List<ImportItemInfo> weaponFbxAndTexture;

    // 表格导入
    public List<ImportItemInfo> excel;
}

public class ImportConfig
{
    private const string KEY_IMPORT_CONFIG = "KEY_IMPORT_CONFIG";
    private static ImportConfigInfo _importConfigInfo;

    private static string configPath = Application.dataPath + "/Config/Editor/ImportConfig.json";

    /// <summary>
    /// Loaded from configPath on first use; null while that file does not exist.
    /// </summary>
    public static ImportConfigInfo importConfigInfo
    {
        get
        {
            if (_importConfigInfo == null)
            {
                _importConfigInfo = LoadConfig();
            }
            return _importConfigInfo;
        }
    }

    /// <summary>
    /// Reads the JSON at configPath; the current info stays when the file does not exist.
    /// </summary>
    public static ImportConfigInfo LoadConfig()
    {
        if (System.IO.File.Exists(configPath))
        {
            _importConfigInfo = JsonUtility.FromJson<ImportConfigInfo>(System.IO.File.ReadAllText(configPath));
        }
        return _importConfigInfo;
    }

    /// <summary>
    /// Writes the current info, or a new empty one, as JSON to configPath.
    /// </summary>
    public static void CreateConfig()
    {
        if (_importConfigInfo == null)
        {
            _importConfigInfo = new ImportConfigInfo();
        }
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(configPath));
        System.IO.File.WriteAllText(configPath, JsonUtility.ToJson(_importConfigInfo, true));
    }
}
