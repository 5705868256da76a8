using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin
{
    /// <summary>
    /// キャラのアニメーションイベント
    /// </summary>
    public class BattleCharaAnimationEventController : MonoBehaviour
    {
        List<TrailRenderer> trailRendererList;
        // Start is called before the first frame update
        void Start()
        {
        }

        /// <summary>
        /// This turns on every trail in the list. It has no effect on an empty list and throws if
        /// the list is null.
        /// </summary>
        void EnableTrailRenderer()
        {
            for (int i = 0; i < trailRendererList.Count; i++)
            {
                trailRendererList[i].enabled = true;
            }
        }

        /// <summary>
        /// This turns off every trail in the list, mirroring EnableTrailRenderer.
        /// </summary>
        void DisableTrailRenderer()
        {
            for (int i = 0; i < trailRendererList.Count; i++)
            {
                trailRendererList[i].enabled = false;
            }
        }
    }
}
