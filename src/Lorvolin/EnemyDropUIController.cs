/*
 * Fills an enemy drop panel with exp, gold and crystal amounts and an exp-up badge. When no
 * crystal dropped, the crystal row is hidden and the background is shortened.
 */
using CommonLibrary;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    /// <summary>
    /// エネミードロップ用コントローラー
    /// </summary>
    public class EnemyDropUIController : MonoBehaviour
    {
        [SerializeField] private RectTransform bgImageTr;
        [SerializeField] private RectTransform expGroupTr;
        [SerializeField] private RectTransform goldGrouptr;
        [SerializeField] private RectTransform crystalGroupTr;
        [SerializeField] private Text expText;
        [SerializeField] private Text goldText;
        [SerializeField] private Text crystalText;
        [SerializeField] private Animator animator;
        [SerializeField] private RectTransform expUpGroupTr;
        [SerializeField] private Text expUpRateText;

        /// <summary>
        /// セットアップ
        /// </summary>
        /// <param name="exp"></param>
        /// <param name="gold"></param>
        public void SetUp(int exp, int gold, int crystal, bool isWithinExpUpTime)
        {
            // The height is set to a fixed 100 rather than reduced by one row, and crystalText is
            // still written even though its row is hidden.
            if (crystal == 0)
            {
                var bgSizeDelta = bgImageTr.sizeDelta;
                bgSizeDelta.y = 100f;
                bgImageTr.sizeDelta = bgSizeDelta;
                crystalGroupTr.gameObject.SetActive(false);
            }
            // Exp and gold go through Define.GetBigNumberString, while crystal is printed as a
            // plain integer.
            expText.text = Define.GetBigNumberString(exp);
            goldText.text = Define.GetBigNumberString(gold);
            crystalText.text = string.Format("{0}", crystal);
            // The badge is shown only inside the exp-up window, but its rate text is always filled
            // from Define.PRESENTBOX_BONUS_EFFECT_RATE rather than from the drop.
            expUpGroupTr.gameObject.SetActive(isWithinExpUpTime);
            expUpRateText.text = string.Format("x{0}", Define.PRESENTBOX_BONUS_EFFECT_RATE);
        }
    }
}
