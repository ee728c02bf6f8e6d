/*
 * Publishes the GoogleAnalyticsV4 component on this object through a static field set in Awake.
 */
using UnityEngine;

public class Analytics : MonoBehaviour
{

    public static GoogleAnalyticsV4 googleAnalytics;

    // Use this for initialization
    void Awake()
    {
        googleAnalytics = GetComponent<GoogleAnalyticsV4>();
    }

}
