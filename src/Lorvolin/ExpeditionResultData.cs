using System.Collections.Generic;

namespace Lorvolin
{
	/// <summary>
	/// 探索結果
	/// </summary>
	public class ExpeditionResultData
	{
		/// <summary> 結果の種類 </summary>
		public ExpeditionResultType ResultType { get; set; }
		/// <summary> 手に入れたアイテム </summary>
		public List<GottenItemData> GottenItemList { get; set; }
		/// <summary> デバッグ用の文字列 </summary>
		public string DebugString { get; set; }
	}
}
