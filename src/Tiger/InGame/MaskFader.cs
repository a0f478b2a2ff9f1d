/*
 * Writes a clamped 0–1 alpha to the _AddAlpha float of the RawImage's material, and applies it
 * again each time the reactive value changes.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame
{
    [RequireComponent(typeof(RawImage))]
    public class MaskFader : MonoBehaviour
    {       
        private Material maskMaterial;

        
        private static int AddAlphaPropertyID = 0;
        
        [SerializeField, RangeReactiveProperty(0.0f, 1.0f)]
        private FloatReactiveProperty alpha = new FloatReactiveProperty(0.0f);

        public float Alpha
        {
            get { return alpha.Value; }
            set { alpha.Value = Mathf.Clamp(value, 0.0f, 1.0f); }
        }

        private void Awake()
        {
            // The static id is resolved in Awake, and Apply only runs through the subscription
            // made later in Start, so Apply never writes with the initial id of 0.
            AddAlphaPropertyID = Shader.PropertyToID("_AddAlpha");
        }

        private void Start()
        {
            var rawImage = GetComponent<RawImage>();
            maskMaterial = rawImage.material;

            SetupObservers();
        }

        private void SetupObservers()
        {
            // A UniRx ReactiveProperty pushes its current value on subscribe, so the material
            // receives the inspector value once at Start even if the value never changes
            // afterwards.
            alpha
                .Subscribe(_ => Apply())
                .AddTo(this);
        }

        private void Apply()
        {
            if (null == maskMaterial)
            {
                return;
            }

            maskMaterial.SetFloat(AddAlphaPropertyID, alpha.Value);
        }
    }
}
