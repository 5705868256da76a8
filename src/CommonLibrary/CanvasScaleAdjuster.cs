/*
 * Widens the CanvasScaler reference height once at startup, so that screens taller than the
 * 750x1334 design ratio keep the design width and gain extra vertical space.
 */
using UnityEngine;

namespace CommonLibrary
{
    public class CanvasScaleAdjuster : MonoBehaviour {

        private readonly float basicWidth  = 750f;
        private readonly float basicHeight = 1334f;

        void Start () {
            float screenHeightRateOverWidth = (float)Screen.height / (float)Screen.width;
            float resolutionHeightRateOverWidth = basicHeight / basicWidth;

            // もともと想定しているスクリーンのアスペクト比よりも縦に大きい場合
            if (screenHeightRateOverWidth > resolutionHeightRateOverWidth)
            {
                // スクリーン比に合わせる場合
                UnityEngine.UI.CanvasScaler canvasScaler = GetComponent<UnityEngine.UI.CanvasScaler>();
                // Example: a 1125x2436 screen has a ratio of 2.165, which is above 1.779, so the
                // reference becomes 750x1624. Wider screens keep the reference set in the scene.
                canvasScaler.referenceResolution = new Vector2(basicWidth, basicWidth * screenHeightRateOverWidth);
            }
        }
    }
}
