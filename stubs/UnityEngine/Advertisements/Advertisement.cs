// Stand-in for Unity Ads (UnityEngine.Advertisements): a video ad that is always ready and finishes on the next frame.
using System;

namespace UnityEngine.Advertisements
{
	/// <summary>How a shown ad ended.</summary>
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished
	}

	/// <summary>Options for <see cref="Advertisement.Show(ShowOptions)"/>.</summary>
	public class ShowOptions
	{
		/// <summary>Called with the result when the ad ends.</summary>
		public Action<ShowResult> resultCallback { get; set; }
	}

	/// <summary>Shows video ads.</summary>
	public static class Advertisement
	{
		/// <summary>Always true: an ad is always ready.</summary>
		public static bool IsReady()
		{
			return true;
		}

		/// <summary>Shows an ad, which finishes (<see cref="ShowResult.Finished"/>) on the next frame.</summary>
		public static void Show(ShowOptions options)
		{
			Action finished = null;
			finished = () =>
			{
				FrameLoop.OnUpdate -= finished;
				options?.resultCallback?.Invoke(ShowResult.Finished);
			};
			FrameLoop.OnUpdate += finished;
		}
	}
}
