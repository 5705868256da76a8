/*
 * Builds the scrollable list of enabled expedition places and opens the detail scene for the place
 * the player taps. Initialize waits for GameManager to report that it is initialized. It then
 * fills the list, sets the header and wires the close button. It also registers
 * CreateExpeditionPlaceList as the model's OnExpeditionInfoClosed action, so the list is rebuilt
 * whenever the detail scene closes. A tapped place stores its id in ExpeditionMenuModel before the
 * detail scene is loaded additively on top.
 */
using System.Linq;
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Lorvolin
{
    public class ExpeditionListManager : MenuManagerBase
    {
        /// <summary>
        /// 場所リスト 保持 トランスフォーム
        /// </summary>
        [SerializeField] RectTransform placeListHolderTr;

        /// <summary>
        /// 場所リスト ボタンプレハブ
        /// </summary>
        [SerializeField] ExpeditionPlaceListButtonController placeListButtonPrefab;

        /// <summary>
        /// 閉じるボタン
        /// </summary>
        [SerializeField] Button closeButton;

        protected void Start()
        {
            GameManager.Instance.InitializedEvent += Initialize;
        }

        void Initialize()
        {
            // ボタン追加
            CreateExpeditionPlaceList();

            // ヘッダー表示
            HeaderManager.Instance.ShowInfo(false, false, true);

            // 閉じる
            closeButton.OnClickAsObservableWithTime().Subscribe(_ =>
            {
                // The 3D camera and the memory-clear flag are set only after the unload finishes;
                // the header is restored right away.
                SceneManager.UnloadSceneAsync(Define.SCENE_NAME_EXPEDITIONLIST).AsObservable().Subscribe(__ =>
                {
                    BattleCameraController.Instance.Set3DCameraEnabled(true);
                    GameManager.Instance.IsMemoryClearRequired = true;
                });
                HeaderManager.Instance.ShowInfo(true, true, true);
                SoundEffectManager.Instance.PlayCancelButtonSound();
            });

            // Plain assignment replaces any earlier handler, so only the latest list manager
            // reacts when the detail scene closes.
            ExpeditionMenuModel.Instance.OnExpeditionInfoClosed = CreateExpeditionPlaceList;
        }

        /// <summary>
        /// The existing buttons are destroyed first, so calling this again rebuilds the list
        /// instead of adding duplicates.
        /// </summary>
        void CreateExpeditionPlaceList()
        {

            // 初期化
            placeListHolderTr.gameObject.Children().Destroy();

            foreach (ExpeditionPlaceMaster.Param expeditionPlace in MasterDataManager.Instance.ExpeditionPlaceMaster.param.Where(x => x.IsEnabled))
            {
                ResourceLoader.LoadExpeditionPlaceThumbnail(expeditionPlace.ResourceName, ep =>
                {
                    // A button is created only inside the thumbnail load callback, so buttons
                    // appear in the order the callbacks run.
                    ExpeditionPlaceListButtonController placeButton = Instantiate(placeListButtonPrefab, placeListHolderTr, false);
                    placeButton.SetUp(expeditionPlace.Id, expeditionPlace.Name, ep.ThumbnailSprite, () =>
                    {
                        // The id must be stored before the detail scene loads, because that
                        // scene's Initialize reads SelectingPlaceId.
                        ExpeditionMenuModel.Instance.SelectingPlaceId = expeditionPlace.Id;
                        SceneManager.LoadSceneAsync(Define.SCENE_NAME_EXPEDITIONINFO, LoadSceneMode.Additive);
                    });
                });
            }
        }
    }

}
