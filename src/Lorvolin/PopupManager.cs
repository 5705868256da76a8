/*
 * Keeps one long-lived popup host, loaded on first use from a Resources prefab, that turns
 * serialized popup prefabs into live popups parented under popupHolderTr. Callers read one of the
 * controller properties, which instantiates a fresh copy on every read, and then set up the
 * returned popup. Open popups are tracked only as children of the holder, so HasActivePopup,
 * ClearAll and HideAll all work by walking those children. Access goes through Instance, which
 * creates the host on demand and keeps it across scene loads.
 */
using System.Linq;
using UnityEngine;
using Unity.Linq;

namespace Lorvolin
{
    public class PopupManager : MonoBehaviour
    {
        /// <summary>
        /// Backing field for Instance; Unity's overloaded null check makes a destroyed host read as
        /// null, so the next Instance call loads a new one.
        /// </summary>
        static PopupManager instance;

        /// <summary>
        /// Parent for every popup this class creates; its direct children are the whole set of
        /// popups that HasActivePopup counts and ClearAll and HideAll act on.
        /// </summary>
        [SerializeField]
        private RectTransform popupHolderTr;

        /// <summary>
        /// Each prefab field below is assigned on the PopupManager prefab; if one is left empty,
        /// reading its matching property passes null to Instantiate, which Unity rejects with an
        /// exception.
        /// </summary>
        [SerializeField]
        private OKPopupController okPopupPrefab;

        [SerializeField]
        private OKCancelPopupController okCancelPopupPrefab;

        [SerializeField]
        private CharaInfoPopupController charaInfoPopupPrefab;

        [SerializeField]
        private ItemInfoPopupController itemInfoPopupPrefab;

        [SerializeField]
        private SupportCharaSelectPopupController supportCharaSelectPopupPrefab;

        [SerializeField]
        private ReleaseSealConfirmPopupController releaseSealConfirmPopupPrefab;

        /// <summary>
        /// Feeds the BelongingsLvUpConfirmPopupController property, although the field name leaves
        /// out the LvUp part.
        /// </summary>
        [SerializeField]
        private BelongingsLvUpConfirmPopupController belongingsConfirmPopupPrefab;

        [SerializeField]
        private ReleaseSupportConfirmPopupController releaseSupportConfirmPopupPrefab;

        [SerializeField]
        private AwakeningConfirmPopupController awakeningConfirmPopupPrefab;

        [SerializeField]
        private GettableItemListPopupController gettableItemListPopupPrefab;

        [SerializeField]
        private ExpeditionFinishConfirmPopupController expeditionFinishConfirmPopupPrefab;

        [SerializeField]
        private ExpeditionResultItemListPopupController expeditionResultItemListPopupPrefab;

        [SerializeField]
        private GachaConfirmPopupController gachaConfirmPopupPrefab;

        [SerializeField]
        private GachaConsecutiveConfirmPopupController gachaConsecutiveConfirmPopupPrefab;

        [SerializeField]
        private GachaConsecutiveResultPopupController gachaConsecutiveResultPopupPrefab;

        [SerializeField]
        private GetCrystalPopupController getCrystalPopupPrefab;

        [SerializeField]
        private AchievementPopupController achievementPopupPrefab;

        [SerializeField]
        private GetRewardPopupController getRewardPopupPrefab;

        [SerializeField]
        private LoginBonusPopupController loginBonusPopupPrefab;

        [SerializeField]
        private SettingsPopupController settingsPopupPrefab;

        [SerializeField]
        private GetResumeRewardPopupController getResumeRewardPopupPrefab;

        [SerializeField]
        private ScreenShotSharePopupController screenShotSharePopupPrefab;

        [SerializeField]
        private HelpPopupController helpPopupPrefab;

        [SerializeField]
        private GachaGettableCharaListPopupController gachaGettableCharaListPopupPrefab;

        [SerializeField]
        private SelectGachaConfirmPopupController selectGachaConfirmPopupPrefab;

        [SerializeField]
        private ReviveConfirmPopupController reviveConfirmPopupPrefab;

        [SerializeField]
        private BgmSelectPopupController bgmSelectPopupPrefab;

        [SerializeField]
        private BgmInfoPopupController bgmInfoPopupPrefab;

        [SerializeField]
        private BattleItemSelectPopupController battleItemSelectPopupPrefab;

        [SerializeField]
        private BattleUseItemConfirmPopupController battleUseItemConfirmPopupPrefab;

        [SerializeField]
        private CharaIllustPopupController charaIllustPopupPrefab;

        [SerializeField]
        private RestoreOrGameStartConfirmPopupController restoreOrGameStartConfirmPopupPrefab;

        [SerializeField]
        private RestorePopupController restorePopupPrefab;

        [SerializeField]
        private BackupPopupController backupPopupPrefab;

        [SerializeField]
        private BackupResultPopupController backupResultPopupPrefab;

        [SerializeField]
        private ProtectionJewelConfirmPopupController protectionJewelConfirmPopupPrefab;

        [SerializeField]
        private SuppressionEnemyInfoPopupController suppressionEnemyInfoPopupPrefab;

        [SerializeField]
        private SuppressionMemberSelectPopupController suppressionMemberSelectPopupPrefab;

        [SerializeField]
        private SuppressionResultItemListPopupController suppressionResultItemListPopupPrefab;

        [SerializeField]
        private BattleMemberSelectPopupController battleMemberSelectPopupPrefab;

        [SerializeField]
        private EvolutionConfirmPopupController evolutionConfirmPopupPrefab;

        [SerializeField]
        private EnvironmentSettingsPopupController environmentSettingsPopupPrefab;


        #region 静的プロパティ
        public static PopupManager Instance
        {
            get
            {
                // Runs on the first access and again after the host has been destroyed; otherwise
                // the cached object is returned.
                if (instance == null)
                {
                    // Loads the prefab named "PopupManager" from a Resources folder and clones it,
                    // so the serialized references above come from that prefab; if the asset is
                    // absent, Load returns null and Instantiate throws.
                    instance = Instantiate(Resources.Load<PopupManager>("PopupManager"));
                    // Keeps the host, together with popupHolderTr and any open popups under it,
                    // alive when scenes change.
                    DontDestroyOnLoad(instance);
                }
                return instance;
            }
        }
        #endregion

        #region プロパティ
        public bool HasActivePopup
        {
            get
            {
                // True as soon as the holder has any child GameObject, whether that child is
                // active, inactive or hidden, so a popup only stops counting once it is destroyed
                // or moved off the holder.
                return popupHolderTr.gameObject.Children().Any();
            }
        }

        public OKPopupController OKPopupController
        {
            get
            {
                // Every read creates a new popup, so reading this property twice opens two popups;
                // keep the returned reference instead of reading it again. Passing false for
                // worldPositionStays keeps the prefab's local RectTransform layout relative to the
                // holder.
                return Instantiate(okPopupPrefab, popupHolderTr, false);
            }
        }

        public OKCancelPopupController OKCancelPopupController
        {
            get
            {
                // Same pattern as above: a new instance under the holder on each read, and the
                // caller owns setting it up and closing it.
                return Instantiate(okCancelPopupPrefab, popupHolderTr, false);
            }
        }

        public CharaInfoPopupController CharaInfoPopupController
        {
            get
            {
                return Instantiate(charaInfoPopupPrefab, popupHolderTr, false);
            }
        }

        public ItemInfoPopupController ItemInfoPopupController
        {
            get
            {
                return Instantiate(itemInfoPopupPrefab, popupHolderTr, false);
            }
        }

        public SupportCharaSelectPopupController SupportCharaSelectPopupController
        {
            get
            {
                return Instantiate(supportCharaSelectPopupPrefab, popupHolderTr, false);
            }
        }

        public ReleaseSealConfirmPopupController ReleaseSealConfirmPopupController
        {
            get
            {
                return Instantiate(releaseSealConfirmPopupPrefab, popupHolderTr, false);
            }
        }

        public BelongingsLvUpConfirmPopupController BelongingsLvUpConfirmPopupController
        {
            get
            {
                // Uses belongingsConfirmPopupPrefab, the one field whose name does not follow its
                // property's name.
                return Instantiate(belongingsConfirmPopupPrefab, popupHolderTr, false);
            }
        }

        public ReleaseSupportConfirmPopupController ReleaseSupportConfirmPopupController
        {
            get
            {
                return Instantiate(releaseSupportConfirmPopupPrefab, popupHolderTr, false);
            }
        }

        public AwakeningConfirmPopupController AwakeningConfirmPopupController
        {
            get
            {
                return Instantiate(awakeningConfirmPopupPrefab, popupHolderTr, false);
            }
        }

        public GettableItemListPopupController GettableItemListPopupController
        {
            get
            {
                return Instantiate(gettableItemListPopupPrefab, popupHolderTr, false);
            }
        }

        public ExpeditionFinishConfirmPopupController ExpeditionFinishConfirmPopupController
        {
            get
            {
                return Instantiate(expeditionFinishConfirmPopupPrefab, popupHolderTr, false);
            }
        }

        public ExpeditionResultItemListPopupController ExpeditionResultItemListPopupController
        {
            get
            {
                return Instantiate(expeditionResultItemListPopupPrefab, popupHolderTr, false);
            }
        }

        public GachaConfirmPopupController GachaConfirmPopupController
        {
            get
            {
                return Instantiate(gachaConfirmPopupPrefab, popupHolderTr, false);
            }
        }

        public GachaConsecutiveConfirmPopupController GachaConsecutiveConfirmPopupController
        {
            get
            {
                return Instantiate(gachaConsecutiveConfirmPopupPrefab, popupHolderTr, false);
            }
        }

        public GachaConsecutiveResultPopupController GachaConsecutiveResultPopupController
        {
            get
            {
                // Several popups can be stacked under the holder at once; their draw order follows
                // sibling order, and each new instance is appended as the last child.
                return Instantiate(gachaConsecutiveResultPopupPrefab, popupHolderTr, false);
            }
        }

        public GetCrystalPopupController GetCrystalPopupController
        {
            get
            {
                return Instantiate(getCrystalPopupPrefab, popupHolderTr, false);
            }
        }

        public AchievementPopupController AchievementPopupController
        {
            get
            {
                return Instantiate(achievementPopupPrefab, popupHolderTr, false);
            }
        }

        public GetRewardPopupController GetRewardPopupController
        {
            get
            {
                return Instantiate(getRewardPopupPrefab, popupHolderTr, false);
            }
        }

        public LoginBonusPopupController LoginBonusPopupController
        {
            get
            {
                return Instantiate(loginBonusPopupPrefab, popupHolderTr, false);
            }
        }

        public SettingsPopupController SettingsPopupController
        {
            get
            {
                return Instantiate(settingsPopupPrefab, popupHolderTr, false);
            }
        }

        public GetResumeRewardPopupController GetResumeRewardPopupController
        {
            get
            {
                return Instantiate(getResumeRewardPopupPrefab, popupHolderTr, false);
            }
        }

        public ScreenShotSharePopupController ScreenShotSharePopupController
        {
            get
            {
                return Instantiate(screenShotSharePopupPrefab, popupHolderTr, false);
            }
        }

        public HelpPopupController HelpPopupController
        {
            get
            {
                return Instantiate(helpPopupPrefab, popupHolderTr, false);
            }
        }

        public GachaGettableCharaListPopupController GachaGettableCharaListPopupController
        {
            get
            {
                return Instantiate(gachaGettableCharaListPopupPrefab, popupHolderTr, false);
            }
        }

        public SelectGachaConfirmPopupController SelectGachaConfirmPopupController
        {
            get
            {
                return Instantiate(selectGachaConfirmPopupPrefab, popupHolderTr, false);
            }
        }

        public ReviveConfirmPopupController ReviveConfirmPopupController
        {
            get
            {
                return Instantiate(reviveConfirmPopupPrefab, popupHolderTr, false);
            }
        }

        public BgmSelectPopupController BgmSelectPopupController
        {
            get
            {
                // A getter that creates an object has a side effect, so debuggers or tools that
                // evaluate properties can open popups just by reading them.
                return Instantiate(bgmSelectPopupPrefab, popupHolderTr, false);
            }
        }

        public BgmInfoPopupController BgmInfoPopupController
        {
            get
            {
                return Instantiate(bgmInfoPopupPrefab, popupHolderTr, false);
            }
        }

        public BattleItemSelectPopupController BattleItemSelectPopupController
        {
            get
            {
                return Instantiate(battleItemSelectPopupPrefab, popupHolderTr, false);
            }
        }

        public BattleUseItemConfirmPopupController BattleUseItemConfirmPopupController
        {
            get
            {
                return Instantiate(battleUseItemConfirmPopupPrefab, popupHolderTr, false);
            }
        }

        public CharaIllustPopupController CharaIllustPopupController
        {
            get
            {
                return Instantiate(charaIllustPopupPrefab, popupHolderTr, false);
            }
        }

        public RestoreOrGameStartConfirmPopupController RestoreOrGameStartConfirmPopupController
        {
            get
            {
                return Instantiate(restoreOrGameStartConfirmPopupPrefab, popupHolderTr, false);
            }
        }

        public RestorePopupController RestorePopupController
        {
            get
            {
                return Instantiate(restorePopupPrefab, popupHolderTr, false);
            }
        }

        public BackupPopupController BackupPopupController
        {
            get
            {
                return Instantiate(backupPopupPrefab, popupHolderTr, false);
            }
        }

        public BackupResultPopupController BackupResultPopupController
        {
            get
            {
                return Instantiate(backupResultPopupPrefab, popupHolderTr, false);
            }
        }

        public ProtectionJewelConfirmPopupController ProtectionJewelConfirmPopupController
        {
            get
            {
                return Instantiate(protectionJewelConfirmPopupPrefab, popupHolderTr, false);
            }
        }

        public SuppressionEnemyInfoPopupController SuppressionEnemyInfoPopupController
        {
            get
            {
                return Instantiate(suppressionEnemyInfoPopupPrefab, popupHolderTr, false);
            }
        }

        public SuppressionMemberSelectPopupController SuppressionMemberSelectPopupController
        {
            get
            {
                return Instantiate(suppressionMemberSelectPopupPrefab, popupHolderTr, false);
            }
        }

        public SuppressionResultItemListPopupController SuppressionResultItemListPopupController
        {
            get
            {
                return Instantiate(suppressionResultItemListPopupPrefab, popupHolderTr, false);
            }
        }

        public BattleMemberSelectPopupController BattleMemberSelectPopupController
        {
            get
            {
                return Instantiate(battleMemberSelectPopupPrefab, popupHolderTr, false);
            }
        }

        public EvolutionConfirmPopupController EvolutionConfirmPopupController
        {
            get
            {
                return Instantiate(evolutionConfirmPopupPrefab, popupHolderTr, false);
            }
        }

        public EnvironmentSettingsPopupController EnvironmentSettingsPopupController
        {
            get
            {
                // Like every getter here, this returns the new component, not the prefab, so
                // changes made by the caller affect only this instance.
                return Instantiate(environmentSettingsPopupPrefab, popupHolderTr, false);
            }
        }


        #endregion

        #region メソッド
        public void ClearAll()
        {
            // Destroys every child of the holder whatever its type or state, including children
            // that carry no PopupControllerBase, and it skips any Hide handling on those popups.
            popupHolderTr.gameObject.Children().Destroy();
        }

        public void HideAll()
        {
            // Only children that carry a PopupControllerBase are visited, so other objects under
            // the holder are left alone; the children themselves stay attached here.
            foreach (var popup in popupHolderTr.gameObject.Children().OfComponent<PopupControllerBase>())
            {
                // Skips entries where no live component was found, so Hide is only called on real
                // popups.
                if (popup != null)
                {
                    popup.Hide();
                }
            }
        }
        #endregion
    }
}
