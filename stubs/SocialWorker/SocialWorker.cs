// Stand-in for the SocialWorker share plugin (SWorker): the OS share sheet records and logs what it is handed and reports success.
using System;
using System.Collections.Generic;

namespace SWorker
{
	/// <summary>How a share ended.</summary>
	public enum SocialWorkerResult
	{
		Success,
		NotAvailable,
		Error
	}

	/// <summary>The share sheet.</summary>
	public static class SocialWorker
	{
		/// <summary>Every share asked for, in order.</summary>
		public static readonly List<(string Message, string ImagePath)> Shared = new List<(string, string)>();

		/// <summary>Records and logs the message and image and reports <see cref="SocialWorkerResult.Success"/> at once.</summary>
		public static void CreateChooser(string message, string imagePath, Action<SocialWorkerResult> onResult)
		{
			Shared.Add((message, imagePath));
			UnityEngine.Debug.Log("Share: " + message + " " + imagePath);
			onResult?.Invoke(SocialWorkerResult.Success);
		}
	}
}
