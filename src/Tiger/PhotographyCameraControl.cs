/*
 * Turns touch gestures into moves of a target object in front of the main camera. One finger drags
 * it across the screen at targetDistance, a two-finger pinch scales it between minCameraSize and
 * maxCameraSize, and a two-finger twist rolls it. Each frame Update counts touches, one gesture
 * method records this frame's change in moveVec, sizeRate or addAngle, and UpdatePos applies them.
 * A gesture whose first touch lands on UI, or any count other than one or two fingers, is
 * cancelled until all fingers lift.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using brivovio;

namespace Tiger
{
    namespace OutGame
    {
        public class PhotographyCameraControl : MonoBehaviour
        {
            const int OneTouch = 1;
            const int TwoTouch = 2;
            public GameObject target;
            public string targetLoc = "hips";

            public float targetDistance = 10f;
            /// <summary>
            /// Pinch position between min and max scale, from 0 to 1; it starts midway.
            /// </summary>
            float sizeRate = 0.5f;
            [SerializeField]
            float minCameraSize;
            [SerializeField]
            float maxCameraSize;

            Camera mainCamera;
            /// <summary>
            /// Set when a gesture is rejected, and stays set until no finger touches the screen.
            /// </summary>
            bool canselTouch;
            int nowTouchNum;
            int prevTouchNum;
            Vector2 moveVec;
            float addAngle;
            Vector2 prevOneTouchPos;
            float prevTwoTouchLength;
            float prevTwoTouchZAngle;


            bool verticalMode;
            /// <summary>
            /// Accumulated twist roll in degrees, applied as the target's z rotation.
            /// </summary>
            float charaRoll;
            /// <summary>
            /// Vertical mode turns the camera -90 degrees around z and fixes the screen to
            /// landscape left. Otherwise the camera is unrolled and autorotation is limited to the
            /// two landscape orientations.
            /// </summary>
            public void DirectionSwitch(bool setVerticalMode)
            {
                verticalMode = setVerticalMode;
                if (mainCamera != null)
                {
                    mainCamera.transform.SetRotationZ(verticalMode ? -90f : 0f);
                }
                if (verticalMode)
                {
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                }
                else
                {
                    if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
                    {
                        Screen.orientation = ScreenOrientation.LandscapeLeft;
                    }
                    else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
                    {
                        Screen.orientation = ScreenOrientation.LandscapeRight;
                    }
                    Screen.orientation = ScreenOrientation.AutoRotation;
                    Screen.autorotateToLandscapeLeft = true;
                    Screen.autorotateToLandscapeRight = true;
                    Screen.autorotateToPortrait = false;
                    Screen.autorotateToPortraitUpsideDown = false;
                    
                }
                if (isActiveAndEnabled)
                {
                    // Re-places the target one frame later, after these changes; this runs only
                    // while active, since a coroutine cannot start otherwise.
                    StartCoroutine(NextFrameUpdatePos());
                }
            }
            IEnumerator NextFrameUpdatePos()
            {
                yield return null;
                UpdatePos();
            }


            private void Start()
            {
                mainCamera = Camera.main;
                SetCameraSize();
            }
            private void OnDestroy()
            {
                DirectionSwitch(false);
            }

            // Update is called once per frame
            void Update()
            {
                if (mainCamera == null)
                {
                    return;
                }
                nowTouchNum = TBinput.GetTouchCount();

                moveVec = Vector2.zero;
                addAngle = 0f;

                if (nowTouchNum == 0)
                {
                    canselTouch = false;
                }
                else if (!canselTouch)
                {
                    // Both return false when the count is neither one nor two (for example three
                    // fingers) and also when the touch started on UI; either way the gesture is
                    // cancelled.
                    if (!OneTouchUpdete() && !TwoTouchUpdete())
                    {
                        canselTouch = true;
                    }
                    UpdatePos();
                }
                prevTouchNum = nowTouchNum;
            }

            bool OneTouchUpdete()
            {
                if (!IsUpdateNumTouch(OneTouch) || mainCamera == null)
                {
                    return false;
                }
                Vector2 nowTouchPos = GetTouchPos(0);
                // When the finger count has just become one, the anchor is reset so no jump is
                // applied, for example when a two-finger gesture drops to one finger.
                if (prevTouchNum != OneTouch)
                {
                    prevOneTouchPos = nowTouchPos;
                }
                else
                {
                    moveVec = nowTouchPos - prevOneTouchPos;
                }

                prevOneTouchPos = nowTouchPos;
                return true;
            }

            bool TwoTouchUpdete()
            {
                if (!IsUpdateNumTouch(TwoTouch))
                {
                    return false;
                }
                Vector2 nowVec = GetTouchPos(0) - GetTouchPos(1);

                float nowLength = nowVec.magnitude;

                // Vector2.Angle is unsigned, 0 to 180; negating it when x is positive gives a
                // signed angle from -180 to 180.
                float nowZAngle = Vector2.Angle(Vector2.down, nowVec.normalized);
                if (nowVec.x > 0)
                {
                    nowZAngle = -nowZAngle;
                }

                if (prevTouchNum != TwoTouch)
                {
                    prevTwoTouchLength = nowLength;
                    prevTwoTouchZAngle = nowZAngle;
                }
                else
                {
                    // Example: fingers moving 200 px further apart on a 1000 px wide screen add
                    // 0.2 to sizeRate, and DeltaAngle from 170 to -170 gives a roll of +20, not
                    // -340.
                    float len = nowLength - prevTwoTouchLength;
                    float rate = len / Screen.width;
                    sizeRate += rate;
                    addAngle = Mathf.DeltaAngle(prevTwoTouchZAngle, nowZAngle);
                }

                prevTwoTouchLength = nowLength;
                prevTwoTouchZAngle = nowZAngle;
                return true;
            }

            void UpdatePos()
            {
                if (mainCamera == null || target == null || canselTouch)
                {
                    return;
                }
                // The target is projected to screen space, shifted by the drag and clamped to the
                // screen, then placed targetDistance along the camera ray through that point, so
                // it cannot be dragged off screen.
                Vector2 temp = RectTransformUtility.WorldToScreenPoint(mainCamera, target.transform.position);
                temp += moveVec;
                temp.x = Mathf.Clamp(temp.x, 0, Screen.width);
                temp.y = Mathf.Clamp(temp.y, 0, Screen.height);
                target.transform.position = RectTransformUtility.ScreenPointToRay(mainCamera, temp).GetPoint(targetDistance);

                SetCameraSize();

                charaRoll += addAngle;
                if (target != null)
                {
                    // Faces the camera first; the accumulated roll is then applied around z.
                    target.transform.LookAt(mainCamera.transform.position);
                    target.transform.SetRotationZ(charaRoll);
                }
            }

            void SetCameraSize()
            {
                if (target == null)
                {
                    return;
                }
                sizeRate = Mathf.Clamp01(sizeRate);
                // Example: with min 1, max 3 and sizeRate 0.5 the scale is 2 on every axis. The
                // clamp above keeps pinches from pushing sizeRate outside 0 to 1.
                target.transform.localScale = Vector3.one * (minCameraSize + (maxCameraSize - minCameraSize) * sizeRate);
            }

            Vector2 GetTouchPos(int id)
            {
                Vector2 pos = Vector2.zero;
                TBinput.GetTouchPosition(id, ref pos);
                return pos;
            }
            /// <summary>
            /// Accepts only the expected finger count. The UI check runs only on the first frame of
            /// touching, when prevTouchNum is 0, so a second finger added later is not checked. A
            /// touch that hits anything the EventSystem raycasters report sets canselTouch, and
            /// with no EventSystem the gesture is rejected.
            /// </summary>
            bool IsUpdateNumTouch(int touchNum)
            {
                if (mainCamera == null || canselTouch || touchNum != nowTouchNum)
                {
                    return false;
                }
                if (prevTouchNum != 0)
                {
                    return true;
                }
                EventSystem eventSystem = EventSystem.current;
                if (eventSystem == null)
                {
                    return false;
                }
                for (int i = 0; i < TBinput.GetTouchCount(); ++i)
                {
                    Vector2 tPos = Vector2.zero;
                    TBinput.GetTouchPosition(i, ref tPos);
                    PointerEventData pointerEventData = new PointerEventData(eventSystem);

                    pointerEventData.position = tPos;

                    List<RaycastResult> result = new List<RaycastResult>();

                    eventSystem.RaycastAll(pointerEventData, result);

                    if (0 < result.Count)
                    {
                        canselTouch = true;
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
