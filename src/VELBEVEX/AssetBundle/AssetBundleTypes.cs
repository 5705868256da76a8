using System;

namespace VELBEVEX.AssetBundle
{
	/// <summary>
	/// AssetBundleの取得先
	/// </summary>
	public enum LoadType
	{
		Network = 0,
		StreamingAssets,
		ResourcesLoad,
	}

	/// <summary>
	/// AssetBundleのエラー種別
	/// </summary>
	public enum ErrorType
	{
		NotFound = 0,
		Null,
		Timeout,
		NotConnected,
	}

	/// <summary>
	/// エラー時にリトライ・エラー・無視のどれかを選んで呼ぶ
	/// </summary>
	public delegate void RetryHandlingDelegate(AssetBundleException exception, Action retry, Action error, Action ignore);

	/// <summary>
	/// マニフェスト読み込み後に実行する処理
	/// </summary>
	public delegate void ManifestLoadedDelegate();
}
