/*
 * Drives the tutorial script. StartTutorial can first replace the loaded TutorialMaster rows with
 * "Command|Parameter1|Parameter2" strings, then boots a new save, presses proceed, and waits for
 * TutorialManager.IsValid. Read waits until a message is fully shown and then taps with a
 * pointerdown on tapAreaImage. Footer and Skills report whether buttons are interactable. The
 * tests play the default script to its end, check skipping, and check the moveScene, event and
 * waitForClick commands.
 */
using System.Linq;
using CommonLibrary;
using Host;
using Lorvolin;
using Lorvolin.Master;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary> チュートリアル：台本どおりの進行、スキップ、台本の各命令 </summary>
	public class TutorialTests : GameTestBase
	{
		/// <summary> 新しいセーブでタイトルから進む（rows を渡すとその台本で） </summary>
		void StartTutorial(params string[] rows)
		{
			if (rows.Length > 0)
			{
				// Overwrites the asset before GameHost.Start so the game reads these rows. A row
				// with two parts, such as "message|text", gets an empty Parameter2.
				Resources.Load<TutorialMaster>("Master/TutorialMaster").param = rows.Select(r => r.Split('|'))
					.Select(p => new TutorialMaster.Param { Command = p[0], Parameter1 = p[1], Parameter2 = p.Length > 2 ? p[2] : "" }).ToList();
			}
			GameHost.Start();
			RunUntil(() => ActiveScene() == "Title" && Show().Contains("proceedButton"));
			Run(0.5f);
			Click("proceedButton");
			// Returns once the tutorial is running, before its first message is shown.
			RunUntil(() => TutorialManager.IsValid);
		}

		/// <summary>
		/// The tap is a pointerdown on the tap area, not a button click.
		/// </summary>
		static void Tap() { GameHost.Execute("pointerdown tapAreaImage"); }

		/// <summary> メッセージが全部出るまで待ち、タップで次へ </summary>
		static void Read(string message, float maxSeconds = 10f)
		{
			RunUntil(() => Show().Contains("messageText  \"" + message + "\""), maxSeconds);
			Tap();
		}

		static bool Enabled(string button) { return GameHost.Find(button).GetComponent<Button>().interactable; }

		/// <summary>
		/// Footer buttons are always reported in this order: chara, expedition, suppression, gacha,
		/// item.
		/// </summary>
		static bool[] Footer() { return new[] { "charaButton", "expeditionButton", "suppressionButton", "gachaButton", "itemButton" }.Select(Enabled).ToArray(); }

		static bool[] Skills() { return new[] { "skillButtonController1/button", "specialSkillButtonController1/button" }.Select(Enabled).ToArray(); }

		[Fact]
		public void ANewSavePlaysTheScriptThroughTheBattleToItsEnd()
		{
			StartTutorial();
			var player = GameManager.Instance.PlayerInfo;
			Read("ようこそ！さっそくバトルへ向かいましょう。");
			RunUntil(() => Show().Contains("\"キャラクターは自動で敵と戦います。\""));
			Assert.Equal("Battle", ActiveScene());
			// At the start of the battle every footer and skill button is disabled.
			Assert.Equal(new[] { false, false, false, false, false }, Footer());
			Assert.Equal(new[] { false, false }, Skills());
			// パネルが出ている間は攻撃しない
			Run(4f);
			// Four seconds in, the enemy still has full HP, so no attack happened while the panel
			// showed.
			Assert.Equal(SingletonClass<BattleModel>.Instance.CurrentEnemyData.Mhp, SingletonClass<BattleModel>.Instance.CurrentEnemyData.Hp);

			Tap();
			// 隠れたパネルはバトルを待つ間に映らない
			Run(1f);
			// After the tap, no message text is in the dump while the script waits on the battle.
			Assert.DoesNotContain("messageText", Show());
			Read("キャラボタンからキャラを強化できます。", 30);
			Assert.Equal(new[] { true, false, false, false, false }, Footer());
			var canvas = GameHost.Find("charaButton").GetComponent<Canvas>();
			// The awaited button gets a Canvas on the "Tutorial" layer at order 100 to draw above
			// the overlay. Clicking it removes the Canvas.
			Assert.Equal(("Tutorial", 100), (canvas.sortingLayerName, canvas.sortingOrder));
			Click("charaButton");
			Read("閉じるとバトルに戻ります。");
			Assert.Null(GameHost.Find("charaButton").GetComponent<Canvas>());
			Click("CharaListManager/closeButton");

			Read("ショットボタンを押してみましょう。", 120);
			// By this message the enemy has reached level 7; only the shot skill is enabled.
			Assert.Equal(7, player.EnemyLv);
			Assert.Equal(new[] { true, false }, Skills());
			Click("skillButtonController1/button");
			Read("ボスにスペルカードを使いましょう。", 120);
			Assert.Equal(new[] { false, true }, Skills());
			Click("specialSkillButtonController1/button");
			RunUntil(() => Show().Contains("\"これでチュートリアルは終わりです。\""), 120);
			// The script ends at enemy level 11 with every footer and skill button enabled and the
			// skip button gone.
			Assert.Equal(11, player.EnemyLv);
			Assert.All(Footer().Concat(Skills()), Assert.True);
			Assert.DoesNotContain("tutorialSkipButton", Show());

			Tap();
			Run(0.1f);
			// One more tap ends the tutorial and removes the tap area. The Restart then shows that
			// IsTutorialEnd was saved.
			Assert.False(TutorialManager.IsValid);
			Assert.DoesNotContain("tapAreaImage", Show());
			Assert.DoesNotContain(Debug.Errors, e => e.Contains("Tutorial"));
			Restart();
			Assert.True(GameManager.Instance.PlayerInfo.IsTutorialEnd);
		}

		[Fact]
		public void SkipAsksFirstThenOkEndsTheTutorialAndCancelKeepsIt()
		{
			StartTutorial();
			Read("ようこそ！さっそくバトルへ向かいましょう。");
			RunUntil(() => Show().Contains("\"キャラクターは自動で敵と戦います。\""));
			Click("tutorialSkipButton");
			Run(0.5f);
			Assert.Contains("titleText  \"チュートリアルスキップ\"", Show());
			Assert.Contains("messageText  \"チュートリアルをスキップしますか？\"", Show());
			// Closing the confirm popup cancels the skip, so the tutorial keeps running.
			Click("okCancelPopupPrefab(Clone)/closeButton");
			Run(1.5f);
			Assert.True(TutorialManager.IsValid);
			Assert.DoesNotContain("okCancelPopupPrefab", Show());

			Click("tutorialSkipButton");
			Run(0.5f);
			Click("okButton");
			Run(1f);
			Assert.False(TutorialManager.IsValid);
			Assert.All(Footer().Concat(Skills()), Assert.True);
			Assert.DoesNotContain("tutorialSkipButton", Show());
			// After an accepted skip, everything is enabled and the header's settings button is
			// shown.
			Assert.Contains("settingsButton", Show());
			Assert.Empty(Debug.Errors);
			Restart();
			Assert.True(GameManager.Instance.PlayerInfo.IsTutorialEnd);
		}

		[Theory]
		[InlineData("Next")]
		[InlineData("")]
		public void MoveSceneGoesOnAtOnceOnlyWithNext(string parameter2)
		{
			// Parameter2 "Next" makes moveScene go straight on to the message; an empty Parameter2
			// waits for a tap.
			StartTutorial("moveScene|Battle|" + parameter2, "message|バトルです");
			RunUntil(() => Show().Contains("charaUIController1/nameText"));
			Run(1f);
			Assert.Equal(parameter2 == "Next", Show().Contains("\"バトルです\""));
			// Next が無いとタップを待つ
			if (parameter2 != "Next") Tap();
			Run(1f);
			Assert.Contains("\"バトルです\"", Show());
		}

		[Fact]
		public void AnEventBeforeItIsAwaitedIsDropped()
		{
			StartTutorial("message|待って", "event|ShotDone", "message|撃った");
			RunUntil(() => Show().Contains("\"待って\""));
			// This event arrives while the message is still shown, before the script awaits it, so
			// it is dropped. The tap then leaves the script waiting.
			TutorialManager.Instance.ApplyEvent("ShotDone");
			Tap();
			Run(1f);
			Assert.DoesNotContain("\"撃った\"", Show());
			// The same event sent while it is awaited advances to the next message.
			TutorialManager.Instance.ApplyEvent("ShotDone");
			Run(1f);
			Assert.Contains("\"撃った\"", Show());
		}

		[Fact]
		public void TheAwaitedButtonAdvancesTheScriptOnce()
		{
			StartTutorial("waitForClick|helpButton|Next", "message|一度だけ", "event|ShotDone");
			// Shows the header menu so that help button can be clicked.
			HeaderManager.Instance.ShowOrHideMenuUI(true);
			Run(0.5f);
			// A tap does not advance the script while it waits for the button.
			Tap();
			Assert.DoesNotContain("\"一度だけ\"", Show());
			Click("helpButton");
			Read("一度だけ");
			Run(1f);
			// A second click on the same button does not advance the script again; only the event
			// ends it.
			Click("helpButton");
			Run(1f);
			Assert.True(TutorialManager.IsValid);
			TutorialManager.Instance.ApplyEvent("ShotDone");
			Run(0.1f);
			Assert.False(TutorialManager.IsValid);
		}

		[Fact]
		public void SkippingWhileAButtonIsAwaitedLeavesThatButtonPlain()
		{
			StartTutorial("moveScene|Battle|Next", "event|FirstBattle", "waitForClick|charaButton|Next", "moveScene|Title|Next");
			// Waits up to 30 seconds until the chara button is awaited, which shows as its added
			// Canvas.
			RunUntil(() => Show().Contains("charaButton") && GameHost.Find("charaButton").GetComponent<Canvas>() != null, 30);
			Click("tutorialSkipButton");
			Run(0.5f);
			Click("okButton");
			Run(1f);
			Assert.False(TutorialManager.IsValid);
			// Skipping removes the Canvas from the awaited button.
			Assert.Null(GameHost.Find("charaButton").GetComponent<Canvas>());
			// 終わった台本は進まない
			Click("charaButton");
			Run(2f);
			Assert.Equal("Battle", ActiveScene());
			Assert.Contains("CharaListManager/closeButton", Show());
		}
	}
}
