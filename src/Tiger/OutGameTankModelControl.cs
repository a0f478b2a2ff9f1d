/*
 * Displays one tank model on an out-of-game screen and places it relative to a camera, using UI
 * anchor points. A tank info id is resolved through the DB to a model resource id. That model is
 * loaded asynchronously from an asset bundle and instantiated as a child, with its in-game shadow
 * components removed. The model sits in either a start pose or a control pose: assigning
 * touchControl animates between them over animatonTime, and in control mode a horizontal drag
 * spins it around its y axis. All placement goes through SetPostion, which records the current
 * pose in the now* fields that later animations and drags start from.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DBaccessor;
using AssetBundles;
using brivovio;
using Sound;
using Tiger.InGame;

namespace Tiger
{
    namespace OutGame
    {
        public class OutGameTankModelControl : MonoBehaviour
        {
            public uint tankInfoId { get; protected set; }
            public uint tankModelId { get; protected set; }

            private bool _touchControl;
            /// <summary>
            /// Setting this does not assign the flag directly. PlayModeChangeAnimation stores it
            /// and starts the transition, but it ignores the request while the component is
            /// inactive or either anchor is unassigned, so the getter can still return the old
            /// value afterwards.
            /// </summary>
            public bool touchControl
            {
                get { return _touchControl; }
                set { PlayModeChangeAnimation(value); }
            }

            #region StartPostion
            [Space]
            [SerializeField]
            private Camera targetCamera;

            [Header("Start")]
            [SerializeField]
            private RectTransform startPos;
            [SerializeField]
            private float animationTime = 0.25f;
            [SerializeField]
            private Vector3 startRot;
            [SerializeField]
            private Vector3 startOffset;
            #endregion

            #region ControlPostion
            [Header("Control")]
            [SerializeField]
            private RectTransform controlPos;
            [SerializeField]
            private float distanceFromCamera = 20f;
            [SerializeField]
            private Vector3 controlRot;
            [SerializeField]
            private Vector3 controlOffset;
            #endregion

            #region ShotButton
            [Header("Shot")]
            [SerializeField]
            private Button shotButton;
            #endregion

            /// <summary>
            /// Instance of the loaded model prefab, parented under this object; it is replaced on
            /// each load and destroyed by DeleteModel.
            /// </summary>
            private GameObject tankObj;
            /// <summary>
            /// prevTouch and prevTouchPos remember last frame's touch, so a drag is measured as a
            /// per-frame delta.
            /// </summary>
            private bool prevTouch;
            private Vector2 prevTouchPos;

            /// <summary>
            /// Last pose passed to SetPostion; ModeChangeAnimation starts from here, and Update
            /// adds drag rotation to nowRot.
            /// </summary>
            private Vector3 nowPos;
            private Vector3 nowRot;
            private Vector3 nowOffset;
            private float nowScale;

            [Space]
            [SerializeField]
            private float animatonTime = 0.25f;
            [SerializeField]
            private float startScale = 1f;
            [SerializeField]
            private float controlScale = 1f;
            private float animationCount;

            [Space]
            [SerializeField]
            private float screenRot = 180f;
            private Coroutine animationCoroutine;

            /// <summary>
            /// Subscription of the running load: non-null means a load is in progress, and
            /// disposing it stops that load.
            /// </summary>
            private System.IDisposable loadFunc;

            [Header("Shadow")]
            [SerializeField]
            private string tankShadowCSObjName = "tn_shadow";
            [SerializeField]
            private string shadowModelObjName = "shadow_mdl";
            /// <summary>
            /// Render queue given to the shadow mesh's materials in SetupShadow.
            /// </summary>
            [SerializeField]
            private int setRenderQueue = 5000;

            private Animator tankAnimator;
            /// <summary>
            /// Animator triggers fired in turn by OnShot; shotIndex is the next one to use.
            /// </summary>
            [SerializeField]
            private string[] shotTigger = { "fire" };
            private int shotIndex;

            /// <summary>
            /// A null tank is ignored; otherwise this delegates with the tank's info uid.
            /// </summary>
            public void SetTank(Tank setTank, bool animatorEnabled = false)
            {
                if(setTank == null)
                {
                    return;
                }
                SetTank(setTank.info.uid, animatorEnabled);
            }
            /// <summary>
            /// Does nothing until the DB is ready. Otherwise it records the info id, which
            /// GetStartScale and GetControlScale then use, and loads the body model the DB maps it
            /// to.
            /// </summary>
            public void SetTank(uint tankInfoTableUid, bool animatorEnabled = false)
            {
                if (!DB.IsReady)
                {
                    return;
                }
                tankInfoId = tankInfoTableUid;
                RequestLoadBody(DB.Instance.TankInfo.modelBody(tankInfoTableUid), animatorEnabled);
            }

            /// <summary>
            /// A resource id of 0 is ignored and leaves the current model in place. Any earlier
            /// load still running is disposed first, so two loads cannot both instantiate a model.
            /// AddTo ties the subscription to this component's lifetime, and the completion
            /// callback clears loadFunc so IsLoading turns false.
            /// </summary>
            public void RequestLoadBody(uint resId, bool animatorEnabled = false)
            {
                if (resId == 0)
                {
                    return;
                }
                tankModelId = resId;

                if (loadFunc != null)
                {
                    loadFunc.Dispose();
                    loadFunc = null;
                }
                loadFunc = Observable.FromCoroutine(_ => LoadModel(animatorEnabled)).Subscribe(_ =>
                {
                    loadFunc = null;
                }).AddTo(this);
            }
            public bool IsPlayingModeChangeAnimation()
            {
                return animationCoroutine != null;
            }

            public bool IsLoading()
            {
                return loadFunc != null;
            }

            /// <summary>
            /// Clearing tankModelId also makes an in-flight LoadModel stop after its asset
            /// finishes, because it rechecks the id.
            /// </summary>
            public void DeleteModel()
            {
                if (tankObj != null)
                {
                    Destroy(tankObj);
                }
                tankInfoId = 0;
                tankModelId = 0;
            }

            IEnumerator LoadModel(bool animatorEnabled)
            {
                yield return new WaitUntil(() => DB.IsReady);

                if (tankModelId == 0)
                {
                    yield break;
                }

                if (tankObj != null)
                {
                    Destroy(tankObj);
                }

                LoadAssetOperation ab = AssetBundleManager.LoadAssetAsync(tankModelId, typeof(GameObject));
                if (ab == null)
                {
                    string bunName = DB.Instance.ResourceFiles.assetBundleName(tankModelId);
                    yield break;
                }

                yield return new WaitUntil(ab.IsDone);

                // Checked again after the wait because DeleteModel may have cleared the id while
                // the asset was loading.
                if (tankModelId == 0)
                {
                    yield break;
                }

                GameObject prefabBuff = ab.GetAsset<GameObject>();

                if (prefabBuff == null)
                {
                    string bunName = DB.Instance.ResourceFiles.fileName(tankModelId);
                    yield break;
                }

                // Parented under this object so it follows the pose set by SetPostion.
                tankObj = Instantiate(prefabBuff, gameObject.transform);
                SetupShadow(tankObj.transform);

                tankAnimator = tankObj.GetComponent<Animator>();
                if (tankAnimator != null)
                {
                    // When the animator is wanted, it runs at a very high speed for one frame so
                    // its state advances almost at once, then returns to normal speed. Otherwise
                    // the animator is disabled, which also makes OnShot do nothing.
                    if (animatorEnabled)
                    {
                        tankAnimator.speed = 100000f;
                        yield return null;
                        tankAnimator.speed = 1f;
                    }
                    else
                    {
                        tankAnimator.enabled = false;
                    }
                }
            }

            #region MonoBehaviour
            void Start()
            {
                if (shotButton != null)
                {
                    shotButton.onClick.AddListener(OnShot);
                }

                if (startPos == null)
                {
                    return;
                }

                // Places the model at the start anchor at once, without animation; without a start
                // anchor no initial pose is set.
                SetPostion(startPos.position, startRot, startOffset, GetStartScale());
            }

            void Update()
            {
                // Drag rotation runs only in control mode and not while a transition is playing.
                if (!touchControl || animationCoroutine != null)
                {
                    return;
                }

                bool touch = TBinput.GetTouchCount() > 0;
                Vector2 touchPos = Vector2.zero;
                TBinput.GetTouchPosition(0, ref touchPos);

                if (touch)
                {
                    // On the first frame of a touch the previous position is reset to the current
                    // one, so the first delta is zero rather than a jump from an old touch.
                    if (!prevTouch)
                    {
                        prevTouchPos = touchPos;
                    }
                    if (!IsCanselTouch())
                    {
                        // Example: a 100 px drag to the right on a 1000 px wide screen gives rate
                        // 0.1, and with screenRot 180 it lowers nowRot.y by 18 degrees.
                        float xMove = touchPos.x - prevTouchPos.x;
                        float rate = xMove / Screen.width;
                        nowRot.y -= rate * screenRot;
                        SetPostion(nowPos, nowRot, nowOffset, nowScale);
                    }
                }
                // Updated even when the touch was over UI, so the drag resumes from the current
                // position instead of jumping.
                prevTouchPos = touchPos;
                prevTouch = touch;
            }

            /// <summary>
            /// Advances the mode-change clock in fixed steps and stops once it reaches
            /// animatonTime; ModeChangeAnimation reads it every frame.
            /// </summary>
            private void FixedUpdate()
            {
                if (animatonTime <= animationCount)
                {
                    return;
                }
                animationCount += Time.deltaTime;
            }

            private void OnDisable()
            {
                // Unity stops running coroutines on deactivation, so the handle is dropped here.
                animationCoroutine = null;
            }
            #endregion

            /// <summary>
            /// True if any current touch hits something the EventSystem raycasters report, such as
            /// a UI element; with no EventSystem nothing counts as blocking.
            /// </summary>
            bool IsCanselTouch()
            {
                Camera mainCamera = Camera.main;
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
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// A transition already running is stopped first, so the new one starts from wherever
            /// the model currently is.
            /// </summary>
            void PlayModeChangeAnimation(bool touchControlOn)
            {
                if (!isActiveAndEnabled || controlPos == null || startPos == null)
                {
                    return;
                }
                _touchControl = touchControlOn;
                if (animationCoroutine != null)
                {
                    StopCoroutine(animationCoroutine);
                    animationCoroutine = null;
                }
                animationCoroutine = StartCoroutine(ModeChangeAnimation(touchControlOn));
            }

            /// <summary>
            /// Interpolates linearly from the current pose to the target pose, using animationCount
            /// / animatonTime as the fraction; with animatonTime 0.25 and animationCount 0.1 the
            /// fraction is 0.4.
            /// </summary>
            IEnumerator ModeChangeAnimation(bool touchControlOn)
            {
                Vector3 beforePos = nowPos;
                Vector3 beforeRot = nowRot;
                Vector3 beforeOffset = nowOffset;
                float beforeScale = nowScale;

                Vector3 afterPos = touchControlOn ? controlPos.position : startPos.position;
                Vector3 afterRot = touchControlOn ? controlRot : startRot;
                Vector3 afterOffset = touchControlOn ? controlOffset : startOffset;
                float afterScale = touchControlOn ? GetControlScale() : GetStartScale();
                animationCount = 0f;
                while (animatonTime > animationCount)
                {
                    float rate = animationCount / animatonTime;
                    // DeltaAngle picks the short way round: from 350 to 10 degrees it gives +20
                    // rather than -340.
                    Vector3 deltaRot = new Vector3
                    {
                        x = Mathf.DeltaAngle(beforeRot.x, afterRot.x),
                        y = Mathf.DeltaAngle(beforeRot.y, afterRot.y),
                        z = Mathf.DeltaAngle(beforeRot.z, afterRot.z)
                    };
                    SetPostion(beforePos + (afterPos - beforePos) * rate,
                        beforeRot + deltaRot * rate,
                        beforeOffset + (afterOffset - beforeOffset) * rate,
                        beforeScale + (afterScale - beforeScale) * rate);

                    yield return null;
                }
                // Snaps to the exact target pose, since the loop ends before the fraction reaches
                // 1, then clears the handle that blocks Update.
                SetPostion(afterPos, afterRot, afterOffset, afterScale);
                animationCoroutine = null;
            }

            /// <summary>
            /// The anchor's world position is projected to screen space through targetCamera and
            /// turned back into a ray, so the model sits distanceFromCamera along that ray, shifted
            /// by the offset. It then faces the ray origin (with the same offset), setRot is
            /// applied on top as an extra rotation, and a uniform scale follows. The pose is stored
            /// before the camera check, so later animations start from it even when no camera is
            /// set.
            /// </summary>
            void SetPostion(Vector3 setPos, Vector3 setRot, Vector3 setOffset, float setScale)
            {
                nowPos = setPos;
                nowRot = setRot;
                nowOffset = setOffset;
                nowScale = setScale;
                if (targetCamera == null)
                {
                    return;
                }
                Vector2 temp = RectTransformUtility.WorldToScreenPoint(targetCamera, setPos);
                Ray targ = targetCamera.ScreenPointToRay(temp);
                transform.position = targ.GetPoint(distanceFromCamera) + setOffset;
                transform.LookAt(targ.origin + setOffset);
                transform.Rotate(setRot);
                transform.localScale = new Vector3(setScale, setScale, setScale);
            }

            /// <summary>
            /// Looks only at direct children. The first child named tankShadowCSObjName loses its
            /// TankShadow and LateUpdate trigger components, and within it the first child named
            /// shadowModelObjName gets setRenderQueue on each non-null material. Any missing piece
            /// ends the setup quietly.
            /// </summary>
            private void SetupShadow(Transform tank)
            {
                Transform shadowCS = null;
                for (int i = 0; i < tank.childCount; i++)
                {
                    Transform child = tank.GetChild(i);
                    if (child.name != tankShadowCSObjName)
                    {
                        continue;
                    }
                    shadowCS = child;
                    break;
                }
                if (shadowCS == null)
                {
                    return;
                }
                TankShadow ts = shadowCS.GetComponent<TankShadow>();
                if (ts != null)
                {
                    Destroy(ts);
                }
                UniRx.Triggers.ObservableLateUpdateTrigger lsh = shadowCS.GetComponent<UniRx.Triggers.ObservableLateUpdateTrigger>();
                if (lsh != null)
                {
                    Destroy(lsh);
                }

                Transform shadowModel = null;
                for (int i = 0; i < shadowCS.childCount; i++)
                {
                    Transform child = shadowCS.GetChild(i);
                    if (child.name != shadowModelObjName)
                    {
                        continue;
                    }
                    shadowModel = child;
                    break;
                }
                if (shadowModel == null)
                {
                    return;
                }
                MeshRenderer mr = shadowModel.GetComponent<MeshRenderer>();
                if (mr == null || mr.materials.IsNullOrEmpty())
                {
                    return;
                }
                for (int i = 0; i < mr.materials.Length; i++)
                {
                    if (mr.materials[i] == null)
                    {
                        continue;
                    }
                    mr.materials[i].renderQueue = setRenderQueue;
                }
            }

            /// <summary>
            /// Toggles the first direct child of the model named tankShadowCSObjName; does nothing
            /// if no model is loaded.
            /// </summary>
            public void SetShadowActive(bool setActive)
            {
                if (tankObj == null)
                {
                    return;
                }
                for (int i = 0; i < tankObj.transform.childCount; i++)
                {
                    Transform child = tankObj.transform.GetChild(i);
                    if (child.name != tankShadowCSObjName)
                    {
                        continue;
                    }
                    child.gameObject.SetActive(setActive);
                    break;
                }
            }

            /// <summary>
            /// Multiplies the serialized scale by the DB detail display scale for the current tank,
            /// or by 1 when no tank id is set; GetControlScale does the same with the model display
            /// scale.
            /// </summary>
            private float GetStartScale()
            {
                return startScale * (tankInfoId != 0 ? DB.Instance.TankInfo.DetailDisplayScale(tankInfoId) : 1f);
            }

            private float GetControlScale()
            {
                return controlScale * (tankInfoId != 0 ? DB.Instance.TankInfo.ModelDisplayScale(tankInfoId) : 1f);
            }

            private static int SHOT_SE_OFFSET = 2;
            /// <summary>
            /// Fires only when an enabled animator and at least one trigger exist. The index wraps
            /// before use, so with three triggers the order is 0, 1, 2, 0. The sound is looked up
            /// through the tank's effect setting at index 0 and plays only if that record exists,
            /// passing SHOT_SE_OFFSET.
            /// </summary>
            private void OnShot()
            {
                if (tankAnimator == null || !tankAnimator.enabled ||
                    shotTigger.IsNullOrEmpty())
                {
                    return;
                }
                if (shotIndex >= shotTigger.Length)
                {
                    shotIndex = 0;
                }
                tankAnimator.SetTrigger(shotTigger[shotIndex]);
                ++shotIndex;

                //射撃SE！
                uint se_uid = DB.Instance.TankInfo.effectSettings(tankInfoId, 0);
                if (DB.Instance.TankAnimationDrivenEffect.HasUIDRecord(se_uid))
                {
                    SoundManager.PlaySE(DB.Instance.TankAnimationDrivenEffect.effect_seUid(se_uid, SHOT_SE_OFFSET));
                }
            }
        }
    }
}
