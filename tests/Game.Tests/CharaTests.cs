/*
 * Drives the character list and info scenes by clicking paths taken from the Show() dump, and
 * checks the results in the save data through GameManager. OpenList starts a battle and runs an
 * optional setup before the list opens, so the list is built from that state. OpenInfo and
 * OpenSupport go one level deeper, and Confirm presses an upgrade button followed by its yes
 * button. ClickAndWait's 0.6 s pause lets popups and tabs finish opening. Popup builds the path
 * prefix of a popup under popupHolderTr.
 */
using System.Linq;
using CommonLibrary;
using Host;
using Lorvolin;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary> キャラ一覧と詳細：レベルアップ、出撃、お供、封印解除、所持品、守護宝珠、転生、覚醒、進化 </summary>
	public class CharaTests : GameTestBase
	{
		/// <summary>
		/// Path prefix of list row 0, which holds character id 1.
		/// </summary>
		const string Haru = "battleCharaListButtonPrefab(Clone)[0]/";

		static string Row(int i) { return "battleCharaListButtonPrefab(Clone)[" + i + "]/"; }

		static GameManager Game { get { return GameManager.Instance; } }

		/// <summary> チュートリアル済みのセーブから戦闘へ行き、（持ち物を整えて）キャラ一覧を開く </summary>
		void OpenList(System.Action setup = null)
		{
			StartBattle();
			// Setup runs before the list opens, so the list reflects it.
			setup?.Invoke();
			Click("charaButton");
			RunUntil(() => Show().Contains(Haru + "lvGroup/lvText"));
			Run(0.5f);
		}

		/// <summary> 一覧の1行目（ハル）の詳細を開く </summary>
		void OpenInfo()
		{
			OpenList();
			Click(Haru + "button");
			RunUntil(() => Show().Contains("mainInfoGroupTr/charaNameText"));
		}

		/// <summary> 援助タブの row 行目の詳細を開く </summary>
		static void OpenSupport(int row, string name)
		{
			ClickAndWait("supportCharaButton");
			Click("supportCharaListButtonPrefab(Clone)[" + row + "]/button");
			RunUntil(() => Show().Contains("charaNameText  \"" + name + "\""));
		}

		/// <summary>
		/// A scene is valid only while it is loaded, so false means closing unloaded it.
		/// </summary>
		static bool Loaded(string scene) { return SceneManager.GetSceneByName(scene).IsValid(); }

		static void ClickAndWait(string path) { Click(path); Run(0.6f); }

		/// <summary>
		/// e.g. Popup("ok") gives "popupHolderTr/okPopupPrefab(Clone)/".
		/// </summary>
		static string Popup(string name) { return "popupHolderTr/" + name + "PopupPrefab(Clone)/"; }

		[Fact]
		public void TheListShowsOwnedAndSealedCharactersAndTheInfoPagesTurn()
		{
			OpenList();
			var list = Show();
			Assert.Contains(Haru + "nameText  \"ハル\"", list);
			Assert.Contains(Haru + "lvGroup/lvText  \"Lv.1/50\"", list);
			Assert.Contains(Haru + "lvGroup/lvUpCostText  \"10\"", list);
			Assert.Contains(Haru + "sallyText  \"出撃中\"", list);
			// Row 2 is sealed: the name is hidden and no level is shown; there is no row 5.
			Assert.Contains("[2]/nameText  \"？？？\"", list);
			Assert.DoesNotContain("[2]/lvGroup", list);
			Assert.DoesNotContain("[5]/", list);
			ClickAndWait("supportCharaButton");
			Assert.Contains("supportCharaListButtonPrefab(Clone)[2]/nameText  \"？？？\"", Show());
			Assert.DoesNotContain("organizeButton", Show());

			ClickAndWait("battleCharaButton");
			Click(Haru + "button");
			RunUntil(() => Show().Contains("charaNameText  \"ハル\""));
			Assert.Contains("mainInfoGroupTr/powerText  \"20\"", Show());
			// The info page renders a battle character on the CharaInfo3D layer.
			Assert.Contains(Object.FindObjectsOfType<BattleCharaController>(), c => c.gameObject.layer == LayerMask.NameToLayer("CharaInfo3D"));
			ClickAndWait("switchInfoButton");
			Assert.Contains("subInfoGroupTr/attack2NameText  \"桜吹雪\"", Show());
			Assert.DoesNotContain("mainInfoGroupTr", Show());
			// With two characters owned, right from the second goes back to the first.
			ClickAndWait("rightButton");
			Assert.Contains("charaNameText  \"ナツ\"", Show());
			ClickAndWait("rightButton");
			Assert.Contains("charaNameText  \"ハル\"", Show());
			ClickAndWait("leftButton");
			Assert.Contains("charaNameText  \"ナツ\"", Show());
			ClickAndWait("charaIllustButton");
			Assert.Contains(Popup("charaIllust") + "charaNameText  \"ナツ\"", Show());
			ClickAndWait(Popup("charaIllust") + "closeButton");

			ClickAndWait("backButton");
			Assert.False(Loaded("CharaInfo"));
			ClickAndWait("closeButton");
			Assert.False(Loaded("CharaList"));
			Assert.Empty(UnityEngine.Debug.Errors);
		}

		[Fact]
		public void ExpLevelsUpBattleAndSupportCharactersByTapAndHold()
		{
			OpenList();
			// One tap takes the level from 1 to 2 for 10 exp (1000 to 990), and the next level
			// shows a cost of 40.
			Game.PlayerInfo.Exp = 1000;
			ClickAndWait("battleCharaButton");
			GameHost.PointerDown(Haru + "lvGroup/lvUpButton");
			Assert.Equal(2, Game.GetBattleCharaOwnDataById(1).Lv);
			Assert.Equal(990, Game.PlayerInfo.Exp);
			Assert.Contains(Haru + "lvGroup/lvText  \"Lv.2/50\"", Show());
			Assert.Contains(Haru + "lvGroup/lvUpCostText  \"40\"", Show());

			// 長押し：1.5 秒後から 0.5 秒ごとに上がる
			Run(0.5f);
			// The press itself gives Lv 3, then ticks at 1.5, 2.0 and 2.5 s give 4, 5 and 6.
			GameHost.PointerDown(Haru + "lvGroup/lvUpButton", 2.6f);
			Run(3f);
			Assert.Equal(6, Game.GetBattleCharaOwnDataById(1).Lv);
			// 指を離した後は、同じ所に触れても（ナツの短い長押し）ハルは上がらない
			GameHost.PointerDown(Row(1) + "lvGroup/lvUpButton", 1f);
			Run(1.5f);
			Assert.Equal(6, Game.GetBattleCharaOwnDataById(1).Lv);

			// A support character's level-up from 1 to 2 costs 20 exp.
			Game.AddSupportCharaOwnData(1);
			Game.AddSupportCharaOwnData(2);
			ClickAndWait("supportCharaButton");
			int exp = Game.PlayerInfo.Exp;
			GameHost.PointerDown("supportCharaListButtonPrefab(Clone)[0]/lvGroup/lvUpButton");
			Assert.Equal(2, Game.GetSupportCharaOwnDataById(1).Lv);
			Assert.Equal(exp - 20, Game.PlayerInfo.Exp);
			Run(2f);
			// A short hold on support row 1 leaves row 0 at level 2.
			GameHost.PointerDown("supportCharaListButtonPrefab(Clone)[1]/lvGroup/lvUpButton", 1f);
			Run(1.5f);
			Assert.Equal(2, Game.GetSupportCharaOwnDataById(1).Lv);
		}

		[Fact]
		public void SortieTogglesOneCharacterOrOrganizesTwo()
		{
			OpenList(() =>
			{
				Game.AddBattleCharaOwnData(3);
				Game.AddBattleCharaOwnData(5);
				// Character 5 is sent on an expedition so it cannot take a slot.
				Game.GetBattleCharaOwnDataById(5).SetExpedition(1, 60);
			});
			var player = Game.PlayerInfo;
			// Both slots are full, so a third character is refused with a message.
			ClickAndWait(Row(2) + "sallyButton");
			Assert.Contains(Popup("ok") + "messageText  \"出撃キャラがいっぱいです\"", Show());
			ClickAndWait(Popup("ok") + "closeButton");
			// Removing the first character empties slot 1, and row 2 (id 3) then takes it.
			ClickAndWait(Haru + "sallyButton");
			Assert.Equal(0, player.BattleCharaId1);
			Assert.Contains(Haru + "sallyText  \"出撃\"", Show());
			ClickAndWait(Row(2) + "sallyButton");
			Assert.Equal(3, player.BattleCharaId1);
			Click(Row(3) + "sallyButton");
			Assert.Contains("\"探索中のキャラは出撃できません\"", Show());
			RunUntil(() => Show().Contains("charaUIController1/nameText  \"アキ\""));

			// 編成：もう一方の枠のキャラを選ぶと移り、空き枠があると決定できない。探索中は選べない
			ClickAndWait("organizeButton");
			var popup = Popup("battleMemberSelect");
			Assert.Contains(popup + "charaHolderTr/charaButtonPrefab(Clone)[3]/situationText  \"探索中\"", Show());
			// Choosing id 2, which sits in slot 2, moves it to slot 1 and leaves slot 2 empty, so
			// yes is disabled; picking row 0 fills it, giving [2, 1].
			ClickAndWait(popup + "charaHolderTr/charaButtonPrefab(Clone)[1]/button");
			Assert.Contains(popup + "yesButton  [button (disabled)]", Show());
			ClickAndWait(popup + "charaHolderTr/charaButtonPrefab(Clone)[0]/button");
			ClickAndWait(popup + "yesButton");
			Assert.Equal(new[] { 2, 1 }, new[] { player.BattleCharaId1, player.BattleCharaId2 });
		}

		static int Held(int id) { return Game.GetItemOwnDataById(id).Quantity; }

		[Fact]
		public void ASupportSlotOpensWithItsThreeItems()
		{
			OpenList();
			string slot = Haru + "attendedSupportCharaHolderTr/attendedSupportCharaPrefab(Clone)[0]/";
			ClickAndWait(slot + "button");
			var popup = Popup("releaseSupportConfirm");
			// With no items the yes button is disabled and the missing count is shown in red.
			Assert.Contains(popup + "yesButton  [button (disabled)]", Show());
			Assert.Contains("requiredItemButtonPrefab(Clone)[0]/quantityText  \"<color=red>0</color>/1\"", Show());
			ClickAndWait(popup + "closeButton");

			// One of each required item is spent; the second item was held twice, so one remains.
			Game.AddItemOwnData(41, 1);
			Game.AddItemOwnData(42, 2);
			Game.AddItemOwnData(43, 1);
			ClickAndWait(slot + "button");
			Assert.Contains("requiredItemButtonPrefab(Clone)[1]/quantityText  \"2/1\"", Show());
			ClickAndWait(popup + "yesButton");
			Assert.True(Game.GetBattleCharaOwnDataById(1).IsAttendant1Open);
			Assert.Equal(new[] { 0, 1, 0 }, new[] { Held(41), Held(42), Held(43) });
			Assert.Contains(slot + "statusText  \"空\"", Show());
			Assert.Empty(UnityEngine.Debug.Errors);
		}

		[Fact]
		public void SupportCharactersAttachDetachAndSwap()
		{
			OpenList(() =>
			{
				Game.AddSupportCharaOwnData(1);
				Game.AddSupportCharaOwnData(2);
				// Slots must be opened before anything can be attached to them.
				Game.GetBattleCharaOwnDataById(1).OpenAttendantSlot(0);
				Game.GetBattleCharaOwnDataById(1).OpenAttendantSlot(1);
				Game.GetBattleCharaOwnDataById(2).OpenAttendantSlot(0);
			});
			var haru = Game.GetBattleCharaOwnDataById(1);
			string slots = "attendedSupportCharaHolderTr/attendedSupportCharaPrefab(Clone)";
			ClickAndWait(Haru + slots + "[0]/button");
			var popup = Popup("supportCharaSelect");
			string mike = popup + "supportCharaHolderTr/supportCharaButtonPrefab(Clone)[0]/";
			// The support character's second effect is locked until awakening.
			Assert.Contains(mike + "supportEffect2Text  \"-未開放-\"", Show());
			ClickAndWait(mike + "button");
			Assert.Equal(1, haru.Attendant1Id);
			Assert.DoesNotContain(Haru + slots + "[0]/statusText", Show());
			// 空きの枠 2 へ移ってユキ、同じキャラをもう一度選ぶと外れる
			ClickAndWait(popup + "supportCharaHolderTr/supportCharaButtonPrefab(Clone)[1]/button");
			Assert.Equal(2, haru.Attendant2Id);
			ClickAndWait(popup + "supportCharaHolderTr/supportCharaButtonPrefab(Clone)[1]/button");
			Assert.Equal(0, haru.Attendant2Id);
			Assert.Contains(Haru + slots + "[1]/statusText  \"空\"", Show());
			// The first slot is selected again so detach acts on it.
			ClickAndWait(popup + "charaSelection1Button");
			ClickAndWait(popup + "detachButton");
			Assert.Equal(0, haru.Attendant1Id);
			ClickAndWait(mike + "button");
			Assert.Equal(1, haru.Attendant1Id);
			ClickAndWait(popup + "closeButton");

			// ほかのキャラについているミケをナツへつけかえる
			ClickAndWait(Row(1) + slots + "[0]/button");
			ClickAndWait(mike + "button");
			// Choosing a support character attached to another character asks before moving it.
			Assert.Contains("\"他のキャラにお供設定されています。つけかえますか？\"", Show());
			ClickAndWait(Popup("okCancel") + "okButton");
			Assert.Equal(0, haru.Attendant1Id);
			Assert.Equal(1, Game.GetBattleCharaOwnDataById(2).Attendant1Id);
			Assert.Contains(Haru + slots + "[0]/statusText  \"空\"", Show());

			// 開いてすぐ（一覧の読み込み前に）外すボタンを押しても外れ、ナツの枠も空になる
			ClickAndWait(popup + "closeButton");
			// No wait here: detach is pressed before the list loads and must still work.
			Click(Row(1) + slots + "[0]/button");
			ClickAndWait("detachButton");
			Assert.Equal(0, Game.GetBattleCharaOwnDataById(2).Attendant1Id);
			Assert.Contains(Row(1) + slots + "[0]/statusText  \"空\"", Show());
			Assert.Empty(UnityEngine.Debug.Errors);
		}

		/// <summary> 詳細の強化ボタンを押し、確認の Yes を押す </summary>
		static void Confirm(string button, string popup)
		{
			ClickAndWait(button);
			ClickAndWait(Popup(popup) + "yesButton");
		}

		/// <summary>
		/// First dump line with the ok popup's message, or null when there is none.
		/// </summary>
		static string OkMessage() { return Show().Split('\n').FirstOrDefault(l => l.Contains(Popup("ok") + "messageText")); }

		[Fact]
		public void ReleasingASealSpendsItsItemsUpToTheMax()
		{
			OpenInfo();
			Game.AddItemOwnData(11, 3);
			ClickAndWait("releaseSealButton");
			// Seal level starts at 0 of 5, with 3 items held against 1 needed.
			Assert.Contains(Popup("releaseSealConfirm") + "lvText  \"Lv. 0/5\"", Show());
			Assert.Contains("quantityText  \"3/1\"", Show());
			ClickAndWait(Popup("releaseSealConfirm") + "yesButton");
			var haru = Game.GetBattleCharaOwnDataById(1);
			Assert.Equal(1, haru.SealReleasedCount);
			// One item is spent, and attack rises from 20 to 22.
			Assert.Equal(2, Held(11));
			Assert.Equal(22, new BattleCharaData(1).Attack);
			Assert.NotNull(Object.FindObjectOfType<ReleaseSealEffectController>());
			ClickAndWait("switchInfoButton");
			Assert.Contains("sealReleasedCountText  \"1/5\"", Show());

			// The seal is raised to the maximum directly, so the button now answers with the
			// max-level message.
			for (int i = 1; i < Define.MAX_RELEASE_SEAL_LV; i++) haru.IncreaseReleaseSealCount();
			ClickAndWait("releaseSealButton");
			Assert.EndsWith("\"最大レベルです\"", OkMessage());
		}

		[Fact]
		public void BelongingsLevelUpWithTheirOwnItem()
		{
			OpenInfo();
			Game.AddItemOwnData(21, 1);
			Confirm("belongingsPowerUpButton", "belongingsConfirm");
			// One item 21 raises belongings to level 2; the next level needs more, so yes is
			// disabled with none left.
			Assert.Equal(2, Game.GetBattleCharaOwnDataById(1).BelongingsLv);
			Assert.Equal(0, Held(21));
			RunUntil(() => Object.FindObjectOfType<BelongingsLvUPEffectController>() != null);
			ClickAndWait("belongingsPowerUpButton");
			Assert.Contains(Popup("belongingsConfirm") + "lvText  \"lv. 2/10\"", Show());
			Assert.Contains(Popup("belongingsConfirm") + "yesButton  [button (disabled)]", Show());
		}

		[Fact]
		public void TheProtectionJewelRisesWithTheSixItemsOfItsRow()
		{
			OpenInfo();
			foreach (int id in new[] { 41, 42, 43, 44, 45, 46 }) Game.AddItemOwnData(id, 1);
			ClickAndWait("protectionJewelButton");
			// The jewel popup lists five level rows.
			Assert.Equal(5, Show().Split('\n').Count(l => l.Contains("protectionJeweListItemPrefab(Clone)") && l.Contains("lvText")));
			ClickAndWait(Popup("protectionJewelConfirm") + "yesButton");
			Assert.Equal(1, Game.GetBattleCharaOwnDataById(1).ProtectionLv);
			// Level 1 takes one each of the six items and adds 10 attack.
			Assert.All(new[] { 41, 42, 43, 44, 45, 46 }, id => Assert.Equal(0, Held(id)));
			Assert.Equal(20 + 10, new BattleCharaData(1).Attack);
			Assert.NotNull(Object.FindObjectOfType<ProtectionJewelEffectController>());
		}

		[Fact]
		public void ReviveResetsTheLevelAndRaisesTheStats()
		{
			OpenInfo();
			var haru = Game.GetBattleCharaOwnDataById(1);
			while (haru.Lv < Define.REVIVE_REQUIRED_LV) haru.LvUp();
			for (int i = 0; i < Define.MAX_RELEASE_SEAL_LV; i++) haru.IncreaseReleaseSealCount();
			Game.AddItemOwnData(Define.REVIVE_ITEM_ID, 1);
			Game.AddItemOwnData(11, Define.REVIVE_RELEASESEAL_ITEM_COUNT);
			Confirm("battleCharaReviveButton", "reviveConfirm");
			Assert.Equal(1, haru.ReviveCount);
			Assert.Equal(1, haru.Lv);
			Assert.Equal(0, Held(Define.REVIVE_ITEM_ID) + Held(11));
			Assert.Equal(5 + Define.REVIVE_LUCKUP, new BattleCharaData(1).Luck);
			Assert.Contains("lvText  \"Lv.1/50\"", Show());
			Assert.NotNull(Object.FindObjectOfType<ReviveEffectController>());

			while (haru.ReviveCount < Define.MAX_REVIVE_COUNT) haru.IncreaseReviveCount();
			ClickAndWait("battleCharaReviveButton");
			Assert.EndsWith("\"転生最大回数に達しています\"", OkMessage());
		}

		[Fact]
		public void AwakeningOpensTheSecondEffectOnce()
		{
			OpenList(() => Game.AddSupportCharaOwnData(1));
			OpenSupport(0, "ミケ");
			Assert.Contains("supportCharaUI/effect2Text  \"未開放\"", Show());
			Game.AddItemOwnData(31, 1);
			ClickAndWait("awakeningButton");
			Assert.Contains(Popup("awakeningConfirm") + "effect2Text", Show());
			ClickAndWait(Popup("awakeningConfirm") + "yesButton");
			// Awakening spends item 31 once and unlocks the second effect; a second try only shows
			// a message.
			Assert.True(Game.GetSupportCharaOwnDataById(1).IsSecondEffectOpen);
			Assert.Equal(0, Held(31));
			Assert.DoesNotContain("未開放", Show());
			Assert.NotNull(Object.FindObjectOfType<AwakeningEffectController>());
			ClickAndWait("awakeningButton");
			Assert.EndsWith("\"覚醒済みです\"", OkMessage());
		}

		[Fact]
		public void AnAwakenedSupportCharacterEvolvesIntoABattleCharacter()
		{
			OpenList(() =>
			{
				Game.AddSupportCharaOwnData(1);
				Game.AddSupportCharaOwnData(2);
				Game.GetBattleCharaOwnDataById(1).OpenAttendantSlot(0);
				Game.GetBattleCharaOwnDataById(1).SetAttendant(0, 2);
				Game.AddItemOwnData(Define.EVOLUTION_ITEM_ID, 1);
				Game.AddItemOwnData(14, Define.EVOLUTION_RELEASESEAL_ITEM_COUNT);
			});
			OpenSupport(0, "ミケ");
			// The first support character's page has no evolution button; the page to the right
			// has one.
			Assert.DoesNotContain("evolutionButton", Show());
			// 2つ目の効果が開くまで決定できない
			ClickAndWait("rightButton");
			ClickAndWait("evolutionButton");
			Assert.Contains(Popup("evolutionConfirm") + "yesButton  [button (disabled)]", Show());
			ClickAndWait(Popup("evolutionConfirm") + "closeButton");
			// The second effect is unlocked directly so the confirm can proceed.
			Game.GetSupportCharaOwnDataById(2).ReleaseSecondEffect();
			Confirm("evolutionButton", "evolutionConfirm");
			// The evolving support character is attached to another character, so it must be
			// detached first.
			Assert.Contains("\"ユキはハルにお供キャラとして設定されています。\\n解除して進化しますか？\"", Show());
			ClickAndWait(Popup("okCancel") + "okButton");
			Assert.True(Game.GetSupportCharaOwnDataById(2).IsEvolved);
			Assert.Equal(0, Game.GetBattleCharaOwnDataById(1).Attendant1Id);
			Assert.Equal(0, Held(Define.EVOLUTION_ITEM_ID) + Held(14));
			RunUntil(() => Show().Contains("charaNameText  \"フユ\""));
			ClickAndWait("backButton");
			Assert.DoesNotContain("ユキ", Show());
			Assert.Empty(UnityEngine.Debug.Errors);
		}

		[Fact]
		public void LevelUpIsRefusedWithoutExpOrAtMaxAndCostsMoreAfterRevives()
		{
			OpenList(() => Game.PlayerInfo.Exp = 10);
			var haru = Game.GetBattleCharaOwnDataById(1);
			// 9 exp is one short of the cost of 10, so the level-up is refused and no exp is
			// spent.
			Game.PlayerInfo.Exp = 9;
			GameHost.PointerDown(Haru + "lvGroup/lvUpButton");
			Assert.EndsWith("\"経験値が足りません\"", OkMessage());
			Assert.Equal(1, haru.Lv);
			Assert.Equal(9, Game.PlayerInfo.Exp);
			ClickAndWait(Popup("ok") + "closeButton");
			ClickAndWait("battleCharaButton");
			Assert.Contains(Haru + "lvGroup/lvUpButton  [button (disabled)]", Show());

			Game.PlayerInfo.Exp = 100000;
			ClickAndWait("battleCharaButton");
			while (haru.Lv < haru.MaxLv) haru.LvUp();
			GameHost.PointerDown(Haru + "lvGroup/lvUpButton");
			Assert.EndsWith("\"最大レベルです\"", OkMessage());
			Assert.Equal(50, haru.Lv);
			Assert.Equal(100000, Game.PlayerInfo.Exp);

			// 転生ごとに (REVIVE_REQUIRED_EXP_RATE - 1) 倍ずつ増える：Lv10 の 1000 が 2 回の転生で 2000
			var natsu = Game.GetBattleCharaOwnDataById(2);
			natsu.IncreaseReviveCount();
			natsu.IncreaseReviveCount();
			while (natsu.Lv < 10) natsu.LvUp();
			ClickAndWait("battleCharaButton");
			// Two revives double the level-10 cost from 1000 to 2000, so one level-up leaves
			// 98000.
			Assert.Contains(Row(1) + "lvGroup/lvUpCostText  \"2000\"", Show());
			GameHost.PointerDown(Row(1) + "lvGroup/lvUpButton");
			Assert.Equal(98000, Game.PlayerInfo.Exp);
		}

		[Fact]
		public void OwningACharacterAgainRaisesTheMaxLevelUpToTheCapThenGivesTheBonusItem()
		{
			OpenList();
			// Character 1 is already owned, so MAX+1 further copies raise MaxLv to 100 and turn
			// the last copy into one bonus item.
			for (int i = 0; i <= Define.MAX_BATTLECHARA_LIMITBREAK_COUNT; i++) Game.AddBattleCharaOwnData(1);
			Assert.Equal(100, Game.GetBattleCharaOwnDataById(1).MaxLv);
			Assert.Equal(1, Held(Define.MAX_LIMITBREAK_BONUS_ITEM_ID));
			// Support character 3 is not owned yet: the first copy adds it, the next MAX copies
			// raise MaxLv to 45, and the last gives a second bonus item.
			for (int i = 0; i <= Define.MAX_SUPPORTCHARA_LIMITBREAK_COUNT + 1; i++) Game.AddSupportCharaOwnData(3);
			Assert.Equal(45, Game.GetSupportCharaOwnDataById(3).MaxLv);
			Assert.Equal(2, Held(Define.MAX_LIMITBREAK_BONUS_ITEM_ID));
			ClickAndWait("battleCharaButton");
			Assert.Contains(Haru + "lvGroup/lvText  \"Lv.1/100\"", Show());
		}

		[Fact]
		public void UpgradeCostsGrowWithTheLevelAndEveryConditionGatesTheYesButton()
		{
			OpenInfo();
			var haru = Game.GetBattleCharaOwnDataById(1);
			var costs = new int[5];
			// The seal costs 1, 2, 5, 10 and 17 follow i² + 1 for levels 0 to 4; the loop also
			// leaves the seal at its maximum.
			for (int i = 0; i < 5; i++, haru.IncreaseReleaseSealCount()) costs[i] = new BattleCharaData(1).GetNextReleaseSealItemQuantity();
			Assert.Equal(new[] { 1, 2, 5, 10, 17 }, costs);
			haru.IncreaseBelongingsLv();
			Assert.Equal(2, new BattleCharaData(1).GetNextBelongingsLvUpQuantity());
			haru.IncreaseProtectionLv();
			haru.IncreaseProtectionLv();
			// At protection level 2 every row of the next level needs 3 items.
			Assert.All(new BattleCharaData(1).GetNextLvProtectionJewelItemList(), r => Assert.Equal(3, r.RequiredQuantity));

			// 転生：アイテム、Lv 50、封印解除の最大がそろって押せる
			string yes = Popup("reviveConfirm") + "yesButton  [button (disabled)]";
			Game.AddItemOwnData(Define.REVIVE_ITEM_ID, 1);
			// With the revive item and 9 of item 11 the button is disabled; one more item still is
			// not enough until the level is reached.
			Game.AddItemOwnData(11, 9);
			ClickAndWait("battleCharaReviveButton");
			Assert.Contains(yes, Show());
			ClickAndWait(Popup("reviveConfirm") + "closeButton");
			Game.AddItemOwnData(11, 1);
			ClickAndWait("battleCharaReviveButton");
			Assert.Contains(yes, Show());
			ClickAndWait(Popup("reviveConfirm") + "closeButton");
			while (haru.Lv < Define.REVIVE_REQUIRED_LV) haru.LvUp();
			ClickAndWait("battleCharaReviveButton");
			Assert.DoesNotContain(yes, Show());
			ClickAndWait(Popup("reviveConfirm") + "closeButton");

			// 守護宝珠は最大でも開くが、決定できない
			while (haru.ProtectionLv < Define.MAX_PROTECTION_LV) haru.IncreaseProtectionLv();
			ClickAndWait("protectionJewelButton");
			Assert.Contains(Popup("protectionJewelConfirm") + "yesButton  [button (disabled)]", Show());
			Assert.Empty(new BattleCharaData(1).GetNextLvProtectionJewelItemList());
		}

		[Fact]
		public void SupportBuffsReachOnlyTheCharactersTheyTarget()
		{
			OpenList(() =>
			{
				Game.AddSupportCharaOwnData(1);
				Game.AddSupportCharaOwnData(2);
				Game.GetSupportCharaOwnDataById(1).ReleaseSecondEffect();
				var haru = Game.GetBattleCharaOwnDataById(1);
				haru.OpenAttendantSlot(0);
				haru.OpenAttendantSlot(1);
				haru.SetAttendant(0, 1);
				haru.SetAttendant(1, 2);
			});
			// The list is closed so the battle model rebuilds the characters with their buffs.
			ClickAndWait("closeButton");
			var model = SingletonClass<BattleModel>.Instance;
			// ミケ：攻撃（全員）と経験値（自分）、ユキ：素早さ（人間のみ）。ナツは術師
			Assert.Equal(new[] { SupportEffectType.PowerUp, SupportEffectType.GetCharaExpUp, SupportEffectType.SpeedUp },
				model.GetCurrentBattleCharaData(1).BuffList.Select(b => b.EffectType));
			Assert.Equal(new[] { SupportEffectType.PowerUp }, model.GetCurrentBattleCharaData(2).BuffList.Select(b => b.EffectType));
			// These are the buffed values: speed 21 for the first character and attack 23 for the
			// second.
			Assert.Equal(21, model.GetCurrentBattleCharaData(1).Speed);
			Assert.Equal(23, model.GetCurrentBattleCharaData(2).Attack);
		}
	}
}
