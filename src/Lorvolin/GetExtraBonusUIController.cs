/*
 * Shows a single reward popup of gold, crystal or an item, with only that group visible, and hands
 * the animator's "Show" state to DestroyWhenFinished so the popup removes itself when that
 * animation finishes.
 */
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    /// <summary>
    /// 獲得ボーナスのUIコントローラー
    /// </summary>
    public class GetExtraBonusUIController : MonoBehaviour
    {
        [SerializeField]
        private RectTransform expGroupTr;

        [SerializeField]
        private RectTransform goldGrouptr;

        [SerializeField]
        private RectTransform crystalGroupTr;

        [SerializeField]
        private RectTransform itemGroupTr;

        [SerializeField]
        private Text expText;

        [SerializeField]
        private Text goldText;

        [SerializeField]
        private Text crystalText;

        [SerializeField]
        private Image itemIconImage;

        [SerializeField]
        private Text itemText;

        [SerializeField]
        private Animator animator;

        public void SetUpAsGetGold(int gold)
        {
            // 獲得アイテム情報グループの状態設定
            this.expGroupTr.gameObject.SetActive(false);
            this.goldGrouptr.gameObject.SetActive(true);
            this.crystalGroupTr.gameObject.SetActive(false);
            this.itemGroupTr.gameObject.SetActive(false);

            // ゴールドテキスト
            goldText.text = CommonLibrary.Define.GetBigNumberString(gold);

            // アニメーターを参照し、アニメーション終了時に自身を消す
            animator.DestroyWhenFinished("Show");
        }

        public void SetUpAsGetCrystal(int crystal)
        {
            // 獲得アイテム情報グループの状態設定
            this.expGroupTr.gameObject.SetActive(false);
            this.goldGrouptr.gameObject.SetActive(false);
            this.crystalGroupTr.gameObject.SetActive(true);
            this.itemGroupTr.gameObject.SetActive(false);

            // クリスタルテキスト
            crystalText.text = $"{crystal}";

            // アニメーターを参照し、アニメーション終了時に自身を消す
            animator.DestroyWhenFinished("Show");
        }

        public void SetUpAsGetItem(int id, int amount)
        {
            // 獲得アイテム情報グループの状態設定
            this.expGroupTr.gameObject.SetActive(false);
            this.goldGrouptr.gameObject.SetActive(false);
            this.crystalGroupTr.gameObject.SetActive(false);
            // The item group also starts hidden and is shown only once its icon has loaded.
            this.itemGroupTr.gameObject.SetActive(false);

            // テキストをセット
            itemText.text = $"{amount}";

            var itemMaster = MasterDataManager.Instance.GetItemMasterById(id);
            // Both the reveal and the self-destroy hook wait for this load callback, so the popup
            // stays hidden and alive until the sprite arrives.
            ResourceLoader.LoadItemInfo(itemMaster.ResourceName, (i) => {
                this.itemGroupTr.gameObject.SetActive(true);

                // アイテム画像を設定
                itemIconImage.sprite = i.IconSprite;

                // アニメーション終了時に自身を消す
                animator.DestroyWhenFinished("Show");
            });
        }
    }
}
