// Stands in for UniRx's core types: its own IObservable/IObserver (the code names UniRx.IObservable),
// Unit, Tuple and CancellationToken, and the observer and disposable helpers the operators share.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;

namespace UniRx
{
	public interface IObservable<out T>
	{
		IDisposable Subscribe(IObserver<T> observer);
	}

	public interface IObserver<in T>
	{
		void OnNext(T value);
		void OnError(Exception error);
		void OnCompleted();
	}

	public interface IReadOnlyReactiveProperty<T> : IObservable<T>
	{
		T Value { get; }
	}

	[Serializable]
	public struct Unit
	{
		public static readonly Unit Default = new Unit();
	}

	[Serializable]
	public struct Tuple<T1, T2> : IEquatable<Tuple<T1, T2>>
	{
		readonly T1 item1;
		readonly T2 item2;

		public Tuple(T1 item1, T2 item2)
		{
			this.item1 = item1;
			this.item2 = item2;
		}

		public bool Equals(Tuple<T1, T2> other)
		{
			return EqualityComparer<T1>.Default.Equals(item1, other.item1) && EqualityComparer<T2>.Default.Equals(item2, other.item2);
		}

		public override bool Equals(object obj) { return obj is Tuple<T1, T2> && Equals((Tuple<T1, T2>)obj); }

		public override int GetHashCode()
		{
			return EqualityComparer<T1>.Default.GetHashCode(item1) * 31 + EqualityComparer<T2>.Default.GetHashCode(item2);
		}
	}

	// Handed to FromCoroutine's function, which the game never reads.
	public struct CancellationToken
	{
	}

	public static class Disposable
	{
		public static readonly IDisposable Empty = new AnonymousDisposable(null);

		internal static IDisposable Create(Action dispose)
		{
			return new AnonymousDisposable(dispose);
		}
	}

	sealed class AnonymousDisposable : IDisposable
	{
		Action dispose;

		public AnonymousDisposable(Action dispose)
		{
			this.dispose = dispose;
		}

		public void Dispose()
		{
			var d = dispose;
			dispose = null;
			if (d != null) d();
		}
	}

	sealed class BooleanDisposable : IDisposable
	{
		public bool IsDisposed { get; private set; }

		public void Dispose()
		{
			IsDisposed = true;
		}
	}

	// Holds one subscription; a value set after Dispose is disposed at once, and setting a new one
	// disposes the previous (the source may emit, and be ended, while it is being subscribed).
	sealed class SerialDisposable : IDisposable
	{
		IDisposable current;
		bool disposed;

		public IDisposable Disposable
		{
			set
			{
				if (disposed)
				{
					if (value != null) value.Dispose();
					return;
				}
				var old = current;
				current = value;
				if (old != null) old.Dispose();
			}
		}

		public void Dispose()
		{
			if (disposed) return;
			disposed = true;
			var d = current;
			current = null;
			if (d != null) d.Dispose();
		}
	}

	public sealed class CompositeDisposable : IDisposable
	{
		readonly List<IDisposable> items = new List<IDisposable>();
		bool disposed;

		public CompositeDisposable(params IDisposable[] items)
		{
			this.items.AddRange(items);
		}

		public void Add(IDisposable item)
		{
			if (disposed) item.Dispose();
			else items.Add(item);
		}

		// Disposes what it holds and stays usable.
		public void Clear()
		{
			var held = items.ToArray();
			items.Clear();
			foreach (var item in held) item.Dispose();
		}

		public void Dispose()
		{
			if (disposed) return;
			disposed = true;
			Clear();
		}
	}

	// Ends after the first OnError or OnCompleted; an error nobody handles is thrown, as in UniRx.
	sealed class AnonymousObserver<T> : IObserver<T>
	{
		readonly Action<T> onNext;
		readonly Action<Exception> onError;
		readonly Action onCompleted;
		bool stopped;

		public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			this.onNext = onNext;
			this.onError = onError;
			this.onCompleted = onCompleted;
		}

		public void OnNext(T value)
		{
			if (!stopped && onNext != null) onNext(value);
		}

		public void OnError(Exception error)
		{
			if (stopped) return;
			stopped = true;
			if (onError != null) onError(error);
			else ExceptionDispatchInfo.Capture(error).Throw();
		}

		public void OnCompleted()
		{
			if (stopped) return;
			stopped = true;
			if (onCompleted != null) onCompleted();
		}
	}

	sealed class AnonymousObservable<T> : IObservable<T>
	{
		readonly Func<IObserver<T>, IDisposable> subscribe;

		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
		{
			this.subscribe = subscribe;
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			return subscribe(observer) ?? Disposable.Empty;
		}
	}
}
