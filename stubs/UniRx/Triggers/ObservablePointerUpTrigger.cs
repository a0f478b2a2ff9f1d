// Stands in for UniRx.Triggers.ObservablePointerUpTrigger: publishes each OnPointerUp the component receives.
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
	public class ObservablePointerUpTrigger : ObservableTriggerBase, IPointerUpHandler
	{
		Subject<PointerEventData> onPointerUp;

		void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
		{
			if (onPointerUp != null) onPointerUp.OnNext(eventData);
		}

		public IObservable<PointerEventData> OnPointerUpAsObservable()
		{
			return onPointerUp ?? (onPointerUp = new Subject<PointerEventData>());
		}

		protected override void RaiseOnCompletedOnDestroy()
		{
			if (onPointerUp != null) onPointerUp.OnCompleted();
		}
	}
}
