// Stand-in for the Unity engine's data side: Resources.Load from JSON files, JsonUtility, PlayerPrefs in a file, blank assets, Application and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	/// <summary> Resources.Load: Resources/&lt;path&gt;.json を読む。アートは空のプレースホルダ </summary>
	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

		/// <summary> Resources フォルダの場所 </summary>
		public static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		internal static void ClearCache() { cache.Clear(); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
		{
			if (cache.TryGetValue((path, type), out var hit)) return hit;
			var obj = Create(path, type);
			if (obj != null) cache[(path, type)] = obj;
			return obj;
		}

		static Object Create(string path, Type type)
		{
			string file = Path.Combine(Root, path + ".json");
			JsonElement? json = File.Exists(file) ? JsonDocument.Parse(File.ReadAllText(file)).RootElement : null;
			string leaf = Path.GetFileName(path);
			if (type == typeof(TextAsset))
			{
				string txt = Path.Combine(Root, path + ".txt");
				return File.Exists(txt) ? new TextAsset(File.ReadAllText(txt)) { name = leaf } : null;
			}
			// Components, GameObjects, ScriptableObjects and, through Placeholder, any other
			// concrete asset type come back even when no JSON file exists at the path, unlike
			// Unity, which returns null there; only a TextAsset whose .txt file is missing gives
			// null.
			if (typeof(Component).IsAssignableFrom(type))
			{
				var go = GameObject.CreateAsset(leaf);
				if (SceneManagement.FieldFiller.IsUi(type)) go.AddComponent<RectTransform>();
				var c = go.GetComponent(type) ?? go.AddComponent(type);
				SceneManagement.FieldFiller.Dress(c);
				var own = new List<Component>();
				if (json.HasValue)
				{
					own = Build(go, json.Value);
					JsonReader.Apply(json.Value, c);
				}
				// "$components" に挙げた根の部品は、プレハブ内のその型のフィールドが指す（プレハブが自分の部品を指すように）
				foreach (var m in own.OfType<MonoBehaviour>().Where(m => m != c && m.GetType().Assembly != typeof(Object).Assembly)) SceneManagement.FieldFiller.FillAsset(m, own);
				SceneManagement.FieldFiller.FillAsset(c, own);
				return c;
			}
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				var asset = GameObject.CreateAsset(leaf);
				if (json.HasValue) Build(asset, json.Value);
				return asset;
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				var so = ScriptableObject.CreateInstance(type);
				so.name = leaf;
				if (json.HasValue) JsonReader.Apply(json.Value, so);
				Serializer.FillPlainDefaults(so);
				return so;
			}
			return Placeholder(type, leaf);
		}

		/// <summary> プレハブの構成："$tag"、"$components"（型名）と "$children"（"$name" を持つ入れ子） </summary>
		static List<Component> Build(GameObject go, JsonElement json)
		{
			var named = new List<Component>();
			if (json.TryGetProperty("$tag", out var tag)) go.tag = tag.GetString();
			if (json.TryGetProperty("$components", out var comps))
			{
				foreach (var n in comps.EnumerateArray())
				{
					var t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).First(x => x.FullName == n.GetString() || x.Name == n.GetString());
					named.Add(go.GetComponent(t) ?? go.AddComponent(t));
				}
			}
			if (json.TryGetProperty("$children", out var children))
			{
				foreach (var ch in children.EnumerateArray())
				{
					var child = new GameObject(ch.GetProperty("$name").GetString());
					child.transform.SetParent(go.transform, false);
					Build(child, ch);
				}
			}
			return named;
		}

		/// <summary> アート資産の空のプレースホルダ </summary>
		internal static Object Placeholder(Type type, string name)
		{
			if (type.IsAbstract || type == typeof(Object)) return null;
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

		/// <summary> Unity と同じく呼んだ直後は済んでいない：フレームの終わりに済む </summary>
		public static ResourceRequest LoadAsync(string path, Type type)
		{
			var req = new ResourceRequest { asset = Load(path, type) };
			Action done = null;
			done = () => { FrameLoop.OnEndOfFrame -= done; req.Complete(); };
			FrameLoop.OnEndOfFrame += done;
			return req;
		}

		/// <summary>
		/// This completes before returning, so a completed handler added afterwards runs at once;
		/// Unity finishes this operation in a later frame.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}

		/// <summary>
		/// The body is empty, so nothing is freed, unlike Unity, which unloads the asset from
		/// memory.
		/// </summary>
		public static void UnloadAsset(Object asset) { }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	/// <summary> JSON からシリアライズフィールドへ値を入れる </summary>
	internal static class JsonReader
	{
		internal static void Apply(JsonElement json, object target)
		{
			if (json.ValueKind != JsonValueKind.Object) return;
			var fields = Serializer.SerializedFields(target.GetType()).ToList();
			foreach (var p in json.EnumerateObject())
			{
				var f = fields.LastOrDefault(x => x.Name == p.Name);
				if (f == null) continue;
				var v = Read(p.Value, f.FieldType, f.GetValue(target));
				if (v != null || !f.FieldType.IsValueType) f.SetValue(target, v);
			}
			if (target is ISerializationCallbackReceiver r) r.OnAfterDeserialize();
		}

		/// <summary> 引数なしのコンストラクタが無い型も作る </summary>
		internal static object New(Type t)
		{
			return t.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		internal static object Read(JsonElement e, Type t, object existing)
		{
			if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
			if (t.IsEnum) return Enum.ToObject(t, e.ValueKind == JsonValueKind.String ? (int)Enum.Parse(t, e.GetString()) : e.GetInt64());
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.Number && e.GetInt32() != 0;
			if (t == typeof(int)) return (int)e.GetDouble();
			if (t == typeof(long)) return e.GetInt64();
			if (t == typeof(float)) return (float)e.GetDouble();
			if (t == typeof(double)) return e.GetDouble();
			if (t == typeof(short)) return (short)e.GetInt32();
			if (t == typeof(byte)) return (byte)e.GetInt32();
			if (t == typeof(uint)) return e.GetUInt32();
			if (t == typeof(ulong)) return e.GetUInt64();
			if (typeof(Object).IsAssignableFrom(t))
			{
				if (e.ValueKind == JsonValueKind.String)
				{
					if (typeof(ScriptableObject).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t) || t == typeof(TextAsset)) return Resources.Load(e.GetString(), t);
					return Resources.Placeholder(t, e.GetString());
				}
				if (e.ValueKind == JsonValueKind.Object && typeof(ScriptableObject).IsAssignableFrom(t))
				{
					var so = ScriptableObject.CreateInstance(t);
					Apply(e, so);
					Serializer.FillPlainDefaults(so);
					return so;
				}
				return existing;
			}
			if (Serializer.IsListType(t))
			{
				if (e.ValueKind != JsonValueKind.Array) return existing;
				var et = Serializer.ElementType(t);
				var items = e.EnumerateArray().Select(x => Read(x, et, null)).ToList();
				var list = (IList)Serializer.NewList(t, items.Count);
				for (int i = 0; i < items.Count; i++) list[i] = items[i];
				return list;
			}
			if (e.ValueKind == JsonValueKind.Object)
			{
				var obj = existing ?? New(t);
				Apply(e, obj);
				return obj;
			}
			return existing;
		}
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	/// <summary> JsonUtility: Serializable クラスの public と [SerializeField] のフィールド </summary>
	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			return Write(obj).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
		}

		static JsonNode Write(object obj)
		{
			if (obj is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
			var o = new JsonObject();
			foreach (var f in Serializer.SerializedFields(obj.GetType())) o[f.Name] = Value(f.GetValue(obj), f.FieldType);
			return o;
		}

		static JsonNode Value(object v, Type t)
		{
			if (v == null) return t == typeof(string) ? JsonValue.Create("") : Serializer.IsListType(t) ? new JsonArray() : null;
			switch (v)
			{
				case string s: return JsonValue.Create(s);
				case bool b: return JsonValue.Create(b);
				case int i: return JsonValue.Create(i);
				case long l: return JsonValue.Create(l);
				case float f: return JsonValue.Create(f);
				case double d: return JsonValue.Create(d);
				case Enum en: return JsonValue.Create(Convert.ToInt64(en));
				case Object uo: return JsonValue.Create(uo.GetInstanceID());
			}
			if (v.GetType().IsPrimitive) return JsonValue.Create(Convert.ToDouble(v));
			if (v is IList list)
			{
				var a = new JsonArray();
				var et = Serializer.ElementType(t.IsArray || t.IsGenericType ? t : v.GetType());
				foreach (var e in list) a.Add(Value(e, et));
				return a;
			}
			return Write(v);
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			var obj = JsonReader.New(type);
			FromJsonOverwrite(json, obj);
			return obj;
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			JsonReader.Apply(JsonDocument.Parse(json).RootElement, objectToOverwrite);
		}
	}

	/// <summary> PlayerPrefs: persistentDataPath の JSON ファイル </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonNode> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Reload() { values = null; }

		static Dictionary<string, JsonNode> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = new Dictionary<string, JsonNode>();
					if (File.Exists(loadedFrom))
					{
						foreach (var p in JsonNode.Parse(File.ReadAllText(loadedFrom)).AsObject()) values[p.Key] = p.Value?.DeepClone();
					}
				}
				return values;
			}
		}

		public static void SetString(string key, string value) { Values[key] = JsonValue.Create(value); }
		public static void SetInt(string key, int value) { Values[key] = JsonValue.Create(value); }
		public static void SetFloat(string key, float value) { Values[key] = JsonValue.Create(value); }

		public static string GetString(string key, string defaultValue = "")
		{
			return Values.TryGetValue(key, out var v) && v != null ? (v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString()) : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			return Values.TryGetValue(key, out var v) && v != null && v.GetValueKind() == JsonValueKind.Number ? (int)v.GetValue<double>() : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return Values.TryGetValue(key, out var v) && v != null && v.GetValueKind() == JsonValueKind.Number ? (float)v.GetValue<double>() : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		/// <summary>
		/// Prefs live only in memory until Save writes them to this JSON file; unlike Unity, which
		/// also saves them when the application quits, nothing saves them here, since
		/// Application.Quit is empty.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			var o = new JsonObject();
			foreach (var p in Values) o[p.Key] = p.Value?.DeepClone();
			File.WriteAllText(FilePath, o.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
		}
	}

	public class TextAsset : Object
	{
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; private set; } = "";
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; internal set; }
		/// <summary>
		/// The rect is always a fixed 100 by 100 and Sprite.Create ignores its rect and pivot,
		/// unlike Unity, where rect is the area given at creation.
		/// </summary>
		public Rect rect { get { return new Rect(0, 0, 100, 100); } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, name = texture?.name }; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; } = 4;
		public virtual int height { get; set; } = 4;
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

	/// <summary> 画素を持つテクスチャ（何も描かれないので空白） </summary>
	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D() : this(4, 4) { }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public Color GetPixel(int x, int y) { return pixels[y * width + x]; }
		public void SetPixel(int x, int y, Color c) { pixels[y * width + x] = c; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public Color[] GetPixels(int x, int y, int w, int h)
		{
			var r = new Color[w * h];
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = pixels[(y + j) * width + x + i];
			return r;
		}
		public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
		public void SetPixels(int x, int y, int w, int h, Color[] colors)
		{
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) pixels[(y + j) * width + x + i] = colors[j * w + i];
		}

		/// <summary> 読み取り元（RenderTexture.active）の画素を写す </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			var src = RenderTexture.active;
			for (int j = 0; j < (int)source.height && destY + j < height; j++)
				for (int i = 0; i < (int)source.width && destX + i < width; i++)
					pixels[(destY + j) * width + destX + i] = src != null ? src.GetPixel((int)source.x + i, (int)source.y + j) : Color.clear;
		}

		/// <summary>
		/// The body is empty because pixels are read straight from the array, unlike Unity, where
		/// Apply uploads changed pixels to the GPU.
		/// </summary>
		public void Apply() { }

		/// <summary> PNG に書き出す（本物の PNG） </summary>
		public byte[] EncodeToPNG() { return Png.Encode(width, height, pixels); }
	}

	/// <summary> 描画先テクスチャ（何も描かれない） </summary>
	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderTexture() : this(Screen.width, Screen.height, 24) { }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
		/// <summary>
		/// Every pixel reads as transparent because nothing is rendered, so ReadPixels from an
		/// active RenderTexture copies clear pixels, unlike Unity, which copies what was drawn.
		/// </summary>
		internal Color GetPixel(int x, int y) { return Color.clear; }
		public bool Create() { return true; }
		public void Release() { }
		public static RenderTexture GetTemporary(int width, int height, int depth = 0) { return new RenderTexture(width, height, depth); }
		public static void ReleaseTemporary(RenderTexture t) { }
	}

	internal static class Png
	{
		internal static byte[] Encode(int w, int h, Color[] px)
		{
			var raw = new MemoryStream();
			for (int y = h - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < w; x++)
				{
					Color32 c = px[y * w + x];
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			var z = new MemoryStream();
			using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var ms = new MemoryStream();
			ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			BE(ihdr, 0, w); BE(ihdr, 4, h);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(ms, "IHDR", ihdr);
			Chunk(ms, "IDAT", z.ToArray());
			Chunk(ms, "IEND", new byte[0]);
			return ms.ToArray();
		}

		static uint Crc(byte[] data)
		{
			uint c = 0xFFFFFFFF;
			foreach (var b in data)
			{
				c ^= b;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			return ~c;
		}

		static void BE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var len = new byte[4];
			BE(len, 0, data.Length);
			s.Write(len);
			var td = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			s.Write(td);
			var crc = new byte[4];
			BE(crc, 0, (int)Crc(td));
			s.Write(crc);
		}
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public class Shader : Object
	{
		/// <summary>
		/// This always returns a new shader with the given name, unlike Unity, which returns null
		/// when no shader by that name exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { return name.GetHashCode(); }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; foreach (var p in source.props) props[p.Key] = p.Value; }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; }
		public void SetColor(string n, Color c) { props[n] = c; }
		public Color GetColor(string n) { return props.TryGetValue(n, out var v) ? (Color)v : Color.white; }
		public void SetFloat(string n, float f) { props[n] = f; }
		public void SetFloat(int id, float f) { props[id.ToString()] = f; }
		public float GetFloat(string n) { return props.TryGetValue(n, out var v) ? (float)v : 0f; }
		public void SetInt(string n, int i) { props[n] = i; }
		public void SetTexture(string n, Texture t) { props[n] = t; }
		public Texture GetTexture(string n) { return props.TryGetValue(n, out var v) ? v as Texture : null; }
		/// <summary>
		/// This is always true, unlike Unity, which returns false when the shader lacks the
		/// property; the keyword calls below do nothing.
		/// </summary>
		public bool HasProperty(string n) { return true; }
		public void EnableKeyword(string k) { }
		public void DisableKeyword(string k) { }
	}

	public class Mesh : Object { }

	public class Font : Object { }

	public class AssetBundle : Object
	{
		public T LoadAsset<T>(string name) where T : Object { return Resources.Load<T>(name); }
		public Object LoadAsset(string name, Type type) { return Resources.Load(name, type); }
		public void Unload(bool unloadAllLoadedObjects) { }
		public string[] GetAllScenePaths() { return new string[0]; }
		/// <summary>
		/// This is always null, so no asset bundle is ever opened; the instance LoadAsset methods
		/// above read from Resources instead of a bundle.
		/// </summary>
		public static AssetBundle LoadFromFile(string path) { return null; }
	}

	public class AssetBundleManifest : Object
	{
		public string[] GetAllDependencies(string name) { return new string[0]; }
		public Hash128 GetAssetBundleHash(string name) { return new Hash128(); }
	}

	public struct Hash128
	{
		public override string ToString() { return "00000000000000000000000000000000"; }
	}

	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WebGLPlayer = 17 }

	public static class Caching
	{
		public static bool IsVersionCached(string url, Hash128 hash) { return false; }
	}

	/// <summary> 旧式のダウンロード：どこにも接続せず、取れないまま終わる </summary>
	public class WWW : IDisposable
	{
		public WWW(string url) { this.url = url; }
		public string url { get; }
		/// <summary>
		/// A request is done at once with a fixed error and no bundle; nothing is downloaded,
		/// unlike Unity's WWW, which fetches the URL.
		/// </summary>
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get { return "not available"; } }
		public AssetBundle assetBundle { get { return null; } }
		public void Dispose() { }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage { English = 10, Japanese = 22, Unknown = 42 }

	/// <summary> アプリケーション情報 </summary>
	public static class Application
	{
		/// <summary> OpenURL で開いたアドレス（記録のみ） </summary>
		public static List<string> OpenedUrls { get; } = new List<string>();

		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// The platform is fixed to Android; systemLanguage below is English only when the
		/// GAME_LANGUAGE environment variable is English and Japanese otherwise, and version is
		/// always 1.0.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static SystemLanguage systemLanguage { get { return Environment.GetEnvironmentVariable("GAME_LANGUAGE") == "English" ? SystemLanguage.English : SystemLanguage.Japanese; } }
		public static string version { get { return "1.0"; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string temporaryCachePath { get { return Path.GetTempPath(); } }

		public static string persistentDataPath
		{
			get
			{
				// The path comes from the GAME_DATA_DIR environment variable, or else a folder
				// under the user's home, and the folder is created on each read.
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static void OpenURL(string url)
		{
			// The address is only recorded and logged, with nothing opened, unlike Unity, which
			// hands it to the browser or a matching app.
			OpenedUrls.Add(url);
			Debug.Log("OpenURL: " + url);
		}

		/// <summary>
		/// The body is empty, so the program keeps running, unlike Unity, which closes the player.
		/// </summary>
		public static void Quit() { }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	/// <summary> ログ（標準エラーへ） </summary>
	public static class Debug
	{
		/// <summary> LogError と LogException の記録（テスト用） </summary>
		public static List<string> Errors { get; } = new List<string>();

		/// <summary>
		/// This is always true, whereas Unity returns false outside development builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Console.Error.WriteLine("[Log] " + message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogWarning(object message) { Console.Error.WriteLine("[Warning] " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
		public static void LogError(object message) { Errors.Add(message?.ToString()); Console.Error.WriteLine("[Error] " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
		public static void LogException(Exception e) { Errors.Add(e.ToString()); Console.Error.WriteLine("[Exception] " + e); }
		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
		public static void DrawLine(Vector3 a, Vector3 b, Color c, float d = 0f) { }
		public static void DrawRay(Vector3 a, Vector3 b, Color c, float d = 0f) { }
	}
}
