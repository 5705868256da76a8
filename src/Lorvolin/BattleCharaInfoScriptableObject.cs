/*
 * Per-character battle configuration asset: face textures, a link to the character's image asset,
 * attack projectile and timing, camera works for the skill and the special skill, voice data,
 * spring-bone and collider tuning for skirt, legs, hip and other bones, and extra objects to
 * attach to the model. Most members are inspector fields with read-only getters. The only lookup
 * logic is the face texture search, which falls back to the normal face. The nested serializable
 * classes let lists of bones, colliders and attachments be edited in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using CameraWork;

namespace Lorvolin
{
    [CreateAssetMenu(
        menuName = "ScriptableObject/BattleCharaInfoScriptableObject",
        fileName = "BattleCharaInfoScriptableObject",
        order = 10000)]
    public class BattleCharaInfoScriptableObject : ScriptableObject
    {
        // 表情用テクスチャ（FBX内に持ってる物が読み込めないため、Unity外で用意したものを使う）
        [SerializeField] Texture normalFaceTexture;
        public Texture NormalFaceTexture { get { return normalFaceTexture; } }
        
        [SerializeField] Texture attackFaceTexture;
        public Texture AttackFaceTexture { get { return attackFaceTexture; } }
        
        [SerializeField] List<FaceTextureInfo> faceTextureList;
        /// <summary>
        /// Picks a face by label from faceTextureList. A null or empty list, or a name that is not
        /// found, yields normalFaceTexture. For example, a list holding "smile" and "angry" queried
        /// with "sad" returns the normal face.
        /// </summary>
        public Texture GetFaceTextureByName(string name)
        {
            if (faceTextureList == null || faceTextureList.Count == 0) return normalFaceTexture;
            
            // Equals is ordinal and case-sensitive, so "Smile" does not match "smile". With
            // duplicate names the first entry in list order wins.
            var facetex = faceTextureList.FirstOrDefault(x => x.Name.Equals(name));
            // The fallback applies only when no entry matches. A matching entry whose FaceTexture
            // is unassigned returns null, not the normal face.
            return (facetex == null) ? normalFaceTexture : facetex.FaceTexture;
        }
        
        /// <summary>
        /// Serializable so that faceTextureList shows up as editable rows in the inspector. Name is
        /// the key used by GetFaceTextureByName.
        /// </summary>
        [System.Serializable]
        public class FaceTextureInfo
        {
            public string Name;
            public Texture FaceTexture;
        }

        // ステータス画面やバトル画面の技名の左にあるカットイン
        [SerializeField] BattleCharaImageScriptableObject battleCharaImageInfo;
        public BattleCharaImageScriptableObject BattleCharaImageInfo { get { return battleCharaImageInfo; } }

        // 通常攻撃のエフェクト
        [Header("通常攻撃")]
        [SerializeField] Transform normalAttackProjecTilePrefab;
        public Transform NormalAttackProjectilePrefab { get { return normalAttackProjecTilePrefab; } }

        // 通常攻撃のタイミングを遅らせる技がある場合における、タイミング
        [SerializeField] float normalAttackDelayBeforeShoot = 0.5f;
        public float NormalAttackDelayBeforeShoot { get { return normalAttackDelayBeforeShoot; } }

        // スキルのカメラワーク
        [Header("スキル")]
        [SerializeField] CameraWorkObject skillCameraWork;
		public CameraWorkObject SkillCameraWork { get { return skillCameraWork; } }

        // 超必殺
        [Header("超必殺")]
        [SerializeField] CameraWorkObject specialSkillCameraWork;
		public CameraWorkObject SpecialSkillCameraWork { get { return specialSkillCameraWork; } }

        // ボイスデータ
        [Header("ボイス")]
        [SerializeField] CharaVoiceData voiceData;
        public CharaVoiceData VoiceData { get { return voiceData; } }

        // スカートのSpringBone
        [Header("スカートのSpringBone")]
        [SerializeField] bool isUseSkirtSpringBone = true;
        public bool IsUseSkirtSpringBone { get { return isUseSkirtSpringBone; } }

        [SerializeField] float springBoneRadius = 0.075f;
        public float SpringBoneRadius { get { return springBoneRadius; } }

        [SerializeField] float springBoneStiffForce = 0.1f;
        public float SpringBoneStiffForce { get { return springBoneStiffForce; } }

        // 足のコライダー
        [SerializeField] float legColliderRadius = 0.1f;
        public float LegColliderRadius { get { return legColliderRadius; } }

        /// <summary>
        /// Two positions per leg collider pair. The tiny default Y values (0.0018 and 0.0030) only
        /// make sense in the model's own bone scale.
        /// </summary>
        [SerializeField] Vector3 legCollider1Pos = new Vector3(0, 0.0018f, 0);
        public Vector3 LegCollider1Pos { get { return legCollider1Pos; } }

        [SerializeField] Vector3 legCollider2Pos = new Vector3(0, 0.0030f, 0);
        public Vector3 LegCollider2Pos { get { return legCollider2Pos; } }

        // お尻のコライダー
        [SerializeField] bool isUseHipCollider;
        public bool IsUseHipCollider { get { return isUseHipCollider; } }

        [SerializeField] Vector3 hipColliderPos = new Vector3(0f, 0.0011f, 0.00029f);
        public Vector3 HipColliderPos { get { return hipColliderPos; } }

        [SerializeField] float hipColliderRadius = 0.1f;
        public float HipColliderRadius { get { return hipColliderRadius; } }

        // 脛のコライダー
        [SerializeField] bool isUseLowerLegCollider;
        public bool IsUseLowerLegCollider { get { return isUseLowerLegCollider; } }

        [SerializeField] float lowerLegColliderRadius = 0.1f;
        public float LowerLegColliderRadius { get { return lowerLegColliderRadius; } }

        [SerializeField] Vector3 lowerLegCollider1Pos = new Vector3(0, 0.0018f, 0);
        public Vector3 LowerLegCollider1Pos { get { return lowerLegCollider1Pos; } }

        [SerializeField] Vector3 lowerLegCollider2Pos = new Vector3(0, 0.0030f, 0);
        public Vector3 LowerLegCollider2Pos { get { return lowerLegCollider2Pos; } }

        // スカート以外のSpringBone
        [Header("スカート以外のSpringBone")]
        [SerializeField] SpringBoneInfo[] otherSpringBoneArray;
        public SpringBoneInfo[] OtherSpringBoneArray { get { return otherSpringBoneArray; } }

        [SerializeField] SpringColliderInfo[] otherSpringColliderArray;
        public SpringColliderInfo[] OtherSpringColliderArray { get { return otherSpringColliderArray; } }


        // FBX外から組み込むオブジェクト
        [Header("FBX外から組み込むオブジェクト")]
        [SerializeField] List<ExternalPartsInfo> externalPartsList;
        public List<ExternalPartsInfo> ExternalPartsList { get { return externalPartsList; } }

        /// <summary>
        /// One object to attach: the prefab, the name of the parent to place it under, and its
        /// local position and rotation as Vector3 values.
        /// </summary>
        [System.Serializable]
        public class ExternalPartsInfo
        {
            public GameObject PartsGo;
            public string ParentName;
            public Vector3 LocalPos;
            public Vector3 LocalRot;
        }

        [System.Serializable]
        public class SpringBoneInfo
        {
            [SerializeField] string boneName;
            public string BoneName { get { return boneName; } }

            /// <summary>
            /// The per-bone defaults of 0.075 and 0.1 match the skirt spring-bone defaults, so a
            /// new array entry behaves like the skirt unless edited.
            /// </summary>
            [SerializeField] float radius = 0.075f;
            public float Radius { get { return radius; } }

            [SerializeField] float stiffForce = 0.1f;
            public float StiffForce { get { return stiffForce; } }

            [SerializeField] bool isUseSwingVec = true;
            public bool IsUseSwingVec { get { return isUseSwingVec; } }
        }

        [System.Serializable]
        public class SpringColliderInfo
        {
            [SerializeField] string parentBoneName;
            public string ParentBoneName { get { return parentBoneName; } }

            [SerializeField] Vector3 localPos;
            public Vector3 LocalPos { get { return localPos; } }
            
            /// <summary>
            /// No default here, so a new collider entry starts with radius 0 until it is set.
            /// </summary>
            [SerializeField] float radius;
            public float Radius { get { return radius; } }
        }

        /// <summary>
        /// Returns UnityEngine.Object.name, which for an asset loaded from disk is its file name,
        /// so renaming the asset changes this value.
        /// </summary>
        public string Name { get { return name; } }
        
        public void Save(Texture normalTexture, Texture skillFaceTexture, Color cutinBgColor, Sprite cutinSprite, Transform normalAttackProjectilePrefab, Transform normalAttackHitPrefab, string skillName, CameraWorkObject skillCameraWork, string specialSkillName, CameraWorkObject specialSkillCameraWork)
        {
        }
    }
}
