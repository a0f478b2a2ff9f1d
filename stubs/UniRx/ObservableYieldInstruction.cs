// Stands in for UniRx's ObservableYieldInstruction<T>: an enumerator a coroutine yields on, which
// keeps waiting until the observable completes (or fails, which it throws).
using System;
using System.Collections;
using System.Runtime.ExceptionServices;

namespace UniRx
{
	public class ObservableYieldInstruction<T> : IEnumerator, IDisposable
	{
		readonly IDisposable subscription;
		bool done;
		Exception error;

		internal ObservableYieldInstruction(IObservable<T> source)
		{
			subscription = source.Subscribe(new AnonymousObserver<T>(
				null,
				ex => { error = ex; done = true; },
				() => done = true));
		}

		public object Current { get { return null; } }

		public bool MoveNext()
		{
			if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
			return !done;
		}

		public void Reset()
		{
			throw new NotSupportedException();
		}

		// Stops waiting for the source; the coroutine then goes on.
		public void Dispose()
		{
			subscription.Dispose();
			done = true;
		}
	}
}
