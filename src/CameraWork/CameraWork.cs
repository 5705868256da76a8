using UniRx.Triggers;
using UnityEngine;

namespace CameraWork
{
    /// <summary>
    /// カメラワーククラス
    /// </summary>
    [System.Serializable]
    public class CameraWork
    {
        /// <summary>
        /// 有効無効
        /// </summary>
        [SerializeField]
        private bool isActive = true;

        /// <summary>
        /// カメラワークのタイプ
        /// </summary>
        [SerializeField]
        private CameraWorkActionType actionType = default;

        /// <summary>
        /// 開始までの待機時間
        /// </summary>
        [SerializeField]
        private float delayBeforeStart = default;

        /// <summary>
        /// 移動の緩急
        /// </summary>
        [SerializeField]
        private TweenEaseType easeType = default;

        /// <summary>
        /// リアルタイム
        /// </summary>
        [SerializeField]
        private bool isRealTime = default;

        /// <summary>
        /// posを即時変更するかどうか
        /// </summary>
        [SerializeField]
        private bool isImmediate = default;

        /// <summary>
        /// カメラ初期位置
        /// </summary>
        [SerializeField]
        private Vector3 cameraFromPos = default;

        /// <summary>
        /// カメラ移動先
        /// </summary>
        [SerializeField]
        private Vector3 cameraToPos = default;

        /// <summary>
        /// 移動方法のタイプ
        /// </summary>
        [SerializeField]
        private CameraMoveType cameraMoveType = default;

        /// <summary>
        /// 時計回りかどうか
        /// </summary>
        [SerializeField]
        private bool isClockwise = default;

        /// <summary>
        /// 長さ
        /// </summary>
        [SerializeField]
        private float duration = default;

        /// <summary>
        /// FOV
        /// </summary>
        [SerializeField]
        private float fieldOfView = 60f;

        /// <summary>
        /// カメラ位置
        /// </summary>
        [SerializeField]
        private Vector3 cameraPos = default;

        /// <summary>
        /// カメラ注線位置
        /// </summary>
        [SerializeField]
        private Vector3 cameraAimPos = default;

        /// <summary>
        /// カメラのZ回転角度
        /// </summary>
        [SerializeField]
        private float cameraZAngle = default;

        /// <summary>
        /// カメラを揺らす強さ
        /// </summary>
        [SerializeField]
        private float cameraShakeStrength = 0.02f;

        /// <summary>
        /// カメラを何フレームごとに揺らすかの回数
        /// </summary>
        [SerializeField]
        private int cameraShakeCountInterval = 1;

        /// <summary>
        /// 時間スケール
        /// </summary>
        [SerializeField]
        private float timeScale = default;

        /// <summary>
        /// フィルター変更色
        /// </summary>
        [SerializeField]
        private Color filterToColor = Color.white;


        /// <summary>
        /// アニメーション呼び出しのタイプ
        /// </summary>
        [SerializeField]
        private AnimationCallType animationCallType = default;

        /// <summary>
        /// 呼び出すアニメーション名
        /// </summary>
        [SerializeField]
        private string animationName = default;

        /// <summary>
        /// アニメーション再生速度
        /// </summary>
        [SerializeField]
        private float animationSpeed = 1f;

        /// <summary>
        /// ボイスの種類
        /// </summary>
        [SerializeField]
        private VoiceType voiceType = VoiceType.SkillVoice;

        /// <summary>
        /// 再生SEデータ
        /// </summary>
        [SerializeField]
        private CommonLibrary.SoundData soundData = default;

        /// <summary>
        /// インスタンス化PrefabTransform
        /// </summary>
        [SerializeField]
        private Transform prefab = default;

        /// <summary>
        /// インスタンス化PrefabTransformの生成座標
        /// </summary>
        [SerializeField]
        private Vector3 instantiatePos = default;

        /// <summary>
        /// インスタンス化PrefabTransformの生成角度
        /// </summary>
        [SerializeField]
        private Vector3 instantiateAngle = default;

        /// <summary>
        /// 実行パラメータ
        /// </summary>
        [SerializeField]
        private float actionValue = default;

        /// <summary>
        /// テクスチャ名
        /// </summary>
        [SerializeField]
        private string textureName = default;

        #region properties

        /// <summary>
        /// trueであれば実行対象
        /// </summary>
        public bool IsActive { get => isActive; set => isActive = value; }

        /// <summary>
        /// カメラワークのタイプ
        /// </summary>
        public CameraWorkActionType ActionType { get => actionType; set => actionType = value; }

        /// <summary>
        /// 開始までの待機秒数
        /// </summary>
        public float DelayBeforeStart { get => delayBeforeStart; set => delayBeforeStart = value; }

        /// <summary>
        /// カメラ移動の緩急
        /// </summary>
        public TweenEaseType EaseType { get => easeType; set => easeType = value; }

        /// <summary>
        /// リアルタイムかどうか
        /// </summary>
        public bool IsRealTime { get => isRealTime; set => isRealTime = value; }

        /// <summary>
        /// 即時適用かどうか
        /// </summary>
        public bool IsImmediate { get => isImmediate; set => isImmediate = value; }

        /// <summary>
        /// カメラ位置の開始座標
        /// </summary>
        public Vector3 CameraFromPos { get => cameraFromPos; set => cameraFromPos = value; }

        /// <summary>
        /// カメラ位置の終了座標
        /// </summary>
        public Vector3 CameraToPos { get => cameraToPos; set => cameraToPos = value; }

        /// <summary>
        /// カメラ移動方法のタイプ
        /// </summary>
        public CameraMoveType CameraMoveType { get => cameraMoveType; set => cameraMoveType = value; }

        /// <summary>
        /// 時計回りかどうか
        /// </summary>
        public bool IsClockwise { get => isClockwise; set => isClockwise = value; }

        /// <summary>
        /// カメラワークの長さ
        /// </summary>
        public float Duration { get => duration; set => duration = value; }

        /// <summary>
        /// カメラのFieldOfView
        /// </summary>
        public float FieldOfView { get => fieldOfView; set => fieldOfView = value; }

        /// <summary>
        /// カメラ位置座標
        /// </summary>
        public Vector3 CameraPos { get => cameraPos; set => cameraPos = value; }

        /// <summary>
        /// カメラ視線座標
        /// </summary>
        public Vector3 CameraAimPos { get => cameraAimPos; set => cameraAimPos = value; }

        /// <summary>
        /// カメラZ回転量
        /// </summary>
        public float CameraZAngle { get => cameraZAngle; set => cameraZAngle = value; }

        /// <summary>
        /// カメラを揺らす強さ
        /// </summary>
        public float CameraShakeStrength { get => cameraShakeStrength; set => cameraShakeStrength = value; }

        /// <summary>
        /// カメラを何フレームごとに揺らすかの回数
        /// </summary>
        public int CameraShakeCountInterval { get => cameraShakeCountInterval; set => cameraShakeCountInterval = value; }

        /// <summary>
        /// 時間スケール
        /// </summary>
        public float TimeScale { get => timeScale; set => timeScale = value; }

        /// <summary>
        /// フィルター変更色
        /// </summary>
        public Color FilterToColor { get => filterToColor; set => filterToColor = value; }

        /// <summary>
        /// アニメーションの呼び出し方
        /// </summary>
        public AnimationCallType AnimationCallType { get => animationCallType; set => animationCallType = value; }

        /// <summary>
        /// 呼び出すアニメーション名
        /// </summary>
        public string AnimationName { get => animationName; set => animationName = value; }

        /// <summary>
        /// アニメーション再生速度
        /// </summary>
        public float AnimationSpeed { get => animationSpeed; set => animationSpeed = value; }

        /// <summary>
        /// ボイスの種類
        /// </summary>
        public VoiceType VoiceType { get => voiceType; set => voiceType = value; }

        /// <summary>
        /// 再生SEデータ
        /// </summary>
        public CommonLibrary.SoundData SoundData { get => soundData; set => soundData = value; }

        /// <summary>
        /// インスタンス化Prefab Transform
        /// </summary>
        public Transform Prefab { get => prefab; set => prefab = value; }

        /// <summary>
        /// インスタンス化Prefab Transformの生成座標
        /// </summary>
        public Vector3 InstantiatePos { get => instantiatePos; set => instantiatePos = value; }

        /// <summary>
        /// インスタンス化Prefab Transformの生成角度
        /// </summary>
        public Vector3 InstantiateAngle { get => instantiateAngle; set => instantiateAngle = value; }

        /// <summary>
        /// 実行パラメータ
        /// </summary>
        public float ActionValue { get => actionValue; set => actionValue = value; }

        /// <summary>
        /// テクスチャ名
        /// </summary>
        public string TextureName { get => textureName; set => textureName = value; }

        /// <summary>
        /// 開始時間が0か
        /// </summary>
        public bool HasNoDelayBeforeStart => delayBeforeStart == 0f;

        /// <summary>
        /// 変更にかかる時間がゼロならtrue
        /// </summary>
        public bool HasNoDuration => duration == 0f || isImmediate;
        #endregion properties
    }
}
