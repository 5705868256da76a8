/*
 * Drives one button in the battle character list. SetUp hides the level group, sally button and
 * expedition marker, then does all remaining work inside the image-load callback: it places the
 * character art, builds two support slots, wires the sally, level-up and character buttons only
 * for owned characters, and fades the art and background in over 0.4 s. Unowned characters end as
 * a black silhouette with the sealed name and no button handlers. UpdateInfo and DoLevelUp rebuild
 * BattleCharaData from the stored charaId, so they read current values rather than the object
 * passed to SetUp. The level-up button levels once per tap and repeats every 0.5 s while held.
 */
using System;
using CommonLibrary;
using Unity.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    /// <summary>
    /// 戦闘キャラボタンの制御用クラス.
    /// </summary>
    public class BattleCharaListButtonController : MonoBehaviour
    {

        [SerializeField]
        private Image bgImage;

        [SerializeField]
        private Image charaImage;

        [SerializeField]
        private Text nameText;

        [SerializeField]
        private RectTransform lvGroup;

        [SerializeField]
        private Text lvText;

        [SerializeField]
        private Text lvUpCostText;

        [SerializeField]
        private Button button;

        [SerializeField]
        private Button sallyButton;

        [SerializeField]
        private Text sallyText;

        [SerializeField]
        private Text sallyFadeText;

        /// <summary>
        /// Plays one of the three sally state names below, chosen in UpdateInfo.
        /// </summary>
        [SerializeField]
        private Animator sallyButtonAnimator;

        [SerializeField]
        private Button lvUpButton;

        /// <summary>
        /// Shown only while the owned character is on an expedition.
        /// </summary>
        [SerializeField]
        private RectTransform onExpeditionTr;

        [SerializeField]
        private RectTransform attendedSupportCharaHolderTr;

        [SerializeField]
        private RectTransform effectHolderTr;

        [SerializeField]
        private LvUPEffectController lvUpEffectPrefab;

        [SerializeField]
        private ReleaseAttendantEffectController releaseAttendantEffectPrefab;

        [SerializeField]
        private CharaListAttendedSupportCharaController attendedSupportCharaPrefab;


        /// <summary>
        /// These names are passed to Animator.Play and have to match state names in the sally
        /// button's animator.
        /// </summary>
        private readonly string SALLYBUTTON_NORMAL_ANIMATION = "Normal";
        private readonly string SALLYBUTTON_INVALID_ANIMATION = "Invalid";
        private readonly string SALLYBUTTON_SALLYING_ANIMATION = "Sallying";

        /// <summary>
        /// The only per-character state kept; UpdateInfo and DoLevelUp build fresh BattleCharaData
        /// from it.
        /// </summary>
        private int charaId;

        /// <summary>
        /// Clears the placeholder name, level, background and art that the prefab may carry.
        /// </summary>
        void Start()
        {
            nameText.text = string.Empty;
            lvText.text = string.Empty;

            bgImage.color = Color.white;
            charaImage.sprite = null;
        }

        /// <summary>
        /// 開始時の1回だけ呼ばれる
        /// </summary>
        /// <param name="battleCharaData"></param>
        /// <param name="onCharaButtonClicked"></param>
        /// <param name="onSallyButtonClicked"></param>
        /// <param name="onLvUpButtonClicked"></param>
        public void SetUp(BattleCharaData battleCharaData, Action onCharaButtonClicked, Action onSallyButtonClicked, Action onLvUpButtonClicked)
        {
            charaId = battleCharaData.Id;

            // Hidden until the load callback knows whether the character is owned.
            lvGroup.gameObject.SetActive(false);
            sallyButton.gameObject.SetActive(false);
            onExpeditionTr.gameObject.SetActive(false);

            //!　立ち絵のロードをしている部分
            ResourceLoader.LoadBattleCharaImageInfo(battleCharaData.Master.ResourceName, imageInfo =>
            {
                nameText.text = battleCharaData.Master.ShortName;

                charaImage.sprite = imageInfo.CutinSprite;

                RectTransform imageTr = charaImage.GetComponent<RectTransform>();

                // Per-character offset and scale from the image info place the art inside the list
                // button.
                imageTr.localPosition = imageInfo.CharaListOffsetVec;
                imageTr.localScale = imageInfo.CharaListScale;

                // Support slots are built only for owned characters.
                if (battleCharaData.IsOwned)
                {

                    const int attendedCount = 2;
                    for (int i = 0; i < attendedCount; i++)
                    {
                        var slot = Instantiate(attendedSupportCharaPrefab, attendedSupportCharaHolderTr, false);

                        slot.SetUp(charaId, i, () =>
                        {
                            var effect = Instantiate(releaseAttendantEffectPrefab, effectHolderTr, false);
                            // false here, where the info panel passes true to the same effect's
                            // SetUp.
                            effect.SetUp(false);
                        });
                    }
                }

                if (battleCharaData.IsOwned == false)
                {
                    // The black tint survives the fade below, because the fade copies this colour
                    // and changes only its alpha.
                    charaImage.color = Color.black;
                    nameText.text = Define.SEALED_NAME;
                }

                sallyButton.gameObject.SetActive(battleCharaData.IsOwned);

                if (battleCharaData.IsOwned)
                {
                    sallyButton.OnClickAsObservableWithTime()
                        .Subscribe(_ =>
                        {
                            var isExpeditingChara = battleCharaData.IsOwned && battleCharaData.OwnData.IsExpediting;

                            if (isExpeditingChara)
                            {
                                PopupManager.Instance.OKPopupController.SetUp("エラー", "探索中のキャラは出撃できません");
                                return;
                            }

                            // A character already sallying may be clicked even when
                            // IsBattleCharaOccupied is true; any other character is refused with a
                            // popup.
                            var isSalliedChara = GameManager.Instance.PlayerInfo.IsSallying(battleCharaData.Id);
                            var canSallying = !GameManager.Instance.PlayerInfo.IsBattleCharaOccupied || isSalliedChara;

                            if (!canSallying)
                            {
                                PopupManager.Instance.OKPopupController.SetUp("エラー", "出撃キャラがいっぱいです");
                                return;
                            }

                            // The callback and the OK sound run only when both the expedition and
                            // roster checks pass.
                            onSallyButtonClicked();
                            SoundEffectManager.Instance.PlayOkButtonSound();
                        });

                    // This handle and the next are locals shared by the closures below: one holds
                    // the 1.5 s hold timer and this one holds the repeating stream. Each new press
                    // disposes both, so at most one hold sequence runs at a time.
                    IDisposable lvupButtonLongPressDisposable = null;

                    IDisposable lvupButtonDownDisposable = null;
                    //OnDownAsObservableを直接呼ぶとなぜか一定時間に複数回反応するのでThrottleFirst+Whereの組み合わせで制限
                    lvUpButton.OnPointerDownAsObservable()
                        //ThrottleFirstは一定時間内に発行された値の内一番最初の値を
                        //それ以外を破棄して後続の処理に送る。
                        //UniRxのリアクティブプログラミングを参照してください
                        .ThrottleFirst(TimeSpan.FromSeconds(0.25f))
                        .Where((x) => CommonLibrary.InputManager.IsSingleTap)
                        .Where(x => lvUpButton.interactable)
                        .Subscribe(_ =>
                        {
                            // The first accepted press levels up at once, before the hold timer is
                            // even started.
                            DoLevelUp(onLvUpButtonClicked);
                            if (lvupButtonDownDisposable != null)
                            {
                                lvupButtonDownDisposable.Dispose();
                                lvupButtonDownDisposable = null;
                            }
                            if (lvupButtonLongPressDisposable != null)
                            {
                                lvupButtonLongPressDisposable.Dispose();
                                lvupButtonLongPressDisposable = null;
                            }

                            // The touch position at press time is the reference for the 30-unit
                            // movement limit below.
                            Vector2 startPoint = InputManager.SinglePosition;
                            //レベルアップボタン長押し
                            //ボタンを押して1.5s経過後、押してからのスワイプ距離が30未満の間だけ
                            //0.5sごとにレベルアップを実行し、それ以外はdisposeしてストップ
                            lvupButtonDownDisposable = this.DelayTime(1.5f)
                                .Subscribe(__ =>
                                {
                                    // After 1.5 s held, levels up at most once every 0.5 s; it
                                    // stops once the finger lifts or moves 30 units or more from
                                    // where it started.
                                    lvupButtonLongPressDisposable = this.UpdateAsObservable()
                                        .TakeWhile((x) => CommonLibrary.InputManager.IsSingleTap)
                                        .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                                        .TakeWhile(x => (startPoint - InputManager.SinglePosition).magnitude < 30.0f)
                                        .Subscribe(___ =>
                                        {
                                            // This checks the battleCharaData captured when SetUp
                                            // ran, while DoLevelUp re-reads the data by charaId
                                            // and repeats its own checks.
                                            if (IsLvUpValid(battleCharaData))
                                            {
                                                DoLevelUp(onLvUpButtonClicked);
                                            }
                                            else
                                            {
                                                // When a level-up is no longer possible the
                                                // repeating stream is disposed, so holding the
                                                // button does not keep calling DoLevelUp.
                                                if (lvupButtonLongPressDisposable != null)
                                                {
                                                    lvupButtonLongPressDisposable.Dispose();
                                                    lvupButtonLongPressDisposable = null;
                                                }
                                            }
                                        });
                                });
                        });

                    // The character button is wired only for owned characters, so unowned entries
                    // do nothing on click.
                    button.OnClickAsObservableWithTime()
                        .Subscribe(_ =>
                        {
                            onCharaButtonClicked();
                            SoundEffectManager.Instance.PlayOkButtonSound();
                        });
                }

                // The level group appears only for owned characters.
                lvGroup.gameObject.SetActive(battleCharaData.IsOwned);

                // Fills the level, cost, expedition marker and sally state from fresh data before
                // the fade starts.
                UpdateInfo();

                // Alpha is set to 0 here so the art can fade in; RGB, including the black
                // silhouette, is kept.
                Color charaSpriteColor = charaImage.color;
                charaSpriteColor.a = 0f;
                charaImage.color = charaSpriteColor;

                // Fade duration in seconds, passed to NumberCountAsObservable together with the
                // range 0 to 1.
                float t = 0.4f;
                this.NumberCountAsObservable(0, 1, t)
                    .Subscribe(f =>
                    {
                        // At f = 0.5 the background is halfway between white and CutinBgColor and
                        // the art is half transparent.
                        bgImage.color = Color.Lerp(Color.white, imageInfo.CutinBgColor, f);
                        charaSpriteColor.a = f;
                        charaImage.color = charaSpriteColor;
                    }, () =>
                    {
                        // On completion the final colour and full alpha are set explicitly, so the
                        // end state does not depend on the last value f reached.
                        bgImage.color = imageInfo.CutinBgColor;
                        charaSpriteColor.a = 1;
                        charaImage.color = charaSpriteColor;
                    });
            });
        }

        /// <summary>
        /// キャラボタンの表示情報を更新する
        /// </summary>
        public void UpdateInfo()
        {
            // Rebuilt from charaId so the level and cost reflect any level-ups since SetUp.
            BattleCharaData charaData = new BattleCharaData(charaId);

            // Unowned characters keep whatever the load callback set; nothing here changes.
            if (charaData.IsOwned)
            {
                lvText.text = string.Format("Lv.{0}/{1}", charaData.OwnData.Lv, charaData.OwnData.MaxLv);

                var nextLvupExpCost = charaData.GetNextLvupExpCost();

                // Enabled only when player exp covers the next cost and the character is not at
                // max level.
                lvUpButton.interactable = IsLvUpValid(charaData);
                lvUpCostText.text = CommonLibrary.Define.GetBigNumberString(nextLvupExpCost);

                var isExpeditingChara = charaData.IsOwned && charaData.OwnData.IsExpediting;
                onExpeditionTr.gameObject.SetActive(isExpeditingChara);


                var isSalliedChara = GameManager.Instance.PlayerInfo.IsSallying(charaData.Id);
                var canSallying = !GameManager.Instance.PlayerInfo.IsBattleCharaOccupied || isSalliedChara;


                // Invalid takes priority: an expediting character shows Invalid even if it is
                // sallying.
                if (!canSallying || isExpeditingChara)
                {
                    sallyButtonAnimator.Play(SALLYBUTTON_INVALID_ANIMATION);
                }
                else
                {
                    sallyButtonAnimator.Play(isSalliedChara ? SALLYBUTTON_SALLYING_ANIMATION : SALLYBUTTON_NORMAL_ANIMATION);
                }

                // The label follows isSalliedChara alone, so a sallying character reads "出撃中" even
                // while the Invalid animation plays.
                sallyText.text = isSalliedChara ? "出撃中" : "出撃";
                sallyFadeText.text = sallyText.text;
            }
        }

        /// <summary>
        /// サポートスロット情報更新
        /// ステータス更新時に呼ばれる
        /// </summary>
        public void UpdateAttendedSupportSlot()
        {
            // Refreshes every support slot under the holder; called from outside this class when
            // status changes.
            foreach (var supportCharaSlot in attendedSupportCharaHolderTr.gameObject.Children().OfComponent<CharaListAttendedSupportCharaController>())
            {
                supportCharaSlot.UpdateInfo();
            }
        }

        /// <summary>
        /// Both checks must pass. With 100 exp and a cost of 150 the result is false; with a cost
        /// of exactly 100 it is true, because only a cost strictly above exp fails.
        /// </summary>
        private bool IsLvUpValid(BattleCharaData battleCharaData)
        {
            var isValid = true;

            int playerExp = GameManager.Instance.PlayerInfo.Exp;
            int nextLvupExpCost = battleCharaData.GetNextLvupExpCost();
            if (nextLvupExpCost > playerExp)
            {
                isValid = false;
            }

            if (battleCharaData.IsMaxLv)
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Repeats the IsLvUpValid checks but shows a popup for each failure. The exp check comes
        /// first, so a max-level character short on exp sees the exp message. The method itself
        /// changes neither exp nor level; that is left to onLevelUp.
        /// </summary>
        private void DoLevelUp(Action onLevelUp)
        {
            BattleCharaData charaData = new BattleCharaData(charaId);

            int playerExp = GameManager.Instance.PlayerInfo.Exp;
            int nextLvupExpCost = charaData.GetNextLvupExpCost();
            if (nextLvupExpCost > playerExp)
            {
                PopupManager.Instance.OKPopupController.SetUp("エラー", "経験値が足りません");
                return;
            }

            if (charaData.IsMaxLv)
            {
                PopupManager.Instance.OKPopupController.SetUp("レベルアップ", "最大レベルです");
                return;
            }

            // The effect and the sound are produced only after both checks pass.
            var effect = Instantiate(lvUpEffectPrefab, effectHolderTr, false);
            effect.SetUp();

            onLevelUp();

            SoundEffectManager.Instance.PlayLvupSound();
        }
    }
}
