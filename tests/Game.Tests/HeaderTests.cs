/*
 * Exercises the header buttons from a battle entered through StartBattle: achievements and their
 * rewards, BGM choice and unlocking, volume sliders and the credit link, environment settings,
 * screenshot sharing, and help. Assertions combine the UI dump with state in GameManager,
 * SoundManager, AchievementManager and scene objects. Row builds the path of a cloned list row or
 * popup.
 */
using System.IO;
using System.Linq;
using CommonLibrary;
using Host;
using Lorvolin;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary> ヘッダーのボタン：アチーブメント、BGM、設定、環境設定、スクショ共有、ヘルプ </summary>
	public class HeaderTests : GameTestBase
	{
		/// <summary>
		/// For example, Row("bgmListButtonPrefab", 3) gives "bgmListButtonPrefab(Clone)[3]", while
		/// a negative index gives just "...(Clone)" for a single popup.
		/// </summary>
		static string Row(string list, int index) { return list + "(Clone)" + (index < 0 ? "" : "[" + index + "]"); }

		[Fact]
		public void AnAchievementReachedInPlayShowsAToastAndItsRewardIsClaimed()
		{
			StartBattle();
			// Allows up to 90 seconds of game time for normal play to reach the enemy-level
			// achievement and show its toast.
			RunUntil(() => Show().Contains("achievementText  \"敵レベル5に到達\""), 90);
			int crystal = GameManager.Instance.PlayerInfo.CrystalCount;
			Click("achievementButton");
			Run(1f);
			Click(Row("achievementListButtonPrefab", 0) + "/button");
			Run(2f);
			// Claiming the first row adds 50 crystals, after which that row's button is disabled.
			Assert.Equal(crystal + 50, GameManager.Instance.PlayerInfo.CrystalCount);
			Assert.Contains(Row("achievementListButtonPrefab", 0) + "/button  [button (disabled)]", Show());
		}

		[Fact]
		public void AchievementConditionsAndTheBgmUnlockReward()
		{
			StartBattle();
			var achievements = AchievementManager.Instance;
			// The defeat achievement (id 2) has its threshold at 20: 19 defeats leave it
			// unachieved, and 20 achieve it.
			achievements.CheckEnemyDefeatCount(19);
			Assert.DoesNotContain(achievements.AchievementList, a => a.Master.Id == 2 && a.IsAchieved);
			achievements.CheckEnemyDefeatCount(20);
			Assert.Contains(achievements.AchievementList, a => a.Master.Id == 2 && a.IsAchieved);
			// A single summon check achieves id 7.
			achievements.CheckTakeGacha();
			Assert.Contains(achievements.AchievementList, a => a.Master.Id == 7 && a.IsAchieved);

			// BGM 3 は開放されるまで選べない
			Click("bgmButton");
			Run(1f);
			// BGM row 3 stays disabled until its unlock reward is claimed.
			Assert.Contains(Row("bgmListButtonPrefab", 3) + "/button  [button (disabled)]", Show());
			Click(Row("bgmSelectPopupPrefab", -1) + "/closeButton");
			Run(1.5f);
			Click("achievementButton");
			Run(1f);
			// Claiming achievement row 1 adds BGM 3 to UnLockedBgmIdList.
			Click(Row("achievementListButtonPrefab", 1) + "/button");
			Run(2f);
			Assert.Contains(3, GameManager.Instance.UnLockedBgmIdList);
			// Closes every open popup so the bgm button can be reached again.
			PopupManager.Instance.HideAll();
			Run(1.5f);
			Click("bgmButton");
			Run(1f);
			Assert.Contains(Row("bgmListButtonPrefab", 3) + "/button  [button]", Show());
		}

		[Fact]
		public void ChoosingABgmPlaysAndSavesIt()
		{
			StartBattle();
			Click("bgmButton");
			Run(1f);
			Click(Row("bgmListButtonPrefab", 2) + "/button");
			Run(0.5f);
			// Choosing row 2 stores id 2 as the playing BGM and puts the matching clip on the
			// first AudioSource.
			Assert.Equal(2, GameManager.Instance.PlayerInfo.PlayingBgmId);
			Assert.Equal("BgmBattle1", SoundManager.Instance.GetComponents<AudioSource>()[0].clip.name);
		}

		[Fact]
		public void SettingsSlidersChangeVolumesAtOnceAndCreditOpensItsUrl()
		{
			StartBattle();
			Click("settingsButton");
			Run(1f);
			// Each slider writes its value into SettingInfo straight away, without a confirm step.
			GameHost.Slide("bgmSlider", 0.2f);
			GameHost.Slide("seSlider", 0.3f);
			GameHost.Slide("voiceSlider", 0.4f);
			var setting = GameManager.Instance.SettingInfo;
			Assert.Equal((0.2f, 0.3f, 0.4f), (setting.BgmVolume, setting.SeVolume, setting.VoiceVolume));
			// Precision 3 compares to three decimal places. This shows the BGM volume is applied
			// to the playing source, not just stored.
			Assert.Equal(0.2f, SoundManager.Instance.GetComponents<AudioSource>()[0].volume, 3);
			Click("creditButton");
			// Application.OpenedUrls records each opened URL; the last one must be the credit URL.
			Assert.Equal(Define.CREDIT_URL, Application.OpenedUrls.Last());
		}

		[Fact]
		public void EnvironmentSettingsChangeShadowSkyAndField()
		{
			StartBattle();
			Click("settingsButton");
			Run(1f);
			Click("environmentSettingsButton");
			Run(1f);
			GameHost.Toggle("shadowToggle");
			GameHost.Toggle("eveningSkyboxToggle");
			Click(Row("fieldListButtonPrefab", 1) + "/button");
			Run(1f);
			var setting = GameManager.Instance.SettingInfo;
			// Turning shadows off sets the flag and also switches the battle scene's light to
			// LightShadows.None.
			Assert.True(setting.IsShadowInvalid);
			Assert.Equal(LightShadows.None, Object.FindObjectOfType<BattleManager>().GetComponentInChildren<Light>().shadows);
			Assert.Equal(SkyboxType.Evening, setting.SkyboxType);
			// Choosing the evening sky turns the noon toggle off, so the two act as one choice.
			Assert.Contains("noonSkyboxToggle  [toggle off]", Show());
			Assert.Equal("EveningSkyProfile", Object.FindObjectOfType<Funly.SkyStudio.TimeOfDayController>().skyProfile.name);
			// Field row 1 maps to field id 2, and that field's prefab is spawned under
			// fieldHolderTr.
			Assert.Equal(2, setting.FieldId);
			Assert.NotNull(GameObject.Find("BattleFieldManager/fieldHolderTr/" + MasterDataManager.Instance.GetFieldMasterById(2).ResourceName + "(Clone)"));
		}

		[Fact]
		public void ShareSavesAPngAndHandsItToTheShareSheetOrSaysTheSaveFailed()
		{
			StartBattle();
			Click("shareButton");
			Run(1f);
			Click(Row("screenShotSharePopupPrefab", -1) + "/shareButton");
			Run(1f);
			// The screenshot is written into the per-test DataDir that GAME_DATA_DIR points to.
			string file = Path.Combine(DataDir, "ScreenShot.jpg");
			// Compares the first four bytes of the saved file with the fixed header listed here.
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file).Take(4));
			// The share sheet receives the same path that was written.
			Assert.Equal(file, SWorker.SocialWorker.Shared.Last().ImagePath);

			// Replacing the file with a directory of the same name makes the next save fail, which
			// has to bring up the error popup.
			File.Delete(file);
			Directory.CreateDirectory(file);
			Click(Row("screenShotSharePopupPrefab", -1) + "/shareButton");
			Run(1f);
			Assert.Contains("\"エラー\"", Show());
		}

		[Fact]
		public void HelpShowsTheHelpText()
		{
			StartBattle();
			Click("helpButton");
			Run(1f);
			// Only the start of the help text is matched, so later wording does not affect the
			// test.
			Assert.Contains("helpText  \"【遊び方】", Show());
		}
	}
}
