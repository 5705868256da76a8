// Stand-in for DOTween (DG.Tweening): the DOTween class, which runs the tweens on the engine's frame loop.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>Creates sequences and advances every running root tween once a frame by <see cref="Time.deltaTime"/>.</summary>
	public static class DOTween
	{
		static readonly List<Tween> active = new List<Tween>();

		/// <summary>Creates an empty sequence that plays from the next update.</summary>
		public static Sequence Sequence()
		{
			return new Sequence();
		}

		internal static void Add(Tween tween)
		{
			active.Add(tween);
			// Subscribing anew each time keeps the hook after the engine clears its events.
			FrameLoop.OnUpdate -= Update;
			FrameLoop.OnUpdate += Update;
		}

		internal static void Remove(Tween tween)
		{
			active.Remove(tween);
		}

		static void Update()
		{
			float deltaTime = Time.deltaTime;
			foreach (Tween tween in active.ToArray())
			{
				if (!tween.isKilled && tween.isPlaying)
				{
					tween.Advance(deltaTime);
				}
			}
			active.RemoveAll(tween => tween.isKilled);
			if (active.Count == 0)
			{
				FrameLoop.OnUpdate -= Update;
			}
		}
	}
}
