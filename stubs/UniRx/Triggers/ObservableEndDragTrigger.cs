// Stands in for UniRx.Triggers.ObservableEndDragTrigger: publishes each OnEndDrag the component receives.
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
	public class ObservableEndDragTrigger : ObservableTriggerBase, IEndDragHandler
	{
		Subject<PointerEventData> onEndDrag;

		void IEndDragHandler.OnEndDrag(PointerEventData eventData)
		{
			if (onEndDrag != null) onEndDrag.OnNext(eventData);
		}

		public IObservable<PointerEventData> OnEndDragAsObservable()
		{
			return onEndDrag ?? (onEndDrag = new Subject<PointerEventData>());
		}

		protected override void RaiseOnCompletedOnDestroy()
		{
			if (onEndDrag != null) onEndDrag.OnCompleted();
		}
	}
}
