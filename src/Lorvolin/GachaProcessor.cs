/*
 * Picks summon results and packages each as a GachaResult recording the character, whether the
 * player already owned it, and its limit-break count beforehand. DoGacha forces one specific
 * battle character until it is owned, then draws by weight from GetValidCharaList.
 * GetGachaResultByCharaInfo builds the same record for a character chosen directly. Neither method
 * changes player data, so callers must call them before adding the character.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CommonLibrary;
using Lorvolin.Master;

namespace Lorvolin
{
	public class GachaProcessor
	{
		/// <summary>
		/// ガチャ抽選
		/// </summary>
		/// <returns>ガチャ結果</returns>
		public static GachaResult DoGacha()
		{
			// ID3のキャラを未所持なら必ずそのキャラ
			if (!GameManager.Instance.BattleCharaOwnList.Any(x => x.Id == 3))
			{
				// While battle character 3 is absent from BattleCharaOwnList, every call returns
				// it without drawing; once the caller adds it, the weighted draw applies.
				return new GachaResult()
				{
					CharaType = CharaType.BattleChara,
					CharaId = 3,
					IsOwned = false,
					BeforeLimitBreakCount = 0,
				};
			}

			var validList = GetValidCharaList();
			int totalWeight = validList.Select(x => x.Weight).Sum();
			// Random.Range with ints excludes the upper bound, so randomValue lies in
			// 0..totalWeight-1. Example: weights 10, 30, 60 total 100; randomValue 25 passes the
			// cumulative 10 and stops at 40, picking the second row.
			int randomValue = Random.Range(0, totalWeight);
			int currentWeight = 0;
			foreach (var gachaMaster in validList)
			{
				currentWeight += gachaMaster.Weight;
				if (randomValue < currentWeight)
				{
					int beforeLimitBreakCount = 0;
					bool isOwned = false;
					switch ((CharaType)gachaMaster.CharaType)
					{
						case CharaType.BattleChara:
							var battleOwnData = GameManager.Instance.GetBattleCharaOwnDataById(gachaMaster.CharaId);
							if (battleOwnData != null)
							{
								isOwned = true;
								beforeLimitBreakCount = battleOwnData.LimitBreakCount;
							}
							break;

						case CharaType.SupportChara:
							var supportOwnData = GameManager.Instance.GetSupportCharaOwnDataById(gachaMaster.CharaId);
							if (supportOwnData != null)
							{
								isOwned = true;
								beforeLimitBreakCount = supportOwnData.LimitBreakCount;
							}
							break;
					}

					return new GachaResult()
					{
						CharaType = (CharaType)gachaMaster.CharaType,
						CharaId = gachaMaster.CharaId,
						IsOwned = isOwned,
						BeforeLimitBreakCount = beforeLimitBreakCount,
					};
				}
			}

			// Reached only when nothing was picked, as with an empty valid list where totalWeight
			// is 0.
			return default(GachaResult);
		}

		/// <summary>
		/// 指定キャラのガチャ結果を取得
		/// </summary>
		public static GachaResult GetGachaResultByCharaInfo(int charaId, CharaType charaType)
		{
			int beforeLimitBreakCount = 0;
			bool isOwned = false;
			switch (charaType)
			{
				case CharaType.BattleChara:
					var battleOwnData = GameManager.Instance.GetBattleCharaOwnDataById(charaId);
					if (battleOwnData != null)
					{
						isOwned = true;
						beforeLimitBreakCount = battleOwnData.LimitBreakCount;
					}
					break;

				case CharaType.SupportChara:
					var supportOwnData = GameManager.Instance.GetSupportCharaOwnDataById(charaId);
					if (supportOwnData != null)
					{
						isOwned = true;
						beforeLimitBreakCount = supportOwnData.LimitBreakCount;
					}
					break;
			}

			return new GachaResult()
			{
				CharaType = charaType,
				CharaId = charaId,
				IsOwned = isOwned,
				BeforeLimitBreakCount = beforeLimitBreakCount,
			};
		}

		/// <summary>
		/// 抽選対象のガチャマスタ一覧を取得
		/// </summary>
		public static List<GachaMaster.Param> GetValidCharaList()
		{
			// A row qualifies only with positive weight, when GameManager does not mark it
			// invalid, and when its AppearanceType is 1, or 2 with the character already held. Any
			// other AppearanceType is never drawn, and zero weights never enter the cumulative
			// sum.
			return MasterDataManager.Instance.GachaMaster.param.Where(x =>
				x.Weight > 0
				&& !GameManager.Instance.IsInvalidForGacha((CharaType)x.CharaType, x.CharaId)
				&& (x.AppearanceType == 1 || (x.AppearanceType == 2 && GameManager.Instance.HasChara((CharaType)x.CharaType, x.CharaId)))
			).ToList();
		}
	}
}
