/*
 * Spawns short-lived battle UI effects from one singleton: damage numbers that follow a
 * world-space target, a skill-name banner, a character cut-in, and white fades played on a single
 * animator. Initialize has to run before ShowDamage, because the damage path converts positions
 * with both cameras it stores. It also points the canvas at the UI camera, so that
 * screen-to-canvas conversion matches what that canvas renders. Each Show method instantiates a
 * prefab, configures it, places it in a holder and leaves its removal to the prefab's Animator.
 */
using System;
using CommonLibrary;
using Lorvolin;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Sample
{
    public class SampleBattleUIManager : SingletonMonoBehaviour<SampleBattleUIManager>
    {
        [SerializeField] private Canvas canvas;
        [SerializeField] private DamageImageController damageImagePrefab;
        [SerializeField] private SkillNameController skillNamePrefab;
        [SerializeField] private CutInController cutinPrefab;
        [SerializeField] private RectTransform cutinHolderTr;
        [SerializeField] private RectTransform uiHolderTr;
        [SerializeField] private Animator whiteFadeAnimator;
        
        
        
        private Camera mainCamera;
        private Camera uiCamera;

        private Transform enemyTr;
        
        public void Initialize(Camera mainCamera, Camera uiCamera, Transform enemyTr)
        {
            this.mainCamera = mainCamera;
            this.uiCamera = uiCamera;
            canvas.worldCamera = uiCamera;
            this.enemyTr = enemyTr;
        }
        
        /// <summary>
        /// Projects the target through the main camera to screen space, then into uiHolderTr's
        /// local space through the UI camera, and places the number 100 units above that point. For
        /// example, a target that lands at local (120, -40) puts the image at (120, 60).
        /// </summary>
        public void ShowDamage(Transform targetTr, int damage)
        {
            // 敵の画面座標
            Vector2 localPos = Vector2.zero;
            Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(mainCamera, targetTr.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(uiHolderTr, screenPos, uiCamera, out localPos);
            
            // ダメージ演出
            var controller = Instantiate(damageImagePrefab, uiHolderTr, false);
            controller.SetNumber(new BattleDamageData
            {
                Damage = damage
            });

            var damageImageTr = controller.GetComponent<RectTransform>();
            damageImageTr.localPosition = localPos + new Vector2(0, 100);
            
            // ㇾ位置を更新する
            damageImageTr.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    // The same projection runs again every frame, so the number keeps following a
                    // target or camera that moves while the animation plays.
                    localPos = Vector2.zero;
                    screenPos = RectTransformUtility.WorldToScreenPoint(mainCamera, targetTr.position);
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(uiHolderTr, screenPos, uiCamera, out localPos);
                    damageImageTr.localPosition = localPos + new Vector2(0, 100);
                });

            // Removal is left to DestroyWhenFinished on the "Show" state of the image's own
            // Animator.
            var damageImageAnimator = damageImageTr.GetComponent<Animator>();
            damageImageAnimator.DestroyWhenFinished("Show");
        }

        public void ShowSkillName(string skillName)
        {
            var controller = Instantiate(skillNamePrefab, uiHolderTr, false);
            controller.Setup(skillName);
            var controllerTr = controller.GetComponent<RectTransform>();
            // The banner sits at a fixed (0, 500) in uiHolderTr's local space and does not depend
            // on any character's position.
            controllerTr.localPosition = new Vector2(0, 500);
            
            var controllerAnimator = controller.GetComponent<Animator>();
            controllerAnimator.DestroyWhenFinished("Show");
        }

        public void ShowCutin(BattleCharaController player)
        {
            // Goes under its own holder rather than uiHolderTr, and takes its background colour
            // and sprite from the attacking character.
            var controller = Instantiate(cutinPrefab, cutinHolderTr, false);
            controller.Setup(player.CutinBgColor, player.CutinSprite);
            var controllerTr = controller.GetComponent<RectTransform>();
            controllerTr.localPosition = Vector2.zero;

            var controllerAnimator = controller.GetComponent<Animator>();
            // The cut-in's object is destroyed when EndAsObservable("Show") emits.
            controllerAnimator.EndAsObservable("Show")
                .Subscribe(_ =>
                {
                    Destroy(controllerTr.gameObject);
                });
        }

        /// <summary>
        /// onCompleted may be null, and it runs from the subscription, so it runs whenever the fade
        /// observable emits.
        /// </summary>
        public void FadeIn(Action onCompleted = null)
        {
            whiteFadeAnimator.PlayAsObservable("FadeIn")
                .Subscribe(_ =>
                {
                    onCompleted?.Invoke();
                });
        }
        
        public void FadeOut(Action onCompleted = null)
        {
            whiteFadeAnimator.PlayAsObservable("FadeOut")
                .Subscribe(_ =>
                {
                    onCompleted?.Invoke();
                });
        }
    }
}
