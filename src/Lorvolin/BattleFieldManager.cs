using CommonLibrary;
using UniRx;
using UniRx.Triggers;
using Unity.Linq;
using UnityEngine;

namespace Lorvolin
{
    /// <summary>
    /// フィールドの管理クラス
    /// </summary>
    public class BattleFieldManager : SingletonMonoBehaviour<BattleFieldManager>
    {

		// ==================================================
		// 変数（SerializeField）
		// ==================================================

        // フィールドホルダーのTransform
        [SerializeField]
        Transform fieldHolderTr;

		// ==================================================
		// フレームワークメソッド
		// ==================================================

        void Start()
        {
            // フィールドIDの変化を監視して、変化が合った場合GameObjectを生成する
            this.ObserveEveryValueChanged(x => GameManager.Instance.SettingInfo.FieldId)
                .Subscribe(id =>
                {
                    // Fires once on subscribe with the current ID as well as on each change.
                    var fieldMaster = MasterDataManager.Instance.GetFieldMasterById(id);

                    // Old field children are destroyed only once the new field has loaded, so the
                    // scene is never left empty during loading.
                    ResourceLoader.LoadField(fieldMaster.ResourceName, o =>
                    {
                        // A load that finishes after a later setting change is dropped, so the
                        // field shown is always the current setting's.
                        if (id != GameManager.Instance.SettingInfo.FieldId) return;
                        // 今までの子をGameObject自体を破棄する
                        fieldHolderTr.gameObject.Children().Destroy();
                        Instantiate(o, fieldHolderTr, false);
                    });
                });
        }
    }
}
