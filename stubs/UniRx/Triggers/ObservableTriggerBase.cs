// Stands in for UniRx.Triggers.ObservableTriggerBase: a component that turns engine messages into
// streams and completes them when it is destroyed.
using UnityEngine;

namespace UniRx.Triggers
{
	public abstract class ObservableTriggerBase : MonoBehaviour
	{
		void OnDestroy()
		{
			RaiseOnCompletedOnDestroy();
		}

		protected abstract void RaiseOnCompletedOnDestroy();
	}
}
