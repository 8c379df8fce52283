// Stand-in for the ads SDK's types that src/GoogleMobileAds/Common names; the game calls none of them.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}
