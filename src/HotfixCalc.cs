/// <summary>
/// Calculator handed to Lua through TestOutDelegate.
/// </summary>
public class HotfixCalc
{
}
