// Stands in for UniRx's operators and Subscribe overloads over its own IObservable<T>.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public static partial class Observable
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source)
		{
			return source.Subscribe(new AnonymousObserver<T>(null, null, null));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext, null, null));
		}

		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext, null, onCompleted));
		}

		// Passes state to onNext so the callback need not capture it.
		public static IDisposable SubscribeWithState<T, TState>(this IObservable<T> source, TState state, Action<T, TState> onNext)
		{
			return source.Subscribe(new AnonymousObserver<T>(x => onNext(x, state), null, null));
		}

		public static IObservable<T> AsObservable<T>(this IObservable<T> source)
		{
			return Create<T>(observer => source.Subscribe(observer));
		}

		// Forwards a source to an observer, with the source's values mapped by onNext.
		static IDisposable Relay<T, TResult>(IObservable<T> source, IObserver<TResult> observer, Action<T> onNext)
		{
			return source.Subscribe(new AnonymousObserver<T>(onNext, observer.OnError, observer.OnCompleted));
		}

		public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector)
		{
			return Create<TResult>(observer => Relay(source, observer, x => observer.OnNext(selector(x))));
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Create<T>(observer => Relay(source, observer, x =>
			{
				if (predicate(x)) observer.OnNext(x);
			}));
		}

		public static IObservable<T> Skip<T>(this IObservable<T> source, int count)
		{
			return Create<T>(observer =>
			{
				int remaining = count;
				return Relay(source, observer, x =>
				{
					if (remaining > 0) remaining--;
					else observer.OnNext(x);
				});
			});
		}

		public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
		{
			return Create<T>(observer =>
			{
				bool hasLast = false;
				T last = default(T);
				return Relay(source, observer, x =>
				{
					if (hasLast && EqualityComparer<T>.Default.Equals(last, x)) return;
					hasLast = true;
					last = x;
					observer.OnNext(x);
				});
			});
		}

		// Publishes the first value and completes; an error if the source completes empty.
		public static IObservable<T> First<T>(this IObservable<T> source)
		{
			return FirstCore(source, true);
		}

		// Publishes the first value, or default if the source completes empty, and completes.
		public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source)
		{
			return FirstCore(source, false);
		}

		static IObservable<T> FirstCore<T>(IObservable<T> source, bool throwOnEmpty)
		{
			return Create<T>(observer =>
			{
				var subscription = new SerialDisposable();
				bool done = false;
				subscription.Disposable = source.Subscribe(new AnonymousObserver<T>(
					x =>
					{
						if (done) return;
						done = true;
						subscription.Dispose();
						observer.OnNext(x);
						observer.OnCompleted();
					},
					observer.OnError,
					() =>
					{
						if (done) return;
						done = true;
						if (throwOnEmpty)
						{
							observer.OnError(new InvalidOperationException("sequence is empty"));
						}
						else
						{
							observer.OnNext(default(T));
							observer.OnCompleted();
						}
					}));
				return subscription;
			});
		}

		// Publishes each value (and the completion) dueTime later on the game clock.
		public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return DelayCore(source, action => MainThreadDispatcher.Schedule(dueTime, action));
		}

		// Publishes each value (and the completion) frameCount frames later.
		public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount)
		{
			return DelayCore(source, action => MainThreadDispatcher.ScheduleFrames(frameCount, action));
		}

		// Publishes each value (and the completion) from the main thread's queue, on the next frame.
		public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
		{
			return DelayFrame(source, 1);
		}

		// Publishes each value (and the completion) through schedule, which calls its action later.
		static IObservable<T> DelayCore<T>(IObservable<T> source, Func<Action, IDisposable> schedule)
		{
			return Create<T>(observer =>
			{
				var subscriptions = new CompositeDisposable();
				subscriptions.Add(source.Subscribe(new AnonymousObserver<T>(
					x => subscriptions.Add(schedule(() => observer.OnNext(x))),
					observer.OnError,
					() => subscriptions.Add(schedule(observer.OnCompleted)))));
				return subscriptions;
			});
		}

		// Publishes a value, then drops the values that follow within dueTime of it.
		public static IObservable<T> ThrottleFirst<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Create<T>(observer =>
			{
				bool open = true;
				var gate = new SerialDisposable();
				var subscriptions = new CompositeDisposable(gate);
				subscriptions.Add(Relay(source, observer, x =>
				{
					if (!open) return;
					open = false;
					observer.OnNext(x);
					gate.Disposable = MainThreadDispatcher.Schedule(dueTime, () => open = true);
				}));
				return subscriptions;
			});
		}

		// Passes values until other publishes, then completes.
		public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
		{
			return Create<T>(observer =>
			{
				var subscriptions = new CompositeDisposable();
				subscriptions.Add(other.Subscribe(new AnonymousObserver<TOther>(
					_ =>
					{
						subscriptions.Dispose();
						observer.OnCompleted();
					},
					observer.OnError,
					null)));
				subscriptions.Add(Relay(source, observer, observer.OnNext));
				return subscriptions;
			});
		}

		// Subscribes to the source again each time it completes.
		public static IObservable<T> Repeat<T>(this IObservable<T> source)
		{
			return Create<T>(observer =>
			{
				var current = new SerialDisposable();
				bool disposed = false, subscribing = false, again = false;
				Action subscribe = null;
				subscribe = () =>
				{
					// A source that completes while being subscribed is subscribed again after that
					// call returns, so the new subscription is not replaced by the finished one.
					if (subscribing)
					{
						again = true;
						return;
					}
					subscribing = true;
					do
					{
						again = false;
						current.Disposable = source.Subscribe(new AnonymousObserver<T>(observer.OnNext, observer.OnError, () => subscribe()));
					}
					while (again && !disposed);
					subscribing = false;
				};
				subscribe();
				return Disposable.Create(() =>
				{
					disposed = true;
					current.Dispose();
				});
			});
		}

		public static ReactiveCommand ToReactiveCommand(this IObservable<bool> canExecuteSource, bool initialValue = true)
		{
			return new ReactiveCommand(canExecuteSource, initialValue);
		}

		public static ReadOnlyReactiveProperty<T> ToReadOnlyReactiveProperty<T>(this IObservable<T> source)
		{
			return new ReadOnlyReactiveProperty<T>(source);
		}

		// Subscribes at once; a coroutine yielding it waits until the source completes.
		public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source)
		{
			return new ObservableYieldInstruction<T>(source);
		}
	}
}
