using Easy.Framework;
using UnityEngine;

/// <summary>
/// The start: loads the app config and applies its logging and error-window settings, loads the
/// build config, runs the version check under VersionWindow, then opens the first window. Every
/// frame it pumps the main-thread queue and the network state check.
/// </summary>
public class GameLauncher : MonoBehaviour
{
    private GameNetStateComponent m_NetStateComponent;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        gameObject.AddComponent<GameSettingComponent>();
        m_NetStateComponent = gameObject.AddComponent<GameNetStateComponent>();
    }

    private void Start()
    {
        AppConfig.LoadConfig(null, OnAppConfigLoaded, (error) =>
        {
            Log.Error("GameLauncher - load AppConfig failed: ", error);
        });
    }

    private void OnAppConfigLoaded(AppConfigInfo info)
    {
        Log.IsLogAll = info.open_log_all == 1;
        Log.IsLogInfo = info.open_log_info == 1;
        Log.IsLogPrint = info.open_log_print == 1;
        Log.IsLogWarning = info.open_log_warning == 1;
        Log.IsLogError = info.open_log_error == 1;
        if (info.open_error_window == 1)
        {
            gameObject.AddComponent<GameErrorComponent>();
        }

        VersionConfig.LoadBuildConfig(null, (buildInfo) =>
        {
            Singleton<WindowManager>.Instance.OpenWindow(WindowName.VersionWindow, EWindowLayerType.LoadingLayer);
            Singleton<VersionManager>.Instance.StartCheckVersion(OnCheckVersionComplete);
        }, (error) =>
        {
            Log.Error("GameLauncher - load build config failed: ", error);
        });
    }

    private void OnCheckVersionComplete()
    {
        Singleton<WindowManager>.Instance.CloseWindow(WindowName.VersionWindow);
        Singleton<WindowManager>.Instance.OpenWindow(WindowName.HelloworldWindow);
    }

    private void Update()
    {
        Singleton<MainThreadManager>.Instance.Update();
        m_NetStateComponent.OnUpdate();
    }
}
