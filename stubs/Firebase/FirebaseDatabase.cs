// Stand-in for Firebase Realtime Database (Firebase.Database): a local tree kept as JSON files under Application.persistentDataPath/firebase, or the folder named by FIREBASE_DATA_DIR.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Database
{
	/// <summary>The database of the default app.</summary>
	public sealed class FirebaseDatabase
	{
		/// <summary>The one database.</summary>
		public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();

		FirebaseDatabase() { }

		/// <summary>A reference to the given path.</summary>
		public DatabaseReference GetReference(string path)
		{
			return new DatabaseReference(LocalStore.Split(path));
		}
	}

	/// <summary>A path in the database. Its tasks complete at once; a file error makes them faulted.</summary>
	public sealed class DatabaseReference
	{
		readonly string[] path;

		internal DatabaseReference(string[] path)
		{
			this.path = path;
		}

		/// <summary>A reference to a path below this one.</summary>
		public DatabaseReference Child(string pathString)
		{
			return new DatabaseReference(path.Concat(LocalStore.Split(pathString)).ToArray());
		}

		/// <summary>Reads the value here.</summary>
		public Task<DataSnapshot> GetValueAsync()
		{
			try
			{
				return Task.FromResult(new DataSnapshot(LocalStore.Read(path)));
			}
			catch (Exception e)
			{
				return Task.FromException<DataSnapshot>(e);
			}
		}

		/// <summary>Replaces the value here (null removes it).</summary>
		public Task SetValueAsync(object value)
		{
			try
			{
				LocalStore.Write(path, value);
				return Task.CompletedTask;
			}
			catch (Exception e)
			{
				return Task.FromException(e);
			}
		}

		/// <summary>Replaces the value at each relative path given (null removes it).</summary>
		public Task UpdateChildrenAsync(IDictionary<string, object> update)
		{
			try
			{
				foreach (KeyValuePair<string, object> entry in update)
				{
					LocalStore.Write(path.Concat(LocalStore.Split(entry.Key)).ToArray(), entry.Value);
				}
				return Task.CompletedTask;
			}
			catch (Exception e)
			{
				return Task.FromException(e);
			}
		}
	}

	/// <summary>A value read from the database: null, a string, long, double, bool, or a dictionary of child keys.</summary>
	public sealed class DataSnapshot
	{
		readonly object value;

		internal DataSnapshot(object value)
		{
			this.value = value;
		}

		/// <summary>True when there is a value here.</summary>
		public bool Exists => value != null;

		/// <summary>The value.</summary>
		public object Value => value;

		/// <summary>The value.</summary>
		public object GetValue(bool useExportFormat)
		{
			return value;
		}

		/// <summary>The snapshot of a path below this one.</summary>
		public DataSnapshot Child(string path)
		{
			object current = value;
			foreach (string key in LocalStore.Split(path))
			{
				current = current is Dictionary<string, object> children && children.TryGetValue(key, out object child) ? child : null;
			}
			return new DataSnapshot(current);
		}

		/// <summary>True when the path below has a value.</summary>
		public bool HasChild(string path)
		{
			return Child(path).Exists;
		}
	}

	/// <summary>
	/// The tree on disk: a value written at a path is the file &lt;root&gt;/&lt;path&gt;.json; a write below
	/// such a path edits that file; a path with no file of its own is made of the files in its folder.
	/// </summary>
	static class LocalStore
	{
		// Continuations may run on pool threads, so one read or write at a time.
		static readonly object gate = new object();

		static string Root => Environment.GetEnvironmentVariable("FIREBASE_DATA_DIR") is string dir && dir.Length > 0 ? dir : Path.Combine(Application.persistentDataPath, "firebase");

		/// <summary>The keys of a path; a key with '.', '#', '$', '[' or ']' is refused, as Firebase does.</summary>
		internal static string[] Split(string path)
		{
			string[] keys = (path ?? string.Empty).Split('/', StringSplitOptions.RemoveEmptyEntries);
			if (keys.Any(key => key.IndexOfAny(new[] { '.', '#', '$', '[', ']' }) >= 0))
			{
				throw new ArgumentException("Invalid Firebase path: " + path);
			}
			return keys;
		}

		static string FolderOf(string[] path, int length)
		{
			return Path.Combine(new[] { Root }.Concat(path.Take(length)).ToArray());
		}

		internal static object Read(string[] path)
		{
			lock (gate)
			{
				return ReadLocked(path);
			}
		}

		internal static void Write(string[] path, object value)
		{
			lock (gate)
			{
				WriteLocked(path, value);
			}
		}

		static object ReadLocked(string[] path)
		{
			for (int length = 1; length <= path.Length; length++)
			{
				string file = FolderOf(path, length) + ".json";
				if (File.Exists(file))
				{
					object current = Parse(JsonDocument.Parse(File.ReadAllText(file)).RootElement);
					for (int i = length; i < path.Length && current != null; i++)
					{
						current = current is Dictionary<string, object> children && children.TryGetValue(path[i], out object child) ? child : null;
					}
					return current;
				}
			}
			string folder = FolderOf(path, path.Length);
			if (!Directory.Exists(folder))
			{
				return null;
			}
			var result = new Dictionary<string, object>();
			foreach (string entry in Directory.EnumerateFileSystemEntries(folder))
			{
				string key = Directory.Exists(entry) ? Path.GetFileName(entry) : Path.GetFileNameWithoutExtension(entry);
				if (!result.ContainsKey(key) && ReadLocked(path.Append(key).ToArray()) is object child)
				{
					result[key] = child;
				}
			}
			return result.Count > 0 ? result : null;
		}

		static void WriteLocked(string[] path, object value)
		{
			for (int length = 1; length < path.Length; length++)
			{
				string file = FolderOf(path, length) + ".json";
				if (File.Exists(file))
				{
					var tree = Parse(JsonDocument.Parse(File.ReadAllText(file)).RootElement) as Dictionary<string, object> ?? new Dictionary<string, object>();
					var node = tree;
					for (int i = length; i < path.Length - 1; i++)
					{
						if (!(node.TryGetValue(path[i], out object child) && child is Dictionary<string, object> next))
						{
							next = new Dictionary<string, object>();
							node[path[i]] = next;
						}
						node = next;
					}
					if (value == null)
					{
						node.Remove(path[path.Length - 1]);
					}
					else
					{
						node[path[path.Length - 1]] = value;
					}
					Save(file, tree);
					return;
				}
			}
			string folder = FolderOf(path, path.Length);
			if (Directory.Exists(folder))
			{
				Directory.Delete(folder, true);
			}
			Save(folder + ".json", value);
		}

		static void Save(string file, object value)
		{
			if (value == null || value is Dictionary<string, object> { Count: 0 })
			{
				if (File.Exists(file))
				{
					File.Delete(file);
				}
				return;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, JsonSerializer.Serialize(value));
		}

		static object Parse(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					return element.EnumerateObject().ToDictionary(property => property.Name, property => Parse(property.Value));
				case JsonValueKind.Array:
					return element.EnumerateArray().Select(Parse).ToList();
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					return element.TryGetInt64(out long number) ? number : (object)element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
