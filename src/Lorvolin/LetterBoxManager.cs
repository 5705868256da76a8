/*
 * Scene-persistent singleton that adjusts a canvas scaler to a 750 by 1334 reference layout.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class LetterBoxManager : MonoBehaviour
    {
        private static LetterBoxManager instance;
        public static LetterBoxManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Instantiate(Resources.Load<LetterBoxManager>("LetterBoxManager"));
                    DontDestroyOnLoad(instance);
                }

                return instance;
            }
        }

        [SerializeField]
        private CanvasScaler canvasScaler;
        private readonly float basicWidth = 750f;
        private readonly float basicHeight = 1334f;

        public void Initialize()
        {
            // Both ratios are height over width, so the base is 1334/750, about 1.779. A 1536 by
            // 2048 screen gives 1.333, which is wider, so the scaler switches to matching height.
            // A 1125 by 2436 screen gives 2.165 and keeps its serialized value.
            var baseRatio = this.basicHeight / this.basicWidth;
            var currentRatio = (float)Screen.height / (float)Screen.width;

            if (currentRatio < baseRatio)
            {
                this.canvasScaler.matchWidthOrHeight = 1.0f;
            }
        }
    }
}
