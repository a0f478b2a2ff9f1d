// Stands in for UniRx.Triggers.ObservableDragTrigger: publishes each OnDrag the component receives.
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
	public class ObservableDragTrigger : ObservableTriggerBase, IDragHandler
	{
		Subject<PointerEventData> onDrag;

		void IDragHandler.OnDrag(PointerEventData eventData)
		{
			if (onDrag != null) onDrag.OnNext(eventData);
		}

		public IObservable<PointerEventData> OnDragAsObservable()
		{
			return onDrag ?? (onDrag = new Subject<PointerEventData>());
		}

		protected override void RaiseOnCompletedOnDestroy()
		{
			if (onDrag != null) onDrag.OnCompleted();
		}
	}
}
