/*
 * Checks boot and title flow: the Boot scene comes before Title, a "pause" command writes
 * PlayerPrefs.json into DataDir and a Restart reads it back, and proceed goes to the tutorial on a
 * new save or to battle once the tutorial has ended.
 */
using System.IO;
using CommonLibrary;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary> 起動、タイトル、一時停止での保存 </summary>
	public class StartTests : GameTestBase
	{
		void BootToTitle()
		{
			GameHost.Start();
			// The title counts as ready only when its proceed button is listed.
			RunUntil(() => ActiveScene() == "Title" && Show().Contains("proceedButton"));
			Run(0.5f);
		}

		[Fact]
		public void BootPlaysItsAnimationThenShowsTheTitle()
		{
			GameHost.Start();
			Run(0.5f);
			Assert.Equal("Boot", ActiveScene());
			RunUntil(() => ActiveScene() == "Title");
			Run(0.5f);
			Assert.Contains("TitleManager/proceedButton  [button]", Show());
			Assert.Contains("TitleManager/restoreButton  [button]", Show());
			Assert.Empty(Debug.Errors);
		}

		[Fact]
		public void PauseSavesAndTheNextStartReadsItBack()
		{
			BootToTitle();
			Assert.Equal(0, GameManager.Instance.PlayerInfo.BackGroundTime);
			// Pausing sets BackGroundTime and saves.
			GameHost.Execute("pause");
			long saved = GameManager.Instance.PlayerInfo.BackGroundTime;
			Assert.NotEqual(0, saved);
			Assert.True(File.Exists(Path.Combine(DataDir, "PlayerPrefs.json")));

			// Restart clears the singletons but keeps DataDir, so the next boot loads the saved
			// file.
			Restart();
			BootToTitle();
			Assert.Equal(saved, GameManager.Instance.PlayerInfo.BackGroundTime);
		}

		[Fact]
		public void ProceedOnANewSaveGoesToTheTutorialAndOnceEndedToBattle()
		{
			BootToTitle();
			Click("proceedButton");
			RunUntil(() => ActiveScene() == "TutorialStart");

			GameManager.Instance.PlayerInfo.IsTutorialEnd = true;
			GameHost.Execute("pause");
			Restart();
			BootToTitle();
			// After the tutorial has ended, the title no longer lists a restore button.
			Assert.DoesNotContain("restoreButton", Show());
			Click("proceedButton");
			RunUntil(() => ActiveScene() == "Battle");
		}
	}
}
