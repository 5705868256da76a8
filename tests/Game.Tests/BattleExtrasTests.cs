/*
 * Covers the battle side systems: battle items opened from the header, the bonus objects that
 * cross the battle and offer ad rewards, the reward for time spent in the background, and the
 * daily login bonus. Every test starts a battle with StartBattle, then changes state directly
 * through the GameManager, PlayerInfo and BattleModel singletons. The tests check both that state
 * and the text dump from Show(). Debug options spawn the bonuses, and pause and resume with a
 * rewound BackGroundTime fake a long absence.
 */
using System;
using System.Linq;
using CommonLibrary;
using Host;
using Lorvolin;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary> 戦闘アイテム、戦闘中ボーナス、放置報酬、ログインボーナス </summary>
	public class BattleExtrasTests : GameTestBase
	{
		static PlayerInfo Player { get { return GameManager.Instance.PlayerInfo; } }

		static BattleModel Model { get { return SingletonClass<BattleModel>.Instance; } }

		/// <summary>
		/// Owned quantity of the item with this id.
		/// </summary>
		static int Held(int id) { return GameManager.Instance.GetItemOwnDataById(id).Quantity; }

		/// <summary> ヘッダーのアイテムボタンから n 番目（0 から）の戦闘アイテムの確認画面を開く </summary>
		static void OpenItem(int n)
		{
			// Each 0.6 s wait lets a popup open before the next click; index 0 is the skill potion
			// and index 1 the small skill potion in these tests.
			Click("useItemButton");
			Run(0.6f);
			Click("itemButtonPrefab(Clone)[" + n + "]/button");
			Run(0.6f);
		}

		[Fact]
		public void ASkillPotionIsSpentAndClearsEveryCooldownAndNoneLeftDisablesUse()
		{
			StartBattle();
			GameManager.Instance.AddItemOwnData(Define.SKILL_RECOVER_ITEM_ID, 1);
			// Cooldowns are reset to their start values first, so the potion's effect can be seen.
			Model.ResetCoolTime(1, BattleAttackType.Skill);
			Model.ResetCoolTime(2, BattleAttackType.SpecialSkill);
			OpenItem(0);
			Assert.Contains("itemNameText  \"スキルポーション\"", Show());
			Assert.Contains("itemQuantityText  \"x1\"", Show());
			Click("useButton");
			Run(0.1f);
			Assert.Equal(0, Held(Define.SKILL_RECOVER_ITEM_ID));
			Assert.Equal(0f, Model.GetCurrentCoolTime(1, BattleAttackType.Skill).Value);
			Assert.Equal(0f, Model.GetCurrentCoolTime(2, BattleAttackType.SpecialSkill).Value);
			Run(1.5f);
			// The item popup closes by itself after use.
			Assert.DoesNotContain("battleItemSelectPopupPrefab", Show());

			// 持っていなければ赤の x0 で、使えない
			OpenItem(0);
			Assert.Contains("itemQuantityText  \"x0\"", Show());
			// With none held, the quantity text is red as well as showing x0.
			Assert.Equal(Color.red, GameHost.Find("itemQuantityText").GetComponent<UnityEngine.UI.Text>().color);
			Assert.Contains("useButton  [button (disabled)]", Show());
			// Debug.Errors collects logged errors; it must stay empty for the whole flow.
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void TheSmallSkillPotionShortensTheCooldowns()
		{
			StartBattle();
			GameManager.Instance.AddItemOwnData(Define.LOW_SKILL_RECOVER_ITEM_ID, 2);
			Model.ResetCoolTime(1, BattleAttackType.SpecialSkill);
			OpenItem(1);
			float before = Model.GetCurrentCoolTime(1, BattleAttackType.SpecialSkill).Value;
			Click("useButton");
			Run(0.1f);
			Assert.Equal(1, Held(Define.LOW_SKILL_RECOVER_ITEM_ID));
			// The cooldown drops by the constant and by up to 0.2 s more for the frames that run;
			// e.g. before 30 with a reduction of 10 must land between 19.8 and 20.
			Assert.InRange(Model.GetCurrentCoolTime(1, BattleAttackType.SpecialSkill).Value, before - Define.LOW_SKILL_RECOVER_REDUCE_COOLTIME - 0.2f, before - Define.LOW_SKILL_RECOVER_REDUCE_COOLTIME);
		}

		/// <summary> 前のボーナスが通り過ぎた後、デバッグ項目でボーナスを出し、カメラに映るまで待つ </summary>
		static void Spawn(string option, string name)
		{
			// Clears any bonus still in flight so the wait below can only match the new one;
			// DestroyImmediate removes it before the next dump.
			foreach (Transform t in GameObject.Find("presentBoxHolderTr").transform) UnityEngine.Object.DestroyImmediate(t.gameObject);
			DebugOptions.Run(option);
			// The object is only tappable once it is on camera, which can take up to 200 s of game
			// time.
			RunUntil(() => Show().Contains(name + "(Clone)  [tap]"), 200);
		}

		/// <summary> 画面のその位置をタッチする </summary>
		static void Tap(string name)
		{
			GameHost.Tap(name + "(Clone)");
			// Steps the host so the tap's handlers run before the caller asserts.
			GameHost.Step(2);
		}

		static void SpawnAndTap(string option, string name)
		{
			Spawn(option, name);
			Tap(name);
		}

		[Fact]
		public void APresentBoxWithItsAdGivesExpUpTimeWithACountdown()
		{
			StartBattle();
			SpawnAndTap("CreatePresentBox", "PresentBox");
			// Tapping opens the ad prompt and removes the box; accepting starts 30 minutes of
			// double experience.
			Assert.Contains("messageText  \"動画を見て30分間、経験値2倍にしますか？\"", Show());
			Assert.DoesNotContain("PresentBox(Clone)  [tap]", Show());
			Click("okButton");
			Run(1f);
			Assert.True(Player.IsWithInExpUpTime());
			// The end time is 30 minutes from the accept, less the second of run time.
			Assert.InRange((Player.ExpUpEndDateTime - DateTime.Now).TotalMinutes, 29.9, 30);
			Assert.Contains("expUpRestTimeText  \"29:5", Show());

			// 撃破の報酬が倍になる
			RunUntil(() => Model.CurrentEnemyData.IsAlive && Model.CurrentEnemyData.IsReady);
			int exp = Player.Exp, enemyExp = Model.CurrentEnemyData.Exp;
			RunUntil(() => Player.Exp > exp, 30);
			Assert.Equal(exp + enemyExp * Define.PRESENTBOX_BONUS_EFFECT_RATE, Player.Exp);

			// 時間が過ぎると残り時間は消える
			Player.SetExpUpTime(-1);
			Run(0.1f);
			Assert.DoesNotContain("expUpRestTimeText", Show());
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void CrystalPotionAndCoinGiveTheirRewardsAndCancellingGivesNothing()
		{
			StartBattle();
			// The first crystal is refused with close: no crystals and the bonus is gone.
			SpawnAndTap("CreateBonusCrystal", "Crystal");
			int crystal = Player.CrystalCount;
			Click("closeButton");
			Run(1.5f);
			Assert.Equal(crystal, Player.CrystalCount);
			Assert.DoesNotContain("Crystal(Clone)  [tap]", Show());

			SpawnAndTap("CreateBonusCrystal", "Crystal");
			crystal = Player.CrystalCount;
			Click("okButton");
			Run(0.2f);
			Assert.Equal(crystal + Define.PRESENTBOX_CRYSTAL_AMOUNT, Player.CrystalCount);
			// The bonus popup shows the amount gained and disappears by itself.
			Assert.Contains("GetExtraBonusUI(Clone)/crystalText  \"5\"", Show());
			Run(1.5f);
			Assert.DoesNotContain("GetExtraBonusUI", Show());

			SpawnAndTap("CreateBonusSkillPotion", "SkillPotion");
			Assert.Contains("動画を見てスキルポーションを1個取得しますか？", Show());
			Click("okButton");
			Run(0.2f);
			Assert.Equal(Define.PRESENTBOX_SKILLPOTION_AMOUNT, Held(Define.PRESENTBOX_SKILLPOTION_ID));
			Run(1.5f);

			// コインは確認なしで、2秒後にインタースティシャル広告
			Spawn("CreateBonusCoin", "Coin");
			int gold = Player.Gold;
			// The private interstitialAd field is read by reflection; a new instance there marks
			// that the interstitial was shown.
			var ad = typeof(AdManager).GetField("interstitialAd", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			var first = ad.GetValue(AdManager.Instance);
			Tap("Coin");
			Assert.Equal(gold + Define.PRESENTBOX_COIN_AMOUNT, Player.Gold);
			Assert.DoesNotContain("okButton", Show());
			// The ad object is still the same at 1.5 s and has changed by 2.5 s.
			Run(1.5f);
			Assert.Same(first, ad.GetValue(AdManager.Instance));
			Run(1f);
			Assert.NotSame(first, ad.GetValue(AdManager.Instance));
			Assert.Empty(Debug.Errors);
		}

		/// <summary> 分数前にバックグラウンドへ行き、いま戻ったことにする </summary>
		static void PauseFor(double minutes)
		{
			// BackGroundTime is written between pause and resume, so resume measures the away time
			// from it.
			GameHost.Execute("pause");
			Player.BackGroundTime = DateTime.Now.AddMinutes(-minutes).Ticks;
			GameHost.Execute("resume");
			Run(0.2f);
		}

		[Fact]
		public void AResumeGrantsExpAndGoldAndTheMovieGrantsThemAgain()
		{
			StartBattle();
			int exp = Player.Exp, gold = Player.Gold;
			var enemy = Model.CurrentEnemyData;
			// Expected reward is floor(enemy value × 60 × rate); the 60.5 minutes below are paid
			// as 60, e.g. enemy exp 5 with a rate of 0.2 gives 60.
			int e = Mathf.FloorToInt(enemy.Exp * 60 * Define.RESUME_REWARD_EXP_GOLD_RATE);
			int g = Mathf.FloorToInt(enemy.Gold * 60 * Define.RESUME_REWARD_EXP_GOLD_RATE);
			PauseFor(60.5);
			Assert.Contains("getResumeRewardPopupPrefab(Clone)/expText  \"" + e + "\"", Show());
			Assert.Contains("getResumeRewardPopupPrefab(Clone)/goldText  \"" + g + "\"", Show());
			Assert.Equal(exp + e, Player.Exp);
			Assert.Equal(gold + g, Player.Gold);

			// The movie button grants the same amounts once more and clears the stored bonus
			// minutes.
			Click("movieButton");
			Run(0.2f);
			Assert.Contains("messageText  \"経験値とお金をさらに獲得！\"", Show());
			Assert.Equal(exp + 2 * e, Player.Exp);
			Assert.Equal(gold + 2 * g, Player.Gold);
			Assert.Equal(0, GameManager.Instance.ResumeBonusMinutes);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ResumeMinutesBelowTheMinimumGiveNothingAndAreCappedAtTheMaximum()
		{
			StartBattle();
			// Half a minute below the minimum shows no reward popup.
			PauseFor(Define.RESUME_REWARD_MIN_MINUTES - 0.5);
			Assert.DoesNotContain("getResumeRewardPopupPrefab", Show());

			int exp = Player.Exp;
			// Three times the maximum away time is paid as the maximum.
			int cap = Mathf.FloorToInt(Model.CurrentEnemyData.Exp * Define.RESUME_REWARD_MAX_MINUTES * Define.RESUME_REWARD_EXP_GOLD_RATE);
			PauseFor(Define.RESUME_REWARD_MAX_MINUTES * 3);
			Assert.Contains("getResumeRewardPopupPrefab(Clone)/expText  \"" + cap + "\"", Show());
			Assert.Equal(exp + cap, Player.Exp);
		}

		[Fact]
		public void ANewDayShowsTheComingDaysAndGrantsTodaysBonus()
		{
			StartBattle();
			// Starting a battle counts the first login.
			Assert.Equal(1, Player.TotalLoginCount);
			// The debug option moves the last login to yesterday; the resume runs the login check.
			DebugOptions.Run("SetLastLoginDateYesterday");
			GameHost.Execute("pause");
			GameHost.Execute("resume");
			Run(0.2f);
			string shown = Show();
			// The list starts at the next day: index 0 is day 2, index 5 is day 7, and day 1 is
			// not shown.
			Assert.Contains("[0]/dateText  \"2日目\"", shown);
			Assert.Contains("[5]/dateText  \"7日目\"", shown);
			Assert.DoesNotContain("1日目", shown);
			// Today's crystals are granted at once, before the reward popup appears.
			Assert.Equal(10, Player.CrystalCount);
			Assert.Contains("crystalText  \"10\"", shown);
			// The close button only appears later, together with the reward popup.
			Assert.DoesNotContain("loginBonusPopupPrefab(Clone)/closeButton", shown);

			Run(1.5f);
			Assert.Contains("getRewardPopupPrefab(Clone)/rewardNameText  \"幻想結晶\"", Show());
			Click("loginBonusPopupPrefab(Clone)/closeButton");
			Run(1.5f);
			Assert.DoesNotContain("loginBonusPopupPrefab", Show());

			// 同じ日にもう一度戻っても出ない
			GameHost.Execute("pause");
			GameHost.Execute("resume");
			Run(0.2f);
			Assert.DoesNotContain("loginBonusPopupPrefab", Show());
			Assert.Equal(2, Player.TotalLoginCount);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void LoginDaysCountByCalendarDateAndAStreakBreaksAfterAGap()
		{
			StartBattle();
			// One minute before today's midnight is a new calendar day, so Login counts it and the
			// streak grows; a second call the same day returns false.
			Player.LastLoginTime = DateTime.Now.Date.AddMinutes(-1).Ticks;
			Assert.True(Player.Login());
			Assert.Equal(2, Player.TotalLoginCount);
			Assert.Equal(2, Player.ConsecutiveLoginCount);
			Assert.False(Player.Login());

			// A three-day gap still raises the total but restarts the streak at 1.
			Player.LastLoginTime = DateTime.Now.AddDays(-3).Ticks;
			Assert.True(Player.Login());
			Assert.Equal(3, Player.TotalLoginCount);
			Assert.Equal(1, Player.ConsecutiveLoginCount);
		}

		[Fact]
		public void TheComingDaysStopAtTheTableEndAndStartOverAfterIt()
		{
			StartBattle();
			var rows = MasterDataManager.Instance.LoginBonusMaster.param;
			// One day before the table's end, only the last two rows remain; past the end the list
			// starts over, e.g. with 10 rows a total of 11 shows the first
			// LOGINBONUS_DISPLAY_DATECOUNT rows.
			Player.TotalLoginCount = rows.Count - 1;
			Assert.Equal(new[] { rows[rows.Count - 2].Id, rows[rows.Count - 1].Id }, LoginBonusManager.GetUpcomingLoginBonusList().Select(x => x.Id));
			Player.TotalLoginCount = rows.Count + 1;
			Assert.Equal(rows.Take(Define.LOGINBONUS_DISPLAY_DATECOUNT).Select(x => x.Id), LoginBonusManager.GetUpcomingLoginBonusList().Select(x => x.Id));
		}
	}
}
