/*
 * Rolls the outcome of a finished expedition for one character and place, returning a result type
 * and the items gained. The base rates are copied from one of two Define tables, chosen by whether
 * the place suits the character. Luck and the character's success and rare-rate bonuses adjust
 * them, and the rates are then rolled in order. Every place item of rarity 3 or less is eligible
 * for a fixed number of weighted picks. Extra independent rolls use a rarity cap set by the result
 * type and repeat once more for each ReviveCount.
 */
using System.Collections.Generic;
using System.Linq;
using CommonLibrary;
using Lorvolin.Master;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Lorvolin
{
    public class ExpeditionProcessor
    {
        /// <summary>
        /// 探索結果を取得
        /// </summary>
        public static ExpeditionResultData GetExpeditionResult(int expeditionPlaceId, BattleCharaData battleChara)
        {
            List<GottenItemData> gottenItemList = new List<GottenItemData>();
            ExpeditionResultType resultType = ExpeditionResultType.Normal;
            int[] rates = new int[3];

            // The own buff is added before any stat is read, so Luck and the expedition bonuses
            // below are read after that call.
            battleChara.AddOwnBuff();
            bool isAdvantage = battleChara.IsExpeditionPlaceAdvantage(expeditionPlaceId);
            if (isAdvantage)
            {
                System.Array.Copy(Define.EXPEDITION_ADV_PERCENT, rates, Define.EXPEDITION_ADV_PERCENT.Length);
                rates[0] += battleChara.Luck;
            }
            else
            {
                System.Array.Copy(Define.EXPEDITION_NORMAL_PERCENT, rates, Define.EXPEDITION_NORMAL_PERCENT.Length);
                rates[1] += battleChara.Luck;
            }
            int expeditionSuccessPercent = battleChara.GetExpeditionSuccessPercent();
            // Integer math scales both rates, truncating: a rate of 20 with a 15 percent bonus
            // becomes 20 * 115 / 100 = 23.
            rates[0] = rates[0] * (100 + expeditionSuccessPercent) / 100;
            rates[1] = rates[1] * (100 + expeditionSuccessPercent) / 100;
            rates[0] += battleChara.GetExpeditionRareRateUpPercent();

            int index = 1;
            // Each rate is rolled on its own against 0–99 in array order, and the first hit sets
            // the type to index 1, 2 or 3. If no roll hits, the type stays Normal.
            foreach (int rate in rates)
            {
                int check = Random.Range(0, 100);
                if (check < rate)
                {
                    resultType = (ExpeditionResultType)index;
                    break;
                }
                index++;
            }

            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            List<ExpeditionItemMaster.Param> list = MasterDataManager.Instance.ExpeditionItemMaster.param.Where(x => x.PlaceId == expeditionPlaceId).ToList();


            // 固定アイテム探索結果を作成
            List<ExpeditionItemMaster.Param> fixedItemMasterList = list.Where(x => MasterDataManager.Instance.GetItemMasterById(x.ItemId).Rarity <= 3).ToList();
            // This is a weighted pick. With weights 50, 30 and 20 the sum is 100, and a roll of 65
            // passes the first running total (50) and stops at the second (80 > 65). An empty list
            // adds nothing.
            int maxPercent = fixedItemMasterList.Select(x => x.Percent).Sum();
            for (int i = 0; i < Define.EXPEDITION_FIXED_ITEM_SLOT_COUNT; i++)
            {
                int check = UnityEngine.Random.Range(0, maxPercent);
                int percent = 0;
                foreach (ExpeditionItemMaster.Param expeditionItemMaster in fixedItemMasterList)
                {
                    percent += expeditionItemMaster.Percent;
                    if (percent > check)
                    {
                        ItemData data = new ItemData(expeditionItemMaster.ItemId);
                        // The quantity is MaxQuantity scaled by the item-up bonus, not random: 10
                        // with a 25 percent bonus gives 1250 / 100 = 12.
                        int quantity = expeditionItemMaster.MaxQuantity * (100 + battleChara.GetExpeditionItemUp()) / 100;
                        GottenItemData itemData = new GottenItemData()
                        {
                            ItemData = data,
                            Quantity = quantity,
                        };
                        gottenItemList.Add(itemData);
                        break;
                    }
                }
            }

            // 可変アイテム探索結果を作成
            int maxRarity = 3;
            // The result type only widens which items the variable rolls below may draw, from
            // rarity 3 up to 4 or 5.
            switch (resultType)
            {
                case ExpeditionResultType.GreatSuccess:
                    maxRarity = 5;
                    break;
                case ExpeditionResultType.Success:
                    maxRarity = 4;
                    break;
                default:
                    maxRarity = 3;
                    break;
            }

            List<ExpeditionItemMaster.Param> variableItemMasterList = list.Where(x => MasterDataManager.Instance.GetItemMasterById(x.ItemId).Rarity <= maxRarity).ToList();
            // Each pass rolls every eligible item on its own against its Percent out of 100. One
            // pass is made plus one per ReviveCount, so the same item can be added many times.
            for (int j = 0; j < 1 + battleChara.OwnData.ReviveCount; ++j)
            {
                foreach (ExpeditionItemMaster.Param expeditionItemMaster in variableItemMasterList)
                {
                    int check = Random.Range(0, 100);
                    if (check < expeditionItemMaster.Percent)
                    {
                        ItemData data = new ItemData(expeditionItemMaster.ItemId);
                        int quantity = expeditionItemMaster.MaxQuantity * (100 + battleChara.GetExpeditionItemUp()) / 100;
                        GottenItemData itemData = new GottenItemData()
                        {
                            ItemData = data,
                            Quantity = quantity,
                        };
                        gottenItemList.Add(itemData);
                    }
                }
            }



            return new ExpeditionResultData()
            {
                ResultType = resultType,
                GottenItemList = gottenItemList,
                DebugString = builder.ToString()
            };
        }
    }
}
