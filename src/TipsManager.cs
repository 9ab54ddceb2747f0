/*
 * Shows a short tip by opening the tip window and broadcasting the text. The window closes after
 * the given number of seconds, default 1; each call cancels the previous close timer, so a new tip
 * restarts the countdown.
 */
using System.Collections.Generic;
using Easy.Framework;
using UnityEngine;
using UnityEngine.UI;

public class TipsManager : Singleton<TipsManager>
{
    /// <summary>
    /// Id of the pending close timer; it starts at 0, which the first call passes to FTimer.Remove.
    /// </summary>
    private int timer_tips1=0;
    public void ShowTips(string content,float time = 1){
        Singleton<WindowManager>.Instance.OpenWindow("TWindow", EWindowLayerType.HigherPopupLayer, null);
        Singleton<EventBus>.Instance.BroadCastEvent("OnShowTips", content);
        FTimer.Remove(timer_tips1);
        timer_tips1 = FTimer.AddTimer(time,()=>{
            Singleton<WindowManager>.Instance.CloseWindow("TWindow", false);
        });
    }
}
