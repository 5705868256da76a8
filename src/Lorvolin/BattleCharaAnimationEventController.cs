using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin
{
    /// <summary>
    /// キャラのアニメーションイベント
    /// </summary>
    public class BattleCharaAnimationEventController : MonoBehaviour
    {
        [SerializeField]
        List<TrailRenderer> trailRendererList;
        // Start is called before the first frame update
        void Start()
        {
        }

        /// <summary>
        /// This turns on every trail in the list set on the prefab. It has no effect on an empty
        /// list.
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
