/// <summary>
/// Holds string event keys, and each value equals its field name. Senders and listeners match on
/// the string itself, so changing a value disconnects any code still using the old string,
/// including OnGamePuase as it stands.
/// </summary>
public class EventID
{
    /*
     * Game
     */
    public const string OnGamePuase = "OnGamePuase";
    public const string OnGameResume = "OnGameResume";
    //网络状态刷新事件
    public const string OnInternetStateRefresh = "OnInternetStateRefresh";

    //音效状态刷新事件
    public const string OnSoundStateRefresh = "OnSoundStateRefresh";
    //音乐状态刷新事件
    public const string OnMusicStateRefresh = "OnMusicStateRefresh";
    //错误弹窗关闭事件
    public const string OnErrorWindowClose = "OnErrorWindowClose";

    //版本更新提示信息刷新事件
    public const string OnVersionRefresh = "OnVersionRefresh";
    //版本更新描述信息刷新事件
    public const string OnVersionDesRefresh = "OnVersionDesRefresh";  
    //版本更新进度信息刷新事件
    public const string OnVersionProgressRefresh = "OnVersionProgressRefresh";
    public const string OnShowTips= "OnShowTips";
    //加载场景进度刷新
    public const string OnLoadSceneProgress = "OnLoadSceneProgress";
  
  
}
