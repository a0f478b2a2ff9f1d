/*
 * One skill button: an icon, a cooldown progress display and a standby decoration. Sleep and blind
 * flags, together with this component's visibility, decide which parts show. UpdateVisibleObject
 * turns them into settings for the parts. Visibility changes, Start, SetSleep and SetBlindProgress
 * all re-run it, and pause is forwarded to the cooldown and the standby decoration.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
    [RequireComponent(typeof(Button))]
    public class SkillControl : UIExtendBehaviour, ISkillControl
    {
        [SerializeField]
        protected Image _icon = null;

        [SerializeField]
        protected CoolTimeProgress _coolTime = null;

        [SerializeField]
        protected StandbyDecoration _standby = null;

        /// <summary>
        /// Sleep hides the standby decoration and puts the cooldown display to sleep.
        /// </summary>
        protected bool _isSleep;

        /// <summary>
        /// Blind only puts the cooldown display to sleep. The standby decoration stays visible.
        /// </summary>
        protected bool _isBlindProgress;

        protected virtual void Start()
        {
            this.UpdateVisibleObject();
        }

        protected override void OnChangedVisible(bool isVisible)
        {
            UpdateVisibleObject();
        }

        protected override void OnChangedPause(bool isPause)
        {
            if (null != this._coolTime)
            {
                this._coolTime.SetPause(isPause);
            }

            if (null != this._standby)
            {
                this._standby.SetPause(isPause);
            }
        }

        public void SetStandbySpriteProvider(IStandbySpriteProvider provider)
        {
            if (null != this._standby)
            {
                this._standby.SetProvider(provider);
            }
        }

        public void SetIcon(Sprite iconSprite)
        {
            if (null != this._icon)
            {
                this._icon.sprite = iconSprite;
            }
        }

        /// <summary>
        /// Updates only on an actual change, so repeated calls do no work.
        /// </summary>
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

        public void SetBlindProgress(bool isBlind)
        {
            if (_isBlindProgress != isBlind)
            {
                _isBlindProgress = isBlind;

                // UpdateVisibleObject then sets the cooldown's sleep again from both flags.
                // Lifting blind therefore leaves the cooldown asleep when _isSleep is still set.
                if (null != _coolTime)
                {
                    _coolTime.SetSleep(_isBlindProgress);
                }

                UpdateVisibleObject();
            }
        }

        public bool IsBlindProgress()
        {
            return _isBlindProgress;
        }

        /// <summary>
        /// Rate and count go straight to the cooldown display, which decides what to show from
        /// them.
        /// </summary>
        public void ApplyProgress(float rate, int count)
        {
            if (null != this._coolTime)
            {
                this._coolTime.Apply(rate, count);
            }
        }

        public void Unstandby()
        {
            if (null != this._standby)
            {
                this._standby.Unstandby();
            }
        }

        public void Standby()
        {
            if (null != this._standby)
            {
                this._standby.Standby();
            }
        }

        /// <summary>
        /// A button without a standby decoration is never in standby.
        /// </summary>
        public bool IsStandby()
        {
            if (null != this._standby)
            {
                return this._standby.IsStandby();
            }

            return false;
        }

        public void SetOrderNumber(uint orderNumber)
        {
            if (null != this._standby)
            {
                this._standby.SetOrderNumber(orderNumber);
            }
        }

        protected virtual void UpdateVisibleObject()
        {
            if (null != _icon)
            {
                _icon.enabled = IsVisible();
            }

            if (null != _coolTime)
            {
                // Either flag sleeps the cooldown, which fixes its gauge at 100% and hides its
                // number.
                bool sleep = _isSleep || _isBlindProgress;

                _coolTime.SetSleep(sleep);
                _coolTime.SetVisible(IsVisible());
            }

            if (null != this._standby)
            {
                this._standby.SetVisible(!this._isSleep && IsVisible());
            }
        }
    }
}
