/*
 * Runs the debug options and the sample and checker scenes through the game host and checks what
 * each leaves behind: scene objects, save data, time scale, sounds and logged errors. Every test
 * boots a scene with Start, which waits for a known object path in Show() and then lets the frame
 * settle. It then drives the scene with Click or with the "debug" host command through Debug.
 * ShownDamage and Playing read the on-screen damage number and the playing audio clips, so that
 * assertions can check visible results rather than internal state.
 */
using System;
using System.IO;
using System.Linq;
using CommonLibrary;
using Effekseer;
using Host;
using Lorvolin;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary> デバッグ項目（SROptions）とサンプル画面 </summary>
	public class DebugAndSampleTests : GameTestBase
	{
		/// <summary>
		/// Sends "debug" plus the argument as one host command and returns the host's text reply.
		/// An empty argument lists every option, and "Name value" sets one.
		/// </summary>
		static string Debug(string arg) { return GameHost.Execute("debug " + arg); }

		static void Start(string scene, string readyPath)
		{
			GameHost.Start(scene);
			// Waits until the ready path appears in the scene dump, then runs half a second more
			// so the scene's start-up work is done before the first click.
			RunUntil(() => Show().Contains(readyPath));
			Run(0.5f);
		}

		/// <summary> 表示中のダメージ（数字の画像の並び）。無ければ -1 </summary>
		static int ShownDamage()
		{
			var damage = UnityEngine.Object.FindObjectsOfType<DamageImageController>().LastOrDefault();
			if (damage == null) return -1;
			// Each digit is an Image whose sprite name is "numberSpriteArray" plus the digit. With
			// the prefix stripped, the digits are joined in child order: sprites ...5 and ...7
			// give "57", which parses to 57. LastOrDefault takes the most recently found damage
			// object.
			var digits = damage.GetComponentsInChildren<Image>().Where(i => i.sprite != null).Select(i => i.sprite.name.Replace("numberSpriteArray", ""));
			return int.Parse(string.Concat(digits));
		}

		static bool Playing(string clip)
		{
			// True if any AudioSource on the sound manager is playing a clip with exactly this
			// name.
			return SoundManager.Instance.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip.name == clip);
		}

		[Fact]
		public void DebugListsTheOptionsAndRunsThemInBattle()
		{
			Start("Battle", "BattleUIManager/charaButton");
			// The listing shows properties as "Category/Name = value" and methods as
			// "Category/Name()".
			Assert.Contains("General/TimeScale = 1", Debug(""));
			Assert.Contains("Skybox/HighSpecNight()", Debug(""));

			Debug("CreateBonusCrystal");
			Run(0.5f);
			Assert.NotNull(GameObject.Find("presentBoxHolderTr").transform.Find("Crystal(Clone)"));
			Assert.Equal("TimeScale = 2\n", Debug("TimeScale 2"));
			Assert.Equal(2f, Time.timeScale);
			// Asking for 20 reads back 10, so the test expects the option to cap the time scale at
			// 10.
			Assert.Equal("TimeScale = 10\n", Debug("TimeScale 20"));
			Debug("SetLastLoginDateYesterday");
			// The login time must be one day back, within six minutes either way.
			Assert.InRange(DateTime.Now - GameManager.Instance.PlayerInfo.LastLoginDateTime, TimeSpan.FromHours(23.9), TimeSpan.FromHours(24.1));
			Debug("LowSpecSkybox");
			Assert.False(Camera.main.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().enabled);
			Debug("MoveToBattleSample");
			RunUntil(() => ActiveScene() == "BattleSampleScene");
			Assert.Empty(UnityEngine.Debug.Errors);
		}

		[Fact]
		public void AnOptionThatFailsIsLoggedAndTheGameGoesOn()
		{
			Start("Title", "proceedButton");
			Debug("CreatePresentBox");
			Assert.Contains(UnityEngine.Debug.Errors, e => e.StartsWith("System.NullReferenceException"));
			Run(0.5f);
			Assert.Contains("proceedButton", Show());
		}

		[Fact]
		public void ReleasedBgmAndCharactersReachTheSave()
		{
			Start("Title", "proceedButton");
			Debug("ReleaseAllBGM");
			Debug("ReleaseAllChara");
			// The test relies on pause writing the save, so that the unlocks made above are what
			// the restarted game loads.
			GameHost.Execute("pause");

			Restart();
			Start("Title", "proceedButton");
			var gm = GameManager.Instance;
			Assert.NotNull(gm.GetUnlockedInfo(3, UnlockDataType.Bgm));
			Assert.NotNull(gm.GetUnlockedInfo(4, UnlockDataType.Bgm));
			// After ReleaseAllChara the restarted save holds six battle characters, and three
			// support characters have their second effect open.
			Assert.Equal(6, gm.BattleCharaOwnList.Count);
			Assert.Equal(3, gm.SupportCharaOwnList.Count(s => s.IsSecondEffectOpen));
		}

		[Fact]
		public void DeleteAllPlayerPrefsStartsAFreshSave()
		{
			Start("Title", "proceedButton");
			Debug("ReleaseAllChara");
			GameHost.Execute("pause");
			// Resume is needed so the game runs again before the reset. The reset sends it to the
			// Battle scene with only the two starting characters.
			GameHost.Execute("resume");
			Debug("DeleteAllPlayerPrefs");
			RunUntil(() => ActiveScene() == "Battle");
			Assert.Equal(2, GameManager.Instance.BattleCharaOwnList.Count);
			GameHost.Execute("pause");

			Restart();
			Start("Title", "proceedButton");
			// The counts are checked again after a restart, so the wiped save was also the one
			// written to disk.
			Assert.Equal(2, GameManager.Instance.BattleCharaOwnList.Count);
			Assert.Empty(GameManager.Instance.SupportCharaOwnList);
		}

		[Fact]
		public void BattleSampleAttacksShowDamageAndThePickersSwapCharactersAndEnemies()
		{
			Start("BattleSampleScene", "charaChangeButtonPrefab(Clone)[4]");
			Click("reimuAttackButton1");
			RunUntil(() => ShownDamage() >= 0);
			Assert.InRange(ShownDamage(), 50, 99);
			// The first number must disappear before the second attack, so the next reading cannot
			// be the old one.
			RunUntil(() => ShownDamage() < 0);

			Click("reimuAttackButton2");
			// The second attack is a skill: its name is shown first, and its damage is larger,
			// from 225 to 275.
			RunUntil(() => Show().Contains("skillNameText  \"桜吹雪\""));
			RunUntil(() => ShownDamage() >= 0);
			Assert.InRange(ShownDamage(), 225, 275);

			Click("charaChangeButton");
			Assert.Contains("charaChangeButtonPrefab(Clone)[0]/Text  \"ハル\"", Show());
			Click("charaChangeButtonHolderTr/charaChangeButtonPrefab(Clone)[0]");
			Run(0.1f);
			// Just after a pick the old model is gone and the holder has no child yet.
			Assert.Equal(0, GameHost.Find("BattleSampleManager/playerHolderTr1").transform.childCount);
			// The attack buttons are only clicked once the camera is back in normal mode after the
			// swap.
			RunUntil(() => UnityEngine.Object.FindObjectOfType<Sample.SampleCameraController>().IsCameraNormalMode);
			Click("reimuAttackButton1");
			Click("reimuAttackButton2");
			Assert.Empty(UnityEngine.Debug.Errors);
			Click("charaChangeButtonHolderTr/charaChangeButtonPrefab(Clone)[3]");
			Run(0.1f);
			GameHost.Find("playerHolderTr1/Fuyu(Clone)");
			Click("enemyChangeButtonHolderTr/charaChangeButtonPrefab(Clone)[1]");
			Run(0.1f);
			GameHost.Find("enemyHolderTr/Koumori(Clone)");
			Assert.Empty(UnityEngine.Debug.Errors);
		}

		[Fact]
		public void BattleSampleSideButtonsAndTheSceneThatIsNotThere()
		{
			Start("BattleSampleScene", "charaChangeButtonPrefab(Clone)[4]");
			var light = GameHost.Find("BattleSampleManager/directionalLight").GetComponent<Light>();
			var before = light.shadows;
			Click("shadowOnOffButton");
			Assert.NotEqual(before, light.shadows);
			// Clearing the record first means Single sees only the effect started by this button.
			EffekseerSystem.PlayedEffects.Clear();
			Click("effectTestButton");
			Assert.Equal("Hit", EffekseerSystem.PlayedEffects.Single().Effect.name);
			Click("skyboxNightButton");
			Assert.True(Camera.main.GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().enabled);

			Click("gotoModelCheckerButton");
			Run(0.2f);
			// ModelChecker cannot be loaded, so the button logs the load error and the sample
			// scene stays active.
			Assert.Contains(UnityEngine.Debug.Errors, e => e.StartsWith("Scene 'ModelChecker' couldn't be loaded"));
			Assert.Equal("BattleSampleScene", ActiveScene());
		}

		[Fact]
		public void BattleSampleScreenshotIsSavedOrItsErrorShown()
		{
			Start("BattleSampleScene", "charaChangeButtonPrefab(Clone)[4]");
			Click("screenshotButton");
			Run(0.2f);
			Click("screenShotSharePopupPrefab(Clone)/shareButton");
			Run(0.2f);
			// The share button writes the shot to DebugScreenShot.jpg in the data folder.
			var file = Path.Combine(DataDir, "DebugScreenShot.jpg");
			Assert.True(File.Exists(file));

			File.Delete(file);
			// A folder now stands at the file's path, so the next save cannot write the file and
			// the popup shows its failure text.
			Directory.CreateDirectory(Path.Combine(file, "x"));
			Run(0.6f);
			Click("screenShotSharePopupPrefab(Clone)/shareButton");
			Run(0.2f);
			Assert.Contains("\"スクリーンショットの保存に失敗しました。\"", Show());
		}

		[Fact]
		public void Scene1PlaysAnimationsCameraWorkAndSwitches()
		{
			Start("Scene1", "charaChangeButtonPrefab(Clone)[5]");
			var animator = GameHost.Find("charaHolderTr/Haru(Clone)/Model").GetComponent<Animator>();
			Click("button1");
			// Each numbered button puts the character's Animator straight into its attack state.
			Assert.Equal("Atk1", animator.CurrentState);
			Click("button2");
			Assert.Equal("Atk2", animator.CurrentState);

			Click("button3");
			RunUntil(() => Show().Contains("skillNameText  \"ここにスキル名がでるよ！\""));
			RunUntil(() => ShownDamage() >= 0);
			Assert.InRange(ShownDamage(), 100, 199);

			Click("charaChangeButtonHolderTr/charaChangeButtonPrefab(Clone)[1]");
			Run(0.1f);
			var natsu = GameHost.Find("charaHolderTr/Natsu(Clone)").GetComponent<BattleCharaController>();
			// The test waits for any earlier cut-in to close, so the one found next belongs to
			// this skill.
			RunUntil(() => UnityEngine.Object.FindObjectOfType<CutInController>() == null);
			Click("button3");
			RunUntil(() => UnityEngine.Object.FindObjectOfType<CutInController>() != null);
			// The cut-in shown is the sprite of the character now on the field.
			Assert.Contains(UnityEngine.Object.FindObjectOfType<CutInController>().GetComponentsInChildren<Image>(), i => i.sprite == natsu.CutinSprite);
			Run(2f);
			Click("enemyChangeButtonHolderTr/charaChangeButtonPrefab(Clone)[2]");
			Run(0.1f);
			GameHost.Find("enemyHolderTr/Hitodama(Clone)");
			Click("pauseButton");
			// The pause button sets the time scale to 0, and a second click undoes it. The first
			// time-scale click gives 0.1.
			Assert.Equal(0f, Time.timeScale);
			Click("pauseButton");
			Click("timeScaleButton");
			Assert.Equal(0.1f, Time.timeScale);
			Click("timeScaleButton");
			Click("timeScaleButton");
			Click("gotoBattleButton");
			RunUntil(() => ActiveScene() == "BattleSampleScene");
			// Whatever scale the buttons left, the time scale is back at 1 once the battle sample
			// opens.
			Assert.Equal(1f, Time.timeScale);
			Assert.Empty(UnityEngine.Debug.Errors);
		}

		[Fact]
		public void VoiceCheckerPlaysEachVoiceAndTogglesTheBgm()
		{
			Start("VoiceChecker", "voiceCheckButtonPrefab(Clone)[17]");
			// Each button row is labelled with its clip group and clip name. Row 4 is Natsu's
			// skill voice.
			Assert.Contains("voiceCheckButtonPrefab(Clone)[4]/nameText  \"NatsuVoice - NatsuVoiceSkill\"", Show());
			Click("voiceCheckButtonPrefab(Clone)[4]/button");
			Assert.True(Playing("NatsuVoiceSkill"));

			Click("VoiceCheckerManager/bgmButton");
			Assert.True(Playing("BgmBattle1"));
			// The short run lets the music start properly before the button is clicked again to
			// stop it.
			Run(0.6f);
			Click("VoiceCheckerManager/bgmButton");
			Assert.False(Playing("BgmBattle1"));
		}
	}
}
