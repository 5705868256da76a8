/*
 * Wraps AdMob banner and interstitial ads and Unity Ads reward videos in one persistent singleton.
 * The instance is cloned from a Resources prefab and kept across scene loads. Initialize must run
 * before ShowMovieAd because it stores the Unity Ads callbacks; it also starts AdMob, loads a
 * bottom banner and prepares the first interstitial. Each closed interstitial is replaced by a
 * newly loaded one. A reward video's outcome is routed to the completion, skip or error callback.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;

namespace Lorvolin
{
    public class AdManager : MonoBehaviour
    {
        private static AdManager instance;
        private Action onUnityAdsFinished = null;
        private Action onUnityAdsError = null;
        private Action onUnityAdsSkipped = null;
        private Action onUnityAdsNotReady = null;
        private InterstitialAd interstitialAd;

        public static AdManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // A prefab with an AdManager component must exist under Resources. Every
                    // access after the first reuses this clone.
                    instance = Instantiate(Resources.Load<AdManager>("AdManager"));
                    DontDestroyOnLoad(instance);
                }
                return instance;
            }
        }

        public void Initialize(Action onUnityAdsError, Action onUnityAdsNotReady, Action onUnityAdsSkipped)
        {
            this.onUnityAdsError = onUnityAdsError;
            this.onUnityAdsNotReady = onUnityAdsNotReady;
            this.onUnityAdsSkipped = onUnityAdsSkipped;

            MobileAds.Initialize(CommonLibrary.Define.ADMOB_ANDROID_APPID);

            var bannerView = new BannerView(CommonLibrary.Define.ADMOB_ANDROID_BANNERID, AdSize.Banner, AdPosition.Bottom);
            var request = new AdRequest.Builder().Build();
            bannerView.LoadAd(request);

            ResetAdmobInterstitial();
        }

        private void ResetAdmobInterstitial()
        {
            interstitialAd = new InterstitialAd(CommonLibrary.Define.ADMOB_ANDROID_INTERID);
            var request = new AdRequest.Builder().Build();
            interstitialAd.LoadAd(request);
            interstitialAd.OnAdClosed += HandleAdClosed;
        }

        private void HandleAdClosed(object sender, EventArgs e)
        {
            // The handler is removed before Destroy, and a replacement is loaded immediately so
            // the next ShowInterstitial has an ad ready.
            interstitialAd.OnAdClosed -= HandleAdClosed;
            interstitialAd.Destroy();
            ResetAdmobInterstitial();
            Debug.Log("HandleAdClosed.");
        }

        public void ShowInterstitial()
        {
            if(interstitialAd != null)
            {
                interstitialAd.Show();
            }
        }

        public void ShowMovieAd(Action onCompleted)
        {
            // When no video is ready, the not-ready callback runs instead and onCompleted is never
            // called.
            if (!Advertisement.IsReady())
            {
                onUnityAdsNotReady();
                return;
            }

            //完了時イベント登録
            onUnityAdsFinished = onCompleted;

            // The result arrives later through OnMovieResult, which reads the stored field, so
            // only the latest onCompleted is kept.
            var options = new ShowOptions();
            {
                options.resultCallback = OnMovieResult;
            }
            Advertisement.Show(options);
        }

        private void OnMovieResult(ShowResult result)
        {
            // Results other than these three cases are ignored.
            switch (result)
            {
                case ShowResult.Finished:

                    onUnityAdsFinished();
                    break;

                case ShowResult.Skipped:

                    onUnityAdsSkipped();
                    break;

                case ShowResult.Failed:

                    onUnityAdsError();
                    break;
            }
        }
    }
}
