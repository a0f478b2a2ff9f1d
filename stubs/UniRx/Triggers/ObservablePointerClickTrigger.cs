// Stands in for UniRx.Triggers.ObservablePointerClickTrigger: publishes each OnPointerClick the component receives.
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
	public class ObservablePointerClickTrigger : ObservableTriggerBase, IPointerClickHandler
	{
		Subject<PointerEventData> onPointerClick;

		void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
		{
			if (onPointerClick != null) onPointerClick.OnNext(eventData);
		}

		public IObservable<PointerEventData> OnPointerClickAsObservable()
		{
			return onPointerClick ?? (onPointerClick = new Subject<PointerEventData>());
		}

		protected override void RaiseOnCompletedOnDestroy()
		{
			if (onPointerClick != null) onPointerClick.OnCompleted();
		}
	}
}
