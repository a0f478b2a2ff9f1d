// Stands in for UniRx's Subject<T>: pushes each value to the observers subscribed at that moment.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public class Subject<T> : IObservable<T>, IObserver<T>
	{
		readonly List<IObserver<T>> observers = new List<IObserver<T>>();
		bool stopped;
		Exception error;

		public void OnNext(T value)
		{
			if (stopped) return;
			// Observers may subscribe or leave while being notified.
			foreach (var observer in observers.ToArray()) observer.OnNext(value);
		}

		public void OnError(Exception error)
		{
			if (stopped) return;
			stopped = true;
			this.error = error;
			var current = observers.ToArray();
			observers.Clear();
			foreach (var observer in current) observer.OnError(error);
		}

		public void OnCompleted()
		{
			if (stopped) return;
			stopped = true;
			var current = observers.ToArray();
			observers.Clear();
			foreach (var observer in current) observer.OnCompleted();
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (stopped)
			{
				if (error != null) observer.OnError(error);
				else observer.OnCompleted();
				return Disposable.Empty;
			}
			observers.Add(observer);
			return Disposable.Create(() => observers.Remove(observer));
		}
	}
}
