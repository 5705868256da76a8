/*
 * Stores objects and lists as JSON strings under keys in PreviewLabs.PlayerPrefs using Unity's
 * JsonUtility. Save methods only set the value, and Flush writes the values out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CommonLibrary
{
	/// <summary>
	/// クラスやリストをJSONにしてPlayerPrefsに保存・読み込みする
	/// </summary>
	public static class PlayerPrefsUtils
	{
		/// <summary>
		/// クラスを読み込む（キーが無いときはnull）
		/// </summary>
		public static T LoadClass<T>(string key) where T : class
		{
			// A missing key gives null, not a default instance, so callers must check.
			if (!PreviewLabs.PlayerPrefs.HasKey(key))
			{
				return null;
			}
			return JsonUtility.FromJson<T>(PreviewLabs.PlayerPrefs.GetString(key));
		}

		/// <summary>
		/// リストを読み込む（キーが無いときは空のリスト）
		/// </summary>
		public static List<T> LoadList<T>(string key)
		{
			if (!PreviewLabs.PlayerPrefs.HasKey(key))
			{
				return new List<T>();
			}
			// JsonUtility cannot take a bare list, so lists go through the JsonSerialization<T>
			// wrapper both ways; a null list from the wrapper becomes an empty one.
			var list = JsonUtility.FromJson<JsonSerialization<T>>(PreviewLabs.PlayerPrefs.GetString(key)).ToList();
			return list ?? new List<T>();
		}

		/// <summary>
		/// クラスを保存する（書き出しはFlushで）
		/// </summary>
		public static void SaveClass<T>(string key, T obj)
		{
			PreviewLabs.PlayerPrefs.SetString(key, JsonUtility.ToJson(obj));
		}

		/// <summary>
		/// リストを保存する（書き出しはFlushで）
		/// </summary>
		public static void SaveList<T>(string key, List<T> list)
		{
			PreviewLabs.PlayerPrefs.SetString(key, JsonUtility.ToJson(new JsonSerialization<T>(list)));
		}

		/// <summary>
		/// 保存した内容を書き出す
		/// </summary>
		public static void Flush()
		{
			PreviewLabs.PlayerPrefs.Flush();
		}
	}
}
