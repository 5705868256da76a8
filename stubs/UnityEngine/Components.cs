// Stand-in for the Unity engine's built-in components (animator, camera, lights, renderers, colliders), input, physics ray casts, screen and attributes. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int min, int max) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

	public struct AnimatorStateInfo
	{
		internal string state;
		public float normalizedTime { get; internal set; }
		/// <summary>
		/// Always 1 in this stub; in Unity this is the state's clip length in seconds.
		/// </summary>
		public float length { get { return 1f; } }
		/// <summary>
		/// Always false here; Unity reports whether the state's motion loops.
		/// </summary>
		public bool loop { get { return false; } }
		public int shortNameHash { get { return Animator.StringToHash(state); } }
		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + state); } }
		/// <summary> 既定の状態（入口の状態名は分からない）はどの名前にも当たる </summary>
		public bool IsName(string name) { return state == "" || name == state || name == "Base Layer." + state; }
		/// <summary>
		/// Always false in this stub; Unity compares the tag set on the state.
		/// </summary>
		public bool IsTag(string tag) { return false; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

	public class RuntimeAnimatorController : Object { }

	/// <summary> 状態を1秒（ゲーム時間）再生して保持するアニメーター </summary>
	public class Animator : Behaviour
	{
		string state = "";
		float elapsed;
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();

		public bool isInitialized { get; private set; }
		public float speed { get; set; } = 1f;
		public AnimatorUpdateMode updateMode { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool applyRootMotion { get; set; }

		/// <summary> 再生中の状態名 </summary>
		public string CurrentState { get { return state; } }

		void OnEnable() { isInitialized = true; }

		void Update()
		{
			float dt = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
			elapsed += dt * speed;
		}

		public void Update(float deltaTime) { elapsed += deltaTime * speed; }

		public void Play(string stateName) { Play(stateName, -1, 0f); }

		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

		/// <summary>
		/// The layer argument is ignored; this stub keeps one state for all layers.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime)
		{
			var before = GetCurrentAnimatorStateInfo(0);
			state = stateName ?? "";
			elapsed = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			foreach (var b in behaviours.ToArray())
			{
				b.OnStateExit(this, before, 0);
				b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
			}
		}

		/// <summary> コントローラーが持つ振る舞い（求められたら持たせる） </summary>
		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			var b = behaviours.OfType<T>().FirstOrDefault();
			if (b == null)
			{
				b = ScriptableObject.CreateInstance<T>();
				behaviours.Add(b);
			}
			return b;
		}

		/// <summary>
		/// Only resets the time and leaves the state name unchanged, unlike Unity, which switches
		/// to the state with that hash.
		/// </summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { elapsed = 0f; }

		/// <summary>
		/// Switches at once with no blend, unlike Unity, which fades over duration; IsInTransition
		/// is therefore always false.
		/// </summary>
		public void CrossFade(string stateName, float duration) { Play(stateName); }

		/// <summary>
		/// Plays a state named like the trigger, whereas Unity sets a trigger parameter that only
		/// fires transitions the controller defines.
		/// </summary>
		public void SetTrigger(string name) { Play(name); }
		public void ResetTrigger(string name) { }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && (bool)v; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) ? (float)v : 0f; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) ? (int)v : 0; }
		public void Rebind() { elapsed = 0f; }
		/// <summary>
		/// Always true here; Unity checks that the controller has the state.
		/// </summary>
		public bool HasState(int layer, int hash) { return true; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { state = state, normalizedTime = elapsed }; }

		/// <summary>
		/// Always an empty state in this stub; Unity returns the target state while a transition
		/// runs.
		/// </summary>
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) { return new AnimatorStateInfo { state = "" }; }

		public bool IsInTransition(int layer) { return false; }

		/// <summary>
		/// Uses string.GetHashCode, so the numbers differ from Unity's hashes and should not be
		/// compared with stored values.
		/// </summary>
		public static int StringToHash(string name) { return name?.GetHashCode() ?? 0; }
	}

	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }
		public bool Play() { isPlaying = true; return true; }
		public bool Play(string name) { isPlaying = true; return true; }
		public void Stop() { isPlaying = false; }
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	/// <summary> カメラ：透視投影の計算を持つ。描画はしない </summary>
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				var all = FindObjectsOfType<Camera>();
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? null;
			}
		}

		public static Camera[] allCameras { get { return FindObjectsOfType<Camera>(); } }

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = Color.black;
		public RenderTexture targetTexture { get; set; }
		public float depth { get; set; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public bool allowHDR { get; set; }
		public bool allowMSAA { get; set; }
		/// <summary>
		/// Ignores rect, unlike Unity, where a viewport rect smaller than the full screen shrinks
		/// the pixel size.
		/// </summary>
		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		/// <summary> 描画の代わりに何もしない（描画先は空白のまま） </summary>
		public void Render() { }

		float TanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float z = local.z;
			if (orthographic) return new Vector3((local.x / (orthographicSize * aspect) + 1) / 2, (local.y / orthographicSize + 1) / 2, z);
			float d = Math.Abs(z) < 1e-6f ? 1e-6f : z;
			return new Vector3((local.x / (d * TanHalf * aspect) + 1) / 2, (local.y / (d * TanHalf) + 1) / 2, z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var v = WorldToViewportPoint(p);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Ray ViewportPointToRay(Vector3 v)
		{
			if (orthographic)
			{
				return new Ray(transform.position + transform.rotation * new Vector3((v.x * 2 - 1) * orthographicSize * aspect, (v.y * 2 - 1) * orthographicSize, 0), transform.forward);
			}
			var dir = new Vector3((v.x * 2 - 1) * TanHalf * aspect, (v.y * 2 - 1) * TanHalf, 1f);
			return new Ray(transform.position, transform.rotation * dir);
		}

		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(new Vector3(s.x / pixelWidth, s.y / pixelHeight, 0)); }

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			var ray = ScreenPointToRay(s);
			float cos = Vector3.Dot(ray.direction, transform.forward);
			return ray.GetPoint(s.z / (cos == 0 ? 1 : cos));
		}

		public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z)); }
	}

	public enum LightShadows { None, Hard, Soft }
	public enum LightType { Spot, Directional, Point }

	public class Light : Behaviour
	{
		public LightShadows shadows { get; set; }
		public float intensity { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
		public LightType type { get; set; } = LightType.Directional;
		public int cullingMask { get; set; } = -1;
		public float shadowStrength { get; set; } = 1f;
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	/// <summary> 音源：クリップと音量を保持する（音は出ない） </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; }
		public bool mute { get; set; }
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// No sound plays, and isPlaying stays true until Stop or Pause, whereas Unity clears it
		/// when a non-looping clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Play(ulong delay) { Play(); }
		/// <summary>
		/// Does nothing here and leaves isPlaying alone.
		/// </summary>
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void UnPause() { isPlaying = clip != null; }
	}

	namespace Rendering
	{
		public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	}

	public class Renderer : Component
	{
		Material[] mats = { new Material() };
		public bool enabled { get; set; } = true;
		public Material material { get { return mats.Length > 0 ? mats[0] : null; } set { mats = new[] { value }; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return mats; } set { mats = value ?? new Material[0]; } }
		public Material[] sharedMaterials { get { return mats; } set { materials = value; } }
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;
		[Obsolete] public bool castShadows { get { return shadowCastingMode != Rendering.ShadowCastingMode.Off; } set { shadowCastingMode = value ? Rendering.ShadowCastingMode.On : Rendering.ShadowCastingMode.Off; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		/// <summary>
		/// Follows enabled only, unlike Unity, where it is true only while some camera sees the
		/// renderer.
		/// </summary>
		public bool isVisible { get { return enabled; } }
		/// <summary>
		/// A box sized by the transform's scale, not by the mesh as in Unity.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public void Clear() { }
	}

	public class SkinnedMeshRenderer : Renderer
	{
		readonly Dictionary<int, float> weights = new Dictionary<int, float>();
		public Mesh sharedMesh { get; set; }
		public float GetBlendShapeWeight(int index) { return weights.TryGetValue(index, out var w) ? w : 0f; }
		public void SetBlendShapeWeight(int index, float value) { weights[index] = value; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		public Mesh sharedMesh { get; set; }
	}

	public class ParticleSystem : Component
	{
		public struct MainModule
		{
			internal ParticleSystem system;
			public bool loop { get { return system.looping; } set { system.looping = value; } }
		}

		bool looping = true;
		public MainModule main { get { return new MainModule { system = this }; } }
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Stays false until Play and true until Stop, whereas Unity stops a non-looping system by
		/// itself.
		/// </summary>
		public bool isStopped { get { return !isPlaying; } }
		public void Play() { isPlaying = true; }
		public void Play(bool withChildren) { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Stop(bool withChildren) { isPlaying = false; }
		public void Clear() { }
		/// <summary>
		/// Equals isPlaying here; Unity stays true while any particles remain, even after Stop.
		/// </summary>
		public bool IsAlive() { return isPlaying; }
		public void Simulate(float t) { }
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public Vector3 velocity { get; set; }
	}

	/// <summary> 当たり判定：境界箱で光線と交差する </summary>
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				var s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public override Bounds bounds
		{
			get
			{
				var s = transform.lossyScale;
				float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
				return new Bounds(transform.TransformPoint(center), Vector3.one * (2 * r));
			}
		}
	}

	public class CapsuleCollider : Collider { }

	public class MeshCollider : Collider { }

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		/// <summary>
		/// These overloads pass -1, so Ignore Raycast colliders are hit, unlike Unity, whose
		/// default mask is DefaultRaycastLayers.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, -1); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, -1); }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			float best = float.MaxValue;
			bool found = false;
			foreach (var c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				// Triggers are hit too, and every collider is tested as its bounding box, so
				// spheres and capsules register hits at their box corners.
				if (c.bounds.IntersectRay(ray, out float d) && d <= maxDistance && d < best)
				{
					best = d;
					found = true;
					hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d) };
				}
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, -1);
		}
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "PostProcessing", "Chara", "Enemy", "Field", "Bonus", "CharaInfo3D" };
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		public static int NameToLayer(string name) { int i = Array.IndexOf(names, name); return i >= 0 && name != "" ? i : -1; }
		public static string LayerToName(int layer) { return layer >= 0 && layer < names.Length ? names[layer] : ""; }
		public static int GetMask(params string[] layerNames) { int m = 0; foreach (var n in layerNames) { int i = NameToLayer(n); if (i >= 0) m |= 1 << i; } return m; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
		public Vector2 deltaPosition { get; set; }
	}

	public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13 }

	/// <summary> 入力：ホストとテストが画面上の1点へのタッチを入れる </summary>
	public static class Input
	{
		static readonly List<Vector2> queued = new List<Vector2>();
		static Touch[] current = new Touch[0];
		static bool mouseDown, mouseUp, mouseHeld;
		static readonly List<Vector2> releasing = new List<Vector2>();
		static readonly List<KeyValuePair<Vector2, float>> held = new List<KeyValuePair<Vector2, float>>();

		public static Vector3 mousePosition { get; private set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool touchSupported { get { return true; } }
		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return current.ToArray(); } }
		public static bool anyKey { get { return mouseHeld; } }
		public static bool anyKeyDown { get { return mouseDown; } }

		/// <summary> 次のフレームで画面座標へのタップを入れる </summary>
		public static void Tap(Vector2 screenPosition) { queued.Add(screenPosition); }

		/// <summary> 今から seconds 秒のあいだ画面の1点を押さえる（UI の押下と同時に指が触れている） </summary>
		public static void Press(Vector2 screenPosition, float seconds)
		{
			held.Add(new KeyValuePair<Vector2, float>(screenPosition, Time.time + seconds));
			current = current.Append(new Touch { position = screenPosition, phase = TouchPhase.Began, tapCount = 1 }).ToArray();
			mousePosition = screenPosition;
		}

		internal static void Clear() { queued.Clear(); releasing.Clear(); held.Clear(); current = new Touch[0]; mouseDown = mouseUp = mouseHeld = false; }

		internal static void BeginFrame()
		{
			var list = new List<Touch>();
			foreach (var p in releasing) list.Add(new Touch { position = p, phase = TouchPhase.Ended, tapCount = 1 });
			mouseUp = releasing.Count > 0;
			releasing.Clear();
			foreach (var h in held) list.Add(new Touch { position = h.Key, phase = h.Value <= Time.time ? TouchPhase.Ended : TouchPhase.Stationary, tapCount = 1 });
			held.RemoveAll(h => h.Value <= Time.time);
			foreach (var p in queued)
			{
				list.Add(new Touch { position = p, phase = TouchPhase.Began, tapCount = 1 });
				mousePosition = p;
				releasing.Add(p);
			}
			mouseDown = queued.Count > 0;
			mouseHeld = mouseDown;
			queued.Clear();
			current = list.ToArray();
		}

		public static Touch GetTouch(int index) { return current[index]; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		/// <summary>
		/// Keys, keys-down, keys-up and axes always read false or 0 in this stub; only taps and
		/// presses feed input.
		/// </summary>
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
		public static float GetAxis(string axisName) { return 0f; }
	}

	public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3, AutoRotation = 5 }

	public static class Screen
	{
		public static int width { get; private set; } = 750;
		public static int height { get; private set; } = 1334;
		/// <summary>
		/// A fixed value here; Unity reports the device's dpi.
		/// </summary>
		public static float dpi { get { return 326f; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; }
		public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
		/// <summary>
		/// fullscreen is ignored in this stub.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class SystemInfo
	{
		/// <summary>
		/// These are fixed values in this stub, not the device's memory, model or GPU.
		/// </summary>
		public static int graphicsMemorySize { get { return 2048; } }
		public static int systemMemorySize { get { return 4096; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string deviceModel { get { return "Stand-in"; } }
		public static string deviceName { get { return "Stand-in"; } }
		public static string deviceUniqueIdentifier { get { return "stand-in-device"; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int graphicsShaderLevel { get { return 50; } }
		public static bool supportsShadows { get { return true; } }
	}

	public enum FogMode { Linear = 1, Exponential, ExponentialSquared }

	public static class RenderSettings
	{
		public static Material skybox { get; set; }
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static float fogDensity { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.Linear;
		public static Light sun { get; set; }
		public static Color ambientLight { get; set; }
		public static Color ambientSkyColor { get; set; }
		public static float ambientIntensity { get; set; } = 1f;
	}

	public enum ShadowQuality { Disable, HardOnly, All }

	public static class QualitySettings
	{
		public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
		public static float shadowDistance { get; set; } = 50f;
		public static int vSyncCount { get; set; }
		public static int antiAliasing { get; set; }
		/// <summary>
		/// Ignores the index in this stub; Unity switches the quality level.
		/// </summary>
		public static void SetQualityLevel(int index) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	/// <summary> Android の Java クラス呼び出し：呼び出しを記録するだけ </summary>
	public class AndroidJavaClass : IDisposable
	{
		/// <summary> 呼ばれた静的メソッド（記録） </summary>
		public static List<string> Calls { get; } = new List<string>();
		readonly string className;
		public AndroidJavaClass(string className) { this.className = className; }
		public void CallStatic(string methodName, params object[] args) { Calls.Add(className + "." + methodName); }
		public void Dispose() { }
	}

	public static class GUIUtility
	{
		/// <summary>
		/// Only a stored string in this stub; Unity reads and writes the system clipboard.
		/// </summary>
		public static string systemCopyBuffer { get; set; }
	}
}
