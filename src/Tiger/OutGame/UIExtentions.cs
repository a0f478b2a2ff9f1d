/*
 * Exposes hold and repeat-interval pointer events of a UI component as UniRx streams by attaching
 * a trigger component to its GameObject and returning that trigger's observable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

namespace Tiger.OutGame
{
	public static class UIExtentions
	{
		public static UniRx.IObservable<Unit> OnPointerHoldAsObservable(this UIBehaviour component)
		{
			// A null component or GameObject yields an empty sequence, so callers can subscribe
			// without checking.
			if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
			return component.gameObject.AddOnceComponent<ObservablePointerHoldTrigger>().OnPointerHoldAsObservable();
		}


		public static UniRx.IObservable<Unit> OnRepeatIntervalAsObservable(this UIBehaviour component)
		{
			if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
			return component.gameObject.AddOnceComponent<ObservableRepeatInterval>().OnLongPressObservable();
		}

	}

}
