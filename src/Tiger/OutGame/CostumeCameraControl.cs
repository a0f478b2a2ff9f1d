/*
 * Orbits the camera on this object around a character under touch input: one finger turns yaw and
 * pitch, and a two-finger pinch moves cameraSizeRate between 0 and 1. That single rate drives both
 * the zoom, between zoomInMax and zoomOutMax, and the look-at point, which slides from the head
 * (0) to the hips (1). Update only gathers input into cameraAngle and cameraSizeRate, and
 * LateUpdate turns them into position and rotation through Reflect. ResetAngle(playTime) eases the
 * angle and rate back in a coroutine whose clock advances in FixedUpdate. SetVerticalMode switches
 * to a rolled view with its own offsets and zoom limits.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Tiger.OutGame
{
	public class CostumeCameraControl : MonoBehaviour
	{
        /// <summary>
        /// Roll used in vertical mode; with the view rolled, UpdateRot maps horizontal drags to
        /// pitch and vertical drags to yaw.
        /// </summary>
        private const int verticalRoll = -90;

        /// <summary>
        /// When false, Update ignores touches, but LateUpdate still calls Reflect, so a running
        /// reset animation is still shown.
        /// </summary>
        public bool play;

        /// <summary>
        /// Aspect ratios given as width and height. GetRatioOffset maps the screen aspect between
        /// 6/4 = 1.5 and 18/9 = 2.0 onto ratioOffsetMin..ratioOffsetMax, and the result is added to
        /// the look-at height only in vertical mode.
        /// </summary>
        [SerializeField]
        private Vector2 ratioMin = new Vector2(6, 4);
        [SerializeField]
        private Vector2 ratioMax = new Vector2(18, 9);
        [SerializeField]
        private float ratioOffsetMin = 0.15f;
        [SerializeField]
        private float ratioOffsetMax;
        [SerializeField]
        private Vector3 nonCharaPos = new Vector3(0, 1.25f, 0);

        [SerializeField]
        private GameObject targetObject;

        [Space]
        [SerializeField]
        private float cameraDistance = 1.5f;
#pragma warning disable 0649
        [SerializeField]
        private bool zoomDistanceMode;
#pragma warning restore 0649

        [Space]
        [SerializeField]
        private float screenWidthYaw = 360f;
        [SerializeField]
        private float screenHeightPitch = 90f;

#pragma warning disable 0649
        [Space]
        [SerializeField]
        private float horizontalHeadOffsetY = 0.1f;
        [SerializeField]
        private float horizontalHipsOffsetY = 0.25f;
        [SerializeField]
        private float horizontalZoomInMax = 0.75f;
        [SerializeField]
        private float horizontalZoomOutMax = 1.5f;

        [Space]
        [SerializeField]
        private float verticalHeadOffsetY = -0.15f;
        [SerializeField]
        private float verticalHipsOffsetY;
        [SerializeField]
        private float verticalZoomInMax = 1f;
        [SerializeField]
        private float verticalZoomOutMax = 1.5f;
#pragma warning restore 0649

        [Space]
        [SerializeField]
        private float maxPitch = 40f;
        [SerializeField]
        private float minPitch = -10f;

#pragma warning disable 0649, 0169
        [Space]
        [SerializeField]
        private string headLoc = "head";
        [SerializeField]
        private string hipsLoc = "hips";
#pragma warning restore 0649, 0169

        [Space]
        [SerializeField]
        private RectTransform[] hitUIExcluded;

        bool verticalMode = false;

        Camera mainCamera;
        Vector3 cameraAngle;
        /// <summary>
        /// 0 gives zoomInMax with the look-at point at the head, and 1 gives zoomOutMax at the
        /// hips; UpdateDistance keeps it within 0..1.
        /// </summary>
        private float cameraSizeRate = 0.5f;

        private float headOffsetY;
        private float hipsOffsetY;
        private float zoomInMax;
        private float zoomOutMax;
        private float offsetYRate;

        /// <summary>
        /// Touch count of the previous frame; when it differs, the one- and two-finger handlers
        /// reset their baselines, so the first frame of a gesture moves nothing.
        /// </summary>
        int prevTouchCount = 0;
        Vector2 prevTouchPos;
        float prevPinchDistance;

        /// <summary>
        /// Looked up once and cached: after the first successful lookup, UpdateTargetPartsPos
        /// returns early, so hipsPos and headPos keep the values taken at that moment.
        /// </summary>
        private Transform hips;
        private Vector3 hipsPos;

        private Transform head;
        private Vector3 headPos;

        private RoomCharacterControl characterControl;

        /// <summary>
        /// Non-null exactly while ReturnAnimaton runs; the coroutine clears it itself when it
        /// finishes.
        /// </summary>
        Coroutine returnAnimatonFunc = null;
        private float returnTimeCount = 0f;
        private float returnSizeRate = 0f;

        /// <summary>
        /// Computed once in Start from the screen aspect; later resolution changes are not picked
        /// up.
        /// </summary>
        float ratioOffset;

        /// <summary>
        /// angleを初期化する
        /// </summary>
        public void ResetAngle()
        {
            // Zeroing the whole vector also clears the vertical-mode roll in z, whereas the
            // animated reset leaves z unchanged.
            cameraAngle = Vector3.zero;
            Reflect();

            // A running animated reset is stopped so it cannot pull the angle away from zero again
            // on its next step.
            if (returnAnimatonFunc != null)
            {
                StopCoroutine(returnAnimatonFunc);
                returnAnimatonFunc = null;
            }
        }

        /// <summary>
        /// angleを初期化する時間が指定できます。
        /// </summary>
        public void ResetAngle(float playTime)
        {
            if (returnAnimatonFunc != null)
            {
                // A request made while an animation runs is ignored, including its playTime.
                return;
            }
            returnAnimatonFunc = StartCoroutine(ReturnAnimaton(playTime));
        }

        /// <summary>
        /// angle初期化再生中の場合はtrueが返ります。
        /// </summary>
        public bool IsPlayingResetAngle()
        {
            return returnAnimatonFunc != null;
        }

        System.Collections.IEnumerator ReturnAnimaton(float playTime)
        {
            returnTimeCount = 0f;
            // DeltaAngle brings each axis into -180..180 so the return takes the short way: a yaw
            // of 350 becomes -10 and eases back through 10 degrees, not 350.
            Vector3 cameraBuff = new Vector3(Mathf.DeltaAngle(0f, cameraAngle.x), Mathf.DeltaAngle(0f, cameraAngle.y), Mathf.DeltaAngle(0f, cameraAngle.z));
            float sizeRateBuff = cameraSizeRate;
            // returnTimeCount advances in FixedUpdate, not here, so progress follows physics steps
            // while this loop samples once per frame; a playTime of 0 or less skips the loop and
            // snaps to the end values.
            while (playTime > returnTimeCount)
            {
                float rate = Mathf.Clamp01(returnTimeCount / playTime);
                cameraAngle.x = cameraBuff.x * (1f - rate);
                cameraAngle.y = cameraBuff.y * (1f - rate);
                // Linear blend from the starting rate toward returnSizeRate; for example, starting
                // at 1 with a target of 0.5, the rate is 1 + (0.5 - 1) * 0.5 = 0.75 at the halfway
                // point.
                cameraSizeRate = sizeRateBuff + (returnSizeRate - sizeRateBuff) * rate;
                yield return null;
            }
            cameraAngle.x = 0f;
            cameraAngle.y = 0f;
            cameraSizeRate = returnSizeRate;
            returnAnimatonFunc = null;
        }

        void Start()
        {
            // Without a Camera on this object, Start stops here, and Update and LateUpdate do
            // nothing.
            mainCamera = gameObject.GetComponent<Camera>();

            if (mainCamera == null)
            {
                return;
            }

            headOffsetY = horizontalHeadOffsetY;
            hipsOffsetY = horizontalHipsOffsetY;
            zoomInMax = horizontalZoomInMax;
            zoomOutMax = horizontalZoomOutMax;
            returnSizeRate = cameraSizeRate;

            ratioOffset = GetRatioOffset();
            // Optional; when absent, UpdateRot never holds rotation back.
            characterControl = targetObject != null ? targetObject.GetComponent<RoomCharacterControl>() : null;
        }

        void Update()
        {
            if (mainCamera == null)
            {
                return;
            }

            // Resetting prevTouchCount makes the next usable touch start a fresh baseline instead
            // of jumping from an old position.
            if (IsCanselTouch() || !play)
            {
                prevTouchCount = 0;

                return;
            }

            int touchCount = brivovio.TBinput.GetTouchCount();

            // Each handler acts only for its own count, so three or more fingers move nothing.
            OneTouchUpdete(touchCount);
            TwoTouchUpdete(touchCount);

            prevTouchCount = touchCount;
        }

        void LateUpdate()
        {
            if (mainCamera == null)
            {
                return;
            }

            Reflect();
        }

        private void FixedUpdate()
        {
            if (IsPlayingResetAngle())
            {
                returnTimeCount += Time.deltaTime;
            }
        }

        private bool IsCanselTouch()
        {
            for (var count = 0; count < brivovio.TBinput.GetTouchCount(); count++)
            {
                Vector2 touchPos = Vector2.zero;
                brivovio.TBinput.GetTouchPosition(count, ref touchPos);

                if (IsOnUI(touchPos))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsOnUI(Vector2 touchPos)
        {
            if (EventSystem.current == null) return false;

            PointerEventData p = new PointerEventData(EventSystem.current);
            p.position = touchPos;

            List<RaycastResult> result = new List<RaycastResult>();
            EventSystem.current.RaycastAll(p, result);

            if (result.Count == 0)
            {
                return false;
            }

            // With no exclusions, any UI hit blocks the camera.
            if (hitUIExcluded.IsNullOrEmpty())
            {
                return true;
            }

            for (int i = 0; i < result.Count; i++)
            {
                // Hits on excluded rects are skipped; the first hit on any other UI blocks.
                if (hitUIExcluded.Exists(rect => rect.gameObject == result[i].gameObject))
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// 1本指でのタッチ処理
        /// </summary>
        private void OneTouchUpdete(int touchCount)
        {
            if (touchCount != 1)
            {
                return;
            }

            Vector2 touchPos = Vector2.zero;
            brivovio.TBinput.GetTouchPosition(0, ref touchPos);

            // A new one-finger gesture starts with its baseline at the current point, so this
            // frame's rotation is zero; the two-finger branch does the same for the pinch
            // distance.
            if (touchCount != prevTouchCount)
            {
                prevTouchPos = touchPos;
            }

            UpdateRot(touchPos);
        }

        /// <summary>
        /// 2本指でのタッチ処理
        /// </summary>
        private void TwoTouchUpdete(int touchCount)
        {
            if (touchCount != 2)
            {
                return;
            }

            Vector2 touchPos = Vector2.zero;
            brivovio.TBinput.GetTouchPosition(0, ref touchPos);

            Vector2 touchPos2 = Vector2.zero;
            brivovio.TBinput.GetTouchPosition(1, ref touchPos2);

            float distance = (touchPos - touchPos2).magnitude;

            if (touchCount != prevTouchCount)
            {
                prevPinchDistance = distance;
            }

            UpdateDistance(distance);
        }

        /// <summary>
        /// カメラの角度をセットする
        /// </summary>
        public void SetVerticalMode(bool vertical)
        {
            verticalMode = vertical;

            if (verticalMode)
            {
                cameraAngle.z = verticalRoll;

                headOffsetY = verticalHeadOffsetY;
                hipsOffsetY = verticalHipsOffsetY;
                zoomInMax = verticalZoomInMax;
                zoomOutMax = verticalZoomOutMax;
            }
            else
            {
                cameraAngle.z = 0;

                headOffsetY = horizontalHeadOffsetY;
                hipsOffsetY = horizontalHipsOffsetY;
                zoomInMax = horizontalZoomInMax;
                zoomOutMax = horizontalZoomOutMax;
            }

            Reflect();
        }

        private void UpdateRot(Vector2 touchPos)
        {
            // Rotation is held while IsMotionLoop returns false, but the baseline below still
            // moves, so the held drag is dropped rather than applied later.
            if (characterControl == null || characterControl.IsMotionLoop())
            {
                if (verticalMode)
                {
                    // Vertical mode: horizontal finger motion changes pitch and vertical motion
                    // changes yaw, both added.
                    cameraAngle.x += CalculateMoveRot(prevTouchPos.x, touchPos.x, Screen.width, screenHeightPitch);
                    cameraAngle.y += CalculateMoveRot(prevTouchPos.y, touchPos.y, Screen.height, screenWidthYaw);
                }
                else
                {
                    cameraAngle.y += CalculateMoveRot(prevTouchPos.x, touchPos.x, Screen.width, screenWidthYaw);
                    cameraAngle.x -= CalculateMoveRot(prevTouchPos.y, touchPos.y, Screen.height, screenHeightPitch);
                }

                cameraAngle.x = cameraAngle.x < minPitch ? minPitch : cameraAngle.x;
                cameraAngle.x = cameraAngle.x > maxPitch ? maxPitch : cameraAngle.x;
            }

            prevTouchPos = touchPos;
        }

        /// <summary>
        /// Fraction of the screen moved times the degrees for a full screen: a 270 pixel drag on a
        /// 1080 pixel width with screenWidthYaw 360 gives 90 degrees.
        /// </summary>
        private float CalculateMoveRot(float prevPos, float nowPos, int maxScreenPos, float screenRot)
        {
            var diff = nowPos - prevPos;
            var normalized = diff / maxScreenPos;

            return normalized * screenRot;
        }

        private void UpdateDistance(float distance)
        {
            if (mainCamera == null)
            {
                return;
            }

            // Spreading the fingers makes the distance larger, so the rate drops toward zoomInMax
            // and the head; on a 1000 pixel wide screen, spreading by 100 pixels subtracts 0.1.
            cameraSizeRate += (prevPinchDistance - distance) / Screen.width;
            prevPinchDistance = distance;

            cameraSizeRate = cameraSizeRate < 0f ? 0f : cameraSizeRate;
            cameraSizeRate = cameraSizeRate > 1f ? 1f : cameraSizeRate;
        }

        private void Reflect()
        {
            if (zoomDistanceMode)
            {
                // With the horizontal defaults 0.75 and 1.5 and a rate of 0.5: 0.75 + 0.75 * 0.5 =
                // 1.125.
                cameraDistance = zoomInMax + (zoomOutMax - zoomInMax) * cameraSizeRate;
            }
            else
            {
                // Both lens values get the same number; only the one matching the camera's
                // projection changes the view.
                mainCamera.orthographicSize = zoomInMax + (zoomOutMax - zoomInMax) * cameraSizeRate;
                mainCamera.fieldOfView = zoomInMax + (zoomOutMax - zoomInMax) * cameraSizeRate;
            }

            var targetPos = GetTargetPos();
            // A negative distance puts the camera behind the target along the rotated forward
            // axis; adding targetPos centers the orbit on the target.
            gameObject.transform.position = GetPosByAngle(cameraAngle, -cameraDistance);
            gameObject.transform.position += targetPos;
            gameObject.transform.LookAt(targetPos);

            // LookAt sets the whole rotation, so the roll must be applied again after it.
            TBtransform.SetRotationZ(gameObject.transform, cameraAngle.z);
        }

        private Vector3 GetTargetPos()
        {
            // ターゲットを取得してない場合は固定位置返す
            if (UpdateTargetParts() == false)
            {
                return nonCharaPos;
            }

            var hipsBuff = hipsPos;
            hipsBuff.y += hipsOffsetY;

            var headBuff = headPos;
            headBuff.y += headOffsetY;

            // Blend from the head (rate 0) to the hips (rate 1), each shifted by its orientation's
            // Y offset.
            var resultPos = (hipsBuff - headBuff) * cameraSizeRate + headBuff;

            if (verticalMode)
            {
                resultPos.y += ratioOffset;
            }

            return resultPos;
        }

        /// <summary>
        /// ターゲットのパーツポジションを更新する
        /// </summary>
        private bool UpdateTargetParts()
        {
            // The head is looked up only once the hips are found, because && stops at the first
            // false.
            return UpdateTargetPartsPos(hipsLoc, ref hips, ref hipsPos) && UpdateTargetPartsPos(headLoc, ref head, ref headPos);
        }

        /// <summary>
        /// ターゲットの位置を更新
        /// </summary>
        private bool UpdateTargetPartsPos(string targetName, ref Transform out_Transform, ref Vector3 out_Pos)
        {
            if (out_Transform != null)
            {
                return true;
            }

            if (CheckGetTargetParts(targetName, ref out_Transform))
            {
                // X and Z come from targetObject's root and only Y from the part, so the look-at
                // point stays on the root's vertical line.
                out_Pos = targetObject.transform.position;
                out_Pos.y = out_Transform.position.y;
                return true;
            }

            return false;
        }

        /// <summary>
        /// ターゲットのパーツが取得可能か判定と取得
        /// </summary>
        private bool CheckGetTargetParts(string targetName, ref Transform out_Transform)
        {
            if (out_Transform != null)
            {
                return true;
            }

            // A null targetObject counts as not found, so GetTargetPos falls back to nonCharaPos.
            out_Transform = targetObject != null ? targetObject.transform.FindFirst(targetName) : null;

            return out_Transform != null;
        }

        /// <summary>
        /// カメラの回転からポジションを出す
        /// </summary>
        private Vector3 GetPosByAngle(Vector3 rot, float distance = 1f)
        {
            var result = Vector3.forward * distance;

            // The starting vector lies on the forward axis, so the roll about that axis leaves it
            // unchanged; the position depends only on pitch, then yaw.
            result = Quaternion.AngleAxis(rot.z, Vector3.forward) * result;
            result = Quaternion.AngleAxis(rot.x, Vector3.right) * result;
            result = Quaternion.AngleAxis(rot.y, Vector3.up) * result;

            return result;
        }

        private float GetRatioOffset()
        {
            var minRate = ratioMin.x / ratioMin.y;
            var maxRate = ratioMax.x / ratioMax.y;

            var now = (float)Screen.width / (float)Screen.height;

            // Clamp01 holds the end values outside the range. With ratioOffsetMax at 0 and a 16:9
            // screen (about 1.778), the rate is about 0.556 and the offset is 0.15 - 0.15 * 0.556,
            // about 0.067.
            var offsetRate = Mathf.Clamp01((now - minRate) / (maxRate - minRate));

            return ratioOffsetMin + (ratioOffsetMax - ratioOffsetMin) * offsetRate;
        }
    }
}
