namespace GoogleMobileAds.Common {
    using System;
    using System.Collections.Generic;

    // Client interface for Native templates ad.
    public interface ICustomNativeTemplateClient {
        // Gets this ad's template ID.
        string GetTemplateId();

        // Returns the Texture2D resource identified by the specified asset key on success; otherwise returns null.
        byte[] GetImageByteArray(string key);

        // Returns the set of names of assets supported by this native ad.
        List<string> GetAvailableAssetNames();

        // Returns the String resource  identified by the specified asset key.
        string GetText(string key);

        // Simulates a user click on the asset identified by the specified asset key.
        void PerformClick(string assetName);

        // Informs the Google Mobile Ads SDK that the developer has recorded an impression.
        void RecordImpression();
    }
}
