// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): banner and interstitial ads that are always ready and close on the next frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	/// <summary>The SDK entry point.</summary>
	public static class MobileAds
	{
		/// <summary>Starts the SDK (nothing to start here).</summary>
		public static void Initialize(string appId)
		{
		}
	}

	/// <summary>A banner size.</summary>
	public sealed class AdSize
	{
		/// <summary>The standard 320x50 banner.</summary>
		public static readonly AdSize Banner = new AdSize();

		AdSize() { }
	}

	/// <summary>Where a banner sits on the screen.</summary>
	public enum AdPosition
	{
		Bottom = 1
	}

	/// <summary>An ad request.</summary>
	public sealed class AdRequest
	{
		AdRequest() { }

		/// <summary>Builds an <see cref="AdRequest"/>.</summary>
		public sealed class Builder
		{
			/// <summary>The request.</summary>
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	/// <summary>A banner; nothing is drawn.</summary>
	public sealed class BannerView
	{
		public BannerView(string adUnitId, AdSize size, AdPosition position)
		{
		}

		/// <summary>Loads the banner (nothing to load).</summary>
		public void LoadAd(AdRequest request)
		{
		}
	}

	/// <summary>A full-screen ad; once loaded and shown, it closes on the next frame.</summary>
	public sealed class InterstitialAd
	{
		bool loaded, destroyed;

		/// <summary>Raised when the shown ad is closed.</summary>
		public event EventHandler<EventArgs> OnAdClosed;

		public InterstitialAd(string adUnitId)
		{
		}

		/// <summary>Loads the ad (at once).</summary>
		public void LoadAd(AdRequest request)
		{
			loaded = true;
		}

		/// <summary>Shows the loaded ad; <see cref="OnAdClosed"/> follows on the next frame.</summary>
		public void Show()
		{
			if (!loaded || destroyed)
			{
				return;
			}
			loaded = false;
			Action closed = null;
			closed = () =>
			{
				FrameLoop.OnUpdate -= closed;
				OnAdClosed?.Invoke(this, EventArgs.Empty);
			};
			FrameLoop.OnUpdate += closed;
		}

		/// <summary>Releases the ad; it can no longer be shown.</summary>
		public void Destroy()
		{
			destroyed = true;
		}
	}
}
