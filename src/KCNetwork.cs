/*
 * Reports whether the device has any network available, asking Unity's reachability at most once
 * every 5 seconds and returning the cached answer in between.
 */
using UnityEngine;

public static class KCNetwork
{
    /// <summary>
    /// With the status true and the recheck time 0, the first KCOnline call always queries
    /// reachability.
    /// </summary>
    static bool KCNetworkStatus = true;// force first test
    static float KCNetworkTime = 0;
    static float KCNetworkTimeRecheck = 0;
    static int lastTimeValueForCheck = 0;


    public static void KCOffline()
    {
        // The deadline only moves later: each call sets it to 30 seconds after the latest call
        // unless it already lies beyond that.
        if (KCNetworkTime < Time.realtimeSinceStartup + 30f)
        {// 30 sekunden zeit wegen laden von variables
            KCNetworkTime = Time.realtimeSinceStartup + 30f;
        }
    }

    public static bool KCOnline()
    {
        if (KCNetworkTimeRecheck < Time.realtimeSinceStartup)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                KCNetworkTimeRecheck = Time.realtimeSinceStartup + 5f;
                KCNetworkStatus = true;
                return true;
            }
            else
            {
                KCNetworkTimeRecheck = Time.realtimeSinceStartup + 5f;
                KCNetworkStatus = false;
                return false;
            }
        }
        else
        {
            return KCNetworkStatus;
        }
    }
}
