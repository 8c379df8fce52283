namespace GoogleMobileAds.Common {
    using System;
    using GoogleMobileAds.Api;

    /// <summary>
    /// LoadAd returns nothing. Success and failure reach the caller only through the events below.
    /// </summary>
    public interface IAdLoaderClient {
        // Loads an ad.
        void LoadAd(AdRequest request);

        // Called when an attempt to load an ad fails.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Called when a custom native template ad has been received.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;
    }
}
