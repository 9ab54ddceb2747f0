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
    /// LoadConfig only returns the field, so this stays null and nothing is ever read from
    /// configPath.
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

    public static ImportConfigInfo LoadConfig()
    {
        return _importConfigInfo;
    }

    public static void CreateConfig()
    {
    }
}
