/*
 * Debug orbit-and-zoom camera: Start substitutes Camera.main and a new empty target for missing
 * references and records the camera's position. Each frame a swipe orbits the camera around the
 * target and the mouse wheel dollies it; ResetPosition restores the recorded position facing the
 * target.
 */
using UnityEngine;

namespace Tiger.InGame.Debug
{
    public class TestCameraController : MonoBehaviour
    {
        [SerializeField]
        Camera targetCamera;

        [SerializeField]
        Transform lookAt;

        Vector3 initializePosition = Vector3.zero;

        void Start()
        {
            if (null == targetCamera)
            {
                targetCamera = Camera.main;
            }

            if (null == lookAt)
            {
                lookAt = new GameObject("lookAt").transform;
            }

            // Captured once, so ResetPosition returns to the camera's position at Start, not to
            // one set later.
            initializePosition = targetCamera.transform.position;
        }

        void Update()
        {
            if (null == targetCamera || null == lookAt)
            {
                return;
            }
            MightApplyRotateAround();
            MightApplyZoom();
        }

        public void ResetPosition()
        {
            if (null == targetCamera || null == lookAt)
            {
                return;
            }
            targetCamera.transform.position = initializePosition;
            targetCamera.transform.LookAt(lookAt);
        }

        void MightApplyRotateAround()
        {
            Vector2 swipeDelta = Vector2.zero;
            if (brivovio.TBinput.GetSwipeDelta(0, ref swipeDelta))
            {
                var swipeDir = Vector3.up * swipeDelta.x + Vector3.right * swipeDelta.y;
                // A horizontal swipe turns about world up and a vertical one about world right;
                // the angle in degrees is the swipe length times frame time, so a delta of (30,
                // 40) turns 50 × deltaTime degrees.
                targetCamera.transform.RotateAround(lookAt.transform.position, swipeDir.normalized, swipeDelta.magnitude * Time.deltaTime);
            }
        }

        void MightApplyZoom()
        {
            var scroll = Input.mouseScrollDelta.y;
            // The threshold ignores near-zero wheel input; each wheel unit moves one world unit
            // along the view direction, negative values back away.
            if (0.001f < Mathf.Abs(scroll))
            {
                targetCamera.transform.position += targetCamera.transform.forward * scroll;
            }
        }
    }
}
