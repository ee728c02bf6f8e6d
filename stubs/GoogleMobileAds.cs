// Stand-in for Google Mobile Ads (GoogleMobileAds.Api). There is no ad network here: a load completes
// at once, and Show writes which ad unit it showed and then closes the ad.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public event EventHandler<EventArgs> AdClosed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            Debug.Log("Ad loaded: " + adUnitId);
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            loaded = false;
            Debug.Log("Ad shown: " + adUnitId);
            AdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            loaded = false;
        }
    }
}
