/*
 * Extension methods that bind UniRx streams to Unity objects. Bool streams switch a GameObject's
 * active state or a ButtonAdapter's selection, uint streams load an Image through ImageCache, and
 * a command is wired to a button. Each method returns the subscription, and disposing it stops the
 * binding. Below them are non-generic, serializable ReactiveProperty subclasses.
 */
using UniRx;
using UnityEngine.UI;
using UnityEngine;
using Tiger.OutGame;

namespace UniRx
{
	public static class RxExtentions
	{
		/// <summary>
		/// MonoBehaviourのアクティブ状態のON/OFFを監視する
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="gameObject">Game object.</param>
		public static System.IDisposable SubscribeToActive(this IObservable<bool> source, GameObject gameObject)
		{
			// SubscribeWithState passes the target as state instead of capturing it in a closure.
			// Every value pushed, even a repeated one, is applied.
			return source.SubscribeWithState(gameObject, (bool x, GameObject t) => {
				t.SetActive(x);
			});
		}

		/// <summary>
		/// MonoBehaviourのアクティブ状態のON/OFFを監視する
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="component">Component.</param>
		public static System.IDisposable SubscribeToActive(this IObservable<bool> source, Component component)
		{
			// This binds the component's whole GameObject, so a false value deactivates every
			// component on it.
			return source.SubscribeToActive(component.gameObject);
		}

		/// <summary>
		/// IObservable<uint>の値が変わったらSpriteに反映する
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="image">Image.</param>
		public static System.IDisposable SubscribeToImage(this IObservable<uint> source, Image image)
		{
			// Each id pushed is handed to ImageCache together with the target image.
			return source.SubscribeWithState(image, (uint x, Image t) => {
				ImageCache.SubscribeToImage(t, x, false);
			});
		}

		/// <summary>
		/// IObservable<bool>のトグルの値がONの時に実行する
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="action">Action.</param>
		public static System.IDisposable SubscribeIsOn(this IObservable<bool> source, System.Action action)
		{
			// False values are filtered out, so the action runs once for each true value,
			// including consecutive trues.
			return source
				.Where(isOn => isOn)
				.Subscribe(_ => action());
		}

		/// <summary>
		/// IObservable<bool>をButtonAdapterのisSelectedにBindする
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="button">Button.</param>
		public static System.IDisposable SubscribeToSelect(this IObservable<bool> source, ButtonAdapter button)
		{
			// This writes into isSelected, which then notifies that property's own subscribers.
			return source.SubscribeWithState(button, (bool x, ButtonAdapter t) => {
				t.isSelected.Value = x;
			});
		}

		/// <summary>
		/// ButtonAdapterを使うように設定
		/// </summary>
		/// <param name="command">Command.</param>
		/// <param name="button">Button.</param>
		public static System.IDisposable BindTo(this ReactiveCommand<Unit> command, ButtonAdapter button)
		{
			// UniRx's BindTo(Button) links the command's CanExecute to the button's interactable
			// state and routes clicks to Execute.
			Button _button = button.targetButton as Button;
			return command.BindTo(_button);
		}
	}

	//ReactivePropertaいろいろ

	[System.Serializable]
	public class UintReactiveProperty : ReactiveProperty<uint>
	{
		/// <summary>
		/// A concrete, non-generic subclass marked Serializable, so Unity can serialize and show a
		/// uint reactive value.
		/// </summary>
		public UintReactiveProperty()
		{
		}
		public UintReactiveProperty(uint initialValue) : base(initialValue)
		{
		}
	}

	/// <summary>
	/// Same pattern for BGM definition values. The second constructor sets the starting value.
	/// </summary>
	[System.Serializable]
	public class BGMReactiveProperty : ReactiveProperty<DBaccessor.SOUNDBGM.Defs>
	{
		public BGMReactiveProperty() : base() 
		{
		}

		public BGMReactiveProperty(DBaccessor.SOUNDBGM.Defs initialValue) : base(initialValue)
		{
		}
	}

	/// <summary>
	/// Same pattern for sound-effect definition values.
	/// </summary>
	[System.Serializable]
	public class SEReactiveProperty : ReactiveProperty<DBaccessor.SOUNDSE.Defs>
	{
		public SEReactiveProperty() : base() 
		{
		}

		public SEReactiveProperty(DBaccessor.SOUNDSE.Defs initialValue) : base(initialValue)
		{
		}
	}
}
