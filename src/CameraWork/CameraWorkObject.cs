/*
 * A ScriptableObject asset holding the total length of a camera sequence and its list of
 * CameraWork entries, which CameraWorkExecutor reads when it plays the sequence.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CameraWork
{
    /// <summary>
    /// カメラワークオブジェクト
    /// </summary>
    [CreateAssetMenu(menuName = "ScriptableObject/CameraWorkList", fileName = "CameraWorkList", order = 10000)]
    public class CameraWorkObject : ScriptableObject
    {
        /// <summary>
        /// カメラワーク全体の長さ
        /// </summary>
        [SerializeField]
        private float cameraWorkLength = 10f;

        /// <summary>
        /// 各カメラワークパラメータリスト
        /// </summary>
        [SerializeField]
        private List<CameraWork> cameraWorkList = new List<CameraWork>();

        #region properties

        /// <summary>
        /// カメラワーク全体の長さ
        /// </summary>
        public float CameraWorkLength => cameraWorkLength;
    
        /// <summary>
        /// 各カメラワーククラスのリスト
        /// </summary>
        public List<CameraWork> CameraWorkList => cameraWorkList;
        #endregion properties
        
        #region functions

        /// <summary>
        /// プロパティの設定
        /// </summary>
        public void SetProperties(float cameraWorkLength, List<CameraWork> cameraWorkList)
        {
            this.cameraWorkLength = cameraWorkLength;
            // Stores the caller's list object itself, so later changes the caller makes to that
            // list show up here.
            this.cameraWorkList = cameraWorkList;
        }

        #endregion functions
    }
}
