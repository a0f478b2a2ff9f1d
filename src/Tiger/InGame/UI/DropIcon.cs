/*
 * Plays one drop icon. Start caches the image and animators and hides the object. Play, run as a
 * coroutine, sets the sprite, replays the animation, waits for the fade to complete and hides the
 * icon again. A null sprite ends at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Tiger.OutGame;
using System.Collections;

namespace Tiger.InGame.UI
{
    public class DropIcon : MonoBehaviour
    {
        private Image image;
        private CompositeAnimator anim;
        private CompositeAnimatorGroup animGroup;
        
        void Start()
        {
            image = GetComponent<Image>();
            anim = GetComponent<CompositeAnimator>();
            animGroup = GetComponent<CompositeAnimatorGroup>();

            gameObject.SetActive(false);
        }

        public IEnumerator Play(Sprite icon)
        {
            if (icon == null)
            {
                yield break;
            }

            image.sprite = icon;

            anim.Replay();
            yield return animGroup.FadeIn(false).onComplete.ToYieldInstruction();
            gameObject.SetActive(false);
        }
    }
}
