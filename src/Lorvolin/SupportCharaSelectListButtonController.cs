/*
 * Builds one entry in a support character selection list. It loads the character's info, fills in
 * the name, level, up to two support effects and the portrait, and marks the battle character it
 * currently attends. It then fades the entry in. SetUp stores the character data and does the rest
 * in the load callback. UpdateInfo can be called later to refresh only the attending marker from
 * GameManager's current assignment.
 */
using System;
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;

namespace Lorvolin
{
    public class SupportCharaSelectListButtonController: MonoBehaviour
    {
        [SerializeField]
        private Image bgImage;

        [SerializeField]
        private Text charaNameText;

        [SerializeField]
        private Text charaLvText;

        [SerializeField]
        private Text supportEffect1Text;

        [SerializeField]
        private Text supportEffect2Text;

        [SerializeField]
        private Image charaImage;

        [SerializeField]
        private RectTransform attendBattleCharaTr;

        [SerializeField]
        private Image attendBattleCharaImage;

        [SerializeField]
        private Button button;

        private SupportCharaData supportCharaData;

        public void SetUp(int battleCharaId, SupportCharaData supportCharaData, Action onButtonClicked)
        {
            // supportCharaData is set before the load, so UpdateInfo may run while it is still
            // loading; the other fields are set only inside the callback.
            this.supportCharaData = supportCharaData;
            ResourceLoader.LoadSupportCharaInfo(supportCharaData.Master.ResourceName, (SupportCharaInfoScriptableObject sc) =>
            {
                this.charaNameText.text = this.supportCharaData.Master.ShortName;
                // Shows current and maximum level; for example, level 12 of 50 appears as
                // "Lv.12/50".
                this.charaLvText.text = $"Lv.{this.supportCharaData.OwnData.Lv}/{this.supportCharaData.OwnData.MaxLv}";
                // Index 0 is read without a length check, so the usable effect array needs at
                // least one entry. With only one entry, the second slot shows placeholder text.
                this.supportEffect1Text.text = this.supportCharaData.UsableSupportEffectArray[0];
                this.supportEffect2Text.text = this.supportCharaData.UsableSupportEffectArray.Length >= 2 ? this.supportCharaData.UsableSupportEffectArray[1] : "-未開放-";

                this.charaImage.sprite = sc.CharaSprite;
                RectTransform charaImageTr = this.charaImage.GetComponent<RectTransform>();
                // The portrait position comes from a per-character offset in the loaded info
                // rather than from the prefab layout.
                charaImageTr.localPosition = sc.SelectSupportCharaListOffsetVec;

                int attendingBattleCharaId = GameManager.Instance.GetAttendingBattleCharaIdBySupportCharaId(this.supportCharaData.Master.Id);
                // An id of 0 or less means the support character attends no battle character, and
                // the marker is hidden.
                bool isAttending = attendingBattleCharaId > 0;
                if (isAttending)
                {
                    BattleCharaMaster.Param attendingBattleCharaMaster = MasterDataManager.Instance.GetBattleCharaMasterById(attendingBattleCharaId);
                    // The attending character's icon is loaded by a nested call that runs within
                    // the outer info load's callback.
                    ResourceLoader.LoadBattleCharaImageInfo(attendingBattleCharaMaster.ResourceName, (BattleCharaImageScriptableObject i) =>
                    {
                        this.attendBattleCharaImage.sprite = i.IconSprite;
                    });
                }
                else
                {
                    this.attendBattleCharaTr.gameObject.SetActive(false);
                }

                this.button.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
                {
                    onButtonClicked.Invoke();
                    SoundEffectManager.Instance.PlayOkButtonSound();
                });

                // The portrait starts fully transparent so that the fade below can bring it in.
                Color charaSpriteColor = this.charaImage.color;
                charaSpriteColor.a = 0.0f;
                this.charaImage.color = charaSpriteColor;
                
                float seconds = 0.4f;
                // Over 0.4 seconds f rises from 0 to 1. The background blends from white to the
                // character's BgColor, and the portrait's alpha follows f, so at f = 0.5 both are
                // halfway. The completion handler then sets the end values directly, so the final
                // look does not depend on the last f emitted.
                this.NumberCountAsObservable(0.0f, 1.0f, seconds, true)
                    .Subscribe(
                        f =>
                        {
                            this.bgImage.color = Color.Lerp(Color.white, sc.BgColor, f);
                            charaSpriteColor.a = f;
                            this.charaImage.color = charaSpriteColor;
                        },
                        () =>
                        {
                            this.bgImage.color = sc.BgColor;
                            charaSpriteColor.a = 1.0f;
                            this.charaImage.color = charaSpriteColor;
                        }
                    );
            });
        }

        public void UpdateInfo()
        {
            int attendingBattleCharaId = GameManager.Instance.GetAttendingBattleCharaIdBySupportCharaId(this.supportCharaData.Master.Id);
            bool isAttending = attendingBattleCharaId > 0;
            // Unlike SetUp, this sets the marker's active state both ways, so a marker hidden
            // earlier reappears once the character attends a battle character.
            this.attendBattleCharaTr.gameObject.SetActive(isAttending);
            if (isAttending)
            {
                BattleCharaMaster.Param battleCharaMaster = MasterDataManager.Instance.GetBattleCharaMasterById(attendingBattleCharaId);
                ResourceLoader.LoadBattleCharaImageInfo(battleCharaMaster.ResourceName, (BattleCharaImageScriptableObject i) =>
                {
                    this.attendBattleCharaImage.sprite = i.IconSprite;
                });
            }
        }
    }
}
