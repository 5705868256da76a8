// Stand-in for UniRx (Unit, Disposable, FrameCountType and the internal subject, observers and frame ticker): a small working replacement.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
	/// <summary>
	/// The value of an event that carries no data.
	/// </summary>
	public struct Unit
	{
		/// <summary>
		/// The one value.
		/// </summary>
		public static readonly Unit Default = default(Unit);
	}

	/// <summary>
	/// Which frame loop a frame operator counts.
	/// </summary>
	public enum FrameCountType
	{
		/// <summary>
		/// Once a frame, after every MonoBehaviour.Update (UnityEngine.FrameLoop.OnUpdate).
		/// </summary>
		Update,
	}

	/// <summary>
	/// Disposable factories.
	/// </summary>
	public static class Disposable
	{
		/// <summary>
		/// A disposable that does nothing.
		/// </summary>
		public static readonly IDisposable Empty = new ActionDisposable(null);

		/// <summary>
		/// A disposable that runs the action on its first Dispose only.
		/// </summary>
		public static IDisposable Create(Action dispose)
		{
			return new ActionDisposable(dispose);
		}
	}

	/// <summary>
	/// Runs an action once, on the first Dispose.
	/// </summary>
	sealed class ActionDisposable : IDisposable
	{
		Action action;

		public ActionDisposable(Action action)
		{
			this.action = action;
		}

		public void Dispose()
		{
			var a = action;
			action = null;
			a?.Invoke();
		}
	}

	/// <summary>
	/// Multicasts to its observers until it completes. A subscription disposed during a call gets
	/// no further values, even within that call.
	/// </summary>
	sealed class Subject<T> : IObservable<T>, IObserver<T>
	{
		sealed class Entry : IDisposable
		{
			public Subject<T> Owner;
			public IObserver<T> Observer;
			public bool Removed;

			public void Dispose()
			{
				if (Removed)
				{
					return;
				}
				Removed = true;
				Owner.entries.Remove(this);
			}
		}

		readonly List<Entry> entries = new List<Entry>();
		bool stopped;

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (stopped)
			{
				observer.OnCompleted();
				return Disposable.Empty;
			}
			var entry = new Entry { Owner = this, Observer = observer };
			entries.Add(entry);
			return entry;
		}

		public void OnNext(T value)
		{
			foreach (var e in entries.ToArray())
			{
				if (!e.Removed)
				{
					e.Observer.OnNext(value);
				}
			}
		}

		public void OnError(Exception error)
		{
			Stop(o => o.OnError(error));
		}

		public void OnCompleted()
		{
			Stop(o => o.OnCompleted());
		}

		void Stop(Action<IObserver<T>> call)
		{
			if (stopped)
			{
				return;
			}
			stopped = true;
			var list = entries.ToArray();
			entries.Clear();
			foreach (var e in list)
			{
				if (!e.Removed)
				{
					e.Removed = true;
					call(e.Observer);
				}
			}
		}
	}

	/// <summary>
	/// Passes calls on until the first OnError or OnCompleted, or Dispose; then it disposes the
	/// subscription it guards and ignores later calls.
	/// </summary>
	sealed class Guard<T> : IObserver<T>, IDisposable
	{
		readonly IObserver<T> observer;
		IDisposable resource;

		public Guard(IObserver<T> observer)
		{
			this.observer = observer;
		}

		public bool Stopped { get; private set; }

		public void Set(IDisposable subscription)
		{
			if (Stopped)
			{
				subscription?.Dispose();
			}
			else
			{
				resource = subscription;
			}
		}

		public void OnNext(T value)
		{
			if (!Stopped)
			{
				observer.OnNext(value);
			}
		}

		public void OnError(Exception error)
		{
			if (Stopped)
			{
				return;
			}
			Dispose();
			observer.OnError(error);
		}

		public void OnCompleted()
		{
			if (Stopped)
			{
				return;
			}
			Dispose();
			observer.OnCompleted();
		}

		public void Dispose()
		{
			Stopped = true;
			var r = resource;
			resource = null;
			r?.Dispose();
		}
	}

	/// <summary>
	/// An observable made from a subscribe function; each observer is wrapped in a Guard.
	/// </summary>
	sealed class AnonymousObservable<T> : IObservable<T>
	{
		readonly Func<Guard<T>, IDisposable> subscribe;

		public AnonymousObservable(Func<Guard<T>, IDisposable> subscribe)
		{
			this.subscribe = subscribe;
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			var guard = new Guard<T>(observer);
			guard.Set(subscribe(guard));
			return guard;
		}
	}

	/// <summary>
	/// The observer made by Subscribe(actions). An error with no handler is rethrown, as UniRx does.
	/// </summary>
	sealed class Subscriber<T> : IObserver<T>
	{
		readonly Action<T> onNext;
		readonly Action<Exception> onError;
		readonly Action onCompleted;
		bool stopped;

		public Subscriber(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			this.onNext = onNext;
			this.onError = onError;
			this.onCompleted = onCompleted;
		}

		public void OnNext(T value)
		{
			if (!stopped)
			{
				onNext?.Invoke(value);
			}
		}

		public void OnError(Exception error)
		{
			if (stopped)
			{
				return;
			}
			stopped = true;
			if (onError == null)
			{
				ExceptionDispatchInfo.Capture(error).Throw();
			}
			onError(error);
		}

		public void OnCompleted()
		{
			if (stopped)
			{
				return;
			}
			stopped = true;
			onCompleted?.Invoke();
		}
	}

	/// <summary>
	/// Calls an action once a frame until disposed: at UnityEngine.FrameLoop.OnUpdate (after every
	/// Update), or at OnEndOfFrame (after destroyed objects were removed). An exception is logged and
	/// ends it, as Unity does with a coroutine.
	/// </summary>
	sealed class Ticker : IDisposable
	{
		readonly Action<Ticker> tick;
		readonly bool endOfFrame;
		bool disposed;

		Ticker(Action<Ticker> tick, bool endOfFrame)
		{
			this.tick = tick;
			this.endOfFrame = endOfFrame;
		}

		public static Ticker Start(Action<Ticker> tick, bool endOfFrame = false)
		{
			var t = new Ticker(tick, endOfFrame);
			if (endOfFrame)
			{
				FrameLoop.OnEndOfFrame += t.Run;
			}
			else
			{
				FrameLoop.OnUpdate += t.Run;
			}
			return t;
		}

		void Run()
		{
			if (disposed)
			{
				return;
			}
			try
			{
				tick(this);
			}
			catch (Exception ex)
			{
				Dispose();
				Debug.LogException(ex);
			}
		}

		public void Dispose()
		{
			if (disposed)
			{
				return;
			}
			disposed = true;
			if (endOfFrame)
			{
				FrameLoop.OnEndOfFrame -= Run;
			}
			else
			{
				FrameLoop.OnUpdate -= Run;
			}
		}
	}
}
