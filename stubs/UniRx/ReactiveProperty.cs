// Stands in for UniRx's ReactiveProperty<T> (and its Int/Bool/Float/String/Vector2 kinds),
// ReadOnlyReactiveProperty<T> and RangeReactivePropertyAttribute. A subscriber gets the current
// value at once, then each change.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	[Serializable]
	public class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
	{
		[SerializeField]
		T value;

		[NonSerialized]
		Subject<T> publisher;

		[NonSerialized]
		bool isDisposed;

		public ReactiveProperty() : this(default(T))
		{
		}

		public ReactiveProperty(T initialValue)
		{
			value = initialValue;
		}

		public T Value
		{
			get { return value; }
			set
			{
				if (!EqualityComparer<T>.Default.Equals(this.value, value))
				{
					SetValueAndForceNotify(value);
				}
			}
		}

		public void SetValueAndForceNotify(T value)
		{
			this.value = value;
			if (publisher != null) publisher.OnNext(value);
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (isDisposed)
			{
				observer.OnCompleted();
				return Disposable.Empty;
			}
			if (publisher == null) publisher = new Subject<T>();
			var subscription = publisher.Subscribe(observer);
			observer.OnNext(value);
			return subscription;
		}

		public void Dispose()
		{
			if (isDisposed) return;
			isDisposed = true;
			if (publisher != null) publisher.OnCompleted();
		}

		public override string ToString()
		{
			return value == null ? "(null)" : value.ToString();
		}
	}

	[Serializable]
	public class IntReactiveProperty : ReactiveProperty<int>
	{
		public IntReactiveProperty() : base() { }
		public IntReactiveProperty(int initialValue) : base(initialValue) { }
	}

	[Serializable]
	public class BoolReactiveProperty : ReactiveProperty<bool>
	{
		public BoolReactiveProperty() : base() { }
		public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
	}

	[Serializable]
	public class FloatReactiveProperty : ReactiveProperty<float>
	{
		public FloatReactiveProperty() : base() { }
		public FloatReactiveProperty(float initialValue) : base(initialValue) { }
	}

	[Serializable]
	public class StringReactiveProperty : ReactiveProperty<string>
	{
		public StringReactiveProperty() : base() { }
	}

	[Serializable]
	public class Vector2ReactiveProperty : ReactiveProperty<Vector2>
	{
		public Vector2ReactiveProperty() : base() { }
	}

	// Follows a source from its creation, keeping the last value; passes on changes only.
	public class ReadOnlyReactiveProperty<T> : IReadOnlyReactiveProperty<T>
	{
		readonly Subject<T> publisher = new Subject<T>();
		T latestValue;
		bool hasValue;

		public ReadOnlyReactiveProperty(IObservable<T> source)
		{
			// This stub has no Dispose, so the source subscription is never released; UniRx's
			// ReadOnlyReactiveProperty is disposable, and disposing it unsubscribes.
			source.Subscribe(new AnonymousObserver<T>(OnSourceNext, publisher.OnError, publisher.OnCompleted));
		}

		void OnSourceNext(T value)
		{
			if (hasValue && EqualityComparer<T>.Default.Equals(latestValue, value)) return;
			hasValue = true;
			latestValue = value;
			publisher.OnNext(value);
		}

		public T Value { get { return latestValue; } }

		public IDisposable Subscribe(IObserver<T> observer)
		{
			var subscription = publisher.Subscribe(observer);
			if (hasValue) observer.OnNext(latestValue);
			return subscription;
		}
	}

	// Inspector range for a FloatReactiveProperty field.
	public class RangeReactivePropertyAttribute : PropertyAttribute
	{
		/// <summary>
		/// Min and max are discarded; UniRx's attribute keeps them as Min and Max for its inspector
		/// drawer.
		/// </summary>
		public RangeReactivePropertyAttribute(float min, float max)
		{
		}
	}
}
