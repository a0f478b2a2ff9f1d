using UnityEngine;

namespace Tiger.OutGame
{
    public partial class TutorialUI
    {
        /// <summary>
        /// The target's rectangle on the screen as fractions of the screen size: x and y the lower-left
        /// corner, z and w the upper-right one.
        /// </summary>
        private void GetUIScreenPos(RectTransform target, ref Vector4 pos)
        {
            var corners = new Vector3[4];
            target.GetWorldCorners(corners);
            var canvas = target.GetComponentInParent<Canvas>();
            Camera camera = (canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay) ? canvas.worldCamera : null;
            Vector2 min = RectTransformUtility.WorldToScreenPoint(camera, corners[0]);
            Vector2 max = RectTransformUtility.WorldToScreenPoint(camera, corners[2]);
            pos = new Vector4(min.x / Screen.width, min.y / Screen.height, max.x / Screen.width, max.y / Screen.height);
        }
    }
}
