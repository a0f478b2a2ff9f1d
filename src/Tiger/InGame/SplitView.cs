/*
 * Exposes one split pane's camera and RectTransform to other code, and forwards Alpha to its
 * MaskFader, which clamps the value and applies it to the pane's mask material.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame
{
    [RequireComponent(typeof(RectTransform), typeof(MaskFader))]
    public class SplitView : MonoBehaviour
    {
        [SerializeField]
        private Camera bindCamera;

        [SerializeField]
        private MaskFader fader;

        [SerializeField]
        private RectTransform rectTransform;

        public RectTransform RectTransform
        {
            get { return rectTransform; }
        }

        public Camera Camera
        {
            get { return bindCamera; }
        }

        public float Alpha
        {
            get { return fader.Alpha; }
            set { fader.Alpha = value; }
        }
    }
}
