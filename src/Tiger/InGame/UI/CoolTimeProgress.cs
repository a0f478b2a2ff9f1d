/*
 * Drives a cooldown display made of a gauge and a countdown number. Apply records the latest rate
 * and count and turns them into two flags: countdown ended and gauge charged. UpdateVisibleObject
 * then sets the gauge and count field from those flags, the sleep state and this component's own
 * visibility. SetSleep and visibility changes re-run the same update, so it always reflects the
 * latest Apply. While sleeping, the gauge is forced full and the number is hidden.
 */
using UnityEngine;

namespace Tiger.InGame.UI
{
    public class CoolTimeProgress : UIExtendBehaviour
    {
        [SerializeField]
        private Gauge _gauge = null;

        [SerializeField]
        private CountField _countField = null;

        /// <summary>
        /// Sleep overrides the normal display: full gauge, no number. It only changes through
        /// SetSleep.
        /// </summary>
        private bool _isSleep;
        private bool _isEndCountdown;
        private bool _isChargedGauge;
        private float _lastSetRate;

        protected virtual void Start()
        {
        }

        protected override void OnChangedVisible(bool isVisible)
        {
            this.UpdateVisibleObject();
        }

        protected override void OnChangedPause(bool isPause)
        {
        }

        public void SetSleep(bool isSleep)
        {
            if (_isSleep != isSleep)
            {
                _isSleep = isSleep;
                this.UpdateVisibleObject();
            }
        }

        public bool IsSleep()
        {
            return _isSleep;
        }

        /// <summary>
        /// Rates at or above 1.0 count as charged and hide the gauge. Counts at or below zero hide
        /// the number. For example, Apply(1.0f, 0) hides both parts unless sleeping.
        /// </summary>
        public void Apply(float rate, int count)
        {
            _lastSetRate = rate;
            _isEndCountdown = (0 >= count);
            _isChargedGauge = (1.0f <= rate);

            if (null != _countField)
            {
                _countField.Apply(count);
            }

            UpdateVisibleObject();
        }

        protected void UpdateVisibleObject()
        {
            if (null != _gauge)
            {
                // The sleeping gauge ignores the charged flag, so it stays shown at 100% even
                // after the cooldown finished.
                if (_isSleep)
                {
                    _gauge.SetVisible(IsVisible());
                    _gauge.SetRate(1.0f);   // サナギの時は必ず100%
                }
                else
                {
                    _gauge.SetVisible(!_isChargedGauge && IsVisible());
                    // The stored rate is inverted so the gauge drains as the cooldown fills. With
                    // a rate of 0.25, if clamping leaves it unchanged, the gauge gets 0.75.
                    _gauge.SetRate(1.0f - _gauge.GetClampedRate(this._lastSetRate));
                }
            }

            if (null != _countField)
            {
                if (_isSleep)
                {
                    _countField.SetVisible(false);
                }
                else
                {
                    _countField.SetVisible(!_isEndCountdown && IsVisible());
                }
            }
        }
    }
}
