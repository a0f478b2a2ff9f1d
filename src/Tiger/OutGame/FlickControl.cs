/*
 * Turns a short drag on this object's UI Graphic into flick events. When the drag ends within
 * thresholdSenconds of the press, the offset from press to release is tested against
 * thresholdDistance on each axis. The horizontal and vertical tests are separate, so one diagonal
 * flick can raise both a left/right event and an up/down event. deltaPosition holds the last
 * offset that fired an event.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class FlickControl : MonoBehaviour
    {
        /// <summary>
        /// Flick limits: the largest press-to-release time in seconds, and the smallest travel
        /// along one axis in screen pixels.
        /// </summary>
        public float thresholdSenconds = 1f;
        public float thresholdDistance = 200f;
        public Vector2ReactiveProperty deltaPosition = new Vector2ReactiveProperty();
        public Subject<Vector2> onLeft = new Subject<Vector2>();
        public Subject<Vector2> onRight = new Subject<Vector2>();
        public Subject<Vector2> onUp = new Subject<Vector2>();
        public Subject<Vector2> onDown = new Subject<Vector2>();

        private void Start()
        {
            var target = GetComponent<Graphic>();
            target.OnDragAsObservable()
            .Subscribe(_ => { });

            target.OnEndDragAsObservable()
            .Subscribe(pointerEvent =>
            {
                // Elapsed time since the press, measured on unscaled time so a paused or slowed
                // timeScale does not change the limit.
                var seconds = Time.unscaledTime - pointerEvent.clickTime;
                if (seconds < thresholdSenconds)
                {
                    var diff = pointerEvent.position - pointerEvent.pressPosition;
                    // A drag of (-250, 40) with a threshold of 200 fires onLeft only; exactly -200
                    // still counts because the test is inclusive.
                    if (diff.x <= -thresholdDistance)
                    {
                        deltaPosition.Value = diff;
                        onLeft.OnNext(diff);
                    }
                    else if (diff.x >= thresholdDistance)
                    {
                        deltaPosition.Value = diff;
                        onRight.OnNext(diff);
                    }

                    // Screen y grows upwards, so negative y fires onDown and positive y fires onUp;
                    // with 200 as threshold, a drag of (0, -250) raises onDown.
                    if (diff.y <= -thresholdDistance)
                    {
                        deltaPosition.Value = diff;
                        onDown.OnNext(diff);
                    }
                    else if (diff.y >= thresholdDistance)
                    {
                        deltaPosition.Value = diff;
                        onUp.OnNext(diff);
                    }


                }
            });

        }
    }
}
