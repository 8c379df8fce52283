namespace GoogleMobileAds.Api
{
    /// <summary>
    ///   Supported native ad types
    /// </summary>
    public enum NativeAdType
    {
        // Native template ad type. It presents native ads using pre-defined templates.
        CustomTemplate
    }
}
