// Stand-in for the Unity engine's player loop: lifecycle messages by reflection, one frame loop, coroutines and time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary> ライブラリ向けのフレームフック </summary>
	public static class FrameLoop
	{
		/// <summary> 全 Update の後 </summary>
		public static event Action OnUpdate;
		/// <summary> 全 LateUpdate の後 </summary>
		public static event Action OnLateUpdate;
		/// <summary> フレーム末（破棄処理の後） </summary>
		public static event Action OnEndOfFrame;

		internal static void RaiseUpdate() { Engine.Guard(OnUpdate); }
		internal static void RaiseLateUpdate() { Engine.Guard(OnLateUpdate); }
		internal static void RaiseEndOfFrame() { Engine.Guard(OnEndOfFrame); }

		internal static void Clear() { OnUpdate = null; OnLateUpdate = null; OnEndOfFrame = null; }
	}

	/// <summary> 時間 </summary>
	public static class Time
	{
		static float scale = 1f;
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		/// <summary>
		/// realtimeSinceStartup returns unscaledTime, so it advances only by the dt passed to
		/// Engine.Step and is zeroed by Engine.Reset, unlike Unity, where it follows the wall clock
		/// from startup.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		/// <summary>
		/// timeSinceLevelLoad returns time and is not restarted when a scene loads; only
		/// Engine.Reset zeroes it, while Unity restarts it at each level load.
		/// </summary>
		public static float timeSinceLevelLoad { get { return time; } }
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
	}

	/// <summary> メインスレッド（フレームループ）のタスクスケジューラ：ContinueWith の続きを次のフレームで実行する </summary>
	internal sealed class MainThreadScheduler : System.Threading.Tasks.TaskScheduler
	{
		readonly List<System.Threading.Tasks.Task> queue = new List<System.Threading.Tasks.Task>();

		protected override void QueueTask(System.Threading.Tasks.Task task) { lock (queue) queue.Add(task); }

		protected override bool TryExecuteTaskInline(System.Threading.Tasks.Task task, bool taskWasPreviouslyQueued)
		{
			return Engine.OnMain && TryExecuteTask(task);
		}

		protected override IEnumerable<System.Threading.Tasks.Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }

		internal void Drain()
		{
			System.Threading.Tasks.Task[] tasks;
			lock (queue)
			{
				tasks = queue.ToArray();
				queue.Clear();
			}
			foreach (var t in tasks) TryExecuteTask(t);
		}
	}

	/// <summary> フレームループ本体。ホストとテストが回す </summary>
	public static class Engine
	{
		static readonly MainThreadScheduler scheduler = new MainThreadScheduler();
		[ThreadStatic] static bool onMain;

		internal static bool OnMain { get { return onMain; } }

		/// <summary> メインスレッドとして実行する（タスクの続きはフレームループに戻る） </summary>
		public static void RunOnMain(Action action)
		{
			if (onMain)
			{
				action();
				return;
			}
			onMain = true;
			try
			{
				var task = new System.Threading.Tasks.Task(action);
				task.RunSynchronously(scheduler);
				task.GetAwaiter().GetResult();
			}
			finally { onMain = false; }
		}

		class Messages
		{
			public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause;
		}

		static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
		static readonly HashSet<Component> awoken = new HashSet<Component>();
		static readonly HashSet<Component> started = new HashSet<Component>();
		static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary> ログされた例外（テスト用） </summary>
		public static List<Exception> Exceptions { get; } = new List<Exception>();

		/// <summary> エンジン状態を初期化する（テストの開始時） </summary>
		public static void Reset()
		{
			foreach (var root in SceneManager.LoadedScenes().SelectMany(d => d.roots.ToArray()).ToList())
			{
				try { DestroyNow(root); }
				catch (Exception) { root.IsDestroyed = true; }
			}
			awoken.Clear();
			started.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			Exceptions.Clear();
			FrameLoop.Clear();
			SceneManager.Reset();
			Time.timeScale = 1f;
			Time.time = 0;
			Time.unscaledTime = 0;
			Time.frameCount = 0;
			PlayerPrefs.Reload();
			Resources.ClearCache();
			Input.Clear();
		}

		static Messages For(Type type)
		{
			if (!cache.TryGetValue(type, out var m))
			{
				m = new Messages();
				foreach (var f in typeof(Messages).GetFields())
				{
					for (var t = type; t != null && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
					{
						var mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
							.FirstOrDefault(x => x.Name == f.Name && x.GetParameters().Length == (f.Name == "OnApplicationPause" ? 1 : 0));
						if (mi != null)
						{
							f.SetValue(m, mi);
							break;
						}
					}
				}
				cache[type] = m;
			}
			return m;
		}

		internal static void Guard(Action a)
		{
			if (a == null) return;
			foreach (Action d in a.GetInvocationList())
			{
				try { d(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		static void Call(Component c, MethodInfo mi, params object[] args)
		{
			if (mi == null) return;
			try
			{
				var r = mi.Invoke(c, args);
				if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal static object Invoke(Component c, string method, object arg)
		{
			var mi = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
			if (mi == null) return null;
			try { return mi.Invoke(c, arg == null ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static IEnumerator InvokeLater(MonoBehaviour mb, string method, float time)
		{
			yield return new WaitForSeconds(time);
			Invoke(mb, method, null);
		}

		static bool Enabled(Component c) { return !(c is Behaviour b) || b.enabled; }

		internal static void OnComponentAdded(Component c)
		{
			var m = For(c.GetType());
			if (awoken.Add(c)) Call(c, m.Awake);
			if (!c.IsDestroyed && Enabled(c) && c.gameObject.activeInHierarchy) Call(c, m.OnEnable);
		}

		internal static void OnActivated(GameObject go)
		{
			foreach (var g in Tree(go))
			{
				foreach (var c in g.components.ToArray())
				{
					if (c.IsDestroyed || !g.activeInHierarchy) continue;
					OnComponentAdded(c);
				}
			}
		}

		internal static void OnDeactivated(GameObject go)
		{
			foreach (var g in Tree(go))
			{
				foreach (var c in g.components.ToArray())
				{
					if (awoken.Contains(c) && Enabled(c)) Call(c, For(c.GetType()).OnDisable);
				}
			}
		}

		internal static void OnEnabledChanged(Behaviour b, bool value)
		{
			if (value) OnComponentAdded(b);
			else Call(b, For(b.GetType()).OnDisable);
		}

		static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (var t in go.transform.children.ToArray())
			{
				if (!t.gameObject.activeSelf) continue;
				foreach (var g in Tree(t.gameObject)) yield return g;
			}
		}

		static IEnumerable<GameObject> AllTree(GameObject go)
		{
			yield return go;
			foreach (var t in go.transform.children.ToArray())
			{
				foreach (var g in AllTree(t.gameObject)) yield return g;
			}
		}

		/// <summary> シーンにある全オブジェクト（非アクティブを含む） </summary>
		public static IEnumerable<GameObject> SceneObjects()
		{
			return SceneManager.LoadedScenes().SelectMany(s => s.roots.ToArray()).SelectMany(AllTree).Where(g => !g.IsDestroyed);
		}

		internal static void Destroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null)) return;
			destroyQueue.Add((obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.IsDestroyed) return;
			if (obj is GameObject go)
			{
				bool active = go.activeInHierarchy;
				foreach (var t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
				foreach (var c in go.components.ToArray())
				{
					if (awoken.Contains(c))
					{
						if (active && Enabled(c)) Call(c, For(c.GetType()).OnDisable);
						Call(c, For(c.GetType()).OnDestroy);
					}
					StopCoroutines(c, null);
					c.IsDestroyed = true;
					awoken.Remove(c);
					started.Remove(c);
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.SceneData?.roots.Remove(go);
				go.IsDestroyed = true;
			}
			else if (obj is Component c)
			{
				// Destroying a Transform here destroys its whole GameObject, children and
				// components included; Unity refuses to destroy a Transform component and logs an
				// error instead.
				if (c is Transform)
				{
					DestroyNow(c.gameObject);
					return;
				}
				if (awoken.Contains(c))
				{
					if (c.gameObject.activeInHierarchy && Enabled(c)) Call(c, For(c.GetType()).OnDisable);
					Call(c, For(c.GetType()).OnDestroy);
				}
				StopCoroutines(c, null);
				c.gameObject.components.Remove(c);
				c.IsDestroyed = true;
			}
			else
			{
				obj.IsDestroyed = true;
			}
		}

		/// <summary> アプリの一時停止・復帰を通知する </summary>
		public static void ApplicationPause(bool paused) { RunOnMain(() => Pause(paused)); }

		static void Pause(bool paused)
		{
			foreach (var go in SceneObjects().ToList())
			{
				if (!go.activeInHierarchy) continue;
				foreach (var c in go.components.ToArray())
				{
					if (Enabled(c)) Call(c, For(c.GetType()).OnApplicationPause, paused);
				}
			}
		}

		/// <summary> 1フレーム進める </summary>
		public static void Step(float dt) { RunOnMain(() => StepFrame(dt)); }

		static void StepFrame(float dt)
		{
			scheduler.Drain();
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.unscaledTime += dt;
			Time.time += Time.deltaTime;
			Input.BeginFrame();

			var live = SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => awoken.Contains(c)).ToList();
			foreach (var c in live)
			{
				if (c.IsDestroyed || !c.gameObject.activeInHierarchy || !Enabled(c)) continue;
				if (started.Add(c)) Call(c, For(c.GetType()).Start);
			}
			foreach (var c in live)
			{
				if (c.IsDestroyed || !c.gameObject.activeInHierarchy || !Enabled(c) || !started.Contains(c)) continue;
				Call(c, For(c.GetType()).Update);
			}
			FrameLoop.RaiseUpdate();
			StepCoroutines(false);
			foreach (var c in live)
			{
				if (c.IsDestroyed || !c.gameObject.activeInHierarchy || !Enabled(c) || !started.Contains(c)) continue;
				Call(c, For(c.GetType()).LateUpdate);
			}
			FrameLoop.RaiseLateUpdate();
			StepCoroutines(true);
			var due = destroyQueue.Where(d => d.at <= Time.time).ToList();
			foreach (var d in due)
			{
				destroyQueue.Remove(d);
				DestroyNow(d.obj);
			}
			SceneManager.ProcessPending();
			FrameLoop.RaiseEndOfFrame();
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			var co = new Coroutine(owner, routine);
			coroutines.Add(co);
			co.MoveNext(false);
			return co;
		}

		internal static void StopCoroutines(Component owner, IEnumerator routine)
		{
			foreach (var co in coroutines.Where(c => c.Owner == owner && (routine == null || c.Root == routine)).ToList()) co.Stop();
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (var co in coroutines.ToList())
			{
				if (co.Done || co.StartFrame == Time.frameCount && !endOfFrame) continue;
				co.MoveNext(endOfFrame);
			}
			coroutines.RemoveAll(c => c.Done);
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>
	/// No fixed-step loop runs in this stub: Coroutine.Blocked falls to its default case for
	/// WaitForFixedUpdate, so a coroutine yielding it resumes at the next frame's coroutine step,
	/// whereas Unity resumes it after the next FixedUpdate.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;
		/// <summary>
		/// The deadline is measured in unscaledTime, so the wait ends once enough Step dt has
		/// accumulated, not after real seconds as in Unity.
		/// </summary>
		public WaitForSecondsRealtime(float time) { until = Time.unscaledTime + time; }
		public override bool keepWaiting { get { return Time.unscaledTime < until; } }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}

	/// <summary> コルーチン（入れ子の IEnumerator を積む） </summary>
	public sealed class Coroutine : YieldInstruction
	{
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waiting;
		float waitUntil;

		internal Component Owner { get; }
		internal IEnumerator Root { get; }
		internal bool Done { get; private set; }
		internal int StartFrame { get; }

		internal Coroutine(Component owner, IEnumerator routine)
		{
			Owner = owner;
			Root = routine;
			StartFrame = Time.frameCount;
			stack.Push(routine);
		}

		internal void Stop() { Done = true; }

		bool Blocked(bool endOfFrame)
		{
			switch (waiting)
			{
				case null: return false;
				case WaitForEndOfFrame _: return !endOfFrame;
				case WaitForSeconds _: return Time.time < waitUntil;
				case Coroutine c: return !c.Done;
				case AsyncOperation op: return !op.isDone;
				default: return false;
			}
		}

		internal void MoveNext(bool endOfFrame)
		{
			if (Done) return;
			if (Owner != null && (Owner.IsDestroyed || !Owner.gameObject.activeInHierarchy))
			{
				Done = true;
				return;
			}
			if (waiting is WaitForEndOfFrame && !endOfFrame) return;
			if (!(waiting is WaitForEndOfFrame) && endOfFrame) return;
			if (Blocked(endOfFrame)) return;
			waiting = null;
			while (stack.Count > 0)
			{
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Done = true;
					return;
				}
				if (!more)
				{
					stack.Pop();
					continue;
				}
				var cur = top.Current;
				if (cur is IEnumerator nested && !(cur is CustomYieldInstruction))
				{
					stack.Push(nested);
					continue;
				}
				if (cur is CustomYieldInstruction cy)
				{
					if (!cy.keepWaiting) continue;
					stack.Push(new WaitCustom(cy));
					return;
				}
				waiting = cur;
				if (cur is WaitForSeconds w) waitUntil = Time.time + w.seconds;
				return;
			}
			Done = true;
		}

		class WaitCustom : IEnumerator
		{
			readonly CustomYieldInstruction y;
			public WaitCustom(CustomYieldInstruction y) { this.y = y; }
			public object Current { get { return null; } }
			public bool MoveNext() { return y.keepWaiting; }
			public void Reset() { }
		}
	}
}
