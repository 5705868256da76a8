/*
 * Shows and edits the shared settings in GameManager.Instance.SettingInfo: the shadow switch, one
 * of four skybox types, and the chosen field id. SetUp first copies the stored values into the
 * toggles and only then subscribes to them, so that setting the initial state writes nothing back.
 * UniRx's OnValueChangedAsObservable emits the toggle's current value on subscribe, so the skybox
 * toggle that starts on applies its skybox once during SetUp.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class EnvironmentSettingsPopupController : PopupControllerBase
    {
        [SerializeField]
        Toggle shadowToggle;
        [SerializeField]
        Toggle legacySkyboxToggle;
        [SerializeField]
        Toggle noonSkyboxToggle;
        [SerializeField]
        Toggle eveningSkyboxToggle;
        [SerializeField]
        Toggle nightSkyboxToggle;
        [SerializeField]
        RectTransform fieldHolderTr;
        [SerializeField]
        FieldListButtonController fieldListButtonPrefab;

        public void SetUp()
        {
            // The settings object is read once here for the initial state, but each handler looks
            // it up again through GameManager.Instance when it runs.
            var settingInfo = CommonLibrary.GameManager.Instance.SettingInfo;
            // The stored flag records shadows being off, so it is inverted in both directions: a
            // stored true shows the toggle off.
            shadowToggle.isOn = !settingInfo.IsShadowInvalid;
            // At most one of these four comparisons can be true; if SkyboxType holds some other
            // value, all four toggles start off.
            noonSkyboxToggle.isOn = settingInfo.SkyboxType == CommonLibrary.SkyboxType.Noon;
            eveningSkyboxToggle.isOn = settingInfo.SkyboxType == CommonLibrary.SkyboxType.Evening;
            nightSkyboxToggle.isOn = settingInfo.SkyboxType == CommonLibrary.SkyboxType.Night;
            legacySkyboxToggle.isOn = settingInfo.SkyboxType == CommonLibrary.SkyboxType.Legacy;

            shadowToggle.OnValueChangedAsObservable().Subscribe(b => CommonLibrary.GameManager.Instance.SettingInfo.IsShadowInvalid = !b);
            // Each skybox handler acts only when its toggle turns on, and ignores it turning off;
            // the newly selected toggle alone decides the skybox.
            legacySkyboxToggle.OnValueChangedAsObservable().Subscribe(b =>
            {
                if (b)
                {
                    // The visible skybox is changed first and the setting is stored second, for
                    // each of the four types.
                    CommonLibrary.SingletonMonoBehaviour<BattleSkyboxManager>.Instance.SetLegacySkybox();
                    CommonLibrary.GameManager.Instance.SettingInfo.SkyboxType = CommonLibrary.SkyboxType.Legacy;
                }
            });
            noonSkyboxToggle.OnValueChangedAsObservable().Subscribe(b =>
            {
                if (b)
                {
                    CommonLibrary.SingletonMonoBehaviour<BattleSkyboxManager>.Instance.SetNewSkybox(BattleSkyboxSettingsScriptableObject.SkyboxTimeType.Noon, true);
                    CommonLibrary.GameManager.Instance.SettingInfo.SkyboxType = CommonLibrary.SkyboxType.Noon;
                }
            });
            eveningSkyboxToggle.OnValueChangedAsObservable().Subscribe(b =>
            {
                if (b)
                {
                    CommonLibrary.SingletonMonoBehaviour<BattleSkyboxManager>.Instance.SetNewSkybox(BattleSkyboxSettingsScriptableObject.SkyboxTimeType.Evening, true);
                    CommonLibrary.GameManager.Instance.SettingInfo.SkyboxType = CommonLibrary.SkyboxType.Evening;
                }
            });
            nightSkyboxToggle.OnValueChangedAsObservable().Subscribe(b =>
            {
                if (b)
                {
                    CommonLibrary.SingletonMonoBehaviour<BattleSkyboxManager>.Instance.SetNewSkybox(BattleSkyboxSettingsScriptableObject.SkyboxTimeType.Night, true);
                    CommonLibrary.GameManager.Instance.SettingInfo.SkyboxType = CommonLibrary.SkyboxType.Night;
                }
            });

            {
                // The field list is ordered by ascending Id so the buttons follow the id order,
                // not the master table's order; an empty table adds no buttons.
                var masterList = MasterDataManager.Instance.FieldMaster.param.OrderBy(x => x.Id);
                foreach (var master in masterList)
                {
                    var data = new FieldData(master.Id);
                    var clone = Instantiate(fieldListButtonPrefab, fieldHolderTr, false);
                    // Picking a button only stores its id in FieldId; nothing else in this popup
                    // reacts to the choice.
                    clone.SetUp(data, id =>
                    {
                        CommonLibrary.GameManager.Instance.SettingInfo.FieldId = id;
                    });
                }
            }
        }
    }
}
