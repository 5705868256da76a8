/*
 * Drives backup and restore end to end through the running game host and checks both the screens
 * and the save files. BackUp turns a fresh save into a post-tutorial one, enters battle, changes
 * the BGM volume and makes a backup through the settings popups. NewSaveOnTheSameServer then moves
 * the server folder into a new empty data directory and restarts, so the player is new but the
 * backup files can still be reached. Restore fills in the title's restore popup and returns the
 * error text. The tests read and edit the per-code JSON files directly, and the calls must run in
 * the order BackUp, NewSaveOnTheSameServer, Restore.
 */
using System;
using System.IO;
using System.Text.Json;
using CommonLibrary;
using Host;
using Lorvolin;
using Xunit;

namespace Game.Tests
{
	/// <summary> 設定からのバックアップと、タイトルからのリストア </summary>
	public class BackupRestoreTests : GameTestBase
	{
		/// <summary>
		/// Returns once the Title scene shows its proceed button, plus half a second so the button
		/// accepts the next click.
		/// </summary>
		void ToTitle()
		{
			GameHost.Start();
			RunUntil(() => ActiveScene() == "Title" && Show().Contains("proceedButton"));
			Run(0.5f);
		}

		/// <summary>
		/// Server-side save for one user code, e.g. code "ABCDEFGHJK" gives
		/// .../firebase/SaveData/ABCDEFGHJK.json.
		/// </summary>
		static string SaveFile(string code) { return Path.Combine(UnityEngine.Application.persistentDataPath, "firebase", "SaveData", code + ".json"); }

		/// <summary> チュートリアル後のセーブでバトルに入り、設定で BGM 音量を変えてバックアップする </summary>
		void BackUp()
		{
			ToTitle();
			// These changes are made on the title and persisted by the "pause" command before
			// Restart, so the next start loads a finished-tutorial save and proceed goes straight
			// to Battle.
			GameManager.Instance.PlayerInfo.IsTutorialEnd = true;
			GameManager.Instance.PlayerInfo.IncreaseGold(1234);
			GameHost.Execute("pause");
			Restart();
			ToTitle();
			Click("proceedButton");
			RunUntil(() => ActiveScene() == "Battle");
			Run(1);
			Click("settingsButton");
			Run(1);
			// The volume is set to 0.2 so the backed-up SettingData and the restored BgmVolume can
			// be checked for that exact value.
			GameHost.Slide("bgmSlider", 0.2f);
			Click("settingsPopupPrefab(Clone)/backupButton");
			Run(1);
			Click("backupPopupPrefab(Clone)/backupButton");
			RunUntil(() => Show().Contains("backupResultPopupPrefab"));
		}

		/// <summary> リストアのポップアップにコードとパスワードを入れて押し、出たエラー文を返す（成功なら null） </summary>
		string Restore(string code, string password)
		{
			GameHost.Type("userCodeInputField", code);
			GameHost.Type("passwordInputField", password);
			Click("restorePopupPrefab(Clone)/restoreButton");
			Run(2);
			// Success is either a scene change to Battle or no ok popup at all; only an ok popup
			// counts as a refusal.
			if (ActiveScene() == "Battle" || !Show().Contains("okPopupPrefab")) return null;
			string message = GameHost.Find("okPopupPrefab(Clone)/messageText").GetComponent<UnityEngine.UI.Text>().text;
			Click("okPopupPrefab(Clone)/closeButton");
			// Waits for the popup to close so a following Restore call can type into the restore
			// popup again.
			Run(1.5f);
			return message;
		}

		/// <summary> サーバーのフォルダを持って新しいデータフォルダに移り、タイトルでリストアを開く </summary>
		void NewSaveOnTheSameServer()
		{
			// The whole firebase folder stands in for the server, so moving it keeps the backup
			// reachable while everything else in the new directory starts empty.
			string server = Path.Combine(UnityEngine.Application.persistentDataPath, "firebase");
			string dir = Path.Combine(DataDir, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Directory.Move(server, Path.Combine(dir, "firebase"));
			// Restart reads GAME_DATA_DIR, so the game comes back as a new player on the same
			// server; the Guid name makes sure the Move target does not exist yet.
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
			Restart();
			ToTitle();
			Click("TitleManager/restoreButton");
			Run(1);
		}

		[Fact]
		public void FirstBackupMakesACodeWritesTheSaveAndLocksTheButton()
		{
			BackUp();
			var info = GameManager.Instance.PlayerInfo;
			// Codes are ten characters from A–Z and 2–9 without I, O, 0 and 1.
			Assert.Matches("^[A-HJ-NP-Z2-9]{10}$", info.BackUpUserCode);
			Assert.Contains("backupResultPopupPrefab(Clone)/userCodeText  \"" + info.BackUpUserCode + "\"", Show());
			Assert.Contains("backupResultPopupPrefab(Clone)/passwordText  \"" + info.BackUpPassword + "\"", Show());
			var saved = JsonDocument.Parse(File.ReadAllText(SaveFile(info.BackUpUserCode))).RootElement;
			// サーバーにパスワードの平文を置かない
			Assert.DoesNotContain(info.BackUpPassword, File.ReadAllText(SaveFile(info.BackUpUserCode)));
			// SettingData is stored as a JSON string inside the save, so the volume is matched as
			// text.
			Assert.Contains("\"bgmVolume\":0.2", saved.GetProperty("SettingData").GetString());
			Assert.Equal(1, info.BackUpCount);
			Assert.Contains(16, GameManager.Instance.AchievedAchievementIdList);

			// After the result popup the backup popup no longer offers its button; reopening it
			// shows the button disabled with an hh:mm:ss countdown and the existing code.
			Run(1);
			Assert.DoesNotContain("backupPopupPrefab(Clone)/backupButton", Show());
			Click("settingsPopupPrefab(Clone)/backupButton");
			Run(1);
			Assert.Contains("backupPopupPrefab(Clone)/backupButton  [button (disabled)]", Show());
			Assert.Matches("backupCoolTimeText  \"あと\\d\\d:\\d\\d:\\d\\d\"", Show());
			Assert.Contains("backupPopupPrefab(Clone)/userCodeText  \"" + info.BackUpUserCode + "\"", Show());
		}

		[Fact]
		public void RestoreOnANewSaveAppliesTheBackupAndGoesToBattle()
		{
			BackUp();
			var info = GameManager.Instance.PlayerInfo;
			string code = info.BackUpUserCode, password = info.BackUpPassword;
			// The owned character list is serialized so it can be compared by value with the
			// restored list, which is made of new objects.
			string charas = JsonSerializer.Serialize(GameManager.Instance.BattleCharaOwnList);
			int gold = info.Gold;

			NewSaveOnTheSameServer();
			// The new save has not finished the tutorial, so every value checked below can only
			// have come from the backup.
			Assert.False(GameManager.Instance.PlayerInfo.IsTutorialEnd);
			Assert.Null(Restore(code, password));
			RunUntil(() => ActiveScene() == "Battle");
			info = GameManager.Instance.PlayerInfo;
			Assert.True(info.IsTutorialEnd);
			Assert.Equal(gold, info.Gold);
			Assert.Equal((code, password), (info.BackUpUserCode, info.BackUpPassword));
			Assert.Equal(0.2f, GameManager.Instance.SettingInfo.BgmVolume);
			Assert.Equal(charas, JsonSerializer.Serialize(GameManager.Instance.BattleCharaOwnList));
			// The backup count and the next-backup lock are carried over by the restore, not
			// reset.
			Assert.Equal(1, info.BackUpCount);
			Assert.True(info.IsWithInNextBackUpTime());
		}

		[Fact]
		public void RestoreRefusesMissingOrWrongCredentialsAndASecondRestoreWithinTheLockTime()
		{
			BackUp();
			string code = GameManager.Instance.PlayerInfo.BackUpUserCode, password = GameManager.Instance.PlayerInfo.BackUpPassword;
			// The same message is expected for a wrong password and for an unknown code.
			const string wrong = "ユーザーコードもしくはパスワードが違います";

			NewSaveOnTheSameServer();
			// An empty code or an empty password each give the required-fields message.
			Assert.Equal("ユーザーコードとパスワードは必須です", Restore(code, ""));
			Assert.Equal("ユーザーコードとパスワードは必須です", Restore("", password));
			Assert.Equal(wrong, Restore(code, password + "X"));
			// A well-formed code that was never issued is refused like a wrong password.
			Assert.Equal(wrong, Restore("ZZZZZZZZZZ", password));
			Assert.Null(Restore(code, password));
			RunUntil(() => ActiveScene() == "Battle");
			// 2時間前の復元でもまだ締め出される
			var saved = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(SaveFile(code)));
			// RestoreDateTime is stored as DateTime ticks; moving it two hours back still falls
			// inside the 24-hour lock.
			saved["RestoreDateTime"] = DateTime.Now.AddHours(-2).Ticks;
			File.WriteAllText(SaveFile(code), saved.ToJsonString());

			NewSaveOnTheSameServer();
			Assert.Equal("同じデータで24時間以内にリストアできません", Restore(code, password));
			// A refused restore leaves the new save untouched.
			Assert.False(GameManager.Instance.PlayerInfo.IsTutorialEnd);
		}
	}
}
