/*
 * Runs the game as a console process. A background thread queues stdin lines, and the main loop
 * either runs one queued command or advances one 30 fps frame against a stopwatch. "wait N" holds
 * later commands for N seconds while frames keep running. The loop ends on "quit", or once input
 * is closed and drained with no wait pending.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Host
{
	/// <summary> 起動：最初のシーンを読み込み、毎秒30フレームで回しながら標準入力のコマンドを読む </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			var lines = new BlockingCollection<string>();
			var reader = new Thread(() =>
			{
				string l;
				while ((l = Console.In.ReadLine()) != null) lines.Add(l);
				lines.CompleteAdding();
			}) { IsBackground = true };

			GameHost.Start(args.Length > 0 ? args[0] : "Boot");
			reader.Start();
			var clock = Stopwatch.StartNew();
			long frames = 0;
			double waitUntil = 0;
			bool paused = false;
			while (true)
			{
				double now = clock.Elapsed.TotalSeconds;
				// During a wait, queued lines are left in place but frames still advance.
				if (now >= waitUntil && lines.TryTake(out var line))
				{
					line = line.Trim();
					if (line.Length == 0 || line.StartsWith("#")) continue;
					Console.WriteLine("> " + line);
					if (line == "quit") break;
					if (line.StartsWith("wait"))
					{
						waitUntil = now + double.Parse(line.Substring(4).Trim(), CultureInfo.InvariantCulture);
						continue;
					}
					// Pause state is tracked here too: paused frames still count toward the
					// schedule but do not step the game.
					if (line == "pause" || line == "resume") paused = line == "pause";
					try { Console.Write(GameHost.Execute(line)); }
					catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException) { Console.WriteLine("! " + e.Message); }
					catch (Exception e) { UnityEngine.Debug.LogException(e); }
					continue;
				}
				if (now >= waitUntil && lines.IsCompleted) break;
				// Frame n+1 is due at (n+1)/30 s. E.g. at 0.05 s with 1 frame done, the next is
				// due at 0.0667 s, so the loop sleeps 0.01 s (the cap) and checks again. When
				// behind, one frame runs per pass until it catches up.
				double next = (frames + 1) * GameHost.FrameTime;
				if (now < next) Thread.Sleep(TimeSpan.FromSeconds(Math.Min(next - now, 0.01)));
				else
				{
					// バックグラウンドの間はフレームが進まない
					if (!paused) GameHost.Step();
					frames++;
				}
			}
			return 0;
		}
	}
}
