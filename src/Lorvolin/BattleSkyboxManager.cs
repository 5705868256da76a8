/*
 * Switches the battle scene between a profile-driven sky taken from the settings asset and a fixed
 * low-spec sky. SetSkyBox maps the shared skybox type onto a time type, or falls back to the
 * legacy path. The new path enables the time-of-day controller and copies the matching entry's
 * profiles, sun-shaft flag and fog distances onto the scene. The legacy path reverses those
 * switches and applies fixed fog, material and light values. Both paths write the same camera
 * components and RenderSettings fog, so whichever runs last decides the scene state.
 */
using System.Linq;
using UnityEngine;
using Funly.SkyStudio;
using UnityEngine.PostProcessing;
using UnityStandardAssets.ImageEffects;

namespace Lorvolin
{
    public class BattleSkyboxManager : CommonLibrary.SingletonMonoBehaviour<BattleSkyboxManager>
    {
        /// <summary>
        /// Hides the inherited camera member; this camera must carry PostProcessingBehaviour and
        /// SunShafts, since both methods use them without a null check.
        /// </summary>
        [SerializeField] new Camera camera;
        [SerializeField] TimeOfDayController timeOfDayController;
        [SerializeField] BattleSkyboxSettingsScriptableObject skyboxSettings;
        [SerializeField] Material lowSpecSkyMaterial;
        [SerializeField] Light lowSpecDirectionalLight;
        [SerializeField] Color lowSpecFogColor;
        
        /// <summary>天球セット</summary>
        public void SetSkyBox(CommonLibrary.SkyboxType skyboxType)
        {
            // Any value other than Noon, Evening or Night goes to the low-spec path.
            switch (skyboxType)
            {
                case CommonLibrary.SkyboxType.Noon:
                    SetNewSkybox(BattleSkyboxSettingsScriptableObject.SkyboxTimeType.Noon);
                    break;
                case CommonLibrary.SkyboxType.Evening:
                    SetNewSkybox(BattleSkyboxSettingsScriptableObject.SkyboxTimeType.Evening);
                    break;
                case CommonLibrary.SkyboxType.Night:
                    SetNewSkybox(BattleSkyboxSettingsScriptableObject.SkyboxTimeType.Night);
                    break;
                default:
                    SetLegacySkybox();
                    break;
            }
        }

        /// <summary>新しい天球をセットする</summary>
        public void SetNewSkybox(BattleSkyboxSettingsScriptableObject.SkyboxTimeType skyboxTimeType, bool isHighSpec = true)
        {
            // If several entries share a time type, the first wins; if none matches, nothing below
            // runs and the scene keeps its previous sky.
            var targetInfo = skyboxSettings.SkyboxList.FirstOrDefault(x => x.SkyboxTimeType == skyboxTimeType);
            if (targetInfo != null)
            {
                // Undoes the light that SetLegacySkybox turns on.
                lowSpecDirectionalLight.enabled = false;
                timeOfDayController.gameObject.SetActive(true);
                timeOfDayController.skyProfile = targetInfo.SkyProfile;
                var postProcessingBehaviour = (camera.GetComponent<PostProcessingBehaviour>());
                postProcessingBehaviour.profile = targetInfo.PostProcessingProfile;
                // With isHighSpec false the profile is still assigned, but post-processing stays
                // off.
                postProcessingBehaviour.enabled = isHighSpec;

                var sunShafts = camera.GetComponent<SunShafts>();
                // Example: an entry with IsSunShaftEnabled true and isHighSpec false leaves sun
                // shafts off.
                sunShafts.enabled = targetInfo.IsSunShaftEnabled && isHighSpec;

                // Fog colour is not set here, so it keeps any value the legacy path left.
                RenderSettings.fogStartDistance = targetInfo.FogStart;
                RenderSettings.fogEndDistance = targetInfo.FogEnd;
            }
        }

        /// <summary>低スペック向けの天球をセットする</summary>
        public void SetLegacySkybox()
        {
            lowSpecDirectionalLight.enabled = true;
            timeOfDayController.gameObject.SetActive(false);
            
            RenderSettings.skybox = lowSpecSkyMaterial;

            var postProcessingBehaviour = (camera.GetComponent<PostProcessingBehaviour>());
            postProcessingBehaviour.enabled = false;
            var sunShafts = camera.GetComponent<SunShafts>();
            sunShafts.enabled = false;

            // Fixed distances replace the per-entry FogStart and FogEnd used by SetNewSkybox.
            RenderSettings.fogStartDistance = 15;
            RenderSettings.fogEndDistance = 80;
            RenderSettings.fogColor = lowSpecFogColor;
            RenderSettings.sun = null;
        }
    }
}
