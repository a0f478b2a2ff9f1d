/*
 * On start, sets the required CanvasScaler to match height when the screen is wider than the
 * reference aspect ratio, otherwise width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
    [AddComponentMenu("UI/Tiger/Ultra Wide Screen")]
    [RequireComponent(typeof(CanvasScaler))]
    public class UltraWideScreen : MonoBehaviour
    {
        [HideInInspector] public float screenRatio;        

        [HideInInspector] public CanvasScaler canvasScaler;

        void Start()
        {
            canvasScaler = GetComponent<CanvasScaler>();
            float currentRate = canvasScaler.referenceResolution.x / canvasScaler.referenceResolution.y;
            screenRatio = (float)Screen.width / (float)Screen.height;
            // A 1920x1080 reference gives 1.78; a 2560x1080 screen gives 2.37, so isNormal is true
            // and scaling follows height. Equal ratios fall to width.
            bool isNormal = screenRatio > currentRate;
            canvasScaler.matchWidthOrHeight = isNormal ? 1 : 0;
        }
    }
}
