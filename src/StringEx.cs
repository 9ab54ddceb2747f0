/*
 * String extensions that strip a file suffix or folder part and parse numbers, vectors and colors.
 */
using UnityEngine;

/// <summary>
/// 字符串拓展
/// </summary>
public static class StringEx
{
    /// <summary>
    /// 去除name的后缀
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static string FiltrateSuffix(this string name)
    {
        // Only the text after the last dot is removed, so "a.b.png" gives "a.b". A dot at index 0,
        // as in ".meta", leaves the name whole.
        var index = name.LastIndexOf(".");
        if (index > 0)
        {
            return name.Substring(0, index);
        }
        return name;
    }

    public static string GetPathName(this string str)
    {
        if (string.IsNullOrEmpty(str))
            return str;
        // Only forward slashes count as separators: "a/b/c.txt" gives "c.txt", and a backslash
        // path comes back whole.
        var indexOf = str.LastIndexOf("/");
        if (indexOf > 0)
        {
            return str.Substring(indexOf + 1, str.Length - indexOf - 1);
        }
        else
        {
            return str;
        }

    }

    public static Vector3 ConvertToVector3(this string str, char s = ';')
    {
        if (string.IsNullOrEmpty(str))
            return Vector3.zero;
        // "1;2;3" gives (1, 2, 3), and any other part count gives zero. A part that is not a
        // number throws in float.Parse, which follows the current culture.
        var strVec = str.Split(s);
        if (strVec.Length == 3)
            return new Vector3(float.Parse(strVec[0]), float.Parse(strVec[1]), float.Parse(strVec[2]));
        else
            return Vector3.zero;
    }

    public static float ConvertToFloat(this string str)
    {
        return float.Parse(str);
    }

    public static int ConvertToInt(this string str)
    {
        return int.Parse(str);
    }

    public static Color ConvertToColor(this string str, char splitStr = ';')
    {
        // Parts are 0..255 values scaled to 0..1, so "255;128;0;255" gives (1, about 0.502, 0, 1).
        // Any other part count gives white, and a null string throws.
        var strArr = str.Split(splitStr);
        if (strArr.Length != 4)
        {
            return Color.white;
        }
        return new Color(ConvertToFloat(strArr[0]) / 255f, ConvertToFloat(strArr[1]) / 255f, ConvertToFloat(strArr[2]) / 255f, ConvertToFloat(strArr[3]) / 255f);
    }
}
