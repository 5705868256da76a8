using System;
using UnityEngine;

namespace UniRx.Triggers
{
	public static class AnimatorExtension
	{
		/// <summary>
		/// Play Animation.
		/// Return current state's normalizedTime as OnNext.
		/// Complete when nomalizedTime => 1f(required loop).
		/// </summary>
		public static IObservable<float> PlayProgressAsObservable(this Animator animator, string stateName, int layer = 0)
		{
			// Play runs when this method is called, not when the result is subscribed.
			animator.Play(stateName, layer);
			// Values come only while the named state is current. The stream completes on the first
			// frame with time above 1, so that frame's value is never emitted.
			return animator.UpdateAsObservable()
					.SkipWhile(_ => animator.isInitialized == false)       // before initialize, wait
					.TakeWhile(_ => animator.isActiveAndEnabled)           // if destroyed or disabled, stop raising event
					.Where(info => animator.GetCurrentAnimatorStateInfo(layer).IsName(stateName))
					.Select(_ => animator.GetCurrentAnimatorStateInfo(layer).normalizedTime)
					.TakeWhile(time => time <= 1f);
		}

		/// <summary>
		/// Play Animation.
		/// Play -> WaitUntilEnd.
		/// Return current state's AnimatorStateInfo as OnNext.
		/// Complete when nomalizedTime => 1f.
		/// </summary>
		public static IObservable<AnimatorStateInfo> PlayAsObservable(this Animator animator, string stateName, int layer = 0)
		{
			animator.Play(stateName, layer);
			// Play has already run by the time EndAsObservable starts watching.
			return animator.EndAsObservable(stateName, layer);
		}

		/// <summary>
		/// Wait End current animation(or specified animation).
		/// Return current state's AnimatorStateInfo as OnNext.
		/// Complete when nomalizedTime => 1f(one loop).
		/// </summary>
		public static IObservable<AnimatorStateInfo> EndAsObservable(this Animator animator, string stateName = null, int layer = 0)
		{
			// With a null or empty stateName, any current state matches. For a looping state, 1
			// marks the end of the first loop. If the animator is disabled first, the stream
			// completes without a value.
			return animator.UpdateAsObservable()
					.SkipWhile(_ => animator.isInitialized == false)       // before initialize, wait
					.TakeWhile(_ => animator.isActiveAndEnabled)           // if destroyed or disabled, stop raising event
					.Select(_ => animator.GetCurrentAnimatorStateInfo(layer))
					.Where(info => string.IsNullOrEmpty(stateName) || info.IsName(stateName))
					.Where(info => 1f <= info.normalizedTime)
					.Take(1);                           // only loop once
		}

		/// <summary>
		/// Wait Until AnimatorStateInfo.
		/// </summary>
		public static IObservable<AnimatorStateInfo> WaitAsObservable(this Animator animator, string stateName, int layer = 0)
		{
			// Emits as soon as the named state becomes current and does not wait for it to end.
			return animator.UpdateAsObservable()
					.SkipWhile(_ => animator.isInitialized == false)       // before initialize, wait
					.TakeWhile(_ => animator.isActiveAndEnabled)           // if destroyed or disabled, stop raising event
					.Select(_ => animator.GetCurrentAnimatorStateInfo(layer))
					.Where(info => info.IsName(stateName))
					.Take(1);                           // only loop once
		}

		public static void DestroyWhenFinished(this Animator animator, string stateName = null)
		{
			// The subscription is not kept. Destroying the object disables the animator, and the
			// TakeWhile then ends the stream.
			animator.EndAsObservable(stateName).Subscribe(info => UnityEngine.Object.Destroy(animator.gameObject));
		}

		[Obsolete("Please use WaitAsObservable")]
		public static void WaitForAction(this Animator animator, Action CompletedEvent)
		{
			// Waits for whichever state is current to end, whatever its name.
			animator.EndAsObservable().Subscribe(info => CompletedEvent());
		}

		[Obsolete("Please use WaitAsObservable")]
		public static void WaitForAction(this Animator animator, string stateName, Action CompletedEvent)
		{
			animator.EndAsObservable(stateName).Subscribe(info => CompletedEvent());
		}
	}
}
