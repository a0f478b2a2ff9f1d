/*
 * Raises a hold event once when a pointer stays down for thresholdSenconds of real time, which
 * ignores Time.timeScale. OnPointerDown sets a deadline and OnPointerUp cancels it. Update fires
 * when the deadline passes and then clears it, so a single press fires at most once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;

namespace Tiger.OutGame
{
	public class ObservablePointerHoldTrigger : ObservableTriggerBase, IPointerDownHandler, IPointerUpHandler, IEventSystemHandler
	{
		private Subject<Unit> onPointerHold;

		public float thresholdSenconds = 1f;

		private float? raiseTime;

		private PointerEventData pointerEvent;

		private void Update()
		{
			if (this.raiseTime != null)
			{
				float? num = this.raiseTime;
				if (num != null)
				{
					if (num.GetValueOrDefault() <= Time.realtimeSinceStartup)
					{
						if (this.onPointerHold != null)
						{
							this.onPointerHold.OnNext(Unit.Default);
							// Clearing eligibleForClick and the press targets keeps the release
							// from also counting as a click. This only happens when something has
							// subscribed.
							if (this.pointerEvent != null)
							{
								this.pointerEvent.eligibleForClick = false;
								this.pointerEvent.pointerPress = null;
								this.pointerEvent.rawPointerPress = null;
								this.pointerEvent = null;
							}
						}
						this.raiseTime = null;
					}
				}
			}
		}

		void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
		{
			this.raiseTime = new float?(Time.realtimeSinceStartup + this.thresholdSenconds);
			this.pointerEvent = eventData;
		}

		void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
		{
			this.raiseTime = null;
			this.pointerEvent = null;
		}

		public IObservable<Unit> OnPointerHoldAsObservable()
		{
			return this.onPointerHold ?? (this.onPointerHold = new Subject<Unit>());
		}

		protected override void RaiseOnCompletedOnDestroy()
		{
			if (this.onPointerHold != null)
			{
				this.onPointerHold.OnCompleted();
			}
		}
	}
}
