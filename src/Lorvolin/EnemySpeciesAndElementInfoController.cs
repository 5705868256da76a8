/*
 * Fills the enemy's species/element label and boss marker from master data, then, when hidden,
 * plays a "Hide" state and removes its own GameObject once that state ends.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    /// <summary>
    /// 敵の種類、属性を表示するコントローラ
    /// </summary>
    public class EnemySpeciesAndElementInfoController : MonoBehaviour
    {
        [SerializeField]
        private Text speciesAndElementText;
        
        /// <summary>
        /// ボス情報テキスト
        /// </summary>
        [SerializeField]
        private Text bossText;

        private Animator animator;

        public void SetUp(CurrentEnemyData enemyData, bool isBoss)
        {
            var enemyInfo = MasterDataManager.Instance.GetEnemyMasterById(enemyData.EnemyId);

            // 種類・属性・ボス情報をセットする
            if (enemyInfo != null)
            {
                // If no master entry exists for the id, both texts keep their prefab values.
                this.speciesAndElementText.text = CommonLibrary.Define.GetEnemySpeciesAndElement(
                    (CommonLibrary.EnemySpeciesType)enemyInfo.Species, (CommonLibrary.EnemyElementType)enemyInfo.Element);
                this.bossText.enabled = isBoss;
            }

            // The Animator is looked up here, so SetUp must run before Hide.
            animator = GetComponent<Animator>();
        }

        public void Hide(Action onCompleted)
        {
            animator.Play("Hide");
            animator.EndAsObservable("Hide").Subscribe(_ =>
            {
                // The callback runs before Destroy, while this object still exists.
                onCompleted.Invoke();
                Destroy(this.gameObject);
            });
        }
    }
}
