/*
 * Destroys its GameObject once the Animator's current state first reaches normalized time 1.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace CommonLibrary
{
	public class AnimatorDestructor : MonoBehaviour
	{

		void Start()
		{
			var animator = GetComponent<Animator>();
			animator.EndAsObservable().Subscribe(_ => Destroy(gameObject));
		}
	}
}
