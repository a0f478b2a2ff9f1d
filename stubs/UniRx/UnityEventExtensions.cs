// Stands in for UniRx's bindings to the engine's UI: UnityEvent and UI control streams, and the
// SubscribeTo* / BindTo helpers.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
	public static class UnityEventExtensions
	{
		// Each subscription adds a listener and removes it when disposed.
		public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
		{
			return Observable.Create<Unit>(observer =>
			{
				UnityAction listener = () => observer.OnNext(Unit.Default);
				unityEvent.AddListener(listener);
				return Disposable.Create(() => unityEvent.RemoveListener(listener));
			});
		}

		public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
		{
			return Observable.Create<T>(observer =>
			{
				UnityAction<T> listener = x => observer.OnNext(x);
				unityEvent.AddListener(listener);
				return Disposable.Create(() => unityEvent.RemoveListener(listener));
			});
		}
	}

	public static class UnityUIComponentExtensions
	{
		public static IObservable<Unit> OnClickAsObservable(this Button button)
		{
			return button.onClick.AsObservable();
		}

		// The value streams start with the control's current value.
		public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
		{
			return StartWith(toggle.onValueChanged.AsObservable(), () => toggle.isOn);
		}

		public static IObservable<float> OnValueChangedAsObservable(this Slider slider)
		{
			return StartWith(slider.onValueChanged.AsObservable(), () => slider.value);
		}

		public static IObservable<string> OnValueChangedAsObservable(this InputField inputField)
		{
			return StartWith(inputField.onValueChanged.AsObservable(), () => inputField.text);
		}

		static IObservable<T> StartWith<T>(IObservable<T> source, Func<T> current)
		{
			return Observable.Create<T>(observer =>
			{
				observer.OnNext(current());
				return source.Subscribe(observer);
			});
		}

		public static IDisposable SubscribeToText(this IObservable<string> source, Text text)
		{
			return source.SubscribeWithState(text, (x, t) => t.text = x);
		}

		public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text)
		{
			return source.SubscribeWithState(text, (x, t) => t.text = x.ToString());
		}

		public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text, Func<T, string> selector)
		{
			return source.SubscribeWithState(text, (x, t) => t.text = selector(x));
		}

		public static IDisposable SubscribeToInteractable(this IObservable<bool> source, Selectable selectable)
		{
			return source.SubscribeWithState(selectable, (x, s) => s.interactable = x);
		}

		// The button is interactable while the command can execute; a click executes it.
		public static IDisposable BindTo(this ReactiveCommand<Unit> command, Button button)
		{
			var interactable = command.CanExecute.SubscribeToInteractable(button);
			var click = button.OnClickAsObservable().SubscribeWithState(command, (x, c) => c.Execute(x));
			return new CompositeDisposable(interactable, click);
		}
	}
}
