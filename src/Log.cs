/*
 * Static logging front end over Unity's Debug API. Info, Print, Warning and Error each check their
 * own flag, join their arguments into one string with a level prefix, and pass it to Print(object,
 * ELogLevel). That method picks the Debug call and wraps plain and Print text in a rich-text color
 * tag. IsLogAll switches Unity's whole logger, and OpenReporter instantiates the Reporter prefab.
 */
using System;
using UnityEngine;

public class Log 
{
    public enum ELogLevel
    {
        Log,
        Warning,
        Error,
        Print,
    }

    /// <summary>
    /// Writing this field directly changes only the flag; the property setter also toggles Unity's
    /// logger.
    /// </summary>
    public static bool _IsLogAll = true;

    public static bool IsLogAll
    {
        get
        {
            return _IsLogAll;
        }
        set
        {
            _IsLogAll = value;
            // This silences every Debug call in the program, not only those made through Log.
            Debug.unityLogger.logEnabled = value;
        }
    }
    public static bool IsLogInfo = true;
    public static bool IsLogPrint = true;
    public static bool IsLogWarning = true;
    public static bool IsLogError = true;
    public static void Info(params object[] content)
    {
        if(IsLogInfo == false)
            return;
        string result = string.Empty;
        // Each argument is followed by three spaces, so Info("a", 1) gives "[Log]a   1   ". With
        // no arguments only the prefix is logged.
        if (content.Length > 0)
        {
            foreach (var item in content)
            {
                result = result + item + "   ";
            }
        }

        Print("[Log]" + result, ELogLevel.Log);
    }
    /// <summary>
    /// Print("text") binds here, but a call whose second argument is an ELogLevel binds to the
    /// two-argument overload, which skips the IsLog flags.
    /// </summary>
    public static void Print(params object[] content)
    {
        if (IsLogPrint == false)
            return;
        string result = string.Empty;
        if (content.Length > 0)
        {
            foreach (var item in content)
            {
                result = result + item + "   ";
            }
        }

        Print("[Print] " + result, ELogLevel.Print);
    }
    public static void Warning(params object[] content)
    {
        if (IsLogWarning == false)
            return;
        string result = string.Empty;
        if (content.Length > 0)
        {
            foreach (var item in content)
            {
                result = result + item + "   ";
            }
        }

        Print("[Warning] " + result, ELogLevel.Warning);
    }
    public static void Error(params object[] content)
    {
        if (IsLogError == false)
            return;
        string result = string.Empty;
        if (content.Length > 0)
        {
            foreach (var item in content)
            {
                result = result + item + "   ";
            }
        }

        Print("[Error] " + result, ELogLevel.Error);
    }

    public static void Print(object content, ELogLevel eLogLevel)
    {
        // Green for plain logs; the Print level switches to cyan. Warning and Error text is sent
        // without color tags.
        string _info_color = "#00FF00";

        switch (eLogLevel)
        {
            case ELogLevel.Warning:
                Debug.LogWarning(content);
                break;
            case ELogLevel.Error:
                Debug.LogError(content);
                break;
            case ELogLevel.Print:
                _info_color = "#00FFFF";
                Debug.Log(string.Format("{0}{1}{2}", "<color=" + _info_color + ">", content, "</color>"));
                break;
            default:
                Debug.Log(string.Format("{0}{1}{2}", "<color=" + _info_color + ">", content, "</color>"));
                break;
        }
    }
    public static void OpenReporter()
    {
        if (IsLogAll == false)
            return;
        // Loads the Reporter prefab from a Resources folder, and the copy is kept across scene
        // loads.
        GameObject loggerTrans = UnityEngine.Object.Instantiate(Resources.Load("Reporter")) as GameObject;
        if (loggerTrans != null)
        {
            GameObject.DontDestroyOnLoad(loggerTrans);
        }
    }

}
