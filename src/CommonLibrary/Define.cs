/*
 * Collects game-wide constants and the pure functions that turn them into derived values and
 * display text. It covers save keys and XOR masking for stored numbers, caps for currency and
 * levels, growth formulas for character stats and costs, attack and cooldown timing, and Japanese
 * labels for enum values. Every method is static and keeps no state, so callers can use them in
 * any order. Several of the enums after the class are cast from master-data integers, so their
 * numeric values must stay fixed.
 */
using UnityEngine;
using UniRx;
using Lorvolin;

namespace CommonLibrary
{
	/// <summary>
	/// ゲーム全体の定数と、定数に基づく計算・表示用の関数
	/// </summary>
	public static class Define
	{
		#region セーブデータ・バックアップ
		/// <summary> PlayerPrefsのキー </summary>
		public const string PLAYERPREFS_KEY_SETTING = "Setting";
		/// <summary>
		/// Each key names a separate PlayerPrefs entry, so data saved under a key is no longer
		/// found if that key's string is renamed.
		/// </summary>
		public const string PLAYERPREFS_KEY_PLAYERINFO = "PlayerInfo";
		public const string PLAYERPREFS_KEY_BATTLECHARAOWNLIST = "BattleCharaOwnList";
		public const string PLAYERPREFS_KEY_SUPPORTCHARAOWNLIST = "SupportCharaOwnList";
		public const string PLAYERPREFS_KEY_ITEMOWNLIST = "ItemOwnList";
		public const string PLAYERPREFS_KEY_ACHIEVEDLIST = "AchievedList";
		public const string PLAYERPREFS_KEY_UNLOCKEDLIST = "UnlockedList";
		public const string PLAYERPREFS_KEY_SUPPRESSIONLIST = "SuppressionList";

		/// <summary> 保存の間隔（秒）。0なので保存は毎回行われ、一時停止時の保存が抜けない </summary>
		public const int SAVE_VALID_DURATION = 0;
		/// <summary> 復帰リワードの最小・最大（分） </summary>
		public const int RESUME_REWARD_MIN_MINUTES = 10;
		/// <summary>
		/// 720 minutes is 12 hours.
		/// </summary>
		public const int RESUME_REWARD_MAX_MINUTES = 720;

		/// <summary> バックアップデータのバージョン </summary>
		public const int BACKUP_DATA_VERSION = 1;
		/// <summary> 次のバックアップ・復元までの時間（時間） </summary>
		public const int BACKUP_MIN_DURATION = 1;
		/// <summary>
		/// Both durations are in hours, unlike the minute-based reward bounds above: a backup can
		/// be repeated after 1 hour, a restore only after 24.
		/// </summary>
		public const int RESTORE_MIN_DURATION = 24;
		/// <summary> ユーザーコードとパスワードの長さと、使用する文字 </summary>
		public const int BACKUP_USERCODE_LENGTH = 10;
		public const int BACKUP_PASSWORD_LENGTH = 8;
		public const string BACKUP_USERCODE_PASSWORD_CHARS = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";

		/// <summary> 保存値の難読化に使う鍵 </summary>
		private const int XOR_KEY = 0x5A3C96E1;
		/// <summary>
		/// GetXorL uses this key. A value comes back only through the same key, so a value masked
		/// with GetXor cannot be unmasked with GetXorL.
		/// </summary>
		private const long XOR_KEY_L = 0x3C5A96E15A3C96E1L;

		/// <summary>
		/// 難読化（同じ関数で戻せる）
		/// </summary>
		public static int GetXor(int value)
		{
			// XOR is its own inverse, so GetXor(GetXor(v)) == v for any v. The result keeps the
			// int width and may be negative, so a masked value can look nothing like the original.
			return value ^ XOR_KEY;
		}

		/// <summary>
		/// 難読化（long版、同じ関数で戻せる）
		/// </summary>
		public static long GetXorL(long value)
		{
			// This is the 64-bit counterpart of GetXor. Applying it twice returns the original
			// long.
			return value ^ XOR_KEY_L;
		}

		/// <summary>
		/// 高性能なGPUかどうか（初期の天球の選択に使う）
		/// </summary>
		public static bool IsHighSpecGpu()
		{
			// graphicsMemorySize is reported in megabytes, so this requires at least 2 GB of video
			// memory.
			return SystemInfo.graphicsMemorySize >= 2048;
		}
		#endregion

		#region プレイヤーの上限・経済
		/// <summary>
		/// 999999999 is below int.MaxValue (2147483647), so a capped value plus another value up to
		/// 1147483648 still fits in int.
		/// </summary>
		public const int MAX_GOLD = 999999999;
		public const int MAX_EXP = 999999999;
		public const int MAX_CRYSTAL = 99999;
		public const int MAX_OWN_ITEM_COUNT = 9999;
		/// <summary> 復帰リワードの1分あたりの経験値・お金の倍率（敵1体分に対する） </summary>
		public const float RESUME_REWARD_EXP_GOLD_RATE = 0.5f;

		/// <summary>
		/// 大きな数の短い表示（例: 123456 → "123456", 12345678 → "1234万", 1234567890 → "12.3億"）
		/// </summary>
		public static string GetBigNumberString(int value)
		{
			// Values below one million are shown in full, e.g. 123456 stays "123456". Negative
			// values also take this branch and print unchanged.
			if (value < 1000000)
			{
				return value.ToString();
			}
			// From one million up to 99999999, the value is truncated to units of 10000: 12345678
			// / 10000 = 1234, giving "1234万". The remainder is dropped, not rounded.
			if (value < 100000000)
			{
				return string.Format("{0}万", value / 10000);
			}
			// Values of 100000000 and above keep one decimal digit by truncation: 1234567890 /
			// 100000000 = 12 and 34567890 / 10000000 = 3, giving "12.3億".
			return string.Format("{0}.{1}億", value / 100000000, value % 100000000 / 10000000);
		}
		#endregion

		#region シーン名
		/// <summary>
		/// These strings are passed to SceneManager load and unload calls, so each must match a
		/// scene name in the build.
		/// </summary>
		public const string SCENE_NAME_TITLE = "Title";
		public const string SCENE_NAME_TUTORIALSTART = "TutorialStart";
		public const string SCENE_NAME_BATTLE = "Battle";
		public const string SCENE_NAME_BATTLEUI = "BattleUI";
		public const string SCENE_NAME_CHARALIST = "CharaList";
		public const string SCENE_NAME_CHARAINFO = "CharaInfo";
		public const string SCENE_NAME_EXPEDITIONLIST = "ExpeditionList";
		public const string SCENE_NAME_EXPEDITIONINFO = "ExpeditionInfo";
		public const string SCENE_NAME_GACHA = "Gacha";
		public const string SCENE_NAME_ITEMLIST = "ItemList";
		public const string SCENE_NAME_EXCHANGE = "Exchange";
		public const string SCENE_NAME_SHOP = "Shop";
		public const string SCENE_NAME_SUPPRESSIONLIST = "SuppressionList";
		public const string SCENE_NAME_SUPPRESSIONREADY = "SuppressionReady";
		#endregion

		#region アイテムID（1:お金 2:経験値 3:結晶 は通貨として扱われる）
		public const int SKILL_RECOVER_ITEM_ID = 4;
		public const int LOW_SKILL_RECOVER_ITEM_ID = 5;
		public const int REVIVE_ITEM_ID = 6;
		public const int EVOLUTION_ITEM_ID = 7;
		/// <summary>
		/// The select-summon button in GachaManager consumes one of these per use.
		/// </summary>
		public const int SELECTABLE_GACHATICKET_ITEM_ID = 8;
		/// <summary>
		/// Its icon is shown in gacha results when a pulled character is already at its limit-break
		/// cap.
		/// </summary>
		public const int MAX_LIMITBREAK_BONUS_ITEM_ID = 9;
		/// <summary>
		/// Defined as an alias of SKILL_RECOVER_ITEM_ID, so the present box gives out item 4 and
		/// follows that constant if it changes.
		/// </summary>
		public const int PRESENTBOX_SKILLPOTION_ID = SKILL_RECOVER_ITEM_ID;
		#endregion

		#region バトルキャラの成長・能力
		/// <summary> 特殊能力を持つキャラのID </summary>
		public const int CRITICAL_PERCENT_SPECIAL_CHARA_ID = 5;
		public const int COPY_SHOT_SPELLCARD_CHARA_ID = 6;
		/// <summary> コピー弾幕キャラの技名 </summary>
		public const string COPY_SKILL_NAME = "コピー";
		/// <summary> 封印中のキャラ名 </summary>
		public const string SEALED_NAME = "？？？";

		public const int SKILL_MAX_LV = 10;
		public const int MAX_BELONGINGS_LV = 10;
		public const int MAX_PROTECTION_LV = 5;
		public const int MAX_RELEASE_SEAL_LV = 5;
		/// <summary>
		/// Both caps are 5. Gacha result displays compare them with BeforeLimitBreakCount to choose
		/// between a max-level preview and the bonus item.
		/// </summary>
		public const int MAX_BATTLECHARA_LIMITBREAK_COUNT = 5;
		public const int MAX_SUPPORTCHARA_LIMITBREAK_COUNT = 5;
		public const float RELEASE_SEAL_ATTACK_UP_RATE = 0.1f;

		/// <summary> 転生 </summary>
		public const int MAX_REVIVE_COUNT = 3;
		public const int REVIVE_REQUIRED_LV = 50;
		public const int REVIVE_RELEASESEAL_ITEM_COUNT = 10;
		public const float REVIVE_ATTACK_UP_RATE = 0.2f;
		public const int REVIVE_LUCKUP = 5;
		public const float REVIVE_REQUIRED_EXP_RATE = 1.5f;

		/// <summary> 進化 </summary>
		public const int EVOLUTION_REQUIRED_LV = 20;
		public const int EVOLUTION_REQUIRED_ITEM_COUNT = 1;
		public const int EVOLUTION_RELEASESEAL_ITEM_COUNT = 10;

		/// <summary> 軽いスキル回復アイテムで減るクールタイム（秒） </summary>
		public const float LOW_SKILL_RECOVER_REDUCE_COOLTIME = 10f;

		/// <summary>
		/// 限界突破数ごとの最大レベル
		/// </summary>
		public static int GetBattleCharaLimitBreakCountMaxLv(int limitBreakCount)
		{
			// Base cap 50 plus 10 per limit break: 0 breaks gives 50, the maximum 5 gives 100.
			// There is no clamp, so counts above the maximum keep raising the value.
			return 50 + limitBreakCount * 10;
		}

		public static int GetSupportCharaLimitBreakCountMaxLv(int limitBreakCount)
		{
			// Base cap 20 plus 5 per break: 0 breaks gives 20, 5 breaks give 45.
			return 20 + limitBreakCount * 5;
		}

		/// <summary>
		/// 次のレベルに必要な経験値・お金
		/// </summary>
		public static int GetBattleCharaNextLvUpCost(int lv)
		{
			// The cost grows with the square of the level: lv 10 gives 10*10*10 = 1000, and lv 50
			// gives 25000. The product is computed in int, so it is exact only while lv*lv*10 fits
			// in int.
			return lv * lv * 10;
		}

		public static int GetSupportCharaNextLvUpCost(int lv)
		{
			// Twice the battle-character cost at every level, e.g. lv 10 gives 2000.
			return lv * lv * 20;
		}

		/// <summary>
		/// 直線的に伸びる能力値（初期値 + 上昇率 × (レベル - 1)）
		/// </summary>
		public static int GetLinearParameter(int initValue, float upRate, int lv)
		{
			// Level 1 returns initValue. Example: initValue 10, upRate 1.5, lv 5 gives 10 + 1.5*4
			// = 16. FloorToInt drops any fraction, so 16.9 becomes 16.
			return Mathf.FloorToInt(initValue + upRate * (lv - 1));
		}

		/// <summary>
		/// レベルが上がるほど伸びが大きくなる能力値に、10レベルごとのボーナス（初期値の10%）を加えたもの
		/// </summary>
		public static float GetCurveAndLvBonusParameter(int initValue, float upRate, int lv)
		{
			// The growth term is scaled by 1 plus 1% per level past 1. lv / 10 is integer
			// division, so the bonus steps up every 10 levels. Example: initValue 100, upRate 2,
			// lv 21 gives 100 + 2*20*1.2 = 148, plus 2*100*0.1 = 20, for a total of 168.
			return initValue + upRate * (lv - 1) * (1f + (lv - 1) * 0.01f) + (lv / 10) * initValue * 0.1f;
		}

		/// <summary>
		/// 攻撃間隔の最短・最長（秒）。素早さが高いほど短い
		/// </summary>
		public static float GetFastAttackDuration(int speed)
		{
			// Negative speed is clamped to 0, which gives the longest value, 0.3 + 1.5 = 1.8 s.
			// Speed 50 gives 0.3 + 1.0 = 1.3 s. As speed grows the result approaches 0.3 s but
			// never reaches it.
			return 0.3f + 150f / (100f + Mathf.Max(0, speed));
		}

		public static float GetLateAttackDuration(int speed)
		{
			// Same shape with larger constants: speed 0 gives 3.0 s, speed 150 gives 0.5 + 1.0 =
			// 1.5 s, and the limit is 0.5 s. For every speed the late value exceeds the fast one
			// by 0.2 + 100/(100+speed), so the two bound a range.
			return 0.5f + 250f / (100f + Mathf.Max(0, speed));
		}

		/// <summary>
		/// スキルのクールタイム（秒）。技術が高いほど短く、短縮率（%）でさらに短くなる。最短1秒
		/// </summary>
		public static float GetSkillCoolTime(int basicTime, int dex, float reducePercent)
		{
			// Dex divides the base by (100 + dex)/100, then reducePercent scales what remains.
			// Example: basicTime 20, dex 100, reducePercent 10 gives 20*100/200 = 10, times 0.9 =
			// 9 s. A reducePercent of 100 or more would give 0 or less, which Mathf.Max lifts to
			// 1.
			return Mathf.Max(1f, basicTime * 100f / (100f + Mathf.Max(0, dex)) * (1f - reducePercent / 100f));
		}

		/// <summary>
		/// 攻撃属性の表示名
		/// </summary>
		public static string GetAttackEffectName(AttackEffectType type)
		{
			// Any value without a case, including an out-of-range cast, shows "なし".
			switch (type)
			{
				case AttackEffectType.Exorcism: return "退魔";
				case AttackEffectType.Light: return "光";
				case AttackEffectType.Slash: return "斬撃";
				case AttackEffectType.Earth: return "大地";
				case AttackEffectType.Water: return "水";
				case AttackEffectType.Fire: return "火";
				case AttackEffectType.Dark: return "闇";
				case AttackEffectType.Spirit: return "霊";
				case AttackEffectType.Boundary: return "境界";
				case AttackEffectType.Wind: return "風";
				case AttackEffectType.MoonLight: return "月光";
				case AttackEffectType.Unknown: return "未知";
				default: return "なし";
			}
		}

		/// <summary>
		/// 種族の表示名
		/// </summary>
		public static string GetSpeciesName(SpeciesType type)
		{
			switch (type)
			{
				case SpeciesType.Human: return "人間";
				case SpeciesType.Ghost: return "幽霊";
				case SpeciesType.Magician: return "術師";
				case SpeciesType.Monster: return "怪物";
				// Unmatched values give an empty string here, unlike the "なし" of
				// GetAttackEffectName.
				default: return string.Empty;
			}
		}

		/// <summary>
		/// サポート効果の表示名
		/// </summary>
		public static string GetSupportEffectName(SupportEffectType type)
		{
			switch (type)
			{
				case SupportEffectType.PowerUp: return "攻撃力アップ";
				case SupportEffectType.SpeedUp: return "素早さアップ";
				case SupportEffectType.DexUp: return "技術アップ";
				case SupportEffectType.CriticalRateUp: return "クリティカル率アップ";
				case SupportEffectType.ReduceShotCooltime: return "ショットクールタイム短縮";
				case SupportEffectType.ReduceSpellCardCooltime: return "スペルカードクールタイム短縮";
				case SupportEffectType.ExpeditionSuccessRateUp: return "探索成功率アップ";
				case SupportEffectType.ExpeditionItemQuantityUp: return "探索アイテム数アップ";
				case SupportEffectType.ExpeditionRareRatePlus: return "探索レア率アップ";
				case SupportEffectType.GetCharaExpUp: return "キャラホープ獲得量アップ";
				case SupportEffectType.LightKiller: return "光特効";
				case SupportEffectType.FireKiller: return "火特効";
				case SupportEffectType.WaterKiller: return "水特効";
				case SupportEffectType.DarkKiller: return "闇特効";
				case SupportEffectType.DragonKiller: return "竜特効";
				case SupportEffectType.AnimalKiller: return "獣特効";
				case SupportEffectType.PlantKiller: return "植物特効";
				case SupportEffectType.SpiritKiller: return "霊特効";
				case SupportEffectType.AngelKiller: return "天使特効";
				case SupportEffectType.ShadowKiller: return "影特効";
				case SupportEffectType.DarkPowerUp: return "闇攻撃強化";
				case SupportEffectType.FirePowerUp: return "火攻撃強化";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// サポート効果の対象の表示名
		/// </summary>
		public static string GetSupportEffectTargetName(SupportEffectTargetType type)
		{
			switch (type)
			{
				case SupportEffectTargetType.All: return "全体";
				case SupportEffectTargetType.Oneself: return "自分";
				case SupportEffectTargetType.OnlyHuman: return "人間のみ";
				case SupportEffectTargetType.OnlyGhost: return "幽霊のみ";
				case SupportEffectTargetType.OnlyMagician: return "術師のみ";
				case SupportEffectTargetType.OnlyMonster: return "怪物のみ";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// サポート効果の値の単位（どの効果も%で計算される）
		/// </summary>
		public static string GetSupportEffectValueUnit(SupportEffectType type)
		{
			// Returns "%" for every type; the parameter is never read.
			return "%";
		}

		/// <summary>
		/// プロテクションジュエルの効果の表示（値を含む）
		/// </summary>
		public static string GetProtectionJewelEffectTypeName(ProtectionJewelEffectType type, float value)
		{
			// ShotAttackUp, SpellAttackUp and CriticalDamageUp treat value as a fraction and
			// multiply it by 100 (0.15 becomes "ショット倍率+15%"). The other percent types print value
			// as stored, so master data for each type must use the scale its case expects.
			switch (type)
			{
				case ProtectionJewelEffectType.AttackUp: return string.Format("攻撃力+{0}", value);
				case ProtectionJewelEffectType.SpeedUp: return string.Format("素早さ+{0}", value);
				case ProtectionJewelEffectType.LuckUp: return string.Format("運+{0}", value);
				case ProtectionJewelEffectType.ShotAttackUp: return string.Format("ショット倍率+{0}%", value * 100f);
				case ProtectionJewelEffectType.SpellAttackUp: return string.Format("スペルカード倍率+{0}%", value * 100f);
				case ProtectionJewelEffectType.AdvAttackUp: return string.Format("有利属性ダメージ+{0}%", value);
				case ProtectionJewelEffectType.DisAdvDamageReduce: return string.Format("不利属性ダメージ軽減{0}%", value);
				case ProtectionJewelEffectType.CriticalDamageUp: return string.Format("クリティカルダメージ+{0}%", value * 100f);
				case ProtectionJewelEffectType.CriticalRateUp: return string.Format("クリティカル率+{0}%", value);
				case ProtectionJewelEffectType.ReduceShotCooltime: return string.Format("ショットクールタイム-{0}%", value);
				case ProtectionJewelEffectType.ReduceSpellCardCooltime: return string.Format("スペルカードクールタイム-{0}%", value);
				default: return string.Empty;
			}
		}
		#endregion

		#region バトル・ダメージ
		public const int MAX_DAMAGE = 99999999;
		public const float CRITICAL_DAMAGE_RATE = 1.5f;
		/// <summary> 運1あたりのクリティカル率（%） </summary>
		public const float LUCK_CRITICAL_PERCENT_RATE = 0.5f;
		public const float CRITICAL_PERCENT_SPECIAL_RATE = 2f;
		public const int BOSS_DEFEAT_CRYSTAL_COUNT = 5;

		/// <summary> プレゼントボックス </summary>
		public const int PRESENTBOX_BONUS_EFFECT_RATE = 2;
		public const int PRESENTBOX_BONUS_MINUTE = 30;
		public const int PRESENTBOX_COIN_AMOUNT = 1000;
		public const int PRESENTBOX_CRYSTAL_AMOUNT = 5;
		public const int PRESENTBOX_SKILLPOTION_AMOUNT = 1;

		/// <summary>
		/// 敵の種族と属性の表示（例: "獣/火"）
		/// </summary>
		public static string GetEnemySpeciesAndElement(EnemySpeciesType species, EnemyElementType element)
		{
			// Each half starts empty and stays empty for a value with no case, so the result can
			// be "獣/" or just "/"; the slash is always present. Example: Animal and Fire give
			// "獣/火".
			string speciesName = string.Empty;
			switch (species)
			{
				case EnemySpeciesType.Angel: speciesName = "天使"; break;
				case EnemySpeciesType.Animal: speciesName = "獣"; break;
				case EnemySpeciesType.Dragon: speciesName = "竜"; break;
				case EnemySpeciesType.Plant: speciesName = "植物"; break;
				case EnemySpeciesType.Shadow: speciesName = "影"; break;
				case EnemySpeciesType.Spirit: speciesName = "霊"; break;
			}
			string elementName = string.Empty;
			switch (element)
			{
				case EnemyElementType.Dark: elementName = "闇"; break;
				case EnemyElementType.Fire: elementName = "火"; break;
				case EnemyElementType.Light: elementName = "光"; break;
				case EnemyElementType.Water: elementName = "水"; break;
			}
			return string.Format("{0}/{1}", speciesName, elementName);
		}
		#endregion

		#region ガチャ
		/// <summary>
		/// This is the cost of one summon; the consecutive summon in GachaManager charges ten times
		/// this, 500.
		/// </summary>
		public const int GACHA_CRYSTAL_COUNT = 50;
		#endregion

		#region 探索
		/// <summary> 大成功・成功の確率（%）。有利な探索地とそれ以外 </summary>
		public static readonly int[] EXPEDITION_ADV_PERCENT = { 10, 40 };
		/// <summary>
		/// Following the note above, index 0 holds the great-success chance and index 1 the success
		/// chance.
		/// </summary>
		public static readonly int[] EXPEDITION_NORMAL_PERCENT = { 5, 20 };
		public const int EXPEDITION_FIXED_ITEM_SLOT_COUNT = 3;
		#endregion

		#region 鎮圧
		/// <summary>
		/// 鎮圧の敵のギミックの表示名
		/// </summary>
		public static string GetSuppressionEnemyGimmickTypeName(SuppressionEnemyGimmickType type)
		{
			switch (type)
			{
				case SuppressionEnemyGimmickType.CantUseItem: return "アイテム使用不可";
				// Every gimmick other than CantUseItem shows "なし".
				default: return "なし";
			}
		}
		#endregion

		#region ショップ
		public const int SHOP_PRODUCT_COUNT = 6;
		/// <summary> ショップの商品入れ替えの間隔（分） </summary>
		public const int SHOP_REFRESH_DURATION = 60;
		#endregion

		#region ログインボーナス・BGM・その他
		public const int LOGINBONUS_DISPLAY_DATECOUNT = 7;
		/// <summary> ランダムBGMを切り替える敵レベルの間隔 </summary>
		public const int RANDOM_BGM_CHANGE_ENEMY_LV = 10;

		/// <summary> BgmMasterのBgmType </summary>
		public static class BGM_TYPE
		{
			public const int TITLE = 1;
		}

		/// <summary>
		/// {0} is filled with the enemy level by string.Format.
		/// </summary>
		public const string SHARE_MESSAGE = "敵レベル{0}に到達しました！";
		public const string CREDIT_URL = "https://example.com/credit";
		public const string ABOUT_BACKUP_RESTORE_URL = "https://example.com/backup";

		/// <summary> 広告ID（AdMobのテスト用ID） </summary>
		public const string ADMOB_ANDROID_APPID = "ca-app-pub-3940256099942544~3347511713";
		public const string ADMOB_ANDROID_BANNERID = "ca-app-pub-3940256099942544/6300978111";
		public const string ADMOB_ANDROID_INTERID = "ca-app-pub-3940256099942544/1033173712";
		#endregion
	}

	/// <summary>
	/// Master-data integers are cast to this type (for example GachaMaster's CharaType), so 0 and 1
	/// must keep their meaning.
	/// </summary>
	public enum CharaType
	{ 
		BattleChara = 0,
		SupportChara,
	}

	/// <summary>
	/// AchievementPopupController casts an achievement's integer RewardType to this; a value with
	/// no member grants nothing there.
	/// </summary>
	public enum RewardType
	{
		Item = 0,
		BattleChara,
		SupportChara,
		Bgm,
	}

	public enum UnlockDataType
	{ 
		Bgm = 0,
	}

	/// <summary>
	/// 天球の種類。SettingInfoに保存した0は未設定としてHighに読まれるので、0の値はない。
	/// High（高性能）は昼の新しい天球、Low（低性能）は旧来の天球と同じ
	/// </summary>
	public enum SkyboxType
	{
		/// <summary>
		/// High and Low are aliases, not extra values: High equals Noon (2) and Low equals Legacy
		/// (1). So there are four distinct values, and comparing High with Noon gives true.
		/// </summary>
		Legacy = 1,
		Noon,
		Evening,
		Night,
		High = Noon,
		Low = Legacy,
	}

	/// <summary>
	/// 攻撃の種類（通常攻撃・技・召喚）
	/// </summary>
	public enum BattleAttackType
	{
		Normal = 0,
		Skill,
		SpecialSkill,
	}

	/// <summary>
	/// 敵の種族。マスターデータの値をキャストする
	/// </summary>
	public enum EnemySpeciesType
	{
		Angel = 0,
		Animal,
		Dragon,
		Plant,
		Shadow,
		Spirit,
	}

	/// <summary>
	/// 敵の属性。マスターデータの値をキャストする
	/// </summary>
	public enum EnemyElementType
	{
		Dark = 0,
		Fire,
		Light,
		Water,
	}

	/// <summary>
	/// ショップ・交換所の商品の種類。マスターデータの値と比べる
	/// </summary>
	public enum ProductType
	{
		Item = 0,
		BattleChara,
		SupportChara,
	}
}
