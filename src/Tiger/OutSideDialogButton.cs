/*
 * Shows a button beside a dialog and sends presses to HeaderControl.OnBack. OnOpen activates the
 * button and fades it in. On first use it also gives the button its own Canvas sorted one above
 * the dialog's canvas, plus a GraphicRaycaster and CanvasGroup, so it draws above the dialog and
 * still receives clicks. OnClosing fades it out and then deactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger
{
    namespace OutGame
    {
        public class OutSideDialogButton : MonoBehaviour
        {
            [SerializeField]
            Button button;
            [SerializeField]
            CompositeAnimatorGroup animatorGroup;

            Canvas canvasBuff;
            GraphicRaycaster graphicRaycasterBuff;
            CanvasGroup canvasGroupBuff;

            private void Awake()
            {
                if(button != null)
                {
                    button.onClick.AddListener(OnPush);
                }
            }

            public void OnOpen(DialogControl dialog)
            {
                // Cancels a pending Close, so reopening during a fade-out is not followed by
                // deactivation.
                StopAllCoroutines();
                gameObject.SetActive(true);
                if(animatorGroup != null)
                {
                    animatorGroup.FadeIn(false);
                }

                if(dialog == null)
                {
                    return;
                }
                // The canvas is added only once. If the dialog has no Canvas none is added, though
                // the raycaster and canvas group still are.
                if(canvasBuff == null)
                {
                    Canvas c = dialog.gameObject.GetComponent<Canvas>();
                    if (c != null)
                    {
                        canvasBuff = gameObject.AddComponent<Canvas>();
                        canvasBuff.overrideSorting = true;
                        canvasBuff.sortingOrder = c.sortingOrder + 1;
                    }
                }
                if (graphicRaycasterBuff == null)
                {
                    graphicRaycasterBuff = gameObject.AddOnceComponent<GraphicRaycaster>();
                }
                if (canvasGroupBuff == null)
                {
                    canvasGroupBuff = gameObject.AddOnceComponent<CanvasGroup>();
                }
            }

            public void OnClosing(DialogControl dialog)
            {
                StartCoroutine(Close());
            }

            IEnumerator Close()
            {
                if (animatorGroup != null)
                {
                    animatorGroup.FadeOut();
                    // Waits until the fade-out stops playing before hiding the object.
                    while(animatorGroup.isPlaying.Value)
                    {
                        yield return null;
                    }
                }
                gameObject.SetActive(false);
            }

            void OnPush()
            {
                HeaderControl.OnBack();
            }
        }
    }
}
