using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
    [DisallowMultipleComponent, RequireComponent(typeof(Toggle))]
    public class TeamDetailSwitch : UIExtendBehaviour
    {
        [SerializeField]
        protected Tiger.OutGame.CompositeAnimatorGroup _interactableAnimator = null;
        [SerializeField]
        protected TeamExtraSuggestion _suggester = null;
        [SerializeField]
        protected PlayerStatus[] _controllsTo = null;

        protected Toggle _switch;

        protected bool _isInteractable = false;
        protected bool _isPressed = false;
        protected bool _isSleep = false;

        protected AnimationStatus _lastPlayStatus = AnimationStatus.FadeIn;
        protected enum AnimationStatus
        {
            None,
            FadeIn,
            FadeOut,
        }

        #region mono_element
        private void Awake()
        {
            _switch = GetComponent<Toggle>();
        }

        private void Start()
        {
            if (null == _switch)
            {
#if ENABLE_LOG
                Debug.Log("U can make sure that TeamDetailSwitch is attach to the object connected Toggle component.");
#endif
            }
            else
            {
                _switch.onValueChanged.AddListener(SetSwitch);
            }
            UpdateObjects();
        }
        #endregion
        #region mono_element end
        protected override void OnChangedVisible(bool isVisible)
        {
            UpdateObjects();
        }

        protected override void OnChangedPause(bool isPause)
        {
            if (_interactableAnimator != null)
            {
                _interactableAnimator.PauseAll(isPause);
            }
        }

        public void SetSleep(bool isSleep)
        {
            if (_isSleep != isSleep)
            {
                _isSleep = isSleep;
                UpdateObjects();
            }
        }

        public bool IsSleep()
        {
            return _isSleep;
        }

        public void SetInteractable(bool isInteractable)
        {
            if (_isInteractable != isInteractable)
            {
                _isInteractable = isInteractable;
                UpdateObjects();
            }
        }

        public void SetSwitch(bool isPress)
        {
            // While asleep the toggle is turned off by UpdateObjects, not pressed: the press is kept.
            if (_isPressed != isPress && !_isSleep)
            {
                _isPressed = isPress;
                UpdateObjects();
            }
        }

        protected void UpdateObjects()
        {
            if (null != _switch)
            {
                _switch.interactable = _isInteractable && !_isSleep;
                _switch.isOn = _isPressed && !_isSleep;
            }
            if (null != _interactableAnimator)
            {
                AnimationStatus fromNowOnStatus = GetFromNowOnStatus();
                if (_lastPlayStatus != fromNowOnStatus)
                {
                    _lastPlayStatus = fromNowOnStatus;
                    switch (fromNowOnStatus)
                    {
                        case AnimationStatus.None:
                            _interactableAnimator.FadeOut().Seek(1.0f, true);
                            break;
                        case AnimationStatus.FadeIn:
                            _interactableAnimator.FadeIn(false);
                            break;
                        case AnimationStatus.FadeOut:
                            _interactableAnimator.FadeOut();
                            break;
                    }
                }
            }
            if (null != _suggester)
            {
                _suggester.SetVisible(IsVisible());
                _suggester.SetSleep(_isPressed);
                _suggester.SetUsable(_isInteractable && !_isSleep);
            }
            if (_controllsTo != null)
            {
                PlayerStatus status = null;
                for (int i = 0; i < _controllsTo.Length; i++)
                {
                    status = _controllsTo[i];
                    if (null == status)
                    {
                        continue;
                    }
                    status.SwitchIcon(_isPressed);
                }
            }
        }

        protected AnimationStatus GetFromNowOnStatus()
        {
            // 覆い隠す場合には視認できないので、DOMされるほうが視認できる。
            if (!IsVisible() || _isSleep)
            {
                return AnimationStatus.None;
            }
            AnimationStatus status = AnimationStatus.None;
            if (_isPressed)
            {
                status = AnimationStatus.FadeOut;
            }
            else if (_isInteractable)
            {
                status = AnimationStatus.FadeIn;
            }
            else
            {
                status = AnimationStatus.FadeOut;
            }
            if (status == AnimationStatus.FadeOut && _lastPlayStatus == AnimationStatus.None)
            {
                status = AnimationStatus.None;
            }
            return status;
        }

        #endregion
    }
}
