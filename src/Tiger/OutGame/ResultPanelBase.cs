/*
 * Base for panels in a result sequence. Show fades the panel in, waits until its animator stops
 * playing, then starts OnShowEvent. Hide fades the panel out and waits the same way. Subclasses
 * name the next panel and the button animator to use from a ResultControl.
 */
using System.Collections;
using UnityEngine;

namespace Tiger.OutGame
{
    public abstract class ResultPanelBase : MonoBehaviour
    {
        [Header("Base")]
        [SerializeField]
        protected CompositeAnimatorGroup _animator;

        protected delegate IEnumerator OnAnimationEvent();

        public delegate bool OnCompleteEvent();
        protected OnAnimationEvent OnShow;
        protected OnAnimationEvent OnHide;

        protected OnCompleteEvent _onCompleteEvent;
        protected bool _completed = false;

        public OnCompleteEvent CompleteEvent => _onCompleteEvent;

        public abstract ResultPanelBase GetNextPanel(ResultControl ctrl);
        public abstract CompositeAnimatorGroup GetButtonAnimator(ResultControl ctrl);

        public virtual IEnumerator Show()
        {
            _animator.FadeIn(false);
            yield return new WaitUntil(() => _animator.isPlaying.Value == false);
            // Started rather than yielded, so Show finishes as soon as the fade-in ends without
            // waiting for the show event.
            StartCoroutine(OnShowEvent());
        }

        public IEnumerator Hide()
        {
            _animator.FadeOut();
            yield return new WaitUntil(() => _animator.isPlaying.Value == false);
        }

        /// <summary>
        /// Completion is one-shot. The first call sets _completed and returns the callback's
        /// result, or false with no callback; later calls return false without invoking the
        /// callback.
        /// </summary>
        public bool OnComplete()
        {
            if (_completed)
                return false;

            _completed = true;
            return _onCompleteEvent?.Invoke() ?? false;
        }

        protected virtual IEnumerator OnShowEvent()
        {
            // The default show event marks the panel complete as soon as it has been shown.
            OnComplete();
            yield return null;
        }

    }
}
