/*
 * Debug options whose public properties and methods carry the display name, category, sort and
 * range attributes declared at the bottom. The actions change time scale, scenes, player save
 * data, in-battle bonus spawns, ads, unlocks, shadows and the skybox by calling the game's
 * singletons directly. A single static instance is exposed through Current, and OnPropertyChanged
 * raises the PropertyChanged event.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using CommonLibrary;
using Lorvolin;
using Lorvolin.Master;
using Unity.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = System.Object;

/// <summary>
/// Debug option set.
/// Options support attributes like DisplayName, Category and Sort.
/// </summary>
// ReSharper disable once CheckNamespace
public class SROptions
{
    #region Options

    /// <summary>
    /// The category strings group the entries; the Sort values order them within a group.
    /// </summary>
    private const string GeneralCategory = "General";
    private const string DebugCategory = "Debug";
    private const string TestCategory = "Test";
    private const string SkyboxCategory = "Skybox";

    /// <summary>
    /// Declared as 0 to 10 in steps of 0.1. The value is read and written straight through Unity's
    /// global Time.timeScale, so it affects the whole game at once.
    /// </summary>
    [Sort(0)]
    [DisplayName("TimeScale")]
    [NumberRange(0, 10)]
    [Category(GeneralCategory)]
    [Increment(.1)]
    public float TimeScale
    {
        get { return Time.timeScale; }
        set { Time.timeScale = value; }
    }
    
    [Category(GeneralCategory)]
    [DisplayName("MoveToBattleSample")]
    [Sort(1)]
    public void MoveToBattleSample()
    {
        SceneManager.LoadScene("BattleSampleScene");
    }
    
    [DisplayName("SetLastLoginDateYesterday")]
    [Sort(2)]
    [Category(DebugCategory)]
    public void SetLastLoginDateYesterday()
    {
        // Stores DateTime ticks, so the player data sees the last login as exactly 24 hours ago.
        CommonLibrary.GameManager.Instance.PlayerInfo.LastLoginTime = DateTime.Now.AddDays(-1).Ticks;
    }

    [Sort(2)]
    [DisplayName("CreatePresentBox")]
    [Category(DebugCategory)]
    public void CreatePresentBox()
    {
        // The four Create entries differ only in the BonusType they pass to the same manager call.
        SingletonMonoBehaviour<InBattleBonusManager>.Instance.CreatePresentBox(InBattleBonusManager.BonusType.PresentBox);
    }

    [Category(DebugCategory)]
    [Sort(2)]
    [DisplayName("CreateBonusCrystal")]
    public void CreateBonusCrystal()
    {
        SingletonMonoBehaviour<InBattleBonusManager>.Instance.CreatePresentBox(InBattleBonusManager.BonusType.Crystal);
    }

    [DisplayName("CreateBonusCoin")]
    [Category(DebugCategory)]
    [Sort(2)]
    public void CreateBonusCoin()
    {
        SingletonMonoBehaviour<InBattleBonusManager>.Instance.CreatePresentBox(InBattleBonusManager.BonusType.Coin);
    }

    [Category(DebugCategory)]
    [DisplayName("CreateBonusSkillPotion")]
    [Sort(2)]
    public void CreateBonusSkillPotion()
    {
        SingletonMonoBehaviour<InBattleBonusManager>.Instance.CreatePresentBox(InBattleBonusManager.BonusType.SkillPotion);
    }

    [DisplayName("ShowInterstitial")]
    [Sort(2)]
    [Category(DebugCategory)]
    public void ShowInterstitial()
    {
        AdManager.Instance.ShowInterstitial();
    }

    [Sort(1)]
    [DisplayName("ReleaseAllBGM")]
    [Category(DebugCategory)]
    public void ReleaseAllBGM()
    {
        // Only BGM entries flagged Locked in the master are unlocked.
        var lockedBgmList = MasterDataManager.Instance.BgmMaster.param.Where(x => x.Locked);
        foreach (var bgm in lockedBgmList)
        {
            GameManager.Instance.SetUnlocked(bgm.Id, UnlockDataType.Bgm);
        }
    }

    [Sort(1)]
    [DisplayName("ReleaseAllChara")]
    [Category(DebugCategory)]
    public void ReleaseAllChara()
    {
        // An owned-data entry is added for every battle and support character in the masters.
        foreach (var master in MasterDataManager.Instance.BattleCharaMaster.param)
        {
            GameManager.Instance.AddBattleCharaOwnData(master.Id);
        }

        foreach (var master in MasterDataManager.Instance.SupportCharaMaster.param)
        {
            GameManager.Instance.AddSupportCharaOwnData(master.Id);
        }

        // This runs after the add loops, so characters added above also get their second effect
        // released.
        foreach (var data in GameManager.Instance.SupportCharaOwnList)
        {
            data.ReleaseSecondEffect();
        }
    }

    [Category(DebugCategory)]
    [DisplayName("DeleteAllPlayerPrefs")]
    [Sort(2)]
    public void DeleteAllPlayerPrefs()
    {
        // The save data is wiped and flushed first. GameManager then reloads from the empty store
        // before the Battle scene is loaded again.
        PreviewLabs.PlayerPrefs.DeleteAll();
        PreviewLabs.PlayerPrefs.Flush();
        GameManager.Instance.LoadData();
        SceneManager.LoadScene("Battle");
    }
    
    [DisplayName("DeleteAllShadowTest")]
    [Category(TestCategory)]
    [Sort(2)]
    public void DeleteAllShadowTest()
    {
        // This does nothing unless a scene named "Battle" is currently loaded, because IsValid is
        // false otherwise.
        var scene = SceneManager.GetSceneByName("Battle");
        if (scene.IsValid())
        {
            // Walks every descendant of the scene roots and turns off both shadow casting and
            // shadow receiving on skinned meshes.
            var meshRenderers = scene.GetRootGameObjects().Descendants()
                .OfComponent<SkinnedMeshRenderer>();
            foreach (var meshRenderer in meshRenderers)
            {
                meshRenderer.castShadows = false;
                meshRenderer.receiveShadows = false;
            }
        }
    }
    
    [Sort(51)]
    [Category(SkyboxCategory)]
    [DisplayName("LowSpecSkybox")]
    public void SetLowSpecSkybox()
    {
        // Sort values 51 to 54 place the skybox entries in the order low-spec, noon, evening,
        // night.
        SingletonMonoBehaviour<BattleSkyboxManager>.Instance.SetLegacySkybox();
    }

    [Category(SkyboxCategory)]
    [DisplayName("HighSpecNoon")]
    [Sort(52)]
    public void SetHighSpecNoon()
    {
        // The three high-spec entries differ only in the time of day they pass.
        SingletonMonoBehaviour<BattleSkyboxManager>.Instance.SetNewSkybox(BattleSkyboxSettingsScriptableObject.SkyboxTimeType.Noon, true);
    }
    
    [Sort(53)]
    [DisplayName("HighSpecEvening")]
    [Category(SkyboxCategory)]
    public void SetHighSpecEvening()
    {
        SingletonMonoBehaviour<BattleSkyboxManager>.Instance.SetNewSkybox(BattleSkyboxSettingsScriptableObject.SkyboxTimeType.Evening, true);
    }

    [DisplayName("HighSpecNight")]
    [Category(SkyboxCategory)]
    [Sort(54)]
    public void SetHighSpecNight()
    {
        SingletonMonoBehaviour<BattleSkyboxManager>.Instance.SetNewSkybox(BattleSkyboxSettingsScriptableObject.SkyboxTimeType.Night, true);
    }

    #endregion

    #region AttributeClasses


    /// <summary>
    /// The range metadata can be placed only on properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : Attribute
    {
        public readonly double Max;
        public readonly double Min;

        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : Attribute
    {
        public readonly double Increment;

        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : Attribute
    {
        public readonly int SortPriority;

        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : Attribute
    {
        public readonly string Name;

        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }
    #endregion

    /// <summary>
    /// The instance is created once, when the class is first used, and is shared through Current.
    /// </summary>
    private static readonly SROptions _current = new SROptions();

    public static SROptions Current
    {
        get { return _current; }
    }

    public event SROptionsPropertyChanged PropertyChanged;

    /// <summary>
    /// The null check skips the call when no handler is subscribed.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, propertyName);
    }
}
