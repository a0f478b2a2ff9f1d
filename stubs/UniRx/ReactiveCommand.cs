// Stands in for UniRx's ReactiveCommand and ReactiveCommand<T>: Execute publishes its parameter
// while CanExecute, which follows a bool source, is true.
using System;

namespace UniRx
{
	public class ReactiveCommand<T> : IObservable<T>
	{
		readonly Subject<T> trigger = new Subject<T>();
		readonly ReactiveProperty<bool> canExecute;

		public ReactiveCommand(IObservable<bool> canExecuteSource, bool initialValue = true)
		{
			canExecute = new ReactiveProperty<bool>(initialValue);
			canExecuteSource.Subscribe(x => canExecute.Value = x);
		}

		public IReadOnlyReactiveProperty<bool> CanExecute { get { return canExecute; } }

		internal bool Execute(T parameter)
		{
			if (!canExecute.Value) return false;
			trigger.OnNext(parameter);
			return true;
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			return trigger.Subscribe(observer);
		}
	}

	public class ReactiveCommand : ReactiveCommand<Unit>
	{
		public ReactiveCommand(IObservable<bool> canExecuteSource, bool initialValue = true) : base(canExecuteSource, initialValue)
		{
		}
	}
}
