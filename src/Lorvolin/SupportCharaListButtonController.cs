/*
 * Runs one support character button in the list. SetUp loads the character's resources and shows
 * an unowned character as a sealed silhouette. For an owned character it wires a tap that opens
 * details and a level-up button that also repeats while held. UpdateInfo and DoLevelUp rebuild
 * SupportCharaData from the stored charaId, so each call reads the current level and exp. The exp
 * spend and level change happen in the onLevelUp callback from the list. This class checks the
 * conditions, plays the effect and sound, and is redrawn when the list's refresh calls UpdateInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine.EventSystems;
using CommonLibrary;
using Lorvolin.Master;
using Unity.Linq;

namespace Lorvolin {
    public class SupportCharaListButtonController : MonoBehaviour {

        [SerializeField] Image bgImage = null;
        [SerializeField] Image charaImage = null;
        [SerializeField] Text nameText = null;
        [SerializeField] RectTransform lvGroup = null;
        [SerializeField] Text lvText = null;
        [SerializeField] Text lvUpCostText = null;
        [SerializeField] Button button = null;
        [SerializeField] Button lvUpButton = null;
        [SerializeField] RectTransform effectHolderTr = null;

        [SerializeField] LvUPEffectController lvUpEffectPrefab = null;

        /// <summary>
        /// Set in SetUp; UpdateInfo and DoLevelUp rebuild data from it instead of keeping the
        /// object passed to SetUp.
        /// </summary>
        int charaId;

        void Start() {
            nameText.text = string.Empty;
            charaImage.sprite = null;
        }

        public void SetUp(
            SupportCharaData supportCharaData, 
            System.Action onCharaButtonClicked, 
            System.Action onLvUpButtonClicked
        ) {

            charaId = supportCharaData.Id;

            // The level group stays hidden until the resource has loaded and ownership has been
            // checked.
            lvGroup.gameObject.SetActive(false);

            ResourceLoader.LoadSupportCharaInfo(supportCharaData.Master.ResourceName, (sc) => {

                nameText.text = supportCharaData.Master.ShortName;
                charaImage.sprite = sc.CharaSprite;

                // キャラ画像のオフセットをリソースから取得する
                RectTransform charaRectTr = charaImage.GetComponent<RectTransform>();
                // Each character's sprite gets its own list offset from the loaded resource.
                charaRectTr.localPosition = sc.CharaListOffsetVec;

                // 封印
                if (!supportCharaData.IsOwned) {
                    charaImage.color = Color.black;
                    nameText.text = Define.SEALED_NAME;
                }

                // 解放されているキャラか
                if (supportCharaData.IsOwned) {
                    // キャラボタン
                    button.OnClickAsObservableWithTime().Subscribe(_ => {
                        onCharaButtonClicked();
                        SoundEffectManager.Instance.PlayOkButtonSound();
                    });

                    // レベルアップボタン
                    System.IDisposable lvupButtonLongPressDisposable = null;
                    System.IDisposable lvupButtonDownDisposable = null;

                    // Presses are limited to one per 0.25 seconds and count only when a single
                    // touch lands on an interactable button.
                    lvUpButton.OnPointerDownAsObservable()
                        .ThrottleFirst(System.TimeSpan.FromSeconds(0.25))
                        .Where(x => InputManager.IsSingleTap)
                        .Where((x) => lvUpButton.interactable)
                        .Subscribe(_ => {

                            // 通常のレベルアップ
                            DoLevelUp(onLvUpButtonClicked);

                            // Any pending hold timer and any running repeat from an earlier press
                            // are cancelled first, so at most one repeat runs at a time.
                            if (lvupButtonDownDisposable != null) {
                                lvupButtonDownDisposable.Dispose();
                                lvupButtonDownDisposable = null;
                            }

                            if (lvupButtonLongPressDisposable != null) {
                                lvupButtonLongPressDisposable.Dispose();
                                lvupButtonLongPressDisposable = null;
                            }

                            // The press position is the reference point for the 30-unit movement
                            // limit below.
                            Vector2 startPoint = InputManager.SinglePosition;

                            // 1.5秒押し続けていたら連続でレベルアップ
                            lvupButtonDownDisposable = this.DelayTime(1.5f).Subscribe(__ => {
                                // Runs every frame while the single touch lasts, levels up at most
                                // once per 0.5 seconds, and stops once the touch is 30 units or
                                // more from where it began.
                                lvupButtonLongPressDisposable = this.UpdateAsObservable()
                                    .TakeWhile(x => InputManager.IsSingleTap)
                                    .ThrottleFirst(System.TimeSpan.FromSeconds(0.5))
                                    .TakeWhile((x) => (startPoint - InputManager.SinglePosition).magnitude < 30f)
                                    .Subscribe(___ => {

                                        // レベルアップ可能ならレベルアップ
                                        if (IsLvUpValid(supportCharaData)) {
                                            DoLevelUp(onLvUpButtonClicked);
                                        }
                                        else {
                                            if (lvupButtonLongPressDisposable != null) {
                                                lvupButtonLongPressDisposable.Dispose();
                                                lvupButtonLongPressDisposable = null;
                                            }
                                        }
                                    });
                            });
                        });
                }

                // Shown only for owned characters; UpdateInfo fills it next.
                lvGroup.gameObject.SetActive(supportCharaData.IsOwned);
                UpdateInfo();

                // フェード
                Color charaSpriteColor = charaImage.color;
                charaSpriteColor.a = 0;
                charaImage.color = charaSpriteColor;

                float fadeSec = 0.4f;

                // As f goes from 0 to 1 over fadeSec, the image alpha rises with it and the
                // background blends from white to the resource color; at f 0.5 the background is
                // halfway.
                this.NumberCountAsObservable(0f, 1f, fadeSec)
                    .Subscribe(f => {
                        bgImage.color = Color.Lerp(Color.white, sc.BgColor, f);

                        charaSpriteColor.a = f;
                        charaImage.color = charaSpriteColor;
                    },
                    () => {
                        // The completion handler sets the exact end values, so the button ends at
                        // full opacity and the resource color whatever the last f was.
                        bgImage.color = sc.BgColor;

                        charaSpriteColor.a = 1f;
                        charaImage.color = charaSpriteColor;
                    });

            });
        }

        public void UpdateInfo() {

            SupportCharaData supportCharaData = new SupportCharaData(charaId);

            // Unowned characters are left unchanged, since their level group stays hidden.
            if (supportCharaData.IsOwned) {
                lvText.text = string.Format("Lv.{0}/{1}", supportCharaData.OwnData.Lv, supportCharaData.OwnData.MaxLv);

                int lvupCost = supportCharaData.GetNextLvupExpCost();
                // Interactability also filters the press stream, so a disabled button ignores
                // taps.
                lvUpButton.interactable = IsLvUpValid(supportCharaData);
                lvUpCostText.text = Define.GetBigNumberString(lvupCost);
            }

        }

        /// <summary>
        /// Level-up is allowed only when exp covers the cost and the character is below max level;
        /// a cost equal to exp passes, for example exp 500 and cost 500.
        /// </summary>
        bool IsLvUpValid(SupportCharaData supportCharaData) {

            bool isValid = true;

            int currentExp = GameManager.Instance.PlayerInfo.Exp;
            int lvupExpCost = supportCharaData.GetNextLvupExpCost();
            if (lvupExpCost > currentExp) {
                isValid = false;
            }

            if (supportCharaData.IsMaxLv) {
                isValid = false;
            }

            return isValid;
        }

        void DoLevelUp(System.Action onLevelUp) {

            SupportCharaData supportCharaData = new SupportCharaData(charaId);
           
            int currentExp = GameManager.Instance.PlayerInfo.Exp;
            int lvupExpCost = supportCharaData.GetNextLvupExpCost();
            // Same checks as IsLvUpValid, but failures are reported by popup; exp is checked
            // first, so a max-level character that is also short of exp shows the exp error.
            if (lvupExpCost > currentExp) {
                PopupManager.Instance.OKPopupController.SetUp("エラー", "経験値が足りません");
                return;
            }       

            if (supportCharaData.IsMaxLv) {
                PopupManager.Instance.OKPopupController.SetUp("レベルアップ", "最大レベルです");
                return;
            }

            // The effect is spawned before the callback, and the list's callback spends exp,
            // levels up and refreshes every support button, this one included.
            var effect = Instantiate(lvUpEffectPrefab, effectHolderTr, false);
            effect.SetUp();

            // プレイヤーのexpを消費してレベルアップ
            onLevelUp.Invoke();

            // サウンド再生
            SoundEffectManager.Instance.PlayLvupSound();
        }
    }
}
