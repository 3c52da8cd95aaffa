// Stands in for the EasyAnalytics (Google Analytics) plugin: keeps the events in a list and logs them.
using System.Collections.Generic;
using UnityEngine;

public class EasyAnalytics
{
    static EasyAnalytics instance;
    public static EasyAnalytics Instance { get { return instance ?? (instance = new EasyAnalytics()); } }

    public readonly List<string> Events = new List<string>();

    public void trackerWithTrackingId(string trackingId)
    {
        Log("tracker " + trackingId);
    }

    public void sendView(string screen) { Log("view " + screen); }

    public void sendEventWith(string category, string action, string label, long value = 0)
    {
        Log("event " + category + "/" + action + "/" + label + "/" + value);
    }

    void Log(string entry)
    {
        Events.Add(entry);
        Debug.Log("analytics: " + entry);
    }
}
