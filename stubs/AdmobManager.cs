// Stand-in for the ads service: no ad ever loads. Each call prints what was asked, and an
// interstitial hands back at once through its callback.
using System;
using UnityEngine;

public class AdmobManager
{
    public static AdmobManager Instance { get; } = new AdmobManager();

    public Action OnAdClosedAction { get; set; }

    public void RequestBanner()
    {
        Debug.Log("Ads: banner requested");
    }

    public void DestroyBanner()
    {
        Debug.Log("Ads: banner destroyed");
    }

    public void RequestInterstitial()
    {
        Debug.Log("Ads: interstitial requested");
    }

    public void ShowInterstitial(Action onClosed)
    {
        Debug.Log("Ads: interstitial shown");
        if (onClosed != null)
        {
            onClosed();
        }
    }
}
