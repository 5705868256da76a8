/*
 * Exception that carries an ErrorType, with a Message fixed by the constructor: one text each for
 * NotFound, Null, Timeout and NotConnected, and a generic text for any other type.
 */
using System;

namespace VELBEVEX.AssetBundle
{
	/// <summary>
	/// AssetBundle関連の例外です。
	/// </summary>
	public class AssetBundleException : Exception
	{
		/// <summary>
		/// エラー種別
		/// </summary>
		public ErrorType ErrorType { private set; get; }

		/// <summary>
		/// Starts empty, but every branch of the constructor's switch replaces it.
		/// </summary>
		private string message = string.Empty;

		/// <summary>
		/// Exceptionメッセージ本文
		/// </summary>
		public override string Message {
			get { return this.message; }
		}

		/// <summary>
		/// コンストラクタ。
		/// エラー種別からメッセージを組み立てます。
		/// </summary>
		public AssetBundleException(ErrorType errorType)
		{
			ErrorType = errorType;

			switch (errorType) {
			case ErrorType.NotFound:
				this.message = "リソースが見つかりません";
				break;
			case ErrorType.Null:
				this.message = "リソースの取得に失敗しました";
				break;
			case ErrorType.Timeout:
				this.message = "リソース取得がタイムアウトしました";
				break;
			case ErrorType.NotConnected:
				this.message = "接続されていません";
				break;
			default:
				this.message = "リソース取得時にエラーが発生しました";
				break;
			}
		}
	}
}
