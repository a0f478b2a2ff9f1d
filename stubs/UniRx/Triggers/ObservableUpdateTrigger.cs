// Stands in for UniRx.Triggers.ObservableUpdateTrigger: publishes each Update the component receives.
using UnityEngine;

namespace UniRx.Triggers
{
	public class ObservableUpdateTrigger : ObservableTriggerBase
	{
		Subject<Unit> onUpdate;

		void Update()
		{
			if (onUpdate != null) onUpdate.OnNext(Unit.Default);
		}

		public IObservable<Unit> UpdateAsObservable()
		{
			return onUpdate ?? (onUpdate = new Subject<Unit>());
		}

		protected override void RaiseOnCompletedOnDestroy()
		{
			if (onUpdate != null) onUpdate.OnCompleted();
		}
	}
}
