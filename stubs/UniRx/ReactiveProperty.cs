// Stand-in for UniRx (ReactiveProperty, FloatReactiveProperty, MessageBroker): a small working replacement.
using System;
using System.Collections.Generic;

namespace UniRx
{
	/// <summary>
	/// A value that notifies its subscribers when it changes; a new subscriber gets the current
	/// value at once.
	/// </summary>
	public class ReactiveProperty<T> : IObservable<T>
	{
		readonly Subject<T> subject = new Subject<T>();
		T value;

		/// <summary>
		/// Starts with default(T).
		/// </summary>
		public ReactiveProperty()
		{
		}

		/// <summary>
		/// Starts with the given value.
		/// </summary>
		public ReactiveProperty(T initialValue)
		{
			value = initialValue;
		}

		/// <summary>
		/// The value; setting an equal value notifies nobody.
		/// </summary>
		public T Value
		{
			get
			{
				return value;
			}
			set
			{
				if (EqualityComparer<T>.Default.Equals(this.value, value))
				{
					return;
				}
				this.value = value;
				subject.OnNext(value);
			}
		}

		/// <summary>
		/// Subscribes and sends the current value.
		/// </summary>
		public IDisposable Subscribe(IObserver<T> observer)
		{
			var subscription = subject.Subscribe(observer);
			observer.OnNext(value);
			return subscription;
		}
	}

	/// <summary>
	/// A ReactiveProperty of float.
	/// </summary>
	public class FloatReactiveProperty : ReactiveProperty<float>
	{
		/// <summary>
		/// Starts with the given value.
		/// </summary>
		public FloatReactiveProperty(float initialValue) : base(initialValue)
		{
		}
	}

	/// <summary>
	/// Messages by type: Publish sends to the current receivers of that type.
	/// </summary>
	public class MessageBroker
	{
		/// <summary>
		/// The shared broker.
		/// </summary>
		public static readonly MessageBroker Default = new MessageBroker();

		readonly Dictionary<Type, object> subjects = new Dictionary<Type, object>();

		/// <summary>
		/// Sends the message to the receivers of type T.
		/// </summary>
		public void Publish<T>(T message)
		{
			if (subjects.TryGetValue(typeof(T), out var subject))
			{
				((Subject<T>)subject).OnNext(message);
			}
		}

		/// <summary>
		/// The messages of type T published from now on.
		/// </summary>
		public IObservable<T> Receive<T>()
		{
			if (!subjects.TryGetValue(typeof(T), out var subject))
			{
				subject = new Subject<T>();
				subjects.Add(typeof(T), subject);
			}
			return (IObservable<T>)subject;
		}
	}
}
