/*
 * Drives the game from text commands. Start registers the scene table and loads the first scene,
 * and Step and Run advance the engine in fixed 1/30 s frames. The other methods find active
 * objects by hierarchy path and act on them. Execute runs one command line on the main thread
 * through Engine.RunOnMain and returns its text output. Show prints the same paths that Find
 * accepts, so its output can be used directly in later commands. Objects under an animator whose
 * current state is "Hide" count as off screen and are neither shown nor found.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	/// <summary> Unity プレイヤーの役：シーン表の登録、最初のシーン、フレームループ、画面の操作 </summary>
	public static class GameHost
	{
		public const int FramesPerSecond = 30;
		/// <summary>
		/// Every Step advances by this fixed time, so game time is the frame count divided by 30,
		/// whatever the wall-clock speed.
		/// </summary>
		public const float FrameTime = 1f / FramesPerSecond;

		/// <summary> 最初のシーンを読み込む </summary>
		public static void Start(string scene = "Boot")
		{
			SceneTable.Register();
			// Loading is queued on the main thread, then one frame is stepped before Start
			// returns.
			Engine.RunOnMain(() => SceneManager.LoadScene(scene));
			Engine.Step(FrameTime);
		}

		/// <summary> フレームを進める </summary>
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Engine.Step(FrameTime);
		}

		/// <summary> ゲーム時間で秒数ぶん進める </summary>
		public static void Run(float seconds) { Step(Mathf.CeilToInt(seconds * FramesPerSecond)); }

		/// <summary>
		/// The single set of candidates for Find and Show: active in the hierarchy and not under a
		/// hidden animator.
		/// </summary>
		static IEnumerable<GameObject> Active() { return Engine.SceneObjects().Where(g => g.activeInHierarchy && !Hidden(g.transform)); }

		/// <summary> "Hide" の状態を再生したアニメーターの下は画面外に出ている </summary>
		static bool Hidden(Transform t)
		{
			// Walks from the object up to the root, so a "Hide" state on any ancestor's animator
			// hides the whole subtree.
			for (; t != null; t = t.parent)
			{
				var animator = t.GetComponent<Animator>();
				if (animator != null && animator.CurrentState == "Hide") return true;
			}
			return false;
		}

		/// <summary>
		/// Builds the root-to-object path, e.g. "Canvas/List/Item[1]/Label"; Find compares against
		/// exactly these strings.
		/// </summary>
		public static string PathOf(GameObject go)
		{
			var parts = new List<string>();
			for (var t = go.transform; t != null; t = t.parent) parts.Insert(0, t.name + SameNameIndex(t));
			return string.Join("/", parts);
		}

		/// <summary> 同じ名前の兄弟があるときの番号 "[n]"（0 から） </summary>
		static string SameNameIndex(Transform t)
		{
			// Roots never get an index, since only children of a parent are compared.
			if (t.parent == null) return "";
			// The index counts only same-named siblings in child order, so "Item[1]" is the second
			// Item even when other children sit between the two.
			var same = t.parent.Cast<Transform>().Where(s => s.name == t.name).ToList();
			return same.Count > 1 ? "[" + same.IndexOf(t) + "]" : "";
		}

		/// <summary> パス（末尾の一意な部分でもよい）でアクティブなオブジェクトを探す </summary>
		public static GameObject Find(string path)
		{
			var all = Active().ToList();
			// A full path wins when exactly one object has it.
			var exact = all.Where(g => PathOf(g) == path).ToList();
			if (exact.Count == 1) return exact[0];
			// Otherwise the path may be a tail of whole segments; the leading slash stops "Button"
			// from matching "OkButton".
			var hits = all.Where(g => ("/" + PathOf(g)).EndsWith("/" + path)).ToList();
			// When several tails match and only one of them can take input (a Selectable or a
			// pointer handler), that one is returned.
			var usable = hits.Where(g => g.GetComponent<Selectable>() != null || g.GetComponent<IPointerDownHandler>() != null || g.GetComponent<IPointerClickHandler>() != null).ToList();
			if (usable.Count == 1) return usable[0];
			if (hits.Count == 1) return hits[0];
			if (hits.Count == 0) throw new ArgumentException("no active object: " + path);
			// The error lists every hit's full path so the command can be retried with a longer
			// one.
			throw new ArgumentException("ambiguous: " + path + "\n  " + string.Join("\n  ", hits.Select(PathOf)));
		}

		/// <summary> イベントシステムと同じく、押した先の例外はログに出して続ける </summary>
		static void Press(Action action)
		{
			// Runs the action on the main thread and logs any exception instead of throwing it, so
			// a failing handler does not end the command. Errors found before Press, such as not
			// found or disabled, still throw.
			Engine.RunOnMain(() =>
			{
				try { action(); }
				catch (Exception e) { Debug.LogException(e); }
			});
		}

		public static void Click(string path)
		{
			var go = Find(path);
			var button = go.GetComponent<Button>() ?? throw new ArgumentException("not a button: " + path);
			if (!button.interactable) throw new InvalidOperationException("button is disabled: " + path);
			Press(() => button.OnPointerClick(new PointerEventData(EventSystem.current)));
		}

		public static void Toggle(string path)
		{
			var toggle = Find(path).GetComponent<Toggle>() ?? throw new ArgumentException("not a toggle: " + path);
			if (!toggle.interactable) throw new InvalidOperationException("toggle is disabled: " + path);
			Press(() => toggle.OnPointerClick(new PointerEventData(EventSystem.current)));
		}

		public static void Slide(string path, float value)
		{
			var slider = Find(path).GetComponent<Slider>() ?? throw new ArgumentException("not a slider: " + path);
			Press(() => slider.value = value);
		}

		public static void Type(string path, string text)
		{
			var input = Find(path).GetComponent<InputField>() ?? throw new ArgumentException("not an input field: " + path);
			Press(() => input.Type(text));
		}

		/// <summary> 押す。seconds を渡すとその秒数だけ押さえたままにする（長押し） </summary>
		public static void PointerDown(string path, float seconds = 0f)
		{
			var go = Find(path);
			bool taken = false;
			// taken is set inside the callback and checked after Press, so this check relies on
			// the callback having run by the time Press returns.
			Press(() => taken = ExecuteEvents.PointerDown(go, seconds));
			if (!taken) throw new ArgumentException("nothing takes a pointer down: " + path);
		}

		/// <summary> メインカメラに映る3Dオブジェクトの位置をタッチする </summary>
		public static void Tap(string path)
		{
			var go = Find(path);
			var cam = Camera.main ?? throw new InvalidOperationException("no main camera");
			// Projects the object's pivot, not its collider, into screen pixels; the depth value
			// is dropped.
			var p = cam.WorldToScreenPoint(go.transform.position);
			Input.Tap(new Vector2(p.x, p.y));
		}

		/// <summary> 表示中の画面：アクティブな UI とその文字、押せる部品 </summary>
		public static string Show()
		{
			var sb = new StringBuilder();
			var cam = Camera.main;
			foreach (var go in Active())
			{
				// Non-UI objects are listed only as tap targets. Each needs an enabled collider, a
				// tag other than Untagged, a layer in the camera's culling mask, and a pivot in
				// front of the camera (z > 0) with x and y inside 0..1 of the viewport.
				if (!(go.transform is RectTransform))
				{
					// メインカメラに映る、タグ付きで当たり判定のある3Dオブジェクト（tap で触れる）
					var col = go.GetComponent<Collider>();
					if (cam != null && col != null && col.enabled && !go.CompareTag("Untagged") && (cam.cullingMask & (1 << go.layer)) != 0)
					{
						var p = cam.WorldToViewportPoint(go.transform.position);
						if (p.z > 0 && p.x >= 0 && p.x <= 1 && p.y >= 0 && p.y <= 1) sb.AppendLine(PathOf(go) + "  [tap]");
					}
					continue;
				}
				string line = null;
				var text = go.GetComponent<Text>();
				// Text is quoted and its newlines escaped, so each object stays on one output
				// line.
				if (text != null && text.enabled && text.text.Length > 0) line = "\"" + text.text.Replace("\n", "\\n") + "\"";
				var sel = go.GetComponent<Selectable>();
				string off = sel != null && !sel.interactable ? " (disabled)" : "";
				switch (sel)
				{
					// A button keeps its own text in the line, while toggle, slider and input
					// lines replace it with their state.
					case Button _: line = "[button" + off + "]" + (line != null ? " " + line : ""); break;
					case UnityEngine.UI.Toggle t: line = "[toggle " + (t.isOn ? "on" : "off") + off + "]"; break;
					// Prints up to two decimals in invariant culture: 0.5 prints "0.5" and 1/3
					// prints "0.33".
					case Slider s: line = "[slider " + s.value.ToString("0.##", CultureInfo.InvariantCulture) + off + "]"; break;
					case InputField f: line = "[input \"" + f.text + "\"" + off + "]"; break;
				}
				// Objects with only pointer handlers are still listed so they can be used with
				// pointerdown; objects with nothing to read or press are left out.
				if (line == null && (go.GetComponent<IPointerDownHandler>() != null || go.GetComponent<IPointerClickHandler>() != null)) line = "[pointerdown]";
				if (line != null) sb.AppendLine(PathOf(go) + "  " + line);
			}
			return sb.ToString();
		}

		/// <summary> 1行のコマンドを実行する。wait は呼び出し側が扱う </summary>
		public static string Execute(string line)
		{
			string result = "";
			// The whole command, including Find, runs on the main thread; result is read after
			// RunOnMain returns.
			Engine.RunOnMain(() => result = ExecuteOnMain(line));
			return result;
		}

		static string ExecuteOnMain(string line)
		{
			// The first word is the command, and the trimmed rest is its argument, which may
			// contain spaces.
			var parts = line.Trim().Split(' ', 2);
			string cmd = parts[0], arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (cmd)
			{
				case "show": return Show();
				case "click": Click(arg); break;
				case "toggle": Toggle(arg); break;
				case "slide":
					{
						// The value follows the last space, so the path itself may contain spaces:
						// "slide A B 0.5" sets path "A B" to 0.5.
						int i = arg.LastIndexOf(' ');
						Slide(arg.Substring(0, i), float.Parse(arg.Substring(i + 1), CultureInfo.InvariantCulture));
						break;
					}
				case "type":
					{
						// The path is the first word, and everything after it, spaces included, is
						// typed; with no text an empty string is typed.
						var p = arg.Split(' ', 2);
						Type(p[0], p.Length > 1 ? p[1] : "");
						break;
					}
				case "pointerdown":
					{
						// A trailing number is the hold time: "pointerdown A 2" holds A for 2 s.
						// If the last word is not a number, the whole argument is the path.
						var p = arg.Split(' ');
						float hold;
						if (p.Length > 1 && float.TryParse(p[p.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out hold)) PointerDown(arg.Substring(0, arg.LastIndexOf(' ')), hold);
						else PointerDown(arg);
						break;
					}
				case "tap": Tap(arg); break;
				// Here pause only notifies the engine; Program also stops stepping frames while
				// paused.
				case "pause": Engine.ApplicationPause(true); break;
				case "resume": Engine.ApplicationPause(false); break;
				case "debug": return DebugOptions.Run(arg);
				default: throw new ArgumentException("unknown command: " + cmd);
			}
			return "";
		}
	}
}
