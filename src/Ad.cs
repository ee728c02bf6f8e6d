/*
 * Keeps one interstitial ad loaded outside the editor and reloads it after each close. Awake
 * registers the instance and makes the first request. Closing the ad starts a coroutine that
 * destroys the old ad and requests a new one, so ShowInterstitial shows only an ad that has
 * finished loading.
 */
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;

public class Ad : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach this instance.
    /// </summary>
    public static Ad ad;

    public string Android_Banner;
    public string Android_Interstitial;
    public string ios_Banner;
    public string ios_Interstitial;

    InterstitialAd interstitial;

    // Use this for initialization
    void Awake()
    {
        ad = this;

        // In the editor no ad is created and interstitial stays null, which is why
        // ShowInterstitial also returns early there.
        if (Application.isEditor) return;
        RequestInterstitial();
    }

    void RequestInterstitial()
    {
        interstitial = new InterstitialAd(Android_Interstitial);
        interstitial.AdClosed += HandleAdClosed;
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    void HandleAdClosed(object sender, System.EventArgs e)
    {
        StartCoroutine(DelayDestroy ());
    }

    IEnumerator DelayDestroy()
    {
        // Waits one second before Destroy and another second before the new request.
        yield return new WaitForSeconds (1f);
        interstitial.Destroy ();
        yield return new WaitForSeconds (1f);
        RequestInterstitial ();
    }

    public void ShowInterstitial()
    {
        if (Application.isEditor) return;

        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
    }

}
