// Stand-in for the Google Analytics plugin (GoogleAnalyticsV4, EventHitBuilder). There is no service
// here: each hit is written as a line.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void LogEvent(EventHitBuilder builder)
    {
        Debug.Log("Analytics event: " + builder.category + "/" + builder.action + "/" + builder.label + "/" + builder.value + builder.metrics);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        LogEvent(new EventHitBuilder().SetEventCategory(eventCategory).SetEventAction(eventAction).SetEventLabel(eventLabel).SetEventValue(value));
    }
}

public class EventHitBuilder
{
    internal string category, action, label, metrics = "";
    internal long value;

    public EventHitBuilder SetEventCategory(string eventCategory) { category = eventCategory; return this; }
    public EventHitBuilder SetEventAction(string eventAction) { action = eventAction; return this; }
    public EventHitBuilder SetEventLabel(string eventLabel) { label = eventLabel; return this; }
    public EventHitBuilder SetEventValue(long eventValue) { value = eventValue; return this; }

    public EventHitBuilder SetCustomMetric(int metricIndex, string metricValue)
    {
        metrics += " metric" + metricIndex + "=" + metricValue;
        return this;
    }
}
