namespace Lorvolin
{
	/// <summary>
	/// 敵に与えたダメージの情報
	/// </summary>
	public class BattleDamageData
	{
		/// <summary> ダメージ量 </summary>
		public int Damage { get; set; }
		/// <summary> 属性相性 </summary>
		public BattleDamageElementType DamageElementType { get; set; }
		/// <summary> クリティカルかどうか </summary>
		public bool IsCritical { get; set; }
	}
}
