/*
 * Covers suppression battles: picking an enemy, choosing two members, winning, timing out,
 * escaping, rewards, and cooldowns. The path constants take a row index through string.Format.
 * OpenMembers goes from the enemy list through the info popup to member selection; Depart then
 * picks two characters, confirms, and waits for the rest-time header that appears once the battle
 * starts. State is read from GameManager's SuppressionInfo and the battle singletons.
 */
using System;
using System.Linq;
using CommonLibrary;
using Host;
using Lorvolin;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary> 討伐戦：敵とメンバーの選択、勝利・時間切れ・離脱、報酬とクールタイム </summary>
	public class SuppressionTests : GameTestBase
	{
		/// <summary>
		/// {0} is the zero-based row index filled in by string.Format.
		/// </summary>
		const string EnemyButton = "enemyListButtonPrefab(Clone)[{0}]/button";
		const string CharaButton = "charaButtonPrefab(Clone)[{0}]/button";
		const string MemberYes = "suppressionMemberSelectPopupPrefab(Clone)/yesButton";
		const string ResultClose = "suppressionResultItemListPopupPrefab(Clone)/closeButton";
		/// <summary>
		/// Appears only while a suppression battle runs, so tests use it as the sign that the
		/// battle has started.
		/// </summary>
		const string Header = "SuppressionHeaderManager(Clone)/restTimeText";

		static PlayerInfo Player { get { return GameManager.Instance.PlayerInfo; } }

		static SuppressionInfo Info(int id) { return GameManager.Instance.GetSuppressionInfoById(id); }

		/// <summary>
		/// Counts the dump lines containing the text.
		/// </summary>
		static int Count(string text) { return Show().Split('\n').Count(l => l.Contains(text)); }

		/// <summary> 一覧の index 番目（0 から）の敵の情報を開き、はいでメンバー選択へ </summary>
		void OpenMembers(int index)
		{
			Click("suppressionButton");
			// The list counts as shown once a recommended-level text appears.
			RunUntil(() => Show().Contains("Lv20〜"));
			Click(string.Format(EnemyButton, index));
			// 0.6 seconds lets each popup open before the next click.
			Run(0.6f);
			Click("suppressionEnemyInfoPopupPrefab(Clone)/yesButton");
			Run(0.6f);
		}

		/// <summary> 二人を選んで出撃し、討伐戦が始まるまで進める </summary>
		void Depart(int index, int first, int second)
		{
			OpenMembers(index);
			Click(string.Format(CharaButton, first));
			Click(string.Format(CharaButton, second));
			Run(0.6f);
			Click(MemberYes);
			Run(0.6f);
			Click("okButton");
			RunUntil(() => Show().Contains(Header));
		}

		[Fact]
		public void AnEnemyIsChosenWithTwoMembersAndItsCooldownStartsAtDeparture()
		{
			StartBattle();
			Click("suppressionButton");
			RunUntil(() => Show().Contains("recommendLvText  \"Lv20〜\""));
			Assert.Contains("nameText  \"ヤミノオウ\"", Show());
			Click(string.Format(EnemyButton, 0));
			Run(0.6f);
			var s = Show();
			Assert.Contains("speciesText  \"影/闇\"", s);
			// Enemy 0 has a 30-second time limit, a one-minute cooldown, no gimmick, and three
			// reward icons.
			Assert.Contains("timeLimitText  \"00:00:30\"", s);
			Assert.Contains("coolTimeText  \"00:01:00\"", s);
			Assert.Contains("gimmick1Text  \"なし\"", s);
			Assert.Equal(3, Count("itemHolderTr/itemIconPrefab(Clone)"));

			Click("suppressionEnemyInfoPopupPrefab(Clone)/yesButton");
			Run(0.6f);
			Click(string.Format(CharaButton, 1));
			// Choosing one member leaves the yes button disabled; it becomes pressable once a
			// second member is chosen.
			Assert.Contains(MemberYes + "  [button (disabled)]", Show());
			Click(string.Format(CharaButton, 0));
			Run(0.6f);
			Click(MemberYes);
			Run(0.6f);
			Assert.Contains("出撃しますか？", Show());
			Click("okButton");
			// The 60-second cooldown starts when ok is pressed, so between 55 and 60 seconds must
			// remain.
			Assert.InRange((Info(1).CooltimeEndDateTime - DateTime.Now).TotalSeconds, 55, 60);

			RunUntil(() => Show().Contains("SuppressionReadyManager/enemyNameText  \"ヤミノオウ\""));
			RunUntil(() => Show().Contains(Header));
			Assert.Equal("Battle", ActiveScene());
			// The chosen pair is in battle against a level-1 enemy, and the suppression button is
			// disabled while it runs.
			RunUntil(() => Show().Contains("charaUIController1/nameText  \"ナツ\""));
			Assert.Contains("enemyInfoControllerPrefab(Clone)/levelText  \"Lv.1\"", Show());
			Assert.Contains("suppressionButton  [button (disabled)]", Show());
			Assert.Empty(Debug.Errors);

			// 出撃時に保存されている
			Restart();
			// After Restart the cooldown is still active, which shows it was saved at departure
			// with no separate save step.
			Assert.True(Info(1).IsWithInCooltime);
		}

		[Fact]
		public void MembersOfAnotherSpeciesOrOnAnExpeditionCannotGo()
		{
			StartBattle();
			// Sending character 2 on expedition (1, 600) marks it as exploring.
			GameManager.Instance.GetBattleCharaOwnDataById(2).SetExpedition(1, 600);
			OpenMembers(2);
			var s = Show();
			Assert.Contains("situationText  \"出撃不可\"", s);
			Assert.Contains("situationText  \"探索中\"", s);
			// Two buttons are disabled: one for a member of another species and one for the member
			// on expedition.
			Assert.Equal(2, Count("/button  [button (disabled)]"));
			Assert.Contains(MemberYes + "  [button (disabled)]", s);
		}

		[Fact]
		public void AWinCountsTheBeatGivesTheRewardsAndRestoresTheNormalPair()
		{
			StartBattle();
			// Enemy row 0 with characters 1 and 0; the wait allows up to 40 seconds for the win.
			Depart(0, 1, 0);
			int gold = Player.Gold;
			RunUntil(() => Show().Contains(ResultClose), 40);
			Run(0.1f);
			Assert.Equal(1, Info(1).BeatCount);
			Assert.True(SuppressionBattleModel.Instance.IsWithInTimeLimit);
			Assert.Contains("quantityText  \"x1000\"", Show());
			// A win adds one to BeatCount, stays within the time limit, and pays 1000 gold.
			Assert.Equal(gold + 1000, Player.Gold);

			Click(ResultClose);
			RunUntil(() => Show().Contains("suppressionButton  [button]"));
			Assert.False(SuppressionBattleModel.Instance.IsSuppressionBattle);
			Assert.DoesNotContain("SuppressionHeaderManager", Show());
			RunUntil(() => Show().Contains("charaUIController1/nameText  \"ハル\""));
			// After closing the result, the normal pair comes back with character 1 in slot 1.
			Assert.Equal(1, Player.BattleCharaId1);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ATimeOutAboveHalfHpGivesNothingAndInvalidElementsBarelyHurt()
		{
			StartBattle();
			Depart(1, 0, 1);
			var logic = SingletonClass<BattleLogicProcessor>.Instance;
			var haru = SingletonClass<BattleModel>.Instance.GetCurrentBattleCharaData(1);
			// 有効属性は光と火：ハルの通常攻撃（破魔）は 1%、光のスキルは通る
			Assert.Equal(0.01f, logic.GetAttackEffectDamageSupplementRate(haru, haru, BattleAttackType.Normal, 9));
			Assert.True(logic.GetAttackEffectDamageSupplementRate(haru, haru, BattleAttackType.Skill, 9) > 0.01f);
			// Items cannot be used during a suppression battle.
			Assert.Contains("useItemButton  [button (disabled)]", Show());

			RunUntil(() => Show().Contains(ResultClose), 40);
			Run(0.1f);
			Assert.False(SuppressionBattleModel.Instance.IsWithInTimeLimit);
			// The time ran out with the enemy at half HP or more, so no reward rows are shown and
			// BeatCount stays 0.
			Assert.True(SingletonClass<BattleModel>.Instance.CurrentEnemyData.HpRate >= 0.5f);
			Assert.DoesNotContain("itemButtonPrefab(Clone)", Show());
			Assert.True(GameHost.Find("noItemText").GetComponent<Text>().enabled);
			Assert.Equal(0, Info(2).BeatCount);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ATimeOutBelowHalfHpGivesTheLossRewardsWithoutRareItems()
		{
			StartBattle();
			// 半減しても必ず出る確率にしておく
			foreach (var row in MasterDataManager.Instance.GetSuppressionItemMasterListById(2)) row.Percent = 200;
			int exp = Player.Exp;
			Depart(1, 0, 1);
			// Damages the enemy before the timeout.
			SingletonClass<BattleModel>.Instance.CurrentEnemyData.GetDamaged(600000);
			RunUntil(() => Show().Contains(ResultClose), 40);
			Run(0.1f);
			// The loss still pays 2000 exp and one of item 44, across two reward lines.
			Assert.Equal(exp + 2000, Player.Exp);
			Assert.Equal(1, GameManager.Instance.GetItemOwnDataById(44).Quantity);
			Assert.Equal(2, Count("/quantityText"));
			Assert.Equal(0, Info(2).BeatCount);
		}

		[Fact]
		public void EscapeAsksThenReturnsWithoutRewardOrBeatAndKeepsTheCooldown()
		{
			StartBattle();
			Depart(0, 0, 1);
			int gold = Player.Gold;
			Click("escapeButton");
			Run(0.6f);
			Assert.Contains("titleText  \"討伐戦を離脱\"", Show());
			Assert.Contains("okButtonText  \"離脱\"", Show());
			Click("okButton");
			RunUntil(() => Show().Contains("suppressionButton  [button]"));
			// Escaping gives no gold and no beat, but the cooldown set at departure stays.
			Assert.Equal(gold, Player.Gold);
			Assert.Equal(0, Info(1).BeatCount);
			Assert.True(Info(1).IsWithInCooltime);
			Assert.DoesNotContain(ResultClose, Show());
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void TheCooldownShowsItsRestTimeAndLocksTheEnemyUntilItEnds()
		{
			StartBattle();
			// Sets a 90-second cooldown; less than a second passes before the first "00:01:29" is
			// shown.
			GameManager.Instance.UpdateSuppressionCoolTime(1, 90);
			Click("suppressionButton");
			RunUntil(() => Show().Contains("restTimeText  \"00:01:29\""));
			Click(string.Format(EnemyButton, 0));
			Run(0.6f);
			Assert.Contains("suppressionEnemyInfoPopupPrefab(Clone)/yesButton  [button (disabled)]", Show());
			// The prefix "00:01:2" accepts any remaining time from 1:20 to 1:29.
			Assert.Contains("restTimeGroupTr/restTimeText  \"00:01:2", Show());

			// A cooldown of 0 ends it, which enables the yes button and removes the rest-time
			// text.
			GameManager.Instance.UpdateSuppressionCoolTime(1, 0);
			Run(0.2f);
			Assert.Contains("suppressionEnemyInfoPopupPrefab(Clone)/yesButton  [button]", Show());
			Assert.DoesNotContain("restTimeText", Show());
		}

		[Fact]
		public void RewardsRollRareItemsOnlyOnAWinAndHalveThePercentOnALoss()
		{
			// Only the title is needed, because rewards are rolled directly on the model.
			GameHost.Start();
			RunUntil(() => ActiveScene() == "Title");
			var model = SuppressionBattleModel.Instance;
			model.SetSuppressionEnemyData(1);
			// 1: お金 100%、43: 絹の布（レア度2、ここでは 1%）、45: 虹の宝石 50%（レア度4）
			MasterDataManager.Instance.GetSuppressionItemMasterListById(1)[1].Percent = 1;
			// The arrays are indexed by item id, counting drops over 400 seeds.
			int[] win = new int[50], loss = new int[50];
			for (int seed = 0; seed < 400; seed++)
			{
				UnityEngine.Random.InitState(seed);
				foreach (var d in model.GetRewardItemList(true)) win[d.ItemData.Master.Id]++;
				foreach (var d in model.GetRewardItemList(false))
				{
					loss[d.ItemData.Master.Id]++;
					// Money on a loss still pays 1000.
					if (d.ItemData.Master.Id == 1) Assert.Equal(1000, d.Quantity);
				}
			}
			// Money at 100% drops on every win; on a loss it is halved to 50%, about 200 of 400.
			// The 50% row gives about 200 on wins and none on losses.
			Assert.Equal(400, win[1]);
			Assert.InRange(loss[1], 150, 250);
			Assert.InRange(win[45], 150, 250);
			Assert.Equal(0, loss[45]);
			// 1% は負けると 0% になり、出ない
			Assert.InRange(win[43], 1, 15);
			Assert.Equal(0, loss[43]);
		}
	}
}
