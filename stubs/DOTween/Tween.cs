// Stand-in for DOTween (DG.Tweening): tweens and sequences that move their value over the frames.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
	/// <summary>A callback with no arguments, as DOTween's.</summary>
	public delegate void TweenCallback();

	/// <summary>A running animation over a duration; root tweens are advanced by <see cref="DOTween"/>.</summary>
	public abstract class Tween
	{
		internal float duration;
		internal float elapsed;
		internal bool isPlaying = true;
		internal bool isKilled;
		internal TweenCallback onComplete;

		/// <summary>Puts the value where it is at the given time from the start.</summary>
		internal abstract void Goto(float time);

		/// <summary>Moves a root tween on by a frame's time; at its end it calls OnComplete and is killed.</summary>
		internal void Advance(float deltaTime)
		{
			elapsed = Math.Min(elapsed + deltaTime, duration);
			Goto(elapsed);
			if (!isKilled && elapsed >= duration)
			{
				isKilled = true;
				isPlaying = false;
				onComplete?.Invoke();
			}
		}
	}

	/// <summary>A tween of one value, eased with DOTween's default ease (OutQuad).</summary>
	public sealed class Tweener : Tween
	{
		readonly object target;
		readonly Action onStart;
		readonly Action<float> onUpdate;
		bool started;
		internal bool isNested;

		internal Tweener(object target, float duration, Action onStart, Action<float> onUpdate)
		{
			this.target = target;
			this.duration = duration;
			this.onStart = onStart;
			this.onUpdate = onUpdate;
			DOTween.Add(this);
		}

		internal override void Goto(float time)
		{
			// A destroyed target ends a root tween silently, as DOTween's safe mode does.
			if (target is UnityEngine.Object unityObject && unityObject == null)
			{
				if (!isNested)
				{
					isKilled = true;
				}
				return;
			}
			if (!started)
			{
				started = true;
				onStart();
			}
			float rate = duration > 0f ? time / duration : 1f;
			onUpdate(1f - (1f - rate) * (1f - rate));
		}
	}

	/// <summary>Tweens, intervals and callbacks placed on one timeline.</summary>
	public sealed class Sequence : Tween
	{
		sealed class Item
		{
			public float at;
			public Tween tween;
			public TweenCallback callback;
			public bool done;
		}

		readonly List<Item> items = new List<Item>();
		float lastInsertTime;

		internal Sequence()
		{
			DOTween.Add(this);
		}

		/// <summary>Adds a tween at the end of the sequence.</summary>
		public Sequence Append(Tween tween)
		{
			lastInsertTime = duration;
			Insert(duration, tween);
			return this;
		}

		/// <summary>Adds a tween that starts with the last appended one.</summary>
		public Sequence Join(Tween tween)
		{
			Insert(lastInsertTime, tween);
			return this;
		}

		/// <summary>Adds a wait at the end of the sequence.</summary>
		public Sequence AppendInterval(float interval)
		{
			duration += interval;
			return this;
		}

		/// <summary>Adds a callback at the end of the sequence.</summary>
		public Sequence AppendCallback(TweenCallback callback)
		{
			items.Add(new Item { at = duration, callback = callback });
			return this;
		}

		void Insert(float at, Tween tween)
		{
			DOTween.Remove(tween);
			if (tween is Tweener tweener)
			{
				tweener.isNested = true;
			}
			items.Add(new Item { at = at, tween = tween });
			duration = Math.Max(duration, at + tween.duration);
		}

		internal override void Goto(float time)
		{
			foreach (Item item in items.ToArray())
			{
				if (isKilled)
				{
					return;
				}
				if (item.done || time < item.at)
				{
					continue;
				}
				if (item.tween == null)
				{
					item.done = true;
					item.callback?.Invoke();
				}
				else
				{
					float local = Math.Min(time - item.at, item.tween.duration);
					item.tween.Goto(local);
					item.done = local >= item.tween.duration;
				}
			}
		}
	}
}
