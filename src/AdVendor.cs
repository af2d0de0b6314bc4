using System;
using UnityEngine;
using UnityEngine.Advertisements;

public static class AdVendor
{
    private static IIncentivizedAd _adService;

    public static void Init()
    {
        _adService = new UnityAdsWrapper();
        _adService.Init();
    }

    public static void IncentivisedAd(Action<AdResult> callback)
    {
        if (!IsAvailable())
        {
            if (callback != null)
                callback(AdResult.NoneAvailable);

            return;
        }

        //play the ad and wait for completion
        _adService.ShowAd(callback);
    }

    public static bool IsAvailable()
    {
        return _adService.IsAvailable();
    }
}

public class UnityAdsWrapper : IIncentivizedAd
{

    private UnityEngine.Advertisements.ShowOptions _options;

    public UnityAdsWrapper()
    {

    }

    public bool IsAvailable()
    {
        return Advertisement.isReady();
    }

    public void Init()
    {
        Advertisement.debugLevel = Advertisement.DebugLevel.Warning;
        string appId = string.Empty;

#if UNITY_ANDROID
        appId = "YOUR_ANDROID_GAME_ID";
#elif UNITY_IPHONE
        appId = "YOUR_IOS_GAME_ID";
#elif UNITY_WP8
        appId = "YOUR_WP8_GAME_ID";
#else
        appId = "unexpected_platform";
#endif


        if (Advertisement.isSupported)
        {
            Advertisement.allowPrecache = true;
            Advertisement.Initialize(appId, false);
        }
        else
        {
            Debug.Log("Platform not supported");
        }
    }

    public void ShowAd(Action<AdResult> callback)
    {
        UnityEngine.Advertisements.ShowOptions o = new UnityEngine.Advertisements.ShowOptions();
        o.pause = true;

        o.resultCallback = result =>
         {
             Debug.Log("Result : " + result);
             AdResult adResult = TranslateResult(result);
             if (callback != null)
                 callback(adResult);
         };

        Advertisement.Show(null, o);
    }


    private AdResult TranslateResult(ShowResult result)
    {

        switch (result)
        {
            case ShowResult.Failed:
                return AdResult.Failed;
            case ShowResult.Finished:
                return AdResult.Finished;
            case ShowResult.Skipped:
                return AdResult.Skipped;
            default:
                return AdResult.Failed;
        }
    }

}
