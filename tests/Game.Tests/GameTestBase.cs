/*
 * Base class for the game's xUnit tests. Each test instance gets its own temporary data folder,
 * passed to the game through GAME_DATA_DIR, and a freshly reset engine; helpers advance frames and
 * click UI paths through GameHost. Engine state and singletons are static, so the "Game"
 * collection disables parallelization and the tests run one at a time. Restart stands in for a new
 * process by nulling static instance fields found by reflection. Dispose resets the engine again
 * and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary> 静的状態を共有するので、全テストを1つのコレクションで順に走らせる </summary>
	[CollectionDefinition("Game", DisableParallelization = true)]
	public class GameCollection { }

	/// <summary> テストごとのデータフォルダとエンジン状態 </summary>
	[Collection("Game")]
	public abstract class GameTestBase : IDisposable
	{
		protected readonly string DataDir;

		protected GameTestBase()
		{
			// GUID format "N" gives 32 hex digits without dashes, so each test gets its own folder
			// under temp/game-tests.
			DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			// The environment variable is process-wide and must be set before Restart boots
			// anything that reads it.
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
			Restart();
		}

		/// <summary> 新しいプロセスの起動に相当する：エンジンとゲームのシングルトンを消す </summary>
		protected void Restart()
		{
			// A fixed seed of 1 after the reset makes random results repeat from run to run.
			// Clearing Debug.Errors means each test's error checks see only its own messages.
			Engine.Reset();
			UnityEngine.Random.InitState(1);
			Debug.Errors.Clear();
			// Open generic type definitions are skipped, because static fields on them cannot be
			// set through reflection.
			foreach (var type in typeof(CommonLibrary.GameManager).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
			{
				foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
				{
					// Only fields named exactly "instance" that are neither readonly nor value
					// types are cleared; all others keep their values.
					if (f.Name == "instance" && !f.IsInitOnly && !f.FieldType.IsValueType) f.SetValue(null, null);
				}
			}
			// Closed generic singleton bases such as Singleton<T> are reached through their
			// subclasses' BaseType, because the loop above skipped open definitions. The ?. leaves
			// types without a non-public static instance field untouched.
			foreach (var t in SingletonTypes()) t.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
		}

		static Type[] SingletonTypes()
		{
			// Collects every generic base type whose generic definition name starts with
			// "Singleton"; Distinct removes the repeats when several types share a base.
			return typeof(CommonLibrary.GameManager).Assembly.GetTypes()
				.Select(t => t.BaseType)
				.Where(b => b != null && b.IsGenericType && b.GetGenericTypeDefinition().Name.StartsWith("Singleton"))
				.Distinct().ToArray();
		}

		/// <summary>
		/// Returns GameHost's text dump of the UI. Tests search it for lines such as "path  [button
		/// (disabled)]" or "name  \"text\"".
		/// </summary>
		protected static string Show() { return GameHost.Show(); }

		/// <summary> チュートリアル済みのセーブから戦闘へ（onTitle はタイトルでセーブを整える） </summary>
		protected static void StartBattle(Action onTitle = null)
		{
			GameHost.Start();
			RunUntil(() => ActiveScene() == "Title");
			// Marking the tutorial as ended at the title makes proceed go to the battle rather
			// than the tutorial. onTitle runs at this same point so a test can adjust the save
			// before play begins.
			CommonLibrary.GameManager.Instance.PlayerInfo.IsTutorialEnd = true;
			onTitle?.Invoke();
			Run(0.5f);
			Click("proceedButton");
			// The battle counts as started once the first character panel shows its name.
			RunUntil(() => Show().Contains("charaUIController1/nameText"));
		}

		protected static void Run(float seconds) { GameHost.Run(seconds); }

		protected static void Click(string path) { GameHost.Click(path); }

		/// <summary> 条件が成り立つまでフレームを進める </summary>
		protected static void RunUntil(Func<bool> condition, float maxSeconds = 10f)
		{
			// The frame budget is maxSeconds × FramesPerSecond steps. For example, the default 10
			// s at 30 fps would allow 300 steps.
			for (int i = 0; i < maxSeconds * GameHost.FramesPerSecond; i++)
			{
				// The condition is checked before each step, so a condition that already holds
				// costs no frames.
				if (condition()) return;
				GameHost.Step();
			}
			// One last check after the final step; on failure the message includes the whole UI
			// dump.
			Assert.True(condition(), "condition not reached in " + maxSeconds + " s\n" + Show());
		}

		protected static string ActiveScene() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }

		public void Dispose()
		{
			Engine.Reset();
			// DirectoryNotFoundException derives from IOException, so a folder that was never
			// created, or one that cannot be removed, is ignored.
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}
	}
}
