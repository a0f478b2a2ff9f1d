/*
 * Fades the talk background image to transparent once Fall is called, then destroys its object.
 * OutUpdate reads the elapsed countTime that FixedUpdate advances, so the fade clock runs on
 * physics steps.
 */
using System.Collections;
using UnityEngine;

namespace Tiger.OutGame
{
    public class Talk3DBG : TalkBGControl.TalkBG
    {
        public float outTime;

        /// <summary>
        /// Stays negative until a fade begins, so FixedUpdate only counts during one.
        /// </summary>
        private float countTime = -1;

        [ContextMenu("Out")]
        public override void Fall(GameObject newParent = null)
        {
            base.Fall(newParent);
            StartCoroutine(OutUpdate());
        }

        IEnumerator OutUpdate()
        {
            if (null != bgImage)
            {
                Color colorBuff = bgImage.color;
                float startAlpha = bgImage.color.a;
                float rate = 0.0f;

                countTime = 0.0f;

                while (true)
                {
                    // With outTime 2 and countTime 1, rate is 0.5, so a start alpha of 0.8 becomes
                    // 0.4.
                    rate = countTime / outTime;
                    if (rate > 1.0f)
                        rate = 1.0f;

                    colorBuff.a = startAlpha * (1.0f - rate);
                    bgImage.color = colorBuff;
                    if (rate >= 1.0f)
                        break;

                    yield return null;
                }
            }

            Destroy(gameObject);
        }
        void FixedUpdate()
        {
            if (countTime < 0.0f)
                return;

            countTime += Time.deltaTime;
        }
    }
}
