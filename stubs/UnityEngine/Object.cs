// Stand-in for the Unity engine: objects, game objects, components and the transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary> エンジンが扱う全オブジェクトの基底 </summary>
	public class Object
	{
		static int nextInstanceId = 1;
		readonly int instanceId = nextInstanceId++;
		string objectName = "";

		/// <summary> 破棄済みか </summary>
		internal bool IsDestroyed { get; set; }

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value ?? ""; }
		}

		public int GetInstanceID() { return instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && IsDestroyed); }

		public override int GetHashCode() { return instanceId; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.IsDestroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false); }

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return Instantiate(original, position, rotation, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			var copy = (T)Cloner.Clone(original, parent, false);
			var t = Cloner.GameObjectOf(copy)?.transform;
			if (t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return copy;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false); }

		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }

		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = Cloner.GameObjectOf(target);
			if (go != null)
			{
				go.transform.root.gameObject.MoveToScene(SceneManager.DontDestroyScene);
			}
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

		public static Object[] FindObjectsOfType(Type type)
		{
			var result = new List<Object>();
			foreach (var go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) result.Add(go);
				foreach (var c in go.components)
				{
					if (type.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)) result.Add(c);
				}
			}
			return result.ToArray();
		}
	}

	/// <summary> ゲームオブジェクト </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		/// <summary> 所属シーン（プレハブなどのアセットは null） </summary>
		internal SceneData SceneData { get; set; }

		public Transform transform { get; private set; }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public GameObject gameObject { get { return this; } }
		public Scene scene { get { return new Scene(transform.root.gameObject.SceneData); } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && !IsDestroyed && transform.root.gameObject.SceneData != null && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, Type.EmptyTypes) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool ui = components.Any(t => typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(t) || t == typeof(RectTransform));
			transform = ui ? new RectTransform() : new Transform();
			transform.Attach(this);
			this.components.Add(transform);
			SceneData = SceneManager.ActiveSceneData;
			SceneData?.roots.Add(this);
			foreach (var t in components)
			{
				if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
			}
		}

		/// <summary> アセット（シーン外テンプレート）として作る </summary>
		internal static GameObject CreateAsset(string name)
		{
			var go = new GameObject(name);
			go.MoveToScene(null);
			return go;
		}

		internal void MoveToScene(SceneData data)
		{
			bool wasActive = activeInHierarchy;
			SceneData?.roots.Remove(this);
			SceneData = data;
			data?.roots.Add(this);
			if (!wasActive && activeInHierarchy) Engine.OnActivated(this);
		}

		internal void ReplaceTransform(Transform t)
		{
			components[components.IndexOf(transform)] = t;
			transform = t;
			t.Attach(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				if (!(transform is RectTransform)) transform.ConvertToRect();
				return transform;
			}
			foreach (var req in type.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>())
			{
				foreach (var r in req.Types)
				{
					if (r != null && GetComponent(r) == null) AddComponent(r);
				}
			}
			if (typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(type) && !(transform is RectTransform)) transform.ConvertToRect();
			var c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			if (activeInHierarchy) Engine.OnComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.IsDestroyed); }

		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }

		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }

		public T[] GetComponents<T>() { return components.Where(c => c is T && !c.IsDestroyed).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return Walk(includeInactive).SelectMany(g => g.components).FirstOrDefault(c => type.IsInstanceOfType(c) && !c.IsDestroyed);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Walk(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}

		IEnumerable<GameObject> Walk(bool includeInactive)
		{
			if (!includeInactive && !activeSelf) yield break;
			yield return this;
			foreach (var child in transform.children.ToArray())
			{
				foreach (var g in child.gameObject.Walk(includeInactive)) yield return g;
			}
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			bool now = activeInHierarchy;
			if (!was && now) Engine.OnActivated(this);
			if (was && !now) Engine.OnDeactivated(this);
		}

		public bool CompareTag(string t) { return tag == t; }

		public void SendMessage(string methodName, object value = null)
		{
			foreach (var c in components.ToArray()) Engine.Invoke(c, methodName, value);
		}

		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			foreach (var go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (go.name == parts[parts.Length - 1])
				{
					var t = go.transform;
					bool ok = true;
					for (int i = parts.Length - 2; i >= 0 && ok; i--)
					{
						t = t.parent;
						ok = t != null && t.name == parts[i];
					}
					if (ok) return go;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag) { return Engine.SceneObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }

		public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
	}

	/// <summary> コンポーネント </summary>
	public class Component : Object
	{
		GameObject owner;

		internal void Attach(GameObject go) { owner = go; }

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner?.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public bool TryGetComponent<T>(out T component) { return owner.TryGetComponent(out component); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public bool CompareTag(string t) { return owner.CompareTag(t); }
		public void SendMessage(string methodName, object value = null) { owner.SendMessage(methodName, value); }
	}

	/// <summary> 有効・無効を持つコンポーネント </summary>
	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (gameObject != null && gameObject.activeInHierarchy) Engine.OnEnabledChanged(this, value);
			}
		}

		public bool isActiveAndEnabled { get { return isEnabled && !IsDestroyed && gameObject != null && gameObject.activeInHierarchy; } }
	}

	/// <summary> スクリプトの基底 </summary>
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)Engine.Invoke(this, methodName, null)); }

		public void StopCoroutine(Coroutine routine) { routine?.Stop(); }

		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, routine); }

		public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }

		public void Invoke(string methodName, float time) { StartCoroutine(Engine.InvokeLater(this, methodName, time)); }

		/// <summary>
		/// CancelInvoke has an empty body in this stub, so calls scheduled through Invoke still
		/// run; in Unity it cancels every pending Invoke on this MonoBehaviour.
		/// </summary>
		public void CancelInvoke() { }

		public static void print(object message) { Debug.Log(message); }
	}

	/// <summary> ScriptableObject </summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		/// <summary>
		/// The stub only builds the instance through Activator, so no Awake or OnEnable message
		/// reaches the new object; Unity sends both when it creates a ScriptableObject.
		/// </summary>
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	/// <summary> Transform: 階層と位置・回転・拡大 </summary>
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localPosition { get; set; } = Vector3.zero;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		internal void ConvertToRect()
		{
			var r = new RectTransform();
			CopyTo(r);
			gameObject.ReplaceTransform(r);
		}

		internal void CopyTo(Transform t)
		{
			t.localPosition = localPosition;
			t.localRotation = localRotation;
			t.localScale = localScale;
			t.parentTransform = parentTransform;
			if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(this)] = t;
			t.children.AddRange(children);
			foreach (var c in children) c.parentTransform = t;
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root { get { var t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentTransform) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			var go = gameObject;
			if (parentTransform != null) parentTransform.children.Remove(this);
			else go.SceneData?.roots.Remove(go);
			parentTransform = p;
			if (p != null)
			{
				p.children.Add(this);
				go.SceneData = null;
			}
			else
			{
				go.SceneData = SceneManager.ActiveSceneData;
				go.SceneData?.roots.Add(go);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool nowActive = go.activeInHierarchy;
			if (!wasActive && nowActive) Engine.OnActivated(go);
			if (wasActive && !nowActive) Engine.OnDeactivated(go);
		}

		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (var part in n.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Transform FindChild(string n) { return Find(n); }

		public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.parentTransform) if (t == p) return true; return false; }

		/// <summary>
		/// For a root transform this stub returns 0, whereas Unity returns the object's index among
		/// the root objects of its scene.
		/// </summary>
		public int GetSiblingIndex() { return parentTransform != null ? parentTransform.children.IndexOf(this) : 0; }

		public void SetSiblingIndex(int index)
		{
			// Root transforms are left untouched in this stub, while Unity also reorders root
			// objects within their scene.
			if (parentTransform == null) return;
			parentTransform.children.Remove(this);
			parentTransform.children.Insert(Mathf.Clamp(index, 0, parentTransform.children.Count), this);
		}

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null); }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var m = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return parentTransform != null ? parentTransform.localToWorldMatrix * m : m;
			}
		}

		public Vector3 position
		{
			get { return parentTransform != null ? parentTransform.TransformPoint(localPosition) : localPosition; }
			set { localPosition = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return parentTransform != null ? parentTransform.rotation * localRotation : localRotation; }
			set { localRotation = parentTransform != null ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
		}

		public Vector3 lossyScale
		{
			get { return parentTransform != null ? Vector3.Scale(parentTransform.lossyScale, localScale) : localScale; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var s = lossyScale;
			var v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void LookAt(Transform target) { LookAt(target.position); }

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var d = worldPosition - position;
			if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public void Translate(Vector3 v) { position += rotation * v; }

		public void Translate(Vector3 v, Space space) { position += space == Space.World ? v : rotation * v; }

		public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }

		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}

	public enum Space { World, Self }

	/// <summary> UI 用の Transform </summary>
	public class RectTransform : Transform
	{
		/// <summary>
		/// In this stub, anchoredPosition maps directly onto localPosition x and y. In Unity the
		/// value is measured from the anchor reference point, so it differs from localPosition
		/// whenever the anchors or the parent rect shift that point.
		/// </summary>
		public Vector2 anchoredPosition { get { return new Vector2(localPosition.x, localPosition.y); } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
		public Vector3 anchoredPosition3D { get { return localPosition; } set { localPosition = value; } }
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// In this stub, offsetMin and offsetMax are plain stored values with no link to sizeDelta
		/// or anchoredPosition. In Unity they are derived from those values and setting them
		/// changes them.
		/// </summary>
		public Vector2 offsetMin { get; set; }
		public Vector2 offsetMax { get; set; }
		/// <summary>
		/// Here rect is built from sizeDelta and pivot alone. In Unity, when the anchors are
		/// stretched, the size also includes the parent rect scaled by anchorMax minus anchorMin.
		/// </summary>
		public Rect rect { get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); } }

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			// The stub writes the size straight into sizeDelta. Unity instead adjusts sizeDelta so
			// the resulting rect reaches the given size under the current anchors, which only
			// comes out the same when the anchors are not stretched on that axis.
			sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
		}

		public void GetWorldCorners(Vector3[] corners)
		{
			var r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
		}

		public enum Axis { Horizontal, Vertical }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type[] Types { get; }
		public RequireComponent(Type t) { Types = new[] { t }; }
		/// <summary>
		/// Unity also provides a constructor taking three types, which this stub lacks.
		/// </summary>
		public RequireComponent(Type t, Type t2) { Types = new[] { t, t2 }; }
	}
}
