/*
 * Exposes a read-only static loading flag that starts false.
 */
using UnityEngine;
using UnityEngine.UI;

public static class EasyLoadingEx
{
    private static bool _IsLoading = false;
    public static bool IsLoading
    {
        get
        {
            return _IsLoading;
        }
    }
}
