namespace Lorvolin
{
	/// <summary>
	/// サポートキャラのバフ（効果・対象・効果量）
	/// </summary>
	public class BuffData
	{
		public BuffData(SupportEffectType effectType, SupportEffectTargetType targetType, int effectValue)
		{
			EffectType = effectType;
			TargetType = targetType;
			EffectValue = effectValue;
		}

		/// <summary> 効果 </summary>
		public SupportEffectType EffectType { get; }
		/// <summary> 対象 </summary>
		public SupportEffectTargetType TargetType { get; }
		/// <summary> 効果量（%） </summary>
		public int EffectValue { get; }
	}
}
