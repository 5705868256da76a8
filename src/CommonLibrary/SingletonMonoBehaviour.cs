/*
 * Tracks one component per T in a static field. Awake claims the field when it is empty, OnDestroy
 * clears it when it holds this object, and Instance otherwise searches the scene. CreateInstance
 * adds a new persistent object only when that search finds none.
 */
using UnityEngine;

namespace CommonLibrary
{
	/// <summary>
	/// シーンに一つだけ置くMonoBehaviourの基底クラス。
	/// Instanceは無いときnullを返し、自分では作らない（作るのはCreateInstance）
	/// </summary>
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		/// <summary>
		/// インスタンス（無いときはnull）
		/// </summary>
		public static T Instance
		{
			get
			{
				// Unity's == treats a destroyed object as null, so a stale reference triggers a
				// fresh search.
				if (instance == null)
				{
					instance = FindObjectOfType<T>();
				}
				return instance;
			}
		}

		/// <summary>
		/// インスタンスを作り、シーンを移っても残す
		/// </summary>
		public static void CreateInstance()
		{
			if (Instance == null)
			{
				instance = new GameObject(typeof(T).Name).AddComponent<T>();
				DontDestroyOnLoad(instance.gameObject);
			}
		}

		protected virtual void Awake()
		{
			// A second copy's Awake leaves the first one registered and does not destroy itself.
			if (instance == null)
			{
				instance = this as T;
			}
		}

		protected virtual void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}
	}
}
