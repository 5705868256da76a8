/*
 * Game enumerations for attack attributes, support effects, stats, jewels, species, gimmicks,
 * expedition results and shops. Several are cast from or compared with master-data integers, so
 * their numbering from 0 is part of the data format.
 */
namespace Lorvolin
{
	/// <summary>
	/// 攻撃属性。マスターデータの値をキャストする（0は属性なし）
	/// </summary>
	public enum AttackEffectType
	{
		None = 0,
		Exorcism,
		Light,
		Slash,
		Earth,
		Water,
		Fire,
		Dark,
		Spirit,
		Boundary,
		Wind,
		MoonLight,
		/// <summary>
		/// Unknown is 12; Exorcism 1 through MoonLight 11 follow None in order.
		/// </summary>
		Unknown,
	}

	/// <summary>
	/// ダメージの属性相性
	/// </summary>
	public enum BattleDamageElementType
	{
		Normal = 0,
		Advantage,
		Disadvantage,
	}

	/// <summary>
	/// サポート効果の種類。マスターデータの値をキャストする
	/// </summary>
	public enum SupportEffectType
	{
		PowerUp = 0,
		SpeedUp,
		DexUp,
		CriticalRateUp,
		ReduceShotCooltime,
		ReduceSpellCardCooltime,
		ExpeditionSuccessRateUp,
		ExpeditionItemQuantityUp,
		ExpeditionRareRatePlus,
		GetCharaExpUp,
		LightKiller,
		FireKiller,
		WaterKiller,
		DarkKiller,
		DragonKiller,
		AnimalKiller,
		PlantKiller,
		SpiritKiller,
		AngelKiller,
		ShadowKiller,
		DarkPowerUp,
		/// <summary>
		/// FirePowerUp is 21. A new effect inserted anywhere but the end would change the meaning
		/// of later master-data values.
		/// </summary>
		FirePowerUp,
	}

	/// <summary>
	/// サポート効果の対象。マスターデータの値をキャストする
	/// </summary>
	public enum SupportEffectTargetType
	{
		All = 0,
		Oneself,
		OnlyHuman,
		OnlyGhost,
		OnlyMagician,
		OnlyMonster,
	}

	/// <summary>
	/// バフのかかる能力値
	/// </summary>
	public enum ParameterType
	{
		Attack = 0,
		Speed,
		Dex,
		Luck,
	}

	/// <summary>
	/// プロテクションジュエルの効果。マスターデータのEffectIdと比べる
	/// </summary>
	public enum ProtectionJewelEffectType
	{
		AttackUp = 0,
		SpeedUp,
		LuckUp,
		ShotAttackUp,
		SpellAttackUp,
		AdvAttackUp,
		DisAdvDamageReduce,
		CriticalDamageUp,
		CriticalRateUp,
		ReduceShotCooltime,
		/// <summary>
		/// ReduceSpellCardCooltime is 10, the EffectId value it is compared with.
		/// </summary>
		ReduceSpellCardCooltime,
	}

	/// <summary>
	/// バトルキャラの種族。マスターデータのSpeciesと比べる
	/// </summary>
	public enum SpeciesType
	{
		Human = 0,
		Ghost,
		Magician,
		Monster,
	}

	/// <summary>
	/// 鎮圧の敵のギミック。マスターデータの値をキャストする（0はギミックなし）
	/// </summary>
	public enum SuppressionEnemyGimmickType
	{
		None = 0,
		CantUseItem,
	}

	/// <summary>
	/// 探索結果。1以降はDefine.EXPEDITION_*_PERCENTの並び順
	/// </summary>
	public enum ExpeditionResultType
	{
		Normal = 0,
		GreatSuccess,
		Success,
	}

	/// <summary>
	/// ショップの種類。マスターデータのShopTypeと比べる
	/// </summary>
	public enum ShopType
	{
		Normal = 0,
		/// <summary>
		/// IAP is set to 2 explicitly, so 1 has no name, and casting 1 gives an unnamed ShopType
		/// value.
		/// </summary>
		IAP = 2,
	}
}
