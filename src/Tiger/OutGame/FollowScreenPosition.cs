/*
 * Moves targetObject to the screen position of baseObject, which defaults to this object.
 * GetScreenPos turns the base into a screen point in one of three ways: through its root canvas
 * camera for a camera-space canvas, from its rect position for other canvases, or by camera
 * projection for ordinary objects. UpdatePos then places the target in one of two ways. Inside its
 * own root canvas, it maps the screen fraction onto the canvas world corners; otherwise it goes
 * into 3D space along a camera ray at targetObjectCameraDistance. This runs in LateUpdate every
 * frame, or only once before the component disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	public class FollowScreenPosition : MonoBehaviour
    {
        public enum UpdateMode
        {
            EveryTime,
            Once,
        }

        public UpdateMode updateMode;
        [Space]
        public GameObject baseObject;
        public Camera baseObjectCamera;
        [Space]
        public GameObject targetObject;
        public Camera targetObjectCamera;
        public Vector3 targetObjectOffset;
        [Header("3D Target Configuration")]
        public float targetObjectCameraDistance;
        public bool targetObjectLookAtCamera;

        /// <summary>
        /// Cached lookups: the last object resolved, with its RectTransform and root canvas,
        /// refreshed by SetupTargetData only when the assigned object changes.
        /// </summary>
        GameObject baseObjectNow;
        RectTransform baseObjectRect;
        Canvas baseObjectCanvas;

        GameObject targetObjectNow;
        RectTransform targetObjectRect;
        Canvas targetObjectCanvas;
        float targetObjectLocalZ;

        void LateUpdate()
        {
            UpdatePos();
            // With Once, the component disables itself after the first placement; enabling it
            // again places the target once more.
            if (updateMode == UpdateMode.Once)
            {
                enabled = false;
            }
        }

        void UpdatePos()
        {
            if (targetObject == null)
            {
                return;
            }

            var pos = GetScreenPos();

            SetupTargetData(targetObject, ref targetObjectNow, ref targetObjectRect, ref targetObjectCanvas);
            if (targetObjectRect != null && targetObjectCanvas != null)
            {
                // Screen position as a fraction of the screen; on a 1920x1080 screen, (960, 270)
                // gives (0.5, 0.25).
                var rate = new Vector2(pos.x / Screen.width, pos.y / Screen.height);
                var canvas = targetObjectCanvas.GetComponent<RectTransform>();
                var corners = new Vector3[4];
                // World corners come back as bottom-left, top-left, top-right, bottom-right, so
                // indices 0 and 2 span the canvas diagonally.
                canvas.GetWorldCorners(corners);
                var max = new Vector2(corners[2].x - corners[0].x, corners[2].z - corners[0].z);

                var canvasPos = new Vector2(max.x * rate.x, max.y * rate.x);
                targetObjectRect.position = new Vector3(
                    corners[0].x + canvasPos.x,
                    corners[0].y + (corners[2].y - corners[0].y) * rate.y,
                    corners[0].z + canvasPos.y);
                // Rebuilding anchoredPosition3D from x and y alone sets its z to zero before the
                // offset is added.
                targetObjectRect.anchoredPosition3D =
                    new Vector3(
                        targetObjectRect.anchoredPosition3D.x,
                        targetObjectRect.anchoredPosition3D.y) + targetObjectOffset;
            }
            else
            {
                var cam = targetObjectCamera != null ? targetObjectCamera : Camera.main;
                if (cam != null)
                {
                    // Places the target targetObjectCameraDistance units along the ray from the
                    // camera through the screen point.
                    targetObject.transform.position = cam.ScreenPointToRay(pos).GetPoint(targetObjectCameraDistance);
                }
                else
                {
                    // Without any camera, the target just takes the base object's world position.
                    targetObject.transform.position = baseObject.transform.position;
                }

                SetOffset(cam);
            }
        }

        private void SetOffset(Camera baseCamera)
        {
            if (targetObject == null)
            {
                return;
            }

            if (targetObjectLookAtCamera && baseCamera != null)
            {
                targetObject.transform.LookAt(baseCamera.transform);
            }

            var offset = targetObjectOffset;
            if(baseCamera != null)
            {
                // Rotating the offset by the camera rotation keeps it relative to the view, so an
                // offset of (0, 1, 0) stays screen-up when the camera rolls.
                offset = Quaternion.Euler(baseCamera.transform.rotation.eulerAngles) * targetObjectOffset;
            }

            targetObject.transform.position += offset;
        }

        Vector2 GetScreenPos()
        {
            // A missing baseObject falls back to this object and is stored there, so later frames
            // keep using it.
            baseObject = baseObject == null ? gameObject : baseObject;

            SetupTargetData(baseObject, ref baseObjectNow, ref baseObjectRect, ref baseObjectCanvas);
            if (baseObjectRect == null || baseObjectCanvas == null)
            {
                return WorldToScreenPoint(baseObject.transform.position);
            }

            if(baseObjectCanvas.renderMode == RenderMode.ScreenSpaceCamera && baseObjectCanvas.worldCamera != null)
            {
                return baseObjectCanvas.worldCamera.WorldToScreenPoint(baseObjectRect.transform.position);
            }

            // For overlay canvases, the rect's world position is taken directly as the screen
            // position.
            return baseObjectRect.position;
        }

        Vector2 WorldToScreenPoint(Vector3 targetPos)
        {
            var cam = baseObjectCamera != null ? baseObjectCamera : Camera.main;
            // Without any camera, the world position is returned unchanged and treated as screen
            // pixels.
            return cam != null ? cam.WorldToScreenPoint(targetPos) : targetPos;
        }

        void SetupTargetData(GameObject target, ref GameObject out_targetBuff, ref RectTransform out_rect, ref Canvas out_canvas)
        {
            // Components are looked up again only when the object differs from the cached one. A
            // RectTransform with no Canvas above it leaves the canvas null, which sends the caller
            // down the 3D path.
            if (target != out_targetBuff)
            {
                out_canvas = null;
                out_rect = target.GetComponent<RectTransform>();

                if (out_rect != null)
                {
                    GetBaseCanvas(target.transform, ref out_canvas);
                }

                out_targetBuff = target;
            }
        }

        /// <summary>
        /// Walks up the parents until it finds a Canvas and stores that canvas's root canvas;
        /// reaching the top without one leaves out_canvas untouched.
        /// </summary>
        void GetBaseCanvas(Transform target, ref Canvas out_canvas)
        {
            if (target == null)
            {
                return;
            }
            var canvas = target.GetComponent<Canvas>();
            if(canvas != null)
            {
                out_canvas = canvas.rootCanvas != null ? canvas.rootCanvas : canvas;
                return;
            }

            GetBaseCanvas(target.parent, ref out_canvas);
        }

        bool IsCameraCanvas(Canvas target)
        {
            return target != null && target.renderMode == RenderMode.ScreenSpaceCamera && target.worldCamera != null;
        }
    }
}
