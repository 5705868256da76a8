namespace VELBEVEX.AssetBundle
{
	/// <summary>
	/// LoadType.Network用のローダー。この版ではStreamingAssetsと同じWWWのローダーで読む
	/// </summary>
	public static class AssetLoaderFromUnityWebRequest
	{
		/// <summary>
		/// Returns the StreamingAssets loader for network loading, so both load types share one
		/// implementation.
		/// </summary>
		public static AssetLoaderBase CreateInstance()
		{
			return AssetLoaderFromStreamingAssets.CreateInstance();
		}
	}
}
