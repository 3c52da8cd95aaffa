using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager instance;
    void Start()
    {
        if (instance != null) { Destroy(gameObject); return; }
        EasyAnalytics.Instance.trackerWithTrackingId("UA-00000000-0");
        DontDestroyOnLoad(gameObject);
        instance = this;
    }
}
