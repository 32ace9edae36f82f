/*
 * Client contracts for ad loading. IAdLoaderClient loads an AdRequest and reports a failure or a
 * loaded custom native template through events. ICustomNativeTemplateClient exposes a template's
 * id, text and image assets by key, clicks and impressions.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        void LoadAd(AdRequest request);
    }

    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);
        
        void PerformClick(string assetName);
        
        void RecordImpression();
    }
}
