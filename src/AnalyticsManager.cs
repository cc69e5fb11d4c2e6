using UnityEngine;

/// <summary>
/// The game's analytics events. No analytics service is connected here, so each event goes to the
/// log.
/// </summary>
public class AnalyticsManager : Analytics.MonoSingleton<AnalyticsManager>
{
    public static AnalyticsManager instance
    {
        get { return Instance; }
    }

    public void LogEvent(string nameEvent)
    {
        Debug.Log("Analytics event: " + nameEvent);
    }
}
