// Stand-in for DOTween (DG.Tweening): the shortcut and control extension methods the game calls.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	/// <summary>Shortcuts that tween a component's value.</summary>
	public static class ShortcutExtensions
	{
		/// <summary>Moves the transform's world position to <paramref name="endValue"/>.</summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 from = default;
			return new Tweener(target, duration, () => from = target.position, rate => target.position = from + (endValue - from) * rate);
		}

		/// <summary>Fills the image to <paramref name="endValue"/>.</summary>
		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			float from = 0f;
			return new Tweener(target, duration, () => from = target.fillAmount, rate => target.fillAmount = from + (endValue - from) * rate);
		}
	}

	/// <summary>Settings and control of a tween.</summary>
	public static class TweenExtensions
	{
		/// <summary>Sets the callback run when the tween reaches its end.</summary>
		public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
		{
			tween.onComplete = action;
			return tween;
		}

		/// <summary>Plays the tween (tweens play on creation, so this resumes a paused one).</summary>
		public static T Play<T>(this T tween) where T : Tween
		{
			tween.isPlaying = !tween.isKilled;
			return tween;
		}

		/// <summary>True while the tween is alive and playing.</summary>
		public static bool IsPlaying(this Tween tween)
		{
			return !tween.isKilled && tween.isPlaying;
		}

		/// <summary>Stops the tween where it is, without OnComplete.</summary>
		public static void Kill(this Tween tween)
		{
			tween.isKilled = true;
			tween.isPlaying = false;
		}
	}
}
