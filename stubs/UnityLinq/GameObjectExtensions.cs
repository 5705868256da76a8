// Stand-in for Unity.Linq (LINQ to GameObject): the traversal and destroy extension methods the game calls.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Linq
{
	/// <summary>Walks the GameObject tree through <see cref="Transform"/>.</summary>
	public static class GameObjectExtensions
	{
		/// <summary>The direct children, in sibling order.</summary>
		public static IEnumerable<GameObject> Children(this GameObject origin)
		{
			Transform transform = origin.transform;
			for (int i = 0; i < transform.childCount; i++)
			{
				yield return transform.GetChild(i).gameObject;
			}
		}

		/// <summary>Every object below, depth first.</summary>
		public static IEnumerable<GameObject> Descendants(this GameObject origin)
		{
			foreach (GameObject child in origin.Children())
			{
				yield return child;
				foreach (GameObject descendant in child.Descendants())
				{
					yield return descendant;
				}
			}
		}

		/// <summary>The object itself, then every object below.</summary>
		public static IEnumerable<GameObject> DescendantsAndSelf(this GameObject origin)
		{
			yield return origin;
			foreach (GameObject descendant in origin.Descendants())
			{
				yield return descendant;
			}
		}

		/// <summary>The children of each object.</summary>
		public static IEnumerable<GameObject> Children(this IEnumerable<GameObject> source)
		{
			return source.SelectMany(origin => origin.Children());
		}

		/// <summary>The descendants of each object.</summary>
		public static IEnumerable<GameObject> Descendants(this IEnumerable<GameObject> source)
		{
			return source.SelectMany(origin => origin.Descendants());
		}

		/// <summary>The component T of each object that has one.</summary>
		public static IEnumerable<T> OfComponent<T>(this IEnumerable<GameObject> source) where T : Component
		{
			foreach (GameObject gameObject in source)
			{
				T component = gameObject.GetComponent<T>();
				if (component != null)
				{
					yield return component;
				}
			}
		}

		/// <summary>Destroys each object (at the end of the frame, or at once with <paramref name="useDestroyImmediate"/>).</summary>
		public static void Destroy(this IEnumerable<GameObject> source, bool useDestroyImmediate = false)
		{
			foreach (GameObject gameObject in source.ToList())
			{
				if (gameObject == null)
				{
					continue;
				}
				if (useDestroyImmediate)
				{
					Object.DestroyImmediate(gameObject);
				}
				else
				{
					Object.Destroy(gameObject);
				}
			}
		}
	}
}
