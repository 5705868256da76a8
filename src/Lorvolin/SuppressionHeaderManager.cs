/*
 * Provides the suppression battle header as a lazily created singleton that is loaded from
 * Resources and kept across scene loads. Initialize caches the animator that ShowOrHideMenuUI
 * uses, so it must run first; it also binds the remaining-time display and the item and escape
 * buttons. Both buttons respond only within the time limit and while the current enemy is alive.
 * Escape goes through a confirmation popup to the OnEscaped callback, item use consumes one item
 * and applies its cooldown effect, and the item button is disabled when the enemy has the
 * CantUseItem gimmick.
 */
using System;
using CommonLibrary;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 討伐戦のヘッダーマネージャクラス
/// </summary>
namespace Lorvolin
{
    public class SuppressionHeaderManager : MonoBehaviour
    {
        private static SuppressionHeaderManager instance = null;

        [SerializeField] private Text restTimeText;
        [SerializeField] private Button useItemButton;
        [SerializeField] private Button escapeButton;

        /// <summary>
        /// Invoked only after the player confirms the escape popup, and skipped when nothing is
        /// assigned.
        /// </summary>
        public Action OnEscaped;

        private Animator animator;

        public static SuppressionHeaderManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // The prefab is instantiated only on first access; later accesses return the
                    // same object.
                    var prefab = Resources.Load<SuppressionHeaderManager>("SuppressionHeaderManager");
                    instance = Instantiate(prefab);
                    // Keeps the header alive across scene loads.
                    DontDestroyOnLoad(instance);
                }
                return instance;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            animator = GetComponent<Animator>();

            // 残り時間の表示更新
            this.ObserveEveryValueChanged(x => SuppressionBattleModel.Instance.RestTime)
                .Subscribe(r =>
                {
                    // RestTime is polled every frame and only changes reach here; for example, 125
                    // seconds displays as "00:02:05".
                    restTimeText.text = TimeSpan.FromSeconds(r).ToString();
                });

            // アイテム使用ボタンイベント
            useItemButton.OnClickAsObservableWithTime(0.5f)
                .Where(x => SuppressionBattleModel.Instance.IsWithInTimeLimit && BattleModel.Instance.CurrentEnemyData.IsAlive)
                .Subscribe(_ =>
                {
                    // 効果音
                    SoundEffectManager.Instance.PlayOkButtonSound();

                    // アイテム選択ポップアップを表示
                    PopupManager.Instance.BattleItemSelectPopupController.SetUp(id =>
                    {
                        // アイテムを消費
                        GameManager.Instance.DecreaseItemQuantity(id, 1);

                        if (id == Define.SKILL_RECOVER_ITEM_ID)
                        {
                            // The full recovery item clears every cooldown, while the lesser one
                            // reduces each by a fixed amount.
                            BattleModel.Instance.SetAllCooltimeZero();
                        }
                        else if (id == Define.LOW_SKILL_RECOVER_ITEM_ID)
                        {
                            BattleModel.Instance.ReduceAllCooltime(Define.LOW_SKILL_RECOVER_REDUCE_COOLTIME);
                        }
                    });
                });

            // 離脱ボタンイベント
            escapeButton.OnClickAsObservableWithTime(0.5f)
                .Where(x => SuppressionBattleModel.Instance.IsWithInTimeLimit && BattleModel.Instance.CurrentEnemyData.IsAlive)
                .Subscribe(_ =>
                {
                    // 離脱の確認ポップアップを表示
                    PopupManager.Instance.OKCancelPopupController.SetUp("討伐戦を離脱", "離脱しますか？\n離脱すると報酬は獲得できません。", "離脱", "やめる", () =>
                    {
                        if (OnEscaped != null) { OnEscaped(); }
                    }, true);
                });

            // ギミック処理
            if (SingletonClass<SuppressionBattleModel>.Instance.SuppressionEnemyData.HasCantUseItemGimmick)
            {
                useItemButton.interactable = false;
            }
        }

        /// <summary>
        /// メニューUIを出し入れする
        /// </summary>
        public void ShowOrHideMenuUI(bool isShow)
        {
            string animationName = isShow ? "Show" : "Hide";
            // Restarts the Show or Hide state from its beginning on layer 0.
            animator.Play(animationName, 0, 0f);
        }
    }
}
