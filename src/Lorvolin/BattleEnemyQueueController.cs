/*
 * Keeps a column of upcoming-enemy entries and scrolls it each time the current enemy changes.
 * Start waits for the first frame that has an enemy and no active tutorial. Initialize then builds
 * entries for the next five encounter ids and levels, stacked downward, and watches BattleModel's
 * current enemy. Each change after the first hides the top entry, shifts the rest up one row and
 * appends a new entry five steps ahead of the player's current encounter.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Lorvolin
{
    public class BattleEnemyQueueController : MonoBehaviour
    {
        private const int QueueCount = 5;
        /// <summary>
        /// Row height in anchored units: offset 1 sits at y 0 and offset 5 at y -120.
        /// </summary>
        private const int InfoHeight = 30;
        /// <summary>
        /// ObserveEveryValueChanged emits the current value as soon as it subscribes. This flag
        /// makes Slide ignore that first emission so the freshly built queue is not shifted.
        /// </summary>
        private bool isFirstSlide = true;

        [SerializeField]
        Animator animator;

        [SerializeField]
        EnemySpeciesAndElementInfoController speciesAndElementInfoPrefab;

        [SerializeField]
        RectTransform enemyInfoHolderTr;

        private List<EnemySpeciesAndElementInfoController> speciesAndElementInfoList = new List<EnemySpeciesAndElementInfoController>();

        void Start()
        {
            // 敵の表示・アニメーション.
            this.UpdateAsObservable().Where(x => SingletonClass<BattleModel>.Instance.CurrentEnemyData != null && !TutorialManager.IsValid).Take(1)
                .Subscribe(_ =>
                {
                    this.Initialize();
                });
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        public void Initialize()
        {
            animator.Play("Show");
            int enemyEncountId = GameManager.Instance.PlayerInfo.BattlingEnemyEncountId;
            var enemyLv = GameManager.Instance.PlayerInfo.EnemyLv;
            for (int offset = 1; offset <= QueueCount; offset++)
            {
                AddSpeciesAndElementInfo(enemyLv, enemyEncountId, offset);
            }

            this.ObserveEveryValueChanged(x => SingletonClass<BattleModel>.Instance.CurrentEnemyData).Subscribe(enemy =>
            {
                Slide();
            });
        }

        public void ShowOrHide(bool show)
        {
            if (!TutorialManager.IsValid)
            {
                animator.Play(show ? "Show" : "Hide", 0, 0f);
            }
        }

        private void AddSpeciesAndElementInfo(int enemyLv, int enemyEncountId, int offset)
        {
            // Both lookups add the same offset, so entry n describes the encounter n steps after
            // the one being fought, at level EnemyLv + n.
            var nextLvMaster = MasterDataManager.Instance.GetEnemyLvMasterByEnemyLv(enemyLv + offset);
            var nextEnemyEncountMaster = MasterDataManager.Instance.GetEnemyEncountMasterById(enemyEncountId + offset);
            var nextEnemy = new CurrentEnemyData(nextEnemyEncountMaster, nextLvMaster);

            var speciesAndElementInfoCon = Instantiate(speciesAndElementInfoPrefab, enemyInfoHolderTr, false);
            speciesAndElementInfoCon.SetUp(nextEnemy, nextEnemyEncountMaster.IsBoss);
            var infoTr = speciesAndElementInfoCon.GetComponent<RectTransform>();
            infoTr.anchoredPosition = new Vector2(0, -(offset - 1) * InfoHeight);
            speciesAndElementInfoList.Add(speciesAndElementInfoCon);
        }

        private void Slide()
        {
            if (isFirstSlide)
            {
                isFirstSlide = false;
                return;
            }

            // Unity's overloaded equality treats destroyed entries as null, so they are skipped
            // here and purged by RemoveAll below.
            var firstInfo = speciesAndElementInfoList.FirstOrDefault(x => x != null);
            if (firstInfo != null)
            {
                firstInfo.Hide(() =>
                {
                    foreach (var info in speciesAndElementInfoList.Where(x => x != null))
                    {
                        RectTransform infoTr = info.GetComponent<RectTransform>();
                        var y = infoTr.anchoredPosition.y;
                        // Each entry rises one row over 0.25 seconds from the y captured before
                        // the animation starts. The completion handler snaps it to exactly y + 30,
                        // so -60 becomes -30 with no leftover from the last frame.
                        infoTr.NumberCountAsObservable(0, InfoHeight, 0.25f).Subscribe(f =>
                        {
                            infoTr.anchoredPosition = new Vector2(0, y + f);
                        },
                        // OnComplete
                        () =>
                        {
                            infoTr.anchoredPosition = new Vector2(0, y + InfoHeight);
                        });
                    }
                    int enemyEncountId = GameManager.Instance.PlayerInfo.BattlingEnemyEncountId;
                    var enemyLv = GameManager.Instance.PlayerInfo.EnemyLv;
                    // The new entry goes to the bottom row at y -120 while the others move up. It
                    // uses the encounter id and level read when the hide finishes.
                    AddSpeciesAndElementInfo(enemyLv, enemyEncountId, QueueCount);
                    speciesAndElementInfoList.RemoveAll(x => x == null);
                });
            }
        }
    }
}
