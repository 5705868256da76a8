/*
 * Holds one sky configuration per time of day for battles. BattleSkyboxManager looks up an entry
 * by SkyboxTimeType and copies its profiles, sun-shaft flag and fog distances onto the scene.
 */
using System.Collections.Generic;
using Funly.SkyStudio;
using UnityEngine;
using UnityEngine.PostProcessing;

namespace Lorvolin
{
    [CreateAssetMenu(
        menuName = "ScriptableObject/BattleSkyboxSettingsScriptableObject", 
        fileName = "BattleSkyboxSettingsScriptableObject", 
        order = 10000)]
    public class BattleSkyboxSettingsScriptableObject : ScriptableObject
    {
        public enum SkyboxTimeType
        {
            /// <summary>
            /// Values start at 1, so a default-initialized field (0) matches no entry.
            /// </summary>
            Noon = 1,
            Evening = 2,
            Night = 3,
        }

        [System.Serializable]
        public class SkyboxInfo
        {
            public SkyboxTimeType SkyboxTimeType;
            public SkyProfile SkyProfile;
            public PostProcessingProfile PostProcessingProfile;
            public bool IsSunShaftEnabled;
            public float FogStart;
            public float FogEnd;
        }

        /// <summary>
        /// Order matters: the manager uses the first entry with a matching time type.
        /// </summary>
        [SerializeField] List<SkyboxInfo> skyboxList;
        public List<SkyboxInfo> SkyboxList => skyboxList;
    }
}
