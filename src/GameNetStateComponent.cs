/*
 * Polls Unity's internet reachability each time OnUpdate is called and broadcasts
 * "OnInternetStateRefresh" with the new state when it changes.
 */
using UnityEngine;

public class GameNetStateComponent : BaseBehaviour
{
    private float check_net_time;
    private NetworkReachability net_state;
    private int CHECK_NET_INTERVAL = 2;

    public void OnUpdate()
    {
        CheckNetState();
    }

    private void CheckNetState()
    {
        // check_net_time moves only when a change is broadcast. After a change, the next
        // comparison waits more than two seconds; after that, the state is compared on every call
        // until it changes again. net_state starts at the enum's default, so the first comparison
        // broadcasts if the current state differs from it.
        if (Time.time - check_net_time > CHECK_NET_INTERVAL)
        {
            if (net_state != Application.internetReachability)
            {
                check_net_time = Time.time;
                //广播网络状态改变
                Singleton<EventBus>.Instance.BroadCastEvent("OnInternetStateRefresh", Application.internetReachability);
                net_state = Application.internetReachability;
            }
        }
    }
}
