/*
 * A singleton that holds the suppression battle currently being fought: the enemy id, its loaded
 * data and the remaining time. SetSuppressionEnemyData starts a battle and resets the timer,
 * callers tick the timer with DecreaseRestTimeSecond, GetRewardItemList rolls the drops, and
 * Release clears everything when the scene unloads.
 */
using System;
using System.Collections.Generic;
using CommonLibrary;
using Lorvolin.Master;
using MessagePack;
using UnityEngine;

namespace Lorvolin
{
    /// <summary>
    /// バトルシーンにおいて探索対象の敵ゾンビに関するデータを扱うクラス
    /// 現在攻略中の探索情報を保持
    /// </summary>
    public class SuppressionBattleModel : SingletonClass<SuppressionBattleModel>
    {      
        /// <summary>
        /// A value above 0 marks an active suppression battle; Release sets it back to 0.
        /// </summary>
        int suppressionEnemyId;

        /// <summary>現在侵攻している探索データ</summary>
        SuppressionEnemyData suppressionEnemyData;

        /// <summary>制限時間の残り秒数</summary>
        int restTime;

        /// <summary>
        /// Set to false whenever a new battle starts; this class never reads it.
        /// </summary>
        public bool IsRestTimeCountDownStopped { get; set; }

        public bool IsSuppressionBattle => suppressionEnemyId > 0;

        public SuppressionEnemyData SuppressionEnemyData => suppressionEnemyData;

        /// <summary>
        /// Returns an empty string outside a suppression battle, so the enemy data is never touched
        /// while it is null.
        /// </summary>
        public string EnemyName => IsSuppressionBattle ? suppressionEnemyData.EnemyMaster.Name : string.Empty;
        
        public int RestTime => restTime;

        /// <summary>
        /// DecreaseRestTimeSecond does not clamp the value, so it can fall below 0; this check
        /// treats 0 and any negative value as out of time.
        /// </summary>
        public bool IsWithInTimeLimit => RestTime > 0;
        
        /// <summary>
        /// 渡されたIDに対応するエネミーの探索情報を取得
        /// このクラスが保持している敵の探索情報を更新する
        /// </summary>
        /// <param name="id">SuppressionEnemyMasterId</param>
        public void SetSuppressionEnemyData(int id)
        {
            suppressionEnemyId = id;
            //SuppressionEnemyDataのコンストラクタ内でSuppressionEnemyMaster, EnemyMasterを引く
            suppressionEnemyData = new SuppressionEnemyData(id);
            // The countdown starts from the master's TimeLimit, for example 180 for a three-minute
            // battle.
            restTime = suppressionEnemyData.SuppressionEnemyMaster.TimeLimit;
            IsRestTimeCountDownStopped = false;
        }

        /// <summary>
        /// 制限時間を減らす
        /// </summary>
        public void DecreaseRestTimeSecond()
        {
            restTime--;
        }
        
        /// <summary>
        /// プレイヤーが勝ったか負けたかを渡して報酬アイテムリストを取得する
        /// </summary>
        /// <param name="beated">プレイヤーが勝ったかどうか</param>
        /// <returns>報酬アイテムの数と個数情報リスト</returns>
        public List<GottenItemData> GetRewardItemList(bool beated)
        {
            var res = new List<GottenItemData>();
            foreach (var item in SuppressionEnemyData.ItemMasterList)
            {
                var itemData = new ItemData(item.ItemId);
                
                //レア度が高いアイテムじゃなければプレイヤーが勝ったかは判定不要
                var isRare = itemData.Master.Rarity >= 4;

                // Non-rare items are always rolled. Rare items are rolled only when the player
                // won.
                if ((isRare && beated) || !isRare)
                {
                    //乱数取得
                    int num = UnityEngine.Random.Range(0,100);
                    //ドロップ判定用のパーセント（負けたら半減）
                    var percent = beated ? item.Percent : item.Percent / 2;

                    //ドロップ判定
                    if (num < percent)
                    {
                        // Example: Percent 30 after a loss becomes 15, so the drop happens when
                        // num is 0 to 14.
                        var itemCount = new GottenItemData()
                        {
                            ItemData = itemData,
                            Quantity = item.Quantity
                        };
                        res.Add(itemCount);
                    }
                }
            }
            
            return res;
        }

        /// <summary>
        /// 探索情報を解放する
        /// バトルシーンアンロード時に呼ばれる
        /// </summary>
        public void Release()
        {
            suppressionEnemyId = 0;
            suppressionEnemyData = null;
            restTime = 0;
        }
    }
}
