// Stand-in for the Unity engine's scenes: a table of scenes registered by the host, built with their serialized fields filled, and Instantiate's copy of object trees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary> 非同期処理 </summary>
	public class AsyncOperation : YieldInstruction
	{
		Action<AsyncOperation> onCompleted;
		public bool isDone { get; private set; }
		/// <summary>
		/// Progress reports 0.9 until Complete runs, whatever work is left.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0.9f; } }
		/// <summary>
		/// This flag is ignored: a scene queued with it set to false still activates, unlike Unity,
		/// which holds the load at progress 0.9 until the flag turns true.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }

		public event Action<AsyncOperation> completed
		{
			add { if (isDone) value(this); else onCompleted += value; }
			remove { onCompleted -= value; }
		}

		internal void Complete()
		{
			isDone = true;
			onCompleted?.Invoke(this);
			onCompleted = null;
		}
	}

	/// <summary> シーンの中身 </summary>
	public sealed class SceneData
	{
		internal readonly List<GameObject> roots = new List<GameObject>();
		internal string Name;
		internal bool IsLoaded;
		internal int Handle;
	}

	/// <summary> 読み込み済みシーンのオブジェクトの複製（Instantiate） </summary>
	internal static class Cloner
	{
		internal static GameObject GameObjectOf(Object o) { return o is GameObject g ? g : (o as Component)?.gameObject; }

		internal static Object Clone(Object original, Transform parent, bool worldStays)
		{
			if (original is Material m) return new Material(m);
			if (original is ScriptableObject so)
			{
				// The clone is a shallow memberwise copy, so lists and nested objects are shared
				// with the original, unlike Unity, which copies the serialized data into the
				// clone.
				var copy = (ScriptableObject)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(so, null);
				typeof(Object).GetProperty("IsDestroyed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, false);
				return copy;
			}
			var src = GameObjectOf(original);
			if (src == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = CopyTree(src, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in map.ToList())
			{
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			}
			if (parent != null) root.transform.SetParent(parent, worldStays);
			else root.MoveToScene(SceneManagement.SceneManager.ActiveSceneData);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var go = GameObject.CreateAsset(src.name);
			map[src] = go;
			go.tag = src.tag;
			go.layer = src.layer;
			if (!src.activeSelf) go.SetActive(false);
			if (src.transform is RectTransform && !(go.transform is RectTransform)) go.AddComponent<RectTransform>();
			CopyFields(src.transform, go.transform, map);
			map[src.transform] = go.transform;
			foreach (var c in src.components)
			{
				if (c is Transform || c.IsDestroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.Attach(go);
				go.components.Add(nc);
				map[c] = nc;
			}
			foreach (var child in src.transform.children)
			{
				var cg = CopyTree(child.gameObject, map);
				cg.transform.SetParent(go.transform, false);
			}
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				bool stub = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (stub)
					{
						// Transform の階層は複製した木で組み直す
						if (f.Name == "children" || f.Name.Contains("parentTransform")) continue;
						var ft = f.FieldType;
						if (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft)) f.SetValue(to, Map(f.GetValue(from), map));
					}
					else if (Serializer.IsSerialized(f))
					{
						f.SetValue(to, DeepCopy(f.GetValue(from), map));
					}
				}
			}
		}

		static object Map(object v, Dictionary<object, object> map)
		{
			return v != null && map.TryGetValue(v, out var m) ? m : v;
		}

		static object DeepCopy(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object) return Map(v, map);
			var type = v.GetType();
			if (type.IsArray)
			{
				var a = (Array)v;
				var na = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(DeepCopy(a.GetValue(i), map), i);
				return na;
			}
			if (v is IList list && type.IsGenericType)
			{
				var nl = (IList)Activator.CreateInstance(type);
				foreach (var e in list) nl.Add(DeepCopy(e, map));
				return nl;
			}
			if (type.IsValueType) return v;
			if (!type.IsSerializable && type.GetCustomAttribute<SerializableAttribute>() == null) return v;
			var copy = Activator.CreateInstance(type, true);
			foreach (var f in Serializer.SerializedFields(type)) f.SetValue(copy, DeepCopy(f.GetValue(v), map));
			return copy;
		}
	}

	/// <summary> シリアライズ対象フィールドの判定と既定値の補完 </summary>
	internal static class Serializer
	{
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(IsSerialized));
			}
			return list;
		}

		internal static bool IsListType(Type t) { return t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		internal static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

		internal static object NewList(Type t, int length)
		{
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), length);
			var l = (IList)Activator.CreateInstance(t);
			var et = ElementType(t);
			for (int i = 0; i < length; i++) l.Add(et.IsValueType ? Activator.CreateInstance(et) : null);
			return l;
		}

		/// <summary> Unity が null にしない値（文字列・配列・Serializable クラス）を補う </summary>
		internal static void FillPlainDefaults(object obj, int depth = 0)
		{
			if (obj == null || depth > 6) return;
			foreach (var f in SerializedFields(obj.GetType()))
			{
				var ft = f.FieldType;
				var v = f.GetValue(obj);
				if (typeof(Object).IsAssignableFrom(ft)) continue;
				if (ft == typeof(string))
				{
					if (v == null) f.SetValue(obj, "");
				}
				else if (IsListType(ft))
				{
					if (v == null) f.SetValue(obj, NewList(ft, 0));
					else if (!typeof(Object).IsAssignableFrom(ElementType(ft)))
					{
						foreach (var e in (IEnumerable)v) if (e != null && !e.GetType().IsValueType && !(e is string)) FillPlainDefaults(e, depth + 1);
					}
				}
				else if (!ft.IsValueType && !ft.IsAbstract && !ft.IsInterface && ft.GetCustomAttribute<SerializableAttribute>() != null)
				{
					if (v == null)
					{
						v = Activator.CreateInstance(ft, true);
						f.SetValue(obj, v);
					}
					FillPlainDefaults(v, depth + 1);
				}
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	/// <summary> ホストが登録するシーン定義：ルートのコンポーネントと配列の長さ </summary>
	public sealed class SceneDefinition
	{
		internal Type[] Roots;
		internal Action<GameObject[]> SetupAction;

		/// <summary> "型名.フィールド名" の配列・リストの長さ（プレハブにも効く） </summary>
		public SceneDefinition Length(string typeAndField, int length) { FieldFiller.Lengths[typeAndField] = length; return this; }

		/// <summary> 構築後の追加設定（タグなど） </summary>
		public SceneDefinition Setup(Action<GameObject[]> action) { SetupAction += action; return this; }

		/// <summary> シーン内のパス（先頭はルートの名前）のオブジェクト </summary>
		public static GameObject Find(GameObject[] roots, string path)
		{
			var parts = path.Split('/');
			var t = roots.First(r => r.name == parts[0]).transform;
			foreach (var p in parts.Skip(1)) t = t.Find(p);
			return t.gameObject;
		}

		/// <summary> シーンファイルが持つ参照：フィールドをシーン内の別のオブジェクト（その型のコンポーネント）に向ける </summary>
		public SceneDefinition Link(string path, string field, string targetPath)
		{
			SetupAction += roots =>
			{
				var target = Find(roots, targetPath);
				foreach (var c in Find(roots, path).GetComponents<Component>())
				{
					var f = Serializer.SerializedFields(c.GetType()).FirstOrDefault(x => x.Name == field);
					if (f == null) continue;
					f.SetValue(c, f.FieldType == typeof(GameObject) ? target : (object)(target.GetComponent(f.FieldType) ?? target.AddComponent(f.FieldType)));
					return;
				}
				throw new ArgumentException("no field " + field + " at " + path);
			};
			return this;
		}

		/// <summary> シーンファイルが持つ値：パスのオブジェクトのフィールドに入れる（アセットは Resources のパス） </summary>
		public SceneDefinition Set(string path, string field, object value)
		{
			SetupAction += roots =>
			{
				var t = Find(roots, path).transform;
				foreach (var c in t.gameObject.GetComponents<Component>())
				{
					var f = Serializer.SerializedFields(c.GetType()).FirstOrDefault(x => x.Name == field);
					if (f == null) continue;
					var ft = f.FieldType;
					if (Serializer.IsListType(ft) && value is string[] paths)
					{
						var list = (IList)Serializer.NewList(ft, paths.Length);
						for (int i = 0; i < paths.Length; i++) list[i] = Resources.Load(paths[i], Serializer.ElementType(ft));
						f.SetValue(c, list);
					}
					else if (typeof(Object).IsAssignableFrom(ft)) f.SetValue(c, Resources.Load((string)value, ft));
					else f.SetValue(c, ft.IsEnum ? Enum.ToObject(ft, Convert.ToInt64(value)) : Convert.ChangeType(value, ft));
					return;
				}
				throw new ArgumentException("no field " + field + " at " + path);
			};
			return this;
		}
	}

	public struct Scene
	{
		internal readonly SceneData data;
		internal Scene(SceneData data) { this.data = data; }
		public string name { get { return data?.Name; } }
		public bool isLoaded { get { return data != null && data.IsLoaded; } }
		/// <summary>
		/// This returns the load handle, which grows with every scene built, not a position in the
		/// build settings as in Unity.
		/// </summary>
		public int buildIndex { get { return data?.Handle ?? -1; } }
		public int handle { get { return data?.Handle ?? 0; } }
		public bool IsValid() { return data != null; }
		public int rootCount { get { return data?.roots.Count ?? 0; } }
		public GameObject[] GetRootGameObjects() { return data?.roots.Where(g => !g.IsDestroyed).ToArray() ?? new GameObject[0]; }
		public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
		public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
		public override bool Equals(object o) { return o is Scene s && s == this; }
		public override int GetHashCode() { return data?.GetHashCode() ?? 0; }
	}

	/// <summary> シーン管理 </summary>
	public static class SceneManager
	{
		static readonly Dictionary<string, SceneDefinition> table = new Dictionary<string, SceneDefinition>();
		static readonly List<SceneData> loaded = new List<SceneData>();
		static readonly List<Action> pending = new List<Action>();
		static SceneData active;
		static int handles = 1;

		internal static SceneData DontDestroyScene { get; private set; } = NewData("DontDestroyOnLoad");
		internal static SceneData ActiveSceneData { get { return active ?? (active = Add(NewData("Untitled"))); } }

		public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;

		static SceneData NewData(string name) { return new SceneData { Name = name, IsLoaded = true, Handle = handles++ }; }

		static SceneData Add(SceneData d) { loaded.Add(d); return d; }

		internal static IEnumerable<SceneData> LoadedScenes() { return loaded.Concat(new[] { DontDestroyScene }).ToArray(); }

		internal static void Reset()
		{
			loaded.Clear();
			pending.Clear();
			active = null;
			DontDestroyScene = NewData("DontDestroyOnLoad");
			sceneLoaded = null;
			sceneUnloaded = null;
		}

		/// <summary> シーンを表に登録する（ホスト） </summary>
		public static SceneDefinition Register(string name, params Type[] roots)
		{
			var def = new SceneDefinition { Roots = roots };
			table[name] = def;
			return def;
		}

		/// <summary> その型のスクリプトを持つオブジェクト（シーンとプレハブ）が組み立てられたあとの設定（プレハブが持つ値・部品） </summary>
		public static void Prefab<T>(Action<T> setup) where T : Component { FieldFiller.PrefabSetups.Add((typeof(T), c => setup((T)c))); }

		/// <summary> 登録済みのシーン名 </summary>
		public static IEnumerable<string> RegisteredNames { get { return table.Keys; } }

		public static int sceneCount { get { return loaded.Count; } }

		public static Scene GetActiveScene() { return new Scene(ActiveSceneData); }

		public static bool SetActiveScene(Scene s) { if (s.data == null || !loaded.Contains(s.data)) return false; active = s.data; return true; }

		public static Scene GetSceneAt(int index) { return new Scene(loaded[index]); }

		public static Scene GetSceneByName(string name) { return new Scene(loaded.FirstOrDefault(s => s.Name == name)); }

		public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }

		public static void LoadScene(string name, LoadSceneMode mode) { Queue(name, mode); }

		public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }

		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) { return Queue(name, mode); }

		static AsyncOperation Queue(string name, LoadSceneMode mode)
		{
			if (name == null || !table.ContainsKey(name))
			{
				Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
				return null;
			}
			var op = new AsyncOperation();
			pending.Add(() =>
			{
				var scene = Build(name, mode);
				op.Complete();
				sceneLoaded?.Invoke(new Scene(scene), mode);
			});
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string name) { return UnloadSceneAsync(GetSceneByName(name)); }

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			// A scene that is the only one loaded is still unloaded here, unlike Unity, which
			// refuses to unload the last loaded scene.
			if (scene.data == null || !loaded.Contains(scene.data)) return null;
			var op = new AsyncOperation();
			pending.Add(() =>
			{
				Unload(scene.data);
				op.Complete();
			});
			return op;
		}

		[Obsolete]
		public static bool UnloadScene(string name)
		{
			var s = GetSceneByName(name);
			if (s.data == null) return false;
			Unload(s.data);
			return true;
		}

		static void Unload(SceneData data)
		{
			foreach (var go in data.roots.ToArray()) Engine.DestroyNow(go);
			data.IsLoaded = false;
			loaded.Remove(data);
			if (active == data) active = loaded.FirstOrDefault();
			sceneUnloaded?.Invoke(new Scene(data));
		}

		internal static void ProcessPending()
		{
			while (pending.Count > 0)
			{
				var list = pending.ToList();
				pending.Clear();
				foreach (var a in list)
				{
					try { a(); }
					catch (Exception e) { Debug.LogException(e); }
				}
			}
		}

		static SceneData Build(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (var s in loaded.ToArray()) Unload(s);
			}
			var def = table[name];
			var data = NewData(name);
			// There is no scene file: each registered root type gets its own object, and null
			// serialized fields are filled with other roots or new objects by FieldFiller, then by
			// the Setup, Link and Set actions, unlike Unity, where the scene file sets every
			// reference.
			var roots = def.Roots.Select(t =>
			{
				var go = GameObject.CreateAsset(t.Name);
				if (FieldFiller.IsUi(t)) go.AddComponent<RectTransform>();
				go.AddComponent(t);
				return go;
			}).ToArray();
			var rootComponents = roots.Select((g, i) => g.GetComponent(def.Roots[i])).ToList();
			foreach (var c in rootComponents) FieldFiller.Fill(c, rootComponents, 0);
			def.SetupAction?.Invoke(roots);
			Add(data);
			if (mode == LoadSceneMode.Single || active == null) active = data;
			foreach (var go in roots.Where(g => g.transform.parent == null)) go.MoveToScene(data);
			return data;
		}
	}

	/// <summary> シーン構築時に null のシリアライズフィールドを埋める </summary>
	public static class FieldFiller
	{
		internal static readonly Dictionary<string, int> Lengths = new Dictionary<string, int>();

		internal static void Fill(Component c, List<Component> roots, int depth)
		{
			Serializer.FillPlainDefaults(c);
			if (depth > 8) return;
			foreach (var f in Serializer.SerializedFields(c.GetType()))
			{
				var ft = f.FieldType;
				var v = f.GetValue(c);
				if (typeof(Component).IsAssignableFrom(ft) || ft == typeof(GameObject))
				{
					if (v is Object o && o) continue;
					var root = roots?.FirstOrDefault(r => ft.IsInstanceOfType(r) && r != c);
					if (root != null && ft != typeof(Transform) && ft != typeof(RectTransform)) f.SetValue(c, root);
					else f.SetValue(c, Make(f.Name, ft, c, roots, depth));
				}
				else if (Serializer.IsListType(ft))
				{
					var et = Serializer.ElementType(ft);
					if (!typeof(Object).IsAssignableFrom(et)) continue;
					int n = 0;
					if (!Lengths.TryGetValue(f.DeclaringType.Name + "." + f.Name, out n)) continue;
					var list = (IList)Serializer.NewList(ft, n);
					bool asset = !typeof(Component).IsAssignableFrom(et) && et != typeof(GameObject);
					for (int i = 0; i < n; i++) list[i] = asset ? Resources.Placeholder(et, f.Name + i) : Make(f.Name + i, et, c, roots, depth);
					f.SetValue(c, list);
				}
			}
			foreach (var (type, setup) in PrefabSetups) if (type.IsInstanceOfType(c)) setup(c);
		}

		internal static readonly List<(Type, Action<Component>)> PrefabSetups = new List<(Type, Action<Component>)>();

		static Object Make(string name, Type type, Component owner, List<Component> roots, int depth)
		{
			bool prefab = name.EndsWith("Prefab");
			var go = prefab ? GameObject.CreateAsset(name) : new GameObject(name);
			if (!prefab) go.transform.SetParent(owner.transform, false);
			if ((owner.transform is RectTransform || IsUi(type)) && !(go.transform is RectTransform)) go.AddComponent<RectTransform>();
			if (type == typeof(GameObject)) return go;
			if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) type = Concrete(type);
			var comp = type == typeof(Transform) || type == typeof(RectTransform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
			Dress(comp);
			// Unity の既定のボタンは子に Text を持つ
			if (comp is UnityEngine.UI.Button) new GameObject("Text", typeof(RectTransform), typeof(UnityEngine.UI.Text)).transform.SetParent(go.transform, false);
			Fill(comp, roots, depth + 1);
			return comp;
		}

		/// <summary> UI の部品か：UI の型、または UI の部品をフィールドに持つスクリプト </summary>
		internal static bool IsUi(Type type)
		{
			bool ui(Type t) => typeof(RectTransform).IsAssignableFrom(t) || typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(t) || t == typeof(UnityEngine.UI.Canvas);
			if (ui(type)) return true;
			if (!typeof(MonoBehaviour).IsAssignableFrom(type) || type.Assembly == typeof(Object).Assembly) return false;
			return Serializer.SerializedFields(type).Any(f => ui(Serializer.IsListType(f.FieldType) ? Serializer.ElementType(f.FieldType) : f.FieldType));
		}

		/// <summary> ゲームのスクリプトを持つオブジェクトには、シーンやプレハブと同じくアニメーターを持たせる </summary>
		internal static void Dress(Component c)
		{
			var t = c.GetType();
			// An Animator is added to every object holding a game script, which Unity never does
			// by itself.
			if (c is MonoBehaviour && t.Assembly != typeof(Object).Assembly && !(t.Namespace ?? "").StartsWith("UniRx") && c.gameObject.GetComponent<Animator>() == null) c.gameObject.AddComponent<Animator>();
		}

		static Type Concrete(Type type)
		{
			if (type == typeof(Renderer)) return typeof(MeshRenderer);
			if (type == typeof(Collider)) return typeof(BoxCollider);
			if (typeof(UnityEngine.UI.Graphic).IsAssignableFrom(type)) return typeof(UnityEngine.UI.Image);
			if (typeof(UnityEngine.UI.Selectable).IsAssignableFrom(type)) return typeof(UnityEngine.UI.Button);
			return typeof(Transform);
		}

		/// <summary> アセット（プレハブ）のフィールドを埋める。own はプレハブの根の部品 </summary>
		public static void FillAsset(Component c, List<Component> own) { Fill(c, own, 0); }
	}
}
