// Stands in for UniRx.Triggers.ObservableLateUpdateTrigger: publishes each LateUpdate the component receives.
using UnityEngine;

namespace UniRx.Triggers
{
	public class ObservableLateUpdateTrigger : ObservableTriggerBase
	{
		Subject<Unit> onLateUpdate;

		void LateUpdate()
		{
			if (onLateUpdate != null) onLateUpdate.OnNext(Unit.Default);
		}

		public IObservable<Unit> LateUpdateAsObservable()
		{
			return onLateUpdate ?? (onLateUpdate = new Subject<Unit>());
		}

		protected override void RaiseOnCompletedOnDestroy()
		{
			if (onLateUpdate != null) onLateUpdate.OnCompleted();
		}
	}
}
