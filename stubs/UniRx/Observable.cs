// Stand-in for UniRx (Observable factories and operators): a small working replacement.
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx.Triggers;

namespace UniRx
{
	/// <summary>
	/// Observable factories and operators. Time and frame ones run on UnityEngine.FrameLoop and
	/// UnityEngine.Time (scaled game time).
	/// </summary>
	public static class Observable
	{
		/// <summary>
		/// Seconds of float rounding forgiven when comparing Time.time spans.
		/// </summary>
		const double TimeTolerance = 1e-4;

		/// <summary>
		/// An observable that runs subscribe for each observer; it stops at the first OnError or
		/// OnCompleted and then disposes what subscribe returned.
		/// </summary>
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
		{
			return new AnonymousObservable<T>(o => subscribe(o));
		}

		/// <summary>
		/// Emits 0 at the first frame on which dueTime of scaled time has passed, then completes.
		/// </summary>
		public static IObservable<long> Timer(TimeSpan dueTime)
		{
			return new AnonymousObservable<long>(o =>
			{
				var start = Time.time;
				return Ticker.Start(t =>
				{
					if (Time.time - start < dueTime.TotalSeconds - TimeTolerance)
					{
						return;
					}
					t.Dispose();
					o.OnNext(0L);
					o.OnCompleted();
				});
			});
		}

		/// <summary>
		/// Emits 0 after dueTimeFrameCount frames (at the end of that frame's Update), then
		/// completes; 0 means the next frame-loop tick.
		/// </summary>
		public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update)
		{
			return new AnonymousObservable<long>(o =>
			{
				var startFrame = Time.frameCount;
				var count = 0;
				return Ticker.Start(t =>
				{
					if (dueTimeFrameCount > 0 && Time.frameCount == startFrame)
					{
						return;
					}
					if (++count < dueTimeFrameCount)
					{
						return;
					}
					t.Dispose();
					o.OnNext(0L);
					o.OnCompleted();
				});
			});
		}

		/// <summary>
		/// Emits 0, 1, 2... once a frame (at the end of Update), from the frame after subscribing.
		/// </summary>
		public static IObservable<long> EveryUpdate()
		{
			return new AnonymousObservable<long>(o =>
			{
				var startFrame = Time.frameCount;
				var count = 0L;
				return Ticker.Start(t =>
				{
					if (Time.frameCount != startFrame)
					{
						o.OnNext(count++);
					}
				});
			});
		}

		/// <summary>
		/// The values of all sources; completes when all have completed, fails at the first error.
		/// </summary>
		public static IObservable<T> Merge<T>(IEnumerable<IObservable<T>> sources)
		{
			return new AnonymousObservable<T>(o =>
			{
				var subscriptions = new List<IDisposable>();
				var active = 1;
				Action done = () =>
				{
					if (--active == 0)
					{
						o.OnCompleted();
					}
				};
				foreach (var source in sources)
				{
					if (o.Stopped)
					{
						break;
					}
					active++;
					subscriptions.Add(source.Subscribe(new Subscriber<T>(o.OnNext, o.OnError, done)));
				}
				done();
				return Disposable.Create(() => subscriptions.ForEach(s => s.Dispose()));
			});
		}

		/// <summary>
		/// Emits one value and completes, on subscribe.
		/// </summary>
		internal static IObservable<T> Return<T>(T value)
		{
			return new AnonymousObservable<T>(o =>
			{
				o.OnNext(value);
				o.OnCompleted();
				return null;
			});
		}

		/// <summary>
		/// Completes on subscribe.
		/// </summary>
		internal static IObservable<T> Empty<T>()
		{
			return new AnonymousObservable<T>(o =>
			{
				o.OnCompleted();
				return null;
			});
		}

		/// <summary>
		/// The values that pass the predicate.
		/// </summary>
		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Lift<T, T>(source, p => p.Next = v =>
			{
				if (predicate(v))
				{
					p.Emit(v);
				}
			});
		}

		/// <summary>
		/// Each value mapped by the selector.
		/// </summary>
		public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector)
		{
			return Lift<T, TResult>(source, p => p.Next = v => p.Emit(selector(v)));
		}

		/// <summary>
		/// Runs the action for each value, then passes it on.
		/// </summary>
		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
		{
			return Lift<T, T>(source, p => p.Next = v =>
			{
				onNext(v);
				p.Emit(v);
			});
		}

		/// <summary>
		/// The first count values, then completes and unsubscribes.
		/// </summary>
		public static IObservable<T> Take<T>(this IObservable<T> source, int count)
		{
			return Lift<T, T>(source, p =>
			{
				var left = count;
				p.Next = v =>
				{
					p.Emit(v);
					if (--left <= 0)
					{
						p.Complete();
					}
				};
			});
		}

		/// <summary>
		/// Values while the predicate holds; completes at the first that fails it.
		/// </summary>
		public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Lift<T, T>(source, p => p.Next = v =>
			{
				if (predicate(v))
				{
					p.Emit(v);
				}
				else
				{
					p.Complete();
				}
			});
		}

		/// <summary>
		/// Drops values while the predicate holds, then passes all.
		/// </summary>
		public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Lift<T, T>(source, p =>
			{
				var skipping = true;
				p.Next = v =>
				{
					if (skipping && predicate(v))
					{
						return;
					}
					skipping = false;
					p.Emit(v);
				};
			});
		}

		/// <summary>
		/// The first value that passes the predicate, then completes; an error if the source
		/// completes before one does.
		/// </summary>
		public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Lift<T, T>(source, p =>
			{
				p.Next = v =>
				{
					if (predicate(v))
					{
						p.Emit(v);
						p.Complete();
					}
				};
				p.Done = () => p.Fail(new InvalidOperationException("sequence is empty"));
			});
		}

		/// <summary>
		/// Values not seen before.
		/// </summary>
		public static IObservable<T> Distinct<T>(this IObservable<T> source)
		{
			return Lift<T, T>(source, p =>
			{
				var seen = new HashSet<T>();
				p.Next = v =>
				{
					if (seen.Add(v))
					{
						p.Emit(v);
					}
				};
			});
		}

		/// <summary>
		/// Values that differ from the one before.
		/// </summary>
		public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
		{
			return Lift<T, T>(source, p =>
			{
				var has = false;
				var last = default(T);
				p.Next = v =>
				{
					if (has && EqualityComparer<T>.Default.Equals(last, v))
					{
						return;
					}
					has = true;
					last = v;
					p.Emit(v);
				};
			});
		}

		/// <summary>
		/// Non-overlapping lists of count values; the rest is emitted on completion.
		/// </summary>
		public static IObservable<IList<T>> Buffer<T>(this IObservable<T> source, int count)
		{
			return Lift<T, IList<T>>(source, p =>
			{
				var buffer = new List<T>();
				p.Next = v =>
				{
					buffer.Add(v);
					if (buffer.Count >= count)
					{
						var full = buffer;
						buffer = new List<T>();
						p.Emit(full);
					}
				};
				p.Done = () =>
				{
					if (buffer.Count > 0)
					{
						p.Emit(buffer);
					}
					p.Complete();
				};
			});
		}

		/// <summary>
		/// All values as one list, emitted when the source completes.
		/// </summary>
		public static IObservable<IList<T>> ToList<T>(this IObservable<T> source)
		{
			return Lift<T, IList<T>>(source, p =>
			{
				var list = new List<T>();
				p.Next = list.Add;
				p.Done = () =>
				{
					p.Emit(list);
					p.Complete();
				};
			});
		}

		/// <summary>
		/// Passes a value, then drops values until dueTime of scaled time (UnityEngine.Time.time)
		/// has passed since it.
		/// </summary>
		public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Lift<T, T>(source, p =>
			{
				var has = false;
				var last = 0f;
				p.Next = v =>
				{
					if (has && Time.time - last < dueTime.TotalSeconds - TimeTolerance)
					{
						return;
					}
					has = true;
					last = Time.time;
					p.Emit(v);
				};
			});
		}

		/// <summary>
		/// Passes a value, then drops values until frameCount frames (UnityEngine.Time.frameCount)
		/// have passed since it.
		/// </summary>
		public static IObservable<T> ThrottleFirstFrame<T>(this IObservable<T> source, int frameCount)
		{
			return Lift<T, T>(source, p =>
			{
				var has = false;
				var last = 0;
				p.Next = v =>
				{
					if (has && Time.frameCount - last < frameCount)
					{
						return;
					}
					has = true;
					last = Time.frameCount;
					p.Emit(v);
				};
			});
		}

		/// <summary>
		/// The source's values until other emits a value; then completes and unsubscribes both.
		/// </summary>
		public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
		{
			return new AnonymousObservable<T>(o =>
			{
				var otherSubscription = other.Subscribe(new Subscriber<TOther>(_ => o.OnCompleted(), o.OnError, null));
				if (o.Stopped)
				{
					return otherSubscription;
				}
				var sourceSubscription = source.Subscribe(o);
				return Disposable.Create(() =>
				{
					otherSubscription.Dispose();
					sourceSubscription.Dispose();
				});
			});
		}

		/// <summary>
		/// The source's values until the target's GameObject is destroyed (at once if it already is).
		/// </summary>
		public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, Component target)
		{
			return source.TakeUntil(target.OnDestroyAsObservable());
		}

		/// <summary>
		/// Builds an operator: setup fills the pipe's Next (and Done) for each subscription.
		/// </summary>
		static IObservable<TOut> Lift<TIn, TOut>(IObservable<TIn> source, Action<Pipe<TIn, TOut>> setup)
		{
			return new AnonymousObservable<TOut>(o =>
			{
				var pipe = new Pipe<TIn, TOut>(o);
				setup(pipe);
				return source.Subscribe(pipe);
			});
		}
	}

	/// <summary>
	/// One operator's observer. An exception from the operator's own function becomes OnError
	/// (which ends the subscription); one thrown further down is rethrown unchanged.
	/// </summary>
	sealed class Pipe<TIn, TOut> : IObserver<TIn>
	{
		readonly Guard<TOut> down;
		bool downThrew;

		public Pipe(Guard<TOut> down)
		{
			this.down = down;
		}

		/// <summary>
		/// Handles a value from the source.
		/// </summary>
		public Action<TIn> Next;

		/// <summary>
		/// Handles the source's completion; null passes it on.
		/// </summary>
		public Action Done;

		public void Emit(TOut value)
		{
			try
			{
				down.OnNext(value);
			}
			catch
			{
				downThrew = true;
				throw;
			}
		}

		public void Complete()
		{
			down.OnCompleted();
		}

		public void Fail(Exception error)
		{
			down.OnError(error);
		}

		public void OnNext(TIn value)
		{
			if (down.Stopped)
			{
				return;
			}
			try
			{
				Next(value);
			}
			catch (Exception ex)
			{
				if (downThrew)
				{
					downThrew = false;
					throw;
				}
				down.OnError(ex);
			}
		}

		public void OnError(Exception error)
		{
			down.OnError(error);
		}

		public void OnCompleted()
		{
			if (Done == null)
			{
				down.OnCompleted();
			}
			else if (!down.Stopped)
			{
				Done();
			}
		}
	}
}
