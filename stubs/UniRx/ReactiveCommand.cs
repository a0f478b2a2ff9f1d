// Stands in for UniRx's ReactiveCommand and ReactiveCommand<T>: Execute publishes its parameter
// while CanExecute, which follows a bool source, is true.
using System;

namespace UniRx
{
	public class ReactiveCommand<T> : IObservable<T>, IDisposable
	{
		readonly Subject<T> trigger = new Subject<T>();
		readonly ReactiveProperty<bool> canExecute;
		readonly IDisposable canExecuteSubscription;

		public ReactiveCommand() : this(Observable.Empty<bool>(), true)
		{
		}

		public ReactiveCommand(IObservable<bool> canExecuteSource, bool initialValue = true)
		{
			canExecute = new ReactiveProperty<bool>(initialValue);
			canExecuteSubscription = canExecuteSource.Subscribe(x => canExecute.Value = x);
		}

		public IReadOnlyReactiveProperty<bool> CanExecute { get { return canExecute; } }

		public bool Execute(T parameter)
		{
			if (!canExecute.Value) return false;
			trigger.OnNext(parameter);
			return true;
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			return trigger.Subscribe(observer);
		}

		public void Dispose()
		{
			canExecuteSubscription.Dispose();
			canExecute.Dispose();
			trigger.OnCompleted();
		}
	}

	public class ReactiveCommand : ReactiveCommand<Unit>
	{
		public ReactiveCommand() : base()
		{
		}

		public ReactiveCommand(IObservable<bool> canExecuteSource, bool initialValue = true) : base(canExecuteSource, initialValue)
		{
		}

		public bool Execute()
		{
			return Execute(Unit.Default);
		}
	}
}
