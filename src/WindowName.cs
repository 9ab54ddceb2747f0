/// <summary>
/// 窗口名称
/// </summary>
public static class WindowName
{
    /// <summary>
    /// Each value is the exact text of its constant's name.
    /// </summary>
    public const string VersionWindow = "VersionWindow";
    public const string ErrorWindow = "ErrorWindow";
    public const string HelloworldWindow = "HelloworldWindow";
    public const string TWindow = "TWindow";
}
