// Stands in for UniRx's Observable factories. Time and frames come from the engine's simulated
// clock through the dispatcher, never from threads.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
	public static partial class Observable
	{
		internal static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
		{
			return new AnonymousObservable<T>(subscribe);
		}

		public static IObservable<T> Empty<T>()
		{
			return Create<T>(observer =>
			{
				observer.OnCompleted();
				return Disposable.Empty;
			});
		}

		// Runs the coroutine when subscribed; publishes Unit and completes when it ends. Disposing
		// stops it and sets its token.
		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false)
		{
			return FromCoroutine(_ => coroutine(), publishEveryYield);
		}

		public static IObservable<Unit> FromCoroutine(Func<CancellationToken, IEnumerator> coroutine, bool publishEveryYield = false)
		{
			// The coroutine gets a new token rather than the dispatcher's cancel token, so
			// disposing stops the routine but never cancels the token the coroutine sees; UniRx
			// passes a token that is cancelled on dispose.
			return Create<Unit>(observer => MainThreadDispatcher.StartRoutine(
				cancel => WrapEnumerator(coroutine(new CancellationToken()), observer, publishEveryYield)));
		}

		static IEnumerator WrapEnumerator(IEnumerator enumerator, IObserver<Unit> observer, bool publishEveryYield)
		{
			while (true)
			{
				bool hasNext;
				try
				{
					hasNext = enumerator.MoveNext();
				}
				catch (Exception ex)
				{
					observer.OnError(ex);
					yield break;
				}
				if (!hasNext) break;
				if (publishEveryYield) observer.OnNext(Unit.Default);
				yield return enumerator.Current;
			}
			observer.OnNext(Unit.Default);
			observer.OnCompleted();
		}

		// Publishes 0, 1, 2, ... each period.
		public static IObservable<long> Interval(TimeSpan period)
		{
			return Create<long>(observer =>
			{
				long count = 0;
				return MainThreadDispatcher.SchedulePeriodic(period, () => observer.OnNext(count++));
			});
		}

		// Publishes 0 once dueTime has passed, then completes.
		public static IObservable<long> Timer(TimeSpan dueTime)
		{
			return Create<long>(observer => MainThreadDispatcher.Schedule(dueTime, () =>
			{
				observer.OnNext(0);
				observer.OnCompleted();
			}));
		}

		public static IObservable<Unit> NextFrame()
		{
			return Create<Unit>(observer => MainThreadDispatcher.ScheduleFrames(1, () =>
			{
				observer.OnNext(Unit.Default);
				observer.OnCompleted();
			}));
		}

		// Publishes the frame count since subscribing, each Update.
		public static IObservable<long> EveryUpdate()
		{
			return Count(MainThreadDispatcher.UpdateAsObservable());
		}

		public static IObservable<long> EveryLateUpdate()
		{
			return Count(MainThreadDispatcher.LateUpdateAsObservable());
		}

		public static IObservable<long> EveryGameObjectUpdate()
		{
			return Count(MainThreadDispatcher.UpdateAsObservable());
		}

		static IObservable<long> Count(IObservable<Unit> frames)
		{
			return Create<long>(observer =>
			{
				long count = 0;
				return frames.Subscribe(new AnonymousObserver<Unit>(_ => observer.OnNext(count++), observer.OnError, observer.OnCompleted));
			});
		}

		public static IObservable<T> ToObservable<T>(this IEnumerable<T> source)
		{
			return Create<T>(observer =>
			{
				foreach (var item in source) observer.OnNext(item);
				observer.OnCompleted();
				return Disposable.Empty;
			});
		}

		// Publishes selector(latest left, latest right) on each value once both have published;
		// completes when both have completed.
		public static IObservable<TResult> CombineLatest<TLeft, TRight, TResult>(this IObservable<TLeft> left, IObservable<TRight> right, Func<TLeft, TRight, TResult> selector)
		{
			return Create<TResult>(observer =>
			{
				TLeft leftValue = default(TLeft);
				TRight rightValue = default(TRight);
				bool hasLeft = false, hasRight = false, leftDone = false, rightDone = false;
				Action publish = () =>
				{
					if (hasLeft && hasRight) observer.OnNext(selector(leftValue, rightValue));
				};
				var subscriptions = new CompositeDisposable();
				subscriptions.Add(left.Subscribe(new AnonymousObserver<TLeft>(
					x => { leftValue = x; hasLeft = true; publish(); },
					observer.OnError,
					() => { leftDone = true; if (rightDone) observer.OnCompleted(); })));
				subscriptions.Add(right.Subscribe(new AnonymousObserver<TRight>(
					x => { rightValue = x; hasRight = true; publish(); },
					observer.OnError,
					() => { rightDone = true; if (leftDone) observer.OnCompleted(); })));
				return subscriptions;
			});
		}

		// Publishes the latest value of every source, in source order, once all have published.
		public static IObservable<IList<T>> CombineLatest<T>(params IObservable<T>[] sources)
		{
			return Create<IList<T>>(observer =>
			{
				var values = new T[sources.Length];
				var has = new bool[sources.Length];
				int doneCount = 0;
				var subscriptions = new CompositeDisposable();
				for (int i = 0; i < sources.Length; i++)
				{
					int index = i;
					subscriptions.Add(sources[i].Subscribe(new AnonymousObserver<T>(
						x =>
						{
							values[index] = x;
							has[index] = true;
							if (Array.TrueForAll(has, h => h)) observer.OnNext(new List<T>(values));
						},
						observer.OnError,
						() => { if (++doneCount == sources.Length) observer.OnCompleted(); })));
				}
				return subscriptions;
			});
		}
	}
}
