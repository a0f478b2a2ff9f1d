/*
 * Relays the end of the damage animation to its subscribers, skipping an empty list, then hides
 * its text and deactivates its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
    public class DamageViewEvent : MonoBehaviour
    {
        [SerializeField]
        private Text text;

        public DamageAnimationFinishEvent OnFinishDamageUIAnimation;
        public delegate void DamageAnimationFinishEvent();

        public void OnFinish()
        {
            if (null != OnFinishDamageUIAnimation)
            {
                OnFinishDamageUIAnimation();
            }
            text.enabled = false;
            gameObject.SetActive(false);
        }
    }
}
