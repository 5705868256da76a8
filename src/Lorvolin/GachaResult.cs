using CommonLibrary;

namespace Lorvolin
{
	/// <summary>
	/// ガチャ結果（召喚前の所持状態と限界突破数を含む）
	/// </summary>
	public struct GachaResult
	{
		/// <summary> キャラの種類 </summary>
		public CharaType CharaType { get; set; }
		/// <summary> キャラID </summary>
		public int CharaId { get; set; }
		/// <summary> 召喚前に所持していたか </summary>
		public bool IsOwned { get; set; }
		/// <summary> 召喚前の限界突破数 </summary>
		public int BeforeLimitBreakCount { get; set; }
	}
}
