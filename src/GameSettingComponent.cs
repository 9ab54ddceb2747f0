/*
 * On Awake, sets a 60 frames-per-second target, keeps the screen from sleeping, sets the shadow
 * distance to 150 and keeps the app running in the background.
 */
using UnityEngine;

public class GameSettingComponent : BaseBehaviour
{

    private void Awake()
    {
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        QualitySettings.shadowDistance = 150;
        Application.runInBackground = true;
    }
}
