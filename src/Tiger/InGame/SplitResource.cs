/*
 * Builds the two render textures of the split screen and sizes the UI around them. Awake registers
 * a single Instance and fixes the render width at 1920, with a height that follows the screen's
 * aspect. It then creates a left and a right texture of that size and plugs each into its chain,
 * so the chain's camera renders into it and its RawImage shows it. The root is made two textures
 * wide and scaled by Screen.width / 1920. The panes and the border line take the derived height.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame
{
    public class SplitResource : MonoBehaviour
    {
        [SerializeField]
        private RenderTextureFormat format;

        [SerializeField]
        private RectTransform borderLine;

        private RectTransform rootRect = null;

        private const float BaseWidth = 1920.0f;
        private const float BaseHeight = 1080.0f;

        /// <summary>
        /// Links one camera to the RawImage that displays its output.
        /// </summary>
        [Serializable]
        private struct TextureChain
        {
            public Camera from;

            public RawImage to;

            public bool isRight;

            public TextureChain(Camera from, RawImage applyTo, bool isRight)
            {
                this.from = from;
                this.to = applyTo;
                this.isRight = isRight;
            }

            public static readonly TextureChain Default = new TextureChain(null, null, false);
        }

        /// <summary>
        /// The values are bit depths passed straight to the RenderTexture constructor.
        /// </summary>
        public enum DepthBufferSize : int
        {
            None = 0,

            BitsOf16 = 16,
            BitsOf24 = 24,
        }

        public enum AntiAliasingSampleLevel : int
        {
            /// <summary>
            /// Sample counts for RenderTexture.antiAliasing, where 1 means no multisampling.
            /// </summary>
            None = 1,

            SampleOf2 = 2,
            SampleOf4 = 4,
            SampleOf8 = 8,

        }

        [SerializeField]
        private bool useScreenResolution = true;

        [SerializeField]
        private int targetWidth = 1920;

        [SerializeField]
        private int targetHeight = 1080;

        [SerializeField]
        private DepthBufferSize depthBuffer = DepthBufferSize.BitsOf24;

        [SerializeField]
        private AntiAliasingSampleLevel antiAliasing = AntiAliasingSampleLevel.None;

        [SerializeField]
        private TextureChain leftChain = TextureChain.Default;

        [SerializeField]
        private TextureChain rightChain = TextureChain.Default;

        public static SplitResource Instance { get; private set; } = null;

        public static RenderTexture LeftTexture { get; private set; }

        public static RenderTexture RightTexture { get; private set; }

        private void Awake()
        {
            // A duplicate destroys only this component and leaves the static textures and Instance
            // of the first one untouched.
            if (null != Instance)
            {
                GameObject.Destroy(this);
                return;
            }

            Instance = this;

            if (useScreenResolution)
            {
                targetWidth = Screen.width;
                targetHeight = Screen.height;
            }

            targetWidth = 1920;
            targetHeight = 1080;

            // Example: a 2400×1080 screen gives an aspect of 0.45 and a height of 864, while a
            // 1920×1080 screen keeps 1080.
            float aspectRate = (float)Screen.height / Screen.width;
            
            targetHeight = (int)(aspectRate * targetWidth);

            // The root spans both panes side by side, 3840 units before scaling.
            GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, targetWidth * 2);


            int width  = targetWidth;
            int height = targetHeight;

            LeftTexture = CreateTexture(width, height);
            ApplyToChain(LeftTexture, leftChain);

            RightTexture = CreateTexture(width, height);
            ApplyToChain(RightTexture, rightChain);

            Vector3 scale = Vector3.one;
            // This is float division, so a 1280-wide screen gives a scale of about 0.667.
            float rate = Screen.width / BaseWidth;
            
            rootRect = GetComponent<RectTransform>();
            scale.x = rate;
            scale.y = rate;

            rootRect.localScale = scale;

            if (null != leftChain.to)
            {
                var rect = leftChain.to.rectTransform.rect;

                // Only the height changes; the width stays at the image's current rect width.
                leftChain.to.rectTransform.sizeDelta = new Vector2(rect.width, targetHeight);
            }
            
            if (null != rightChain.to)
            {
                var rect = rightChain.to.rectTransform.rect;

                rightChain.to.rectTransform.sizeDelta = new Vector2(rect.width, targetHeight);
            }

            borderLine.sizeDelta = new Vector2(borderLine.sizeDelta.x, targetHeight);
        }

        public float GetAspectRate()
        {
            // Returns the same ratio that Awake uses for the root scale.
            return Screen.width / BaseWidth;
        }
        
        private RenderTexture CreateTexture(int widthPixel, int heightPixel)
        {
            RenderTexture ret = new RenderTexture(widthPixel, heightPixel, (int)depthBuffer, format);
            ret.dimension = UnityEngine.Rendering.TextureDimension.Tex2D;
            ret.antiAliasing = (int)antiAliasing;
            ret.useMipMap = false;
            ret.wrapMode = TextureWrapMode.Clamp;
            ret.filterMode = FilterMode.Bilinear;
            
            return ret;
        }

        private void ApplyToChain(RenderTexture applyTexture, TextureChain chain)
        {
            if (null != chain.from)
            {
                chain.from.targetTexture = applyTexture;
            }

            if (null != chain.to)
            {
                chain.to.texture = applyTexture;
            }
        }
    }
}
