namespace VELBEVEX.AssetBundle
{
	/// <summary>
	/// 文字列の拡張
	/// </summary>
	public static class StringExtension
	{
		/// <summary>
		/// URLとパスを'/'一つでつなぐ
		/// </summary>
		public static string UrlCombine(this string baseUrl, string path)
		{
			return baseUrl.TrimEnd('/') + "/" + path.TrimStart('/');
		}
	}
}
