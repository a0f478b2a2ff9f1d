/*
 * Turns a long press on the Selectable of the same GameObject into a hold event. After
 * thresholdSenconds of pressing, it sends a synthetic pointer-up, cancels the pending click and
 * invokes onHold.
 */
namespace Tiger.OutGame
{
    using System;
    using UniRx;
    using UniRx.Triggers;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.Events;
    using UnityEngine.UI;

    public class HoldControl : MonoBehaviour
    {
        public float thresholdSenconds = 1.0f;
        public UnityEvent onHold = new UnityEvent();
        
        private void Start()
        {
            Selectable target = GetComponent<Selectable>();
            var press = target.OnPointerDownAsObservable();
            var release = target.OnPointerUpAsObservable();

            // Each press is delayed by the threshold, and a release before then ends the stream
            // through TakeUntil. Repeat resubscribes so the next press is watched again. A press
            // is dropped if the control became inactive or non-interactable during the wait.
            press.Delay(System.TimeSpan.FromSeconds(thresholdSenconds))
                .Where(_ => target.IsActive() && target.IsInteractable())
                .TakeUntil(release)
                .Repeat()
                .Subscribe(OnHold)
                .AddTo(this);
        }

        /// <summary>
        /// ホールド時の動作
        /// </summary>
        /// <param name="pointerEvent"></param>
        private void OnHold(PointerEventData pointerEvent)
        {
            Debug.Log("HoldControl: " + this);
            // The synthetic pointer-up lets the pressed object leave its pressed state as if it
            // had been released.
            ExecuteEvents.Execute(
                pointerEvent.pointerPress,
                pointerEvent,
                ExecuteEvents.pointerUpHandler
            );
            // 短タップイベントをキャンセル
            pointerEvent.eligibleForClick = false;
            // With the press targets cleared, the real release later finds no pressed object to
            // click.
            pointerEvent.pointerPress = null;
            pointerEvent.rawPointerPress = null;

            onHold.Invoke();
        }
    }
}
