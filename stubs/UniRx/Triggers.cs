// Stand-in for UniRx.Triggers (trigger components and their extension methods): a small working replacement.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
	/// <summary>
	/// Engine messages as observables, through trigger components added to the GameObject on demand.
	/// </summary>
	public static class ObservableTriggerExtensions
	{
		/// <summary>
		/// Unit after every Update of the component's GameObject; completes when it is destroyed.
		/// </summary>
		public static IObservable<Unit> UpdateAsObservable(this Component component)
		{
			if (component == null || component.gameObject == null)
			{
				return Observable.Empty<Unit>();
			}
			return GetOrAdd<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();
		}

		/// <summary>
		/// Unit after every LateUpdate of the component's GameObject; completes when it is destroyed.
		/// </summary>
		public static IObservable<Unit> LateUpdateAsObservable(this Component component)
		{
			if (component == null || component.gameObject == null)
			{
				return Observable.Empty<Unit>();
			}
			return GetOrAdd<ObservableLateUpdateTrigger>(component.gameObject).LateUpdateAsObservable();
		}

		/// <summary>
		/// The pointer-down events of the UI element.
		/// </summary>
		public static IObservable<PointerEventData> OnPointerDownAsObservable(this UIBehaviour component)
		{
			if (component == null || component.gameObject == null)
			{
				return Observable.Empty<PointerEventData>();
			}
			return GetOrAdd<ObservableEventTrigger>(component.gameObject).OnPointerDownAsObservable();
		}

		/// <summary>
		/// The pointer-click events of the UI element.
		/// </summary>
		public static IObservable<PointerEventData> OnPointerClickAsObservable(this UIBehaviour component)
		{
			if (component == null || component.gameObject == null)
			{
				return Observable.Empty<PointerEventData>();
			}
			return GetOrAdd<ObservablePointerClickTrigger>(component.gameObject).OnPointerClickAsObservable();
		}

		/// <summary>
		/// One Unit when the component's GameObject is destroyed (at once if it already is).
		/// </summary>
		internal static IObservable<Unit> OnDestroyAsObservable(this Component component)
		{
			if (component == null || component.gameObject == null)
			{
				return Observable.Return(Unit.Default);
			}
			return GetOrAdd<ObservableDestroyTrigger>(component.gameObject).OnDestroyAsObservable();
		}

		/// <summary>
		/// The GameObject's component of type T, added if missing.
		/// </summary>
		internal static T GetOrAdd<T>(GameObject gameObject) where T : Component
		{
			var component = gameObject.GetComponent<T>();
			if (component == null)
			{
				component = gameObject.AddComponent<T>();
			}
			return component;
		}
	}

	/// <summary>
	/// Raises a stream after each Update.
	/// </summary>
	sealed class ObservableUpdateTrigger : MonoBehaviour
	{
		Subject<Unit> update;

		public IObservable<Unit> UpdateAsObservable()
		{
			return update ?? (update = new Subject<Unit>());
		}

		void Update()
		{
			update?.OnNext(Unit.Default);
		}

		void OnDestroy()
		{
			update?.OnCompleted();
		}
	}

	/// <summary>
	/// Raises a stream after each LateUpdate.
	/// </summary>
	sealed class ObservableLateUpdateTrigger : MonoBehaviour
	{
		Subject<Unit> lateUpdate;

		public IObservable<Unit> LateUpdateAsObservable()
		{
			return lateUpdate ?? (lateUpdate = new Subject<Unit>());
		}

		void LateUpdate()
		{
			lateUpdate?.OnNext(Unit.Default);
		}

		void OnDestroy()
		{
			lateUpdate?.OnCompleted();
		}
	}

	/// <summary>
	/// Raises a stream of pointer-click events.
	/// </summary>
	sealed class ObservablePointerClickTrigger : MonoBehaviour, IPointerClickHandler
	{
		Subject<PointerEventData> pointerClick;

		public IObservable<PointerEventData> OnPointerClickAsObservable()
		{
			return pointerClick ?? (pointerClick = new Subject<PointerEventData>());
		}

		/// <summary>
		/// Called by the event system (the host) on a click.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			pointerClick?.OnNext(eventData);
		}

		void OnDestroy()
		{
			pointerClick?.OnCompleted();
		}
	}

	/// <summary>
	/// Signals the GameObject's destruction and disposes what was added to it. Unity calls no
	/// OnDestroy on a component that never woke (its object was inactive), so while asleep the
	/// object is watched at each end of frame until it is destroyed or wakes.
	/// </summary>
	sealed class ObservableDestroyTrigger : MonoBehaviour
	{
		List<IDisposable> disposables;
		Subject<Unit> onDestroy;
		bool awake;
		bool called;
		Ticker watch;

		public IObservable<Unit> OnDestroyAsObservable()
		{
			if (called)
			{
				return Observable.Return(Unit.Default);
			}
			WatchWhileAsleep();
			return onDestroy ?? (onDestroy = new Subject<Unit>());
		}

		public void AddDisposable(IDisposable disposable)
		{
			if (called)
			{
				disposable.Dispose();
				return;
			}
			WatchWhileAsleep();
			(disposables ?? (disposables = new List<IDisposable>())).Add(disposable);
		}

		void WatchWhileAsleep()
		{
			if (awake || watch != null)
			{
				return;
			}
			var go = gameObject;
			watch = Ticker.Start(t =>
			{
				if (awake)
				{
					t.Dispose();
					watch = null;
				}
				else if (go == null)
				{
					OnDestroy();
				}
			}, true);
		}

		void Awake()
		{
			awake = true;
		}

		void OnDestroy()
		{
			if (called)
			{
				return;
			}
			called = true;
			watch?.Dispose();
			var list = disposables;
			disposables = null;
			list?.ForEach(d => d.Dispose());
			onDestroy?.OnNext(Unit.Default);
			onDestroy?.OnCompleted();
		}
	}

	/// <summary>
	/// Pointer events as observables; the event system (the host) calls its handler methods.
	/// </summary>
	public class ObservableEventTrigger : MonoBehaviour, IPointerDownHandler
	{
		Subject<PointerEventData> pointerDown;

		/// <summary>
		/// The pointer-down events on this object.
		/// </summary>
		public IObservable<PointerEventData> OnPointerDownAsObservable()
		{
			return pointerDown ?? (pointerDown = new Subject<PointerEventData>());
		}

		/// <summary>
		/// Called by the event system (the host) on a press.
		/// </summary>
		public void OnPointerDown(PointerEventData eventData)
		{
			pointerDown?.OnNext(eventData);
		}

		void OnDestroy()
		{
			pointerDown?.OnCompleted();
		}
	}

	/// <summary>
	/// Animator state messages as observables; the animator calls OnStateEnter.
	/// </summary>
	public class ObservableStateMachineTrigger : StateMachineBehaviour
	{
		/// <summary>
		/// What OnStateEnter was called with.
		/// </summary>
		public class OnStateInfo
		{
			/// <summary>
			/// Makes the info.
			/// </summary>
			public OnStateInfo(AnimatorStateInfo stateInfo)
			{
				StateInfo = stateInfo;
			}

			/// <summary>
			/// The state entered.
			/// </summary>
			public AnimatorStateInfo StateInfo { get; private set; }
		}

		Subject<OnStateInfo> onStateEnter;

		/// <summary>
		/// Raises the enter stream.
		/// </summary>
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			onStateEnter?.OnNext(new OnStateInfo(stateInfo));
		}

		/// <summary>
		/// The states entered from now on.
		/// </summary>
		public IObservable<OnStateInfo> OnStateEnterAsObservable()
		{
			return onStateEnter ?? (onStateEnter = new Subject<OnStateInfo>());
		}
	}
}
