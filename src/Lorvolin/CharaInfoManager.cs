/*
 * Drives a character-detail menu that shows one owned battle or support character at a time and
 * runs the upgrade actions for it. The character type and id come from the shared CharaMenuModel
 * singleton, and the owned lists and item stock come from GameManager. Start waits for
 * GameManager's InitializedEvent, and Initialize then wires every button. Each upgrade handler
 * shows a confirmation popup, and its callback removes items, raises a level on the owned data,
 * refreshes the UI from a freshly built data object and spawns an effect under effectHolderTr.
 * SetChara loads the selected character's resources and hands them to SetBattleChara or
 * SetSupportChara, which swap the 3D model, image and info panel. Dragging on the object swings an
 * aim point on a circle, and the battle model turns to face it each frame.
 */
using CommonLibrary;
using System.Linq;
using Unity.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Lorvolin;
using Lorvolin.Master;
using UniRx;
using UniRx.Triggers;

namespace Lorvolin
{
    public class CharaInfoManager : MenuManagerBase
    {
        /// <summary>
        /// Parent of the spawned 3D battle model; its children are destroyed whenever the shown
        /// character changes, and it is turned every LateUpdate to look at charaAimTr.
        /// </summary>
        [SerializeField] private Transform characterHolderTr;
        /// <summary>
        /// Point the model holder looks at; it eases toward charaAimFollowTr each frame instead of
        /// jumping.
        /// </summary>
        [SerializeField] private Transform charaAimTr;
        /// <summary>
        /// Target that OnPressed places on a circle of radius charaAimRadius around the local
        /// origin, at angle charaAngle.
        /// </summary>
        [SerializeField] private Transform charaAimFollowTr;
        [SerializeField] private RawImage charaImage;                               //キャラの画像（絵か立ち絵）
        [SerializeField] private BattleCharaInfoUIController battleCharaUI;         //バトルキャラ情報
        [SerializeField] private SupportCharaInfoUIController supportCharaUI;       //サポートキャラ情報
        [SerializeField] private Button battleCharaButton;             //バトルキャラボタン
        [SerializeField] private Button supportCharaButton;            //サポートキャラボタン
        [SerializeField] private Button charaIllustButton;            //キャラ絵ボタン
        [SerializeField] private Button switchInfoButton;              //情報表示切り替えボタン
        [SerializeField] private Button releaseSealButton;             //封印解除ボタン
        [SerializeField] private Button belongingsPowerUpButton;       //所持品強化ボタン
        [SerializeField] private Button protectionJewelButton;         //守護宝珠ボタン
        [SerializeField] private Button battleCharaReviveButton;       //バトルキャラ転生ボタン
        [SerializeField] private Button awakeningButton;               //サポートキャラ覚醒ボタン
        [SerializeField] private Button evolutionButton;               //サポートキャラ進化ボタン
        [SerializeField] private Button backButton;                    //戻るボタン
        [SerializeField] private Button leftButton;                    //左ボタン
        [SerializeField] private Button rightButton;                   //右ボタン
        [SerializeField] private ReleaseSealEffectController releaseSealEffectPrefab;       //封印解除エフェクトプレハブ
        [SerializeField] private BelongingsLvUPEffectController belongingsLvUPEffectPrefab; //所持品レベルアップエフェクトプレハブ
        [SerializeField] private AwakeningEffectController awakeningEffectPrefab;           //覚醒エフェクトプレハブ
        [SerializeField] private ReviveEffectController reviveEffectPrefab;                 //転生エフェクトプレハブ
        [SerializeField] private ProtectionJewelEffectController protectionJewelEffectPrefab;//守護宝珠エフェクトプレハブ
        [SerializeField] private EvolutionEffectController evolutionEffectPrefab;           //進化エフェクトプレハブ
        [SerializeField] private RectTransform effectHolderTr;                              //エフェクトの親
        /// <summary>
        /// Anchored x given to the illustration button in SetChara while a battle character is
        /// shown.
        /// </summary>
        private readonly int charaIllustButtonXPosForBattleChara = 225;
        /// <summary>
        /// Never assigned, so it keeps the int default of 0, and the illustration button moves to x
        /// 0 for support characters.
        /// </summary>
        private readonly int charaIllustButtonXPosForSupportChara;

        /// <summary>
        /// Radius of the circle in OnPressed; with the default 3 and the starting angle of 90
        /// degrees, the aim target sits at (0, 0, 3).
        /// </summary>
        [SerializeField] private float charaAimRadius = 3;
        /// <summary>
        /// Angle in degrees along the aim circle, changed by horizontal drag; it is not reset when
        /// another character is selected.
        /// </summary>
        private float charaAngle = 90;
        /// <summary>
        /// Position of the shown character in whichever owned list matches SelectingCharaType; left
        /// and right buttons wrap it and read the id from it.
        /// </summary>
        int currentIndex = 0;

        Transform playerTr;


        /// <summary>
        /// Cached in Initialize and used by SetChara's load callbacks to place the image, so
        /// SetChara must not run before Initialize.
        /// </summary>
        RectTransform charaImageTr;

        ObservableEventTrigger trigger;
        /// <summary>
        /// Creates the pointer-event component the first time it is read and returns the same one
        /// afterwards, so only one is added.
        /// </summary>
        private ObservableEventTrigger Trigger
        {
            get
            {
                if (trigger == null)
                {
                    trigger = this.gameObject.AddComponent<ObservableEventTrigger>();
                }
                return trigger;
            }
        }

        private void Start()
        {
            // When no CharaMenuModel exists yet, one is created with battle character id 1
            // selected, so the later reads of SelectingCharaType and SelectingCharaId have a
            // value.
            if (SingletonMonoBehaviour<CharaMenuModel>.Instance == null)
            {
                SingletonMonoBehaviour<CharaMenuModel>.CreateInstance();
                SingletonMonoBehaviour<CharaMenuModel>.Instance.SetSelectingCharaTypeAndId(CharaType.BattleChara, 1);
            }

            // Setup that reads the owned character lists is deferred until GameManager reports it
            // is initialized.
            GameManager.Instance.InitializedEvent += Initialize;

            // Both info panels start hidden; SetBattleChara or SetSupportChara turns on the one
            // that fits the loaded character.
            battleCharaUI.gameObject.SetActive(false);
            supportCharaUI.gameObject.SetActive(false);
        }


        /// <summary>
        /// Converts the selected id back into a list position, then shows that character and
        /// subscribes every button and the drag handlers. It is meant to run once, because each
        /// call adds a new set of subscriptions.
        /// </summary>
        private void Initialize()
        {
            //GameManagerが初期化された後に選択キャラIdからindexを逆算（そのままSelectingCharaIdだとバグった）
            switch (SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaType)
            {
                case CharaType.BattleChara:
                    // Finds the owned entry with the selected id and stores its position. For
                    // example, with owned ids [5, 2, 9] and id 9 selected, currentIndex becomes 2.
                    int charaId = SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaId;
                    BattleCharaOwnData battleCharaOwnData = GameManager.Instance.BattleCharaOwnList.FirstOrDefault(x => x.Id == charaId);
                    currentIndex = GameManager.Instance.BattleCharaOwnList.IndexOf(battleCharaOwnData);
                    break;

                case CharaType.SupportChara:
                    charaId = SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaId;
                    SupportCharaOwnData supportCharaOwnData = GameManager.Instance.SupportCharaOwnList.FirstOrDefault(x => x.Id == charaId);
                    currentIndex = GameManager.Instance.SupportCharaOwnList.IndexOf(supportCharaOwnData);
                    break;
            }


            charaImageTr = charaImage.GetComponent<RectTransform>();

            // Clears any model and texture before the first SetChara loads the selected character.
            ClearChara();
            SetChara();


            //戻るボタン
            backButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // Unloads this menu's scene and then invokes the model's close event so whoever
                // opened the menu can react.
                SceneManager.UnloadSceneAsync(Define.SCENE_NAME_CHARAINFO);
                SingletonMonoBehaviour<CharaMenuModel>.Instance.OnCharaInfoClosed.Invoke();
                SoundEffectManager.Instance.PlayCancelButtonSound();
            });

            //バトルキャラボタン
            battleCharaButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // Jumps to the first owned battle character. This reads element 0 directly, so it
                // relies on at least one battle character being owned.
                currentIndex = 0;
                int id = GameManager.Instance.BattleCharaOwnList[0].Id;
                SingletonMonoBehaviour<CharaMenuModel>.Instance.SetSelectingCharaTypeAndId(CharaType.BattleChara, id);
                // This half-transparent color is overwritten at once when SetChara sets alpha to
                // 0, and SetBattleChara then fades alpha up to 0.5.
                charaImage.color = new Color(1, 1, 1, 0.5f);
                SetChara();
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
            //サポートキャラボタン
            supportCharaButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // The switch to support characters happens only when at least one is owned;
                // otherwise only the button sound plays and the current character stays.
                if (GameManager.Instance.SupportCharaOwnList.Count > 0)
                {
                    currentIndex = 0;
                    int id = GameManager.Instance.SupportCharaOwnList[0].Id;
                    SingletonMonoBehaviour<CharaMenuModel>.Instance.SetSelectingCharaTypeAndId(CharaType.SupportChara, id);
                    charaImage.color = Color.white;
                    SetChara();
                }
                SoundEffectManager.Instance.PlayOkButtonSound();

            });
            //キャラ絵ボタン
            charaIllustButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // The illustration popup gets the type and id from the model, so it shows whatever
                // character is selected at the moment of the click.
                PopupManager.Instance.CharaIllustPopupController.SetUp(
                    SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaType,
                    SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaId);
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
            //左ボタン
            leftButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // Steps back and wraps to the end of the list that matches the current type. For
                // example, with 3 owned and currentIndex 0, it becomes -1 and then 2.
                currentIndex--;

                switch (SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaType)
                {
                    case CharaType.BattleChara:
                        if (currentIndex < 0)
                        {
                            currentIndex = GameManager.Instance.BattleCharaOwnList.Count - 1;
                        }
                        // Only the id is written here; the type stays as before, so SetChara
                        // reloads a character of the same kind.
                        SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaId = GameManager.Instance.BattleCharaOwnList[currentIndex].Id;
                        break;
                    case CharaType.SupportChara:
                        if (currentIndex < 0)
                        {
                            currentIndex = GameManager.Instance.SupportCharaOwnList.Count - 1;
                        }
                        SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaId = GameManager.Instance.SupportCharaOwnList[currentIndex].Id;
                        break;
                }
                SetChara();
                SoundEffectManager.Instance.PlayOkButtonSound();
            });
            //右ボタン
            rightButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                // Steps forward and wraps to the start. For example, with 3 owned and currentIndex
                // 2, it becomes 3, which is not less than Count, so it resets to 0.
                currentIndex++;

                switch (SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaType)
                {
                    case CharaType.BattleChara:
                        if (currentIndex >= GameManager.Instance.BattleCharaOwnList.Count)
                        {
                            currentIndex = 0;
                        }
                        SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaId = GameManager.Instance.BattleCharaOwnList[currentIndex].Id;
                        break;
                    case CharaType.SupportChara:
                        if (currentIndex >= GameManager.Instance.SupportCharaOwnList.Count)
                        {
                            currentIndex = 0;
                        }
                        SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaId = GameManager.Instance.SupportCharaOwnList[currentIndex].Id;
                        break;
                }
                SetChara();
                SoundEffectManager.Instance.PlayOkButtonSound();
            });

            //情報切り替えボタン
            switchInfoButton.OnClickAsObservableWithTime(0.1f).Subscribe(_ =>
            {
                // Only the battle character panel is switched, whichever panel is currently
                // visible.
                battleCharaUI.SwitchDisplayInfo();
                SoundEffectManager.Instance.PlayOkButtonSound();

            });

            //封印解除ボタン
            releaseSealButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                SoundEffectManager.Instance.PlayOkButtonSound();
                // The id is read at click time and captured by the confirm callback, so the
                // upgrade applies to the character selected when the button was pressed.
                int charaId = SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaId;
                BattleCharaData battleCharaData = new BattleCharaData(charaId);

                // Checks the level limit on a snapshot of the current data and shows a notice
                // instead of the confirmation when the limit is reached.
                if (battleCharaData.IsMaxReleaseSealLv)
                {
                    PopupManager.Instance.OKPopupController.SetUp("封印解除", "最大レベルです");
                }
                else
                {
                    //ポップアップ出す
                    PopupManager.Instance.ReleaseSealConfirmPopupController.SetUp(battleCharaData, () =>
                    {
                        //アイテムを減らす
                        int requiredReleaseSealItemCount = battleCharaData.GetNextReleaseSealItemQuantity();
                        // The item count comes from the snapshot taken before the level rises, so
                        // the cost charged is the one for the next level shown in the popup. This
                        // must run before IncreaseReleaseSealCount.
                        GameManager.Instance.DecreaseItemQuantity(battleCharaData.Master.ReleaseSealItemId, requiredReleaseSealItemCount);
                        //封印レベルをアップする
                        BattleCharaOwnData battleCharaOwnData = GameManager.Instance.GetBattleCharaOwnDataById(charaId);
                        // Changes the stored owned data through GameManager; the snapshot in
                        // battleCharaData stays at the old level.
                        battleCharaOwnData.IncreaseReleaseSealCount();
                        //キャラデータをアップデートする
                        battleCharaUI.UpdateInfo(new BattleCharaData(charaId));
                        //効果のエフェクト
                        ReleaseSealEffectController effectController = Instantiate(releaseSealEffectPrefab, effectHolderTr, false);
                        effectController.SetUp();
                        //アチーブメント判定
                        AchievementManager.Instance.CheckReleaseSeal();
                        SoundEffectManager.Instance.PlayReleaseSealSound();
                    });
                }
            });

            //所持品強化ボタン
            belongingsPowerUpButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                SoundEffectManager.Instance.PlayOkButtonSound();
                int charaId = SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaId;
                BattleCharaData battleCharaData = new BattleCharaData(charaId);

                if (battleCharaData.IsMaxBelongingsLv)
                {
                    PopupManager.Instance.OKPopupController.SetUp("所持品強化", "最大レベルです");
                }
                else
                {
                    //ポップアップ出す
                    PopupManager.Instance.BelongingsLvUpConfirmPopupController.SetUp(battleCharaData, () =>
                   {
                       //所持品アイテムを減らす
                       int requiredQuantity = battleCharaData.GetNextBelongingsLvUpQuantity();
                       // Items are consumed from the stock whose id is the character's belongings
                       // id. The cost again comes from the pre-upgrade snapshot.
                       GameManager.Instance.DecreaseItemQuantity(battleCharaData.Master.BelongingsId, requiredQuantity);
                       //所持品レベルをアップする
                       BattleCharaOwnData battleCharaOwnData = GameManager.Instance.GetBattleCharaOwnDataById(charaId);
                       battleCharaOwnData.IncreaseBelongingsLv();
                       //キャラデータをアップデートする
                       battleCharaUI.UpdateInfo(new BattleCharaData(charaId));
                       //アチーブメント判定
                       AchievementManager.Instance.CheckBelongingsLvUp();
                       //効果のエフェクト
                       ItemMaster.Param itemMasterParam = MasterDataManager.Instance.GetItemMasterById(battleCharaData.Master.BelongingsId);
                       // The effect needs the item's icon, so it is spawned inside the item-info
                       // load callback, and the level-up sound plays only when that load
                       // completes.
                       ResourceLoader.LoadItemInfo(itemMasterParam.ResourceName, (itemInfo) =>
                        {
                            BelongingsLvUPEffectController effectController = Instantiate(belongingsLvUPEffectPrefab, effectHolderTr, false);
                            effectController.SetUp(itemInfo.IconSprite);
                            SoundEffectManager.Instance.PlayBelongingsLvupSound();
                        });
                   });
                }
            });

            //守護宝珠ボタン
            protectionJewelButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                SoundEffectManager.Instance.PlayOkButtonSound();
                int charaId = SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaId;
                BattleCharaData battleCharaData = new BattleCharaData(charaId);

                //ポップアップ出す
                PopupManager.Instance.ProtectionJewelConfirmPopupController.SetUp(battleCharaData, () =>
                {
                    //アイテムを減らす
                    var itemList = battleCharaData.GetNextLvProtectionJewelItemList();
                    foreach (var itemData in itemList)
                    {
                        GameManager.Instance.DecreaseItemQuantity(itemData.ItemData.Master.Id, itemData.RequiredQuantity);
                    }
                    //守護宝珠レベルをアップする
                    BattleCharaOwnData battleCharaOwnData = GameManager.Instance.GetBattleCharaOwnDataById(charaId);
                    battleCharaOwnData.IncreaseProtectionLv();
                    //キャラデータをアップデートする
                    battleCharaUI.UpdateInfo(new BattleCharaData(charaId));
                    //効果のエフェクト
                    ProtectionJewelEffectController effectController = Instantiate(protectionJewelEffectPrefab, effectHolderTr, false);
                    effectController.SetUp();
                });


            });

            //バトルキャラ転生ボタン
            battleCharaReviveButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                SoundEffectManager.Instance.PlayOkButtonSound();
                int charaId = SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaId;
                BattleCharaData battleCharaData = new BattleCharaData(charaId);

                //転生最大回数の場合は何もしない
                if (battleCharaData.IsMaxReviveCount)
                {
                    PopupManager.Instance.OKPopupController.SetUp("転生", "転生最大回数に達しています");
                }
                else
                {
                    //ポップアップ出す
                    PopupManager.Instance.ReviveConfirmPopupController.SetUp(battleCharaData, () =>
                    {
                        //アイテムを減らす
                        GameManager.Instance.DecreaseItemQuantity(Define.REVIVE_ITEM_ID, 1);
                        GameManager.Instance.DecreaseItemQuantity(battleCharaData.Master.ReleaseSealItemId, Define.REVIVE_RELEASESEAL_ITEM_COUNT);
                        //転生をひとつ増やす
                        BattleCharaOwnData battleCharaOwnData = GameManager.Instance.GetBattleCharaOwnDataById(charaId);
                        battleCharaOwnData.IncreaseReviveCount();
                        //キャラデータをアップデートする
                        battleCharaUI.UpdateInfo(new BattleCharaData(charaId));
                        //効果のエフェクト
                        ReviveEffectController effectController = Instantiate(reviveEffectPrefab, effectHolderTr, false);
                        effectController.SetUp();
                    });
                }
            });

            //サポートキャラ覚醒ボタン
            awakeningButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                SoundEffectManager.Instance.PlayOkButtonSound();
                int charaId = SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaId;
                SupportCharaData supportCharaData = new SupportCharaData(charaId);

                //覚醒済みの場合、何もしない
                if (supportCharaData.OwnData.IsSecondEffectOpen)
                {
                    PopupManager.Instance.OKPopupController.SetUp("覚醒", "覚醒済みです");
                }
                else
                {
                    //ポップアップ出す
                    PopupManager.Instance.AwakeningConfirmPopupController.SetUp(supportCharaData, () =>
                    {
                        //アイテムを減らす
                        int quantity = supportCharaData.Master.AwakeningItemQuantity;
                        GameManager.Instance.DecreaseItemQuantity(supportCharaData.Master.AwakeningItemId, quantity);

                        //覚醒効果解除する
                        SupportCharaOwnData supportCharaOwnData = GameManager.Instance.GetSupportCharaOwnDataById(charaId);
                        // Opens the second effect on the stored owned data; the panel is then
                        // refreshed from a new SupportCharaData built after this change.
                        supportCharaOwnData.ReleaseSecondEffect();

                        //キャラデータをアップデートする
                        supportCharaUI.UpdateInfo(new SupportCharaData(charaId));
                        //効果のエフェクト
                        AwakeningEffectController effectController = Instantiate(awakeningEffectPrefab, effectHolderTr, false);
                        // The effect shows SecondBuff from the snapshot taken at click time.
                        effectController.SetUp(supportCharaData.SecondBuff);
                        //アチーブメント判定
                        AchievementManager.Instance.CheckAwakening();
                        SoundEffectManager.Instance.PlayReleaseSealSound();
                    });
                }

            });

            //サポートキャラ進化ボタン
            evolutionButton.OnClickAsObservableWithTime(0.5f).Subscribe(_ =>
            {
                SoundEffectManager.Instance.PlayOkButtonSound();
                int supportCharaId = SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaId;
                SupportCharaData supportCharaData = new SupportCharaData(supportCharaId);

                //進化済みの場合、何もしない
                if (supportCharaData.IsEvolved)
                {
                    PopupManager.Instance.OKPopupController.SetUp("進化", "進化済みです");
                }
                else
                {
                    //ポップアップ出す
                    PopupManager.Instance.EvolutionConfirmPopupController.SetUp(supportCharaData, () =>
                    {
                        // The target battle character comes from the support master. Its own
                        // master supplies which seal-release item is charged, so the cost depends
                        // on the result rather than the source.
                        int battleCharaId = supportCharaData.Master.EvolveToCharaId;
                        int evolutionItemId = Define.EVOLUTION_ITEM_ID;
                        int evolutionItemCount = Define.EVOLUTION_REQUIRED_ITEM_COUNT;
                        int releaseSealItemId = new BattleCharaData(battleCharaId).Master.ReleaseSealItemId;
                        int releaseSealItemCount = Define.EVOLUTION_RELEASESEAL_ITEM_COUNT;

                        //アイテムを減らす
                        GameManager.Instance.DecreaseItemQuantity(evolutionItemId, evolutionItemCount);
                        GameManager.Instance.DecreaseItemQuantity(releaseSealItemId, releaseSealItemCount);
                        //サポートキャラを進化消費扱いにする
                        SupportCharaOwnData supportCharaOwnData = GameManager.Instance.GetSupportCharaOwnDataById(supportCharaId);
                        // The support character is marked as evolved and the battle character is
                        // added to the owned list before the effect plays.
                        supportCharaOwnData.SetEvolved();
                        //バトルキャラを入手
                        GameManager.Instance.AddBattleCharaOwnData(battleCharaId);

                        //効果のエフェクト
                        EvolutionEffectController effectController = Instantiate(evolutionEffectPrefab, effectHolderTr, false);
                        // After the effect finishes, the view switches to the new battle
                        // character. currentIndex is taken from the owned list only after
                        // AddBattleCharaOwnData has added the entry, so the left and right buttons
                        // continue from its real position.
                        effectController.SetUp(() =>
                        {
                            //操作キャラを変更してリロード
                            SingletonMonoBehaviour<CharaMenuModel>.Instance.SetSelectingCharaTypeAndId(CharaType.BattleChara, battleCharaId);
                            SetChara();
                            currentIndex = GameManager.Instance.BattleCharaOwnList.IndexOf(GameManager.Instance.GetBattleCharaOwnDataById(battleCharaId));
                        });
                    });
                }
            });

            //キャラクターのVector
            this.Trigger.OnPointerDownAsObservable().Subscribe(pointerEventData => OnPressed());
            // Each frame the aim point moves 30% of the remaining gap toward its target. For
            // example, a gap of 1 becomes 0.7 and then 0.49, so the turn eases out, and the filter
            // stops the work once both positions are equal.
            this.UpdateAsObservable().Where(x => charaAimTr.localPosition != charaAimFollowTr.localPosition).Subscribe(_ =>
            {
                charaAimTr.localPosition = Vector3.Lerp(charaAimTr.localPosition, charaAimFollowTr.localPosition, 0.3f);
            });
            this.LateUpdateAsObservable().Subscribe(_ =>
            {
                // Runs in LateUpdate so the holder faces the aim point as it was moved during this
                // frame's Update.
                characterHolderTr.LookAt(charaAimTr);
            });
        }


        /// <summary>
        /// Reads the selection from the model and hides the image by setting alpha to 0. It starts
        /// loading the character's resource; the load callback positions the image and calls
        /// SetBattleChara or SetSupportChara, which fade it back in. The illustration button's x is
        /// set straight away, without waiting for the load.
        /// </summary>
        private void SetChara()
        {
            CharaType selectingCharaType = SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaType;
            int selectingCharaId = SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaId;

            // Color is a struct, so it is copied, changed and assigned back; changing
            // charaImage.color.a in place would not compile.
            Color charaSpriteColor = charaImage.color;
            charaSpriteColor.a = 0;
            charaImage.color = charaSpriteColor;


            RectTransform charaIllustTr = charaIllustButton.GetComponent<RectTransform>();
            Vector2 charaIllustNextPos = charaIllustTr.anchoredPosition;
            switch (selectingCharaType)
            {
                case CharaType.BattleChara:

                    BattleCharaMaster.Param param = MasterDataManager.Instance.GetBattleCharaMasterById(selectingCharaId);
                    ResourceLoader.LoadBattleCharaController(param.ResourceName, pc =>
                    {
                        // A battle image is placed at a base of (-110, 0) plus the per-character
                        // offset. For example, an offset of (20, -30) gives (-90, -30).
                        charaImageTr.anchoredPosition = new Vector2(-110, 0) + pc.BattleCharaInfo.BattleCharaImageInfo.CharaInfoOffsetVec;

                        SetBattleChara(selectingCharaId, pc);
                    });
                    charaIllustNextPos.x = charaIllustButtonXPosForBattleChara;
                    break;

                case CharaType.SupportChara:
                    SupportCharaMaster.Param supportCharaparam = MasterDataManager.Instance.GetSupportCharaMasterById(selectingCharaId);
                    ResourceLoader.LoadSupportCharaInfo(supportCharaparam.ResourceName, s =>
                        {
                            // Support images use their offset alone, with no base shift.
                            charaImageTr.anchoredPosition = s.CharaInfoOffsetVec;

                            SetSupportChara(selectingCharaId, s);
                        });
                    charaIllustNextPos.x = charaIllustButtonXPosForSupportChara;

                    break;
            }

            charaIllustTr.anchoredPosition = charaIllustNextPos;
        }

        /// <summary>
        /// Removes every spawned model and drops the image texture, so nothing from a previous
        /// character stays on screen.
        /// </summary>
        private void ClearChara()
        {
            //all child gameObjects destroy:
            characterHolderTr.gameObject.Children().Destroy();
            charaImage.texture = null;
        }


        /// <summary>
        /// Replaces the shown model with a new copy of the loaded prefab, builds the image and
        /// panel from the battle data, and fades the image to half alpha.
        /// </summary>
        private void SetBattleChara(int charaId, BattleCharaController battleCharaControllerPrefab)
        {
            //all child gameObjects destroy:
            characterHolderTr.gameObject.Children().Destroy();

            // The overload with position and rotation places the copy at the world origin with no
            // rotation, under characterHolderTr.
            BattleCharaController playerBattleCharaController = Instantiate(
                                        battleCharaControllerPrefab,
                                        Vector3.zero,
                                        Quaternion.identity, characterHolderTr);

            //all child gameObjects shadow off:
            playerBattleCharaController.gameObject.Descendants().OfComponent<SkinnedMeshRenderer>().ToList().ForEach(c =>
            {
                // Shadow casting is turned off on every skinned mesh of the spawned model.
                c.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            });

            playerTr = playerBattleCharaController.transform;

            // Every object of the model, root included, moves to the "CharaInfo3D" layer so only
            // cameras that render that layer show it.
            foreach (GameObject g in playerTr.gameObject.DescendantsAndSelf())
            {
                g.layer = LayerMask.NameToLayer("CharaInfo3D");
            }

            // The image shows the cut-in art from the prefab's own info, so image and model always
            // come from the same loaded resource.
            charaImage.texture = playerBattleCharaController.BattleCharaInfo.BattleCharaImageInfo.CutinSprite.texture;
            BattleCharaData battleCharaData = new BattleCharaData(charaId);

            // The battle panel is enabled before SetUp and the support panel is hidden, so only
            // one panel is visible.
            battleCharaUI.gameObject.SetActive(true);
            battleCharaUI.SetUp(battleCharaData);
            supportCharaUI.gameObject.SetActive(false);

            // Keeps the current RGB; only alpha is animated.
            Color charaSpriteColor = charaImage.color;

            float fadeTime = 0.4f;
            // Every value the counter emits is written as alpha. On completion alpha is set to
            // exactly 0.5, so a battle image ends half transparent.
            this.NumberCountAsObservable(0, 0.5f, fadeTime, true).Subscribe(f =>
            {
                charaSpriteColor.a = f;
                charaImage.color = charaSpriteColor;
            }, () =>
            {
                charaSpriteColor.a = 0.5f;
                charaImage.color = charaSpriteColor;
            });
        }

        /// <summary>
        /// Shows a support character as a flat image only. It clears any battle model, fills the
        /// panel and fades the image to full alpha.
        /// </summary>
        private void SetSupportChara(int charaId, SupportCharaInfoScriptableObject supportCharaInfo)
        {
            //all child gameObjects destroy:
            characterHolderTr.gameObject.Children().Destroy();
            charaImage.texture = supportCharaInfo.CharaSprite.texture;
            SupportCharaData supportCharaData = new SupportCharaData(charaId);

            supportCharaUI.gameObject.SetActive(true);
            supportCharaUI.SetUp(supportCharaData);
            battleCharaUI.gameObject.SetActive(false);

            //バトルキャラに進化できないものはバトルキャラ進化ボタンを封印
            evolutionButton.gameObject.SetActive(supportCharaData.IsEvolvable);

            Color charaSpriteColor = charaImage.color;

            float fadeTime = 0.4f;
            // Same fade as for battle characters, but ending at alpha 1.
            this.NumberCountAsObservable(0, 1f, fadeTime, true).Subscribe(f =>
            {
                charaSpriteColor.a = f;
                charaImage.color = charaSpriteColor;
            }, () =>
            {
                charaSpriteColor.a = 1;
                charaImage.color = charaSpriteColor;
            });
        }


        //キャラをかざした時
        private void OnPressed()
        {
            // Holds the pointer position from the previous frame, so each frame's movement is
            // measured against it.
            Vector3 previousTouchPos = Input.mousePosition;
            // Runs every frame while InputManager.IsSingleTap stays true and ends when it turns
            // false, so each press gives one short-lived subscription.
            this.UpdateAsObservable().TakeWhile(_ => InputManager.IsSingleTap)
                           .Select(_ => new Vector2(Input.mousePosition.x - previousTouchPos.x, Input.mousePosition.y - previousTouchPos.y))
                           .Subscribe(diff =>
                           {
                               // Only battle characters rotate; for support characters the drag is
                               // read but ignored.
                               if (SingletonMonoBehaviour<CharaMenuModel>.Instance.SelectingCharaType == CharaType.BattleChara)
                               {
                                   // Each horizontal pixel adds 0.25 degrees. For example, a 40 px
                                   // drag right moves the angle from 90 to 100, and with radius 3
                                   // the target becomes about (-0.52, 0, 2.95).
                                   charaAngle += diff.x * 0.25f;
                                   float newPosRad = charaAngle * Mathf.Deg2Rad;
                                   charaAimFollowTr.localPosition = new Vector3(
                                       Mathf.Cos(newPosRad) * charaAimRadius, 0, Mathf.Sin(newPosRad) * charaAimRadius);
                                   // The reference position is updated only in this branch, so
                                   // each frame adds only the movement since the last frame
                                   // instead of the total drag.
                                   previousTouchPos = Input.mousePosition;
                               }
                           }, () => { });
        }
    }
}
