/*
 * Repeats an event while a pointer is held. The first fires after _start seconds of real time and
 * then one every _interval, plus an immediate one on press when _callStart is set. OnPointerDown
 * arms the schedule, Update fires and reschedules, and OnPointerUp stops it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;

namespace Tiger.OutGame
{
	public class ObservableRepeatInterval : ObservableTriggerBase, IPointerDownHandler, IPointerUpHandler, IEventSystemHandler
	{
		public Subject<Unit> onLongPress;

		[SerializeField]
		private bool _pressed;

		[SerializeField]
		private float _start = 1f;

		[SerializeField]
		private float _interval;

		[SerializeField]
		private bool _callStart;

		[SerializeField]
		private float _nextTime;

		public bool pressed
		{
			get
			{
				return this._pressed;
			}
		}

		private void Update()
		{
			if (!this.pressed)
			{
				return;
			}
			// For example, with _start 1 and _interval 0.2, a press at 10 s fires on the first
			// frame after 11 s. After that it fires about every 0.2 s, measured from each firing
			// frame. An _interval of 0 fires every frame.
			if (this._nextTime < Time.realtimeSinceStartup)
			{
				if (this.onLongPress != null)
				{
					this.onLongPress.OnNext(Unit.Default);
				}
				this._nextTime = Time.realtimeSinceStartup + this._interval;
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			this._pressed = true;
			if (this._callStart && this.onLongPress != null)
			{
				this.onLongPress.OnNext(Unit.Default);
			}
			this._nextTime = Time.realtimeSinceStartup + this._start;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			this._pressed = false;
		}

		public IObservable<Unit> OnLongPressObservable()
		{
			return this.onLongPress ?? (this.onLongPress = new Subject<Unit>());
		}

		protected override void RaiseOnCompletedOnDestroy()
		{
			if (this.onLongPress != null)
			{
				this.onLongPress.OnCompleted();
			}
		}
	}
}
