/*
 * Drives the summon screen through GameHost clicks, then checks both the UI text dump from Show()
 * and player state in GameManager. Every test starts from OpenGacha, which enters a battle from a
 * finished-tutorial save, grants crystals and select tickets, and waits for the summon button to
 * be listed. The tests cover a single summon, ten in a row, the select ticket, and buttons
 * disabled for lack of resources. They also cover the draw table, by calling
 * GachaProcessor.DoGacha under seeded Random, and the limit-break cap that turns further
 * duplicates into a bonus item.
 */
using System.Linq;
using CommonLibrary;
using Host;
using Lorvolin;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary> 召喚：1回、10連、選択チケット、抽選と限界突破の決まり </summary>
	public class GachaTests : GameTestBase
	{
		/// <summary>
		/// Reads GameManager.Instance on each access instead of holding it, so it always follows
		/// whatever object the singleton returns after a Restart.
		/// </summary>
		static GameManager Game { get { return GameManager.Instance; } }

		/// <summary> チュートリアル済みのセーブで戦闘から、結晶とチケットを持って召喚画面へ </summary>
		void OpenGacha(int crystals, int tickets = 0)
		{
			// The battle has to be running before the crystals and tickets are added, because
			// StartBattle is what boots the game and creates PlayerInfo.
			StartBattle();
			Game.PlayerInfo.IncreaseCrystal(crystals);
			// tickets defaults to 0, so this call is still made with a zero count when a test only
			// needs crystals.
			Game.AddItemOwnData(Define.SELECTABLE_GACHATICKET_ITEM_ID, tickets);
			Click("BattleUIManager/gachaButton");
			// Waits until the summon screen lists its single-summon button. Run(0.5f) then gives
			// half a second of extra frames before any test clicks.
			RunUntil(() => Show().Contains("GachaManager/gachaButton"));
			Run(0.5f);
		}

		/// <summary>
		/// Builds a fresh ItemData for the id on every call and reads its OwnData.Quantity, so the
		/// value is taken at call time.
		/// </summary>
		static int Quantity(int itemId) { return new ItemData(itemId).OwnData.Quantity; }

		[Fact]
		public void ASingleSummonSpendsCrystalsAndShowsTheNewCharacter()
		{
			// Grants exactly one summon's cost. The confirm popup then reads "50/50", which shows
			// that GACHA_CRYSTAL_COUNT is 50 here.
			OpenGacha(Define.GACHA_CRYSTAL_COUNT);
			Click("GachaManager/gachaButton");
			Assert.Contains("crystalQuantityText  \"50/50\"", Show());
			Click("yesButton");
			// While the result plays, the close button is disabled, so the test waits for the
			// character name before trying to close.
			Assert.Contains("GachaManager/closeButton  [button (disabled)]", Show());
			RunUntil(() => Show().Contains("charaNameText  \"アキ\""));
			Assert.Contains("newTextTr  \"NEW\"", Show());
			// 50 crystals minus one summon of 50 leaves 0. Character 3 is owned afterwards because
			// a first draw always yields it, as the draw-rule test checks.
			Assert.Contains("crystalText  \"0\"", Show());
			Assert.NotNull(Game.GetBattleCharaOwnDataById(3));

			Click("GachaManager/closeButton");
			// Closing must remove every GachaManager line from the dump before the error log is
			// checked.
			RunUntil(() => !Show().Contains("GachaManager"));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void TenInARowSpendsTenTimesTheCostAndListsTenResults()
		{
			// Ten times the cost; the confirm shows 500/500.
			OpenGacha(Define.GACHA_CRYSTAL_COUNT * 10);
			Click("GachaManager/gachaConsecutiveButton");
			Assert.Contains("crystalQuantityText  \"500/500\"", Show());
			Click("yesButton");
			Run(0.5f);
			// The consecutive result popup holds one icon per draw, in draw order.
			Assert.Equal(10, GameHost.Find("gachaConsecutiveResultPopupPrefab(Clone)/charaIconHolderTr").transform.childCount);
			Assert.Equal(0, Game.PlayerInfo.CrystalCount);
			// ハルとナツの2体に、10回ぶんの新規・限界突破・ボーナスアイテムが加わる
			int got = Game.BattleCharaOwnList.Concat<object>(Game.SupportCharaOwnList).Count()
				+ Game.BattleCharaOwnList.Sum(x => x.LimitBreakCount) + Game.SupportCharaOwnList.Sum(x => x.LimitBreakCount)
				+ Quantity(Define.MAX_LIMITBREAK_BONUS_ITEM_ID);
			// Worked count: the save starts with two owned characters. Each of the ten draws adds
			// exactly one of these: a new character, one limit-break step, or one bonus item. So 2
			// + 10 = 12.
			Assert.Equal(12, got);
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ASelectTicketSummonsTheChosenCharacter()
		{
			// No crystals and one select ticket.
			OpenGacha(0, 1);
			Click("GachaManager/selectGachaButton");
			Run(0.1f);
			// "1/1" means one ticket owned against the one needed.
			Assert.Contains("quantityText  \"1/1\"", Show());
			// The second icon ([1]) is the one that yields battle character 5, as the later
			// assertions show.
			Click("characterIconPrefab(Clone)[1]/button");
			Assert.Contains("messageText  \"ソラを召喚しますか？\"", Show());
			Click("okButton");
			RunUntil(() => Show().Contains("charaNameText  \"ソラ\""));
			Assert.Contains("newTextTr  \"NEW\"", Show());
			// The single ticket is consumed by the summon.
			Assert.Equal(0, Quantity(Define.SELECTABLE_GACHATICKET_ITEM_ID));
			Assert.NotNull(Game.GetBattleCharaOwnDataById(5));
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void ShortCrystalsOrNoTicketDisableTheSummon()
		{
			// One crystal short of a single summon: 50 - 1 = 49.
			OpenGacha(Define.GACHA_CRYSTAL_COUNT - 1);
			Click("GachaManager/gachaButton");
			// A shortfall is shown by wrapping the owned count in a red color tag, and the yes
			// button stays disabled.
			Assert.Contains("crystalQuantityText  \"<color=red>49</color>/50\"", Show());
			Assert.Contains("yesButton  [button (disabled)]", Show());
			Click("gachaConfirmPopupPrefab(Clone)/closeButton");
			Click("GachaManager/gachaConsecutiveButton");
			// The same 49 crystals are compared against 500 for ten in a row.
			Assert.Contains("crystalQuantityText  \"<color=red>49</color>/500\"", Show());
			Assert.Contains("yesButton  [button (disabled)]", Show());
			Click("gachaConsecutiveConfirmPopupPrefab(Clone)/closeButton");
			Click("GachaManager/selectGachaButton");
			Run(0.1f);
			// With no tickets the count shows "0/1" in red and the character icons cannot be
			// pressed.
			Assert.Contains("quantityText  \"<color=red>0</color>/1\"", Show());
			Assert.Contains("characterIconPrefab(Clone)[0]/button  [button (disabled)]", Show());
			// None of the refused attempts spent crystals, so 49 remain.
			Assert.Equal(49, Game.PlayerInfo.CrystalCount);
		}

		[Fact]
		public void AkiComesFirstThenOnlyDrawableRowsAndTheListShowsThem()
		{
			// No resources are needed here; DoGacha is called directly and only needs the game
			// running.
			OpenGacha(0);
			// With character 3 not yet owned, twenty different seeds all draw character 3 first.
			for (int seed = 0; seed < 20; seed++)
			{
				Random.InitState(seed);
				Assert.Equal(3, GachaProcessor.DoGacha().CharaId);
			}

			// 未所持で出現条件2のフユ、進化済みのユキは出ない
			Game.AddBattleCharaOwnData(3);
			Game.AddSupportCharaOwnData(2);
			Game.GetSupportCharaOwnDataById(2).SetEvolved();
			// 300 seeded draws are reduced to distinct (type, id) pairs, so the count reflects
			// which rows can be reached at all, not their weights.
			var drawn = Enumerable.Range(0, 300).Select(seed =>
			{
				Random.InitState(seed);
				var r = GachaProcessor.DoGacha();
				return (r.CharaType, r.CharaId);
			}).Distinct().ToList();
			// Exactly seven rows are reachable. Battle character 4 and the evolved support
			// character 2 are absent.
			Assert.Equal(7, drawn.Count);
			Assert.DoesNotContain((CharaType.BattleChara, 4), drawn);
			Assert.DoesNotContain((CharaType.SupportChara, 2), drawn);

			// 所持すれば出現条件2も対象になり、一覧に並ぶ
			Game.AddBattleCharaOwnData(4);
			Click("GachaManager/gettableCharaListButton");
			Assert.Equal(8, GameHost.Find("gachaGettableCharaListPopupPrefab(Clone)/charaIconHolderTr").transform.childCount);
		}

		[Fact]
		public void DuplicatesRaiseTheLimitBreakUpToTheCapThenGiveTheBonusItem()
		{
			// Crystals for one ten-in-a-row plus one select ticket.
			OpenGacha(Define.GACHA_CRYSTAL_COUNT * 10, 1);
			for (int i = 0; i < 4; i++) Game.AddBattleCharaOwnData(3);
			// Holds the owned-data object so its LimitBreakCount can be read after the summons.
			var aki = Game.GetBattleCharaOwnDataById(3);
			// アキだけが出る表
			foreach (var row in MasterDataManager.Instance.GachaMaster.param.Where(x => x.CharaType != 0 || x.CharaId != 3)) row.Weight = 0;

			// The select-ticket summon adds one more duplicate. Afterwards LimitBreakCount is 4,
			// and the result shows the max level rising from 80 to 90.
			Click("GachaManager/selectGachaButton");
			Run(0.1f);
			Click("characterIconPrefab(Clone)/button");
			Click("okButton");
			RunUntil(() => Show().Contains("limitBreakText  \"MaxLv. 80 → 90\""));
			Assert.Equal(4, aki.LimitBreakCount);

			// 10連：1回目で上限に達し、残り9回はボーナスアイテム。同じ10連の中でも前の結果を受けて表示する
			Run(1f);
			Click("GachaManager/gachaConsecutiveButton");
			Click("yesButton");
			Run(0.5f);
			// The first of the ten draws takes the count from 4 to
			// MAX_BATTLECHARA_LIMITBREAK_COUNT. The other 9 duplicates each give one bonus item,
			// so 10 - 1 = 9.
			Assert.Equal(Define.MAX_BATTLECHARA_LIMITBREAK_COUNT, aki.LimitBreakCount);
			Assert.Equal(9, Quantity(Define.MAX_LIMITBREAK_BONUS_ITEM_ID));
			var icons = GameHost.Find("gachaConsecutiveResultPopupPrefab(Clone)/charaIconHolderTr").transform.Cast<Transform>().ToList();
			// Icon 0 shows the max-level text. Each later icon shows the bonus item instead, so
			// every icon reflects the draws before it within the same ten.
			Assert.True(icons[0].Find("maxLvUpText").GetComponent<Text>().enabled);
			Assert.All(icons.Skip(1), t => Assert.True(t.Find("bonusItemIconImage").GetComponent<Image>().enabled));
			Assert.Empty(Debug.Errors);
		}
	}
}
