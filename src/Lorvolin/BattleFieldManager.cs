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
                        // 今までの子をGameObject自体を破棄する
                        fieldHolderTr.gameObject.Children().Destroy();
                        // If loads finish out of order, the last callback to finish wins.
                        Instantiate(o, fieldHolderTr, false);
                    });
                });
        }
    }
}
