/*
 * Slides a panel in and out. Every switch button flips between playing the in and out animators,
 * and a blocker image is shown while the panel is slid in.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    public class SlideTabControl : MonoBehaviour
    {
        public CompositeAnimator inCompositeAnimator;
        public CompositeAnimator outCompositeAnimator;

         public RawImage blockerRawImage;

        public Button[] switchButton;

        private bool slideIn = false;

        void Start()
        {
            // With no button array, Start returns before hiding the blocker, so the blocker keeps
            // its scene state.
            if(switchButton==null)
            return ;
            for (int i = 0; i < switchButton.Length; i++)
            {
                switchButton[i].onClick.AddListener(OnSwitchSlide);
            }

            if (blockerRawImage != null)
            {
                blockerRawImage.gameObject.SetActive(false);
            }
        }

        void OnSwitchSlide()
        {
            // Clicks are ignored while either animator component is enabled; PlaySlide enables the
            // one it starts.
            if ((inCompositeAnimator != null && inCompositeAnimator.enabled)
            ||
            (outCompositeAnimator != null && outCompositeAnimator.enabled)
            )
            { return; }

            slideIn = !slideIn;
            PlaySlide(slideIn ? inCompositeAnimator : outCompositeAnimator);

            if (blockerRawImage != null)
            {
                blockerRawImage.gameObject.SetActive(slideIn);
            }
        }

        void PlaySlide(CompositeAnimator animator)
        {
            if (animator == null) { return; }
            animator.enabled = true;
            // Rewinds to 0 so each slide plays from its start.
            animator.Seek = 0.0f;
            animator.Play();
        }
    }
}
