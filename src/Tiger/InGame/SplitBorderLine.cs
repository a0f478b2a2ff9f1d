/*
 * Fades a UI Image by rewriting only its alpha. The color found at Start is kept as the base, and
 * each change of the clamped 0–1 Alpha rebuilds the color from that base's RGB.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame
{
    public class SplitBorderLine : MonoBehaviour
    {
        private Image image;

        private Color origine;

        private FloatReactiveProperty alpha = new FloatReactiveProperty(0.0f);

        public float Alpha
        {
            get { return alpha.Value; }
            set { alpha.Value = Mathf.Clamp(value, 0.0f, 1.0f); }
        }

        private void Start()
        {
            image = GetComponent<Image>();

            // Without an Image nothing subscribes, so Alpha still stores values but nothing
            // changes on screen.
            if (image != null)
            {
                origine = image.color;
                SetupObservers();
            }
        }

        private void SetupObservers()
        {
            alpha
                .Subscribe(_ => Apply())
                .AddTo(this);
        }

        private void Apply()
        {
            if (null == image)
            {
                return;
            }

            image.color = new Color(origine.r, origine.g, origine.b, alpha.Value);
        }
    }
}
