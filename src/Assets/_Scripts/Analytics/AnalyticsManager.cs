/*
 * On Start, sets up the analytics tracker, keeps this object across scene loads and publishes it
 * as instance.
 */
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager instance;
    void Start()
    {
        
        EasyAnalytics.Instance.trackerWithTrackingId("UA-00000000-0");
        DontDestroyOnLoad(gameObject);
        instance = this;
    }
}
