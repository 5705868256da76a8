// Stand-in for UniRx (Subscribe, AddTo, ObserveEveryValueChanged, AsyncOperation observables): a small working replacement.
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx
{
	/// <summary>
	/// Subscribe with actions. An OnError with no handler is rethrown.
	/// </summary>
	public static class ObservableExtensions
	{
		/// <summary>
		/// Subscribes with a value handler.
		/// </summary>
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return source.Subscribe(new Subscriber<T>(onNext, null, null));
		}

		/// <summary>
		/// Subscribes with value and completion handlers.
		/// </summary>
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
		{
			return source.Subscribe(new Subscriber<T>(onNext, null, onCompleted));
		}

		/// <summary>
		/// Subscribes with value, error and completion handlers.
		/// </summary>
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			return source.Subscribe(new Subscriber<T>(onNext, onError, onCompleted));
		}
	}

	/// <summary>
	/// Ties a disposable to a GameObject's life.
	/// </summary>
	public static class DisposableExtensions
	{
		/// <summary>
		/// Disposes when the GameObject is destroyed (at once if it already is).
		/// </summary>
		public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
		{
			if (gameObject == null)
			{
				disposable.Dispose();
				return disposable;
			}
			ObservableTriggerExtensions.GetOrAdd<ObservableDestroyTrigger>(gameObject).AddDisposable(disposable);
			return disposable;
		}

		/// <summary>
		/// Disposes when the component's GameObject is destroyed (at once if it already is).
		/// </summary>
		public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
		{
			if (gameObjectComponent == null)
			{
				disposable.Dispose();
				return disposable;
			}
			return disposable.AddTo(gameObjectComponent.gameObject);
		}
	}

	/// <summary>
	/// Polls a value once a frame.
	/// </summary>
	public static class ObserveExtensions
	{
		/// <summary>
		/// Emits the current value on subscribe, then the new value on each frame (FrameLoop.OnUpdate)
		/// where it differs; completes once the source, if a UnityEngine.Object, is destroyed.
		/// </summary>
		public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector)
			where TSource : class
		{
			return new AnonymousObservable<TProperty>(o =>
			{
				var unityObject = source as UnityEngine.Object;
				var isUnityObject = !ReferenceEquals(unityObject, null);
				if (isUnityObject && unityObject == null)
				{
					o.OnCompleted();
					return null;
				}
				var current = propertySelector(source);
				o.OnNext(current);
				return Ticker.Start(t =>
				{
					if (isUnityObject && unityObject == null)
					{
						t.Dispose();
						o.OnCompleted();
						return;
					}
					var value = propertySelector(source);
					if (EqualityComparer<TProperty>.Default.Equals(current, value))
					{
						return;
					}
					current = value;
					o.OnNext(value);
				});
			});
		}
	}

	/// <summary>
	/// AsyncOperation as an observable.
	/// </summary>
	public static class AsyncOperationExtensions
	{
		/// <summary>
		/// Emits the operation at the first frame it is done, then completes.
		/// </summary>
		public static IObservable<AsyncOperation> AsObservable(this AsyncOperation asyncOperation)
		{
			return asyncOperation.AsAsyncOperationObservable();
		}

		/// <summary>
		/// Emits the operation at the first frame (FrameLoop.OnUpdate) it is done, then completes.
		/// </summary>
		public static IObservable<T> AsAsyncOperationObservable<T>(this T asyncOperation) where T : AsyncOperation
		{
			return new AnonymousObservable<T>(o => Ticker.Start(t =>
			{
				if (!asyncOperation.isDone)
				{
					return;
				}
				t.Dispose();
				o.OnNext(asyncOperation);
				o.OnCompleted();
			}));
		}
	}
}
