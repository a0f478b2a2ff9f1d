// Stands in for UniRx.Triggers.ObservablePointerDownTrigger: publishes each OnPointerDown the component receives.
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
	public class ObservablePointerDownTrigger : ObservableTriggerBase, IPointerDownHandler
	{
		Subject<PointerEventData> onPointerDown;

		void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
		{
			if (onPointerDown != null) onPointerDown.OnNext(eventData);
		}

		public IObservable<PointerEventData> OnPointerDownAsObservable()
		{
			return onPointerDown ?? (onPointerDown = new Subject<PointerEventData>());
		}

		protected override void RaiseOnCompletedOnDestroy()
		{
			if (onPointerDown != null) onPointerDown.OnCompleted();
		}
	}
}
