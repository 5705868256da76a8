/*
 * Tests expeditions at two levels: through the screens, where characters are sent out, brought
 * back early and have their results collected, and through direct calls to ExpeditionProcessor for
 * the rules behind a result. The screen tests open places with StartBattle and OpenPlace, then
 * read labels, button states and counts from the Show() dump. The rule tests reseed
 * UnityEngine.Random before each ExpeditionProcessor.GetExpeditionResult call, so a result can be
 * compared with Expected, which replays the same draws. Several tests change master data and
 * support slots in memory so that a rate or quantity becomes known.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using CommonLibrary;
using Host;
using Lorvolin;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary> 探索：キャラを送り出し、終わらせ、結果を受け取る。結果の決まり方 </summary>
	public class ExpeditionTests : GameTestBase
	{
		/// <summary>
		/// Shortcut to the game manager, read fresh on each use, so it stays valid after Restart.
		/// </summary>
		static GameManager Game { get { return GameManager.Instance; } }

		/// <summary> チュートリアル済みのセーブで戦闘へ。ハル・ナツが出撃中で、ほかのキャラも持つ </summary>
		void StartBattle(params int[] charaIds)
		{
			// The base class's StartBattle runs this callback, which adds the extra character ids.
			StartBattle(() => { foreach (int id in charaIds) Game.AddBattleCharaOwnData(id); });
			Run(1f);
			Click("expeditionButton");
			// The place list is ready once the first place's name is shown.
			RunUntil(() => Show().Contains("\"古い神社\""));
		}

		/// <summary> 一覧の n 番目の場所を開く </summary>
		void OpenPlace(int n)
		{
			// n counts from 1 while sibling indexes count from 0, so OpenPlace(1) clicks index
			// [0].
			Click("placeListButtonPrefab(Clone)[" + (n - 1) + "]/button");
			RunUntil(() => Show().Contains("ExpeditionInfoManager/expeditionTimeText"));
		}

		/// <summary> 同名の兄弟の番号を除いて数える </summary>
		static int Count(string text, string part) { return Regex.Matches(Regex.Replace(text, @"\[\d+\]/", "/"), Regex.Escape(part)).Count; }

		[Fact]
		public void AChosenCharacterIsSentAndSavedAsExploring()
		{
			StartBattle(3);
			OpenPlace(1);
			// The two characters already in the battle party are marked as deployed on the send
			// screen.
			RunUntil(() => Count(Show(), "situationText  \"出撃中\"") == 2);
			string s = Show();
			Assert.Contains("expeditionTimeLabel  \"探索時間\"", s);
			Assert.Contains("expeditionTimeText  \"00:01:00\"", s);
			// Aki, the character in the third button, plays the Advantage state at place 1, and
			// the second button's character does not.
			Assert.Equal("Advantage", GameHost.Find("charaButtonPrefab(Clone)[2]/animator").GetComponent<Animator>().CurrentState);
			Assert.NotEqual("Advantage", GameHost.Find("charaButtonPrefab(Clone)[1]/animator").GetComponent<Animator>().CurrentState);

			Click("itemListButton");
			RunUntil(() => Show().Contains("gettableItemListPopupPrefab(Clone)/closeButton"));
			// The popup shows one item button for each master row of place 1.
			Assert.Equal(MasterDataManager.Instance.ExpeditionItemMaster.param.Count(x => x.PlaceId == 1),
				Count(Show(), "gettableItemListPopupPrefab(Clone)/itemIconHolderTr/itemButtonPrefab(Clone)/button"));

			Click("charaButtonPrefab(Clone)[2]/button");
			RunUntil(() => Show().Contains("titleText  \"探索確認\""));
			Click("okCancelPopupPrefab(Clone)/okButton");
			RunUntil(() => Show().Contains("expeditionTimeLabel  \"残り時間\""));
			Assert.Contains("returnButton  [button]", Show());
			var aki = Game.GetBattleCharaOwnDataById(3);
			Assert.Equal(1, aki.ExpeditingId);
			// The end time is about one minute ahead, which matches the 00:01:00 shown before
			// sending.
			Assert.InRange((aki.ExpeditionEndDateTime - DateTime.Now).TotalSeconds, 55, 60);

			// 一覧に探索中のアイコン、ほかの場所では探索中で選べない
			Click("backButton");
			RunUntil(() => GameObject.Find("onExpeditionTr") != null);
			OpenPlace(2);
			RunUntil(() => Show().Contains("situationText  \"探索中\""));
			// At another place the three buttons for deployed or exploring characters cannot be
			// clicked.
			Assert.Equal(3, Count(Show(), "charaButtonPrefab(Clone)/button  [button (disabled)]"));

			GameHost.Execute("pause");
			long end = aki.ExpeditionEndTime;
			Restart();
			GameHost.Start();
			RunUntil(() => ActiveScene() == "Title");
			Assert.Equal(1, Game.GetBattleCharaOwnDataById(3).ExpeditingId);
			// The same place and end time come back after a restart, so the expedition is kept in
			// the save.
			Assert.Equal(end, Game.GetBattleCharaOwnDataById(3).ExpeditionEndTime);
		}

		[Fact]
		public void AnExpeditionFinishesWhenItsTimeIsUpOrAtOnceAfterTheVideo()
		{
			StartBattle(3, 4);
			var aki = Game.GetBattleCharaOwnDataById(3);
			var fuyu = Game.GetBattleCharaOwnDataById(4);
			// The second argument is read as seconds: 3600 shows as 00:59:xx, and -1 puts the end
			// time in the past, so Aki's expedition is already over.
			aki.SetExpedition(1, -1);
			fuyu.SetExpedition(3, 3600);

			OpenPlace(1);
			RunUntil(() => Show().Contains("resultButton  [button]"));
			Assert.Contains("expeditionTimeText  \"00:00:00\"", Show());
			Assert.Contains("returnButton  [button (disabled)]", Show());
			Assert.True(aki.IsExpeditionFinished);

			Click("backButton");
			OpenPlace(3);
			RunUntil(() => Show().Contains("expeditionTimeText  \"00:59:"));
			Click("returnButton");
			RunUntil(() => Show().Contains("titleText  \"即時帰還\""));
			// Closing the popup with its close button cancels the early return, and Fuyu keeps
			// exploring.
			Click("okCancelPopupPrefab(Clone)/closeButton");
			Run(1f);
			Assert.False(fuyu.IsExpeditionFinished);
			Click("returnButton");
			RunUntil(() => Show().Contains("titleText  \"即時帰還\""));
			Click("okCancelPopupPrefab(Clone)/okButton");
			RunUntil(() => Show().Contains("resultButton  [button]"));
			Assert.True(fuyu.IsExpeditionFinished);
			Assert.Contains("expeditionTimeText  \"00:00:00\"", Show());
		}

		static int Owned()
		{
			var p = Game.PlayerInfo;
			// Gold, experience, crystals and item quantities are added into one number, so any
			// reward shows up as a difference.
			return p.Gold + p.Exp + p.CrystalCount + Game.ItemOwnList.Sum(x => x.Quantity);
		}

		[Fact]
		public void TheResultAddsTheShownItemsAndThePlaceIsIdleAgain()
		{
			StartBattle(3, 4);
			foreach (var (id, place) in new[] { (3, 3), (4, 2) })
			{
				Game.GetBattleCharaOwnDataById(id).SetExpedition(place, 0);
				Game.GetBattleCharaOwnDataById(id).SetExpeditionFinished();
			}

			OpenPlace(3);
			int before = Owned();
			Click("resultButton");
			// The gain is measured right after the click. The items are already added before the
			// popup lists them.
			int gained = Owned() - before;
			RunUntil(() => Count(Show(), "quantityText") >= Define.EXPEDITION_FIXED_ITEM_SLOT_COUNT);
			// Reads every quantity label of the form "x12" and keeps the number.
			var shown = Regex.Matches(Show(), "quantityText  \"x(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToList();
			Assert.Equal(shown.Sum(), gained);
			Assert.Equal(0, Game.GetBattleCharaOwnDataById(3).ExpeditingId);
			Assert.Contains("expeditionTimeLabel  \"探索時間\"", Show());
			// Once collected, the place is idle again and shows its full length, one hour, as the
			// time to explore.
			Assert.Contains("expeditionTimeText  \"01:00:00\"", Show());
			Assert.Contains("resultButton  [button (disabled)]", Show());

			// アイテムの無い場所では何も得られず、その旨の文字が出る
			Click("expeditionResultItemListPopupPrefab(Clone)/closeButton");
			RunUntil(() => GameObject.Find("noItemText") == null);
			Click("backButton");
			// Place 2 loses all its item rows in memory, so its result has nothing to give.
			MasterDataManager.Instance.ExpeditionItemMaster.param.RemoveAll(x => x.PlaceId == 2);
			OpenPlace(2);
			before = Owned();
			Click("resultButton");
			Assert.Equal(before, Owned());
			RunUntil(() => GameObject.Find("noItemText") != null);
			Assert.True(GameObject.Find("noItemText").GetComponent<Text>().enabled);
			Assert.Equal(0, Game.GetBattleCharaOwnDataById(4).ExpeditingId);
		}

		/// <summary> タイトルまで起動し、アキ（場所1・3が有利）を持たせる </summary>
		BattleCharaOwnData BootWithAki()
		{
			GameHost.Start();
			RunUntil(() => ActiveScene() == "Title");
			Game.AddBattleCharaOwnData(3);
			return Game.GetBattleCharaOwnDataById(3);
		}

		/// <summary> サポートキャラを枠に付け、その効果1を書き換える </summary>
		static void Attach(BattleCharaOwnData chara, int slot, int supportId, SupportEffectType effect1, int value)
		{
			Game.AddSupportCharaOwnData(supportId);
			chara.SetAttendant(slot, supportId);
			// The support character's master row is edited in memory, so its first effect gives a
			// known value to all targets.
			var master = MasterDataManager.Instance.SupportCharaMaster.param.First(x => x.Id == supportId);
			master.Effect1 = (int)effect1;
			master.Effect1Target = (int)SupportEffectTargetType.All;
			master.InitEffect1 = value;
		}

		static ExpeditionResultData Roll(int seed, int place)
		{
			// Reseeding makes the processor's draws repeatable, so Expected can replay them with
			// the same seed.
			UnityEngine.Random.InitState(seed);
			// Id 3 is Aki.
			return ExpeditionProcessor.GetExpeditionResult(place, new BattleCharaData(3));
		}

		/// <summary> 同じ種で、大成功・成功の順にそれぞれ0〜99を振って率と比べたときの結果 </summary>
		static ExpeditionResultType Expected(int seed, int greatRate, int successRate)
		{
			UnityEngine.Random.InitState(seed);
			// The success draw is only made if the great-success draw fails, so the second number
			// is the one the processor would draw next.
			if (UnityEngine.Random.Range(0, 100) < greatRate) return ExpeditionResultType.GreatSuccess;
			return UnityEngine.Random.Range(0, 100) < successRate ? ExpeditionResultType.Success : ExpeditionResultType.Normal;
		}

		[Fact]
		public void GradesFollowThePlaceRatesLuckAndBuffs()
		{
			var aki = BootWithAki();
			int luck = new BattleCharaData(3).Luck;
			var seen = new System.Collections.Generic.HashSet<ExpeditionResultType>();
			void Check(int place, int great, int success)
			{
				for (int seed = 0; seed < 200; seed++)
				{
					var type = Roll(seed, place).ResultType;
					Assert.Equal(Expected(seed, great, success), type);
					seen.Add(type);
				}
			}
			// 有利な場所は大成功に、それ以外は成功に運が乗る
			Check(1, Define.EXPEDITION_ADV_PERCENT[0] + luck, Define.EXPEDITION_ADV_PERCENT[1]);
			Check(2, Define.EXPEDITION_NORMAL_PERCENT[0], Define.EXPEDITION_NORMAL_PERCENT[1] + luck);
			// Over 200 seeds and two places all three grades occur, so every branch of Expected is
			// compared at least once.
			Assert.Equal(3, seen.Count);

			// 成功率アップ（ユキの効果2、10%）は両方の率に掛かり、レア率プラスは大成功に足される
			Game.AddSupportCharaOwnData(2);
			Game.GetSupportCharaOwnDataById(2).ReleaseSecondEffect();
			aki.SetAttendant(0, 2);
			Attach(aki, 1, 1, SupportEffectType.ExpeditionRareRatePlus, 30);
			// The 10% raise is integer arithmetic applied before the +30 is added. For example, a
			// great rate of 25 gives 25*110/100 = 27, then 57.
			Check(1, (Define.EXPEDITION_ADV_PERCENT[0] + luck) * 110 / 100 + 30, Define.EXPEDITION_ADV_PERCENT[1] * 110 / 100);
		}

		[Fact]
		public void FixedPicksAreCommonByWeightAndVariablePicksWidenWithTheGrade()
		{
			var aki = BootWithAki();
			int Rarity(int itemId) { return MasterDataManager.Instance.GetItemMasterById(itemId).Rarity; }
			// Common rows are those of place 1 whose item rarity is at most 3. Fixed picks come
			// only from these.
			var common = MasterDataManager.Instance.ExpeditionItemMaster.param.Where(x => x.PlaceId == 1 && Rarity(x.ItemId) <= 3).ToList();
			// Item 1's share of the common rows' total weight is what its count among fixed picks
			// should approach.
			float goldShare = common.First(x => x.ItemId == 1).Percent / (float)common.Sum(x => x.Percent);
			int widest = 0;
			float MeanVariable()
			{
				int n = 0, total = 0, gold = 0;
				for (int seed = 0; seed < 300; seed++)
				{
					var r = Roll(seed, 1);
					var fixedItems = r.GottenItemList.Take(Define.EXPEDITION_FIXED_ITEM_SLOT_COUNT).ToList();
					var variable = r.GottenItemList.Skip(Define.EXPEDITION_FIXED_ITEM_SLOT_COUNT).ToList();
					Assert.Equal(Define.EXPEDITION_FIXED_ITEM_SLOT_COUNT, fixedItems.Count);
					Assert.All(fixedItems, x => Assert.True(Rarity(x.ItemData.Master.Id) <= 3));
					gold += fixedItems.Count(x => x.ItemData.Master.Id == 1);
					// The highest allowed rarity for variable picks is 3 on Normal, 4 on Success
					// and 5 on GreatSuccess.
					int max = r.ResultType == ExpeditionResultType.GreatSuccess ? 5 : r.ResultType == ExpeditionResultType.Success ? 4 : 3;
					Assert.All(variable, x => Assert.True(Rarity(x.ItemData.Master.Id) <= max));
					widest = Math.Max(widest, variable.Select(x => Rarity(x.ItemData.Master.Id)).DefaultIfEmpty(0).Max());
					// Only Normal results count toward the mean, so a wider pool on better grades
					// cannot change it.
					if (r.ResultType == ExpeditionResultType.Normal)
					{
						n++;
						total += variable.Count;
					}
				}
				// 固定枠は重みで選ぶ
				Assert.InRange(gold / 900f, goldShare - 0.05f, goldShare + 0.05f);
				return total / (float)n;
			}

			// The test expects each common row to be picked with its Percent chance, so the mean
			// count per roll is their sum over 100. For example, rows of 50 and 30 give 0.8.
			float perRoll = common.Sum(x => x.Percent) / 100f;
			Assert.InRange(MeanVariable(), perRoll - 0.3f, perRoll + 0.3f);
			// 転生1回で可変枠を2回振る
			aki.IncreaseReviveCount();
			Assert.InRange(MeanVariable(), 2 * perRoll - 0.4f, 2 * perRoll + 0.4f);
			// Over both loops at least one variable pick reached rarity 5.
			Assert.Equal(5, widest);
		}

		[Fact]
		public void ItemQuantityBuffsRaiseEveryQuantity()
		{
			var aki = BootWithAki();
			var rows = MasterDataManager.Instance.ExpeditionItemMaster.param.Where(x => x.PlaceId == 1).ToList();
			int MaxOf(GottenItemData d) { return rows.First(x => x.ItemId == d.ItemData.Master.Id).MaxQuantity; }
			// With no buffs each item comes with exactly its MaxQuantity from place 1's rows.
			Assert.All(Roll(1, 1).GottenItemList, d => Assert.Equal(MaxOf(d), d.Quantity));

			Attach(aki, 0, 1, SupportEffectType.ExpeditionItemQuantityUp, 50);
			// A +50% buff multiplies every quantity with integer division. For example, a maximum
			// of 3 becomes 3*150/100 = 4.
			Assert.All(Roll(1, 1).GottenItemList, d => Assert.Equal(MaxOf(d) * 150 / 100, d.Quantity));
		}
	}
}
