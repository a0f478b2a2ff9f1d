/*
 * Drives the home screen background. A startup coroutine waits for loading, the fade, the home
 * data and the SD characters, then zooms toward a random target; after that, one-finger drags pan
 * the background and two-finger pinches zoom it. Zoom works by changing the CanvasScaler's
 * reference resolution relative to the background's size, and panning works by moving the
 * background's anchoredPosition. Update drives the zoom animation through SetPos while FixedUpdate
 * advances its timer, any touch stops the animation, and LateUpdate clamps the position once per
 * request so the view stays inside the background.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DBaccessor;
using Tiger;
using brivovio;

namespace Tiger.OutGame
{
public class HomeBGControl : MonoBehaviour
{
	/// <summary>
	/// Set in Start, and cleared in OnDestroy only while it still refers to this instance.
	/// </summary>
	public static HomeBGControl current;

	public HomeControl homeControl;
	public GameObject BG;
    /// <summary>
    /// Fraction of the screen width; a one-frame drag at least this long is not applied to the
    /// position.
    /// </summary>
    public float swipeLimitRate;
    /// <summary>
    /// This rate and zoomInMaxRate multiply the background width to give the widest and narrowest
    /// reference widths; SetPos blends from the zoom-in rate (sizeRate 0) to the zoom-out rate
    /// (sizeRate 1).
    /// </summary>
    public float zoomOutMaxRate;
    public float zoomInMaxRate;
    /// <summary>
    /// Size rates passed to SetPos at the start and end of the zoom-in animation.
    /// </summary>
    public float startZoomRate = 0.75f;
    public float endZoomRate;
    public float startAnimeTime = 1.0f;
    /// <summary>
    /// Maps linear progress to eased progress; the same eased value drives both the zoom and the
    /// position blend.
    /// </summary>
    public AnimationCurve zoomCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	[Space]
	[SerializeField]
	private RectTransform startPosTarget;
	/// <summary>
	/// Candidate zoom-in targets. Null entries are skipped, and if none are set, a random SD
	/// character is used instead.
	/// </summary>
	[SerializeField]
	private RectTransform[] zoomInTarget;

	#region Private fields

	[SerializeField]
    private MaskFadeControl maskFade;

    /// <summary>
    /// Compared with the current count so that a change in finger count re-seeds prevTouchPos or
    /// prevPinchDistance and the background does not jump.
    /// </summary>
    private int prevTouchCount;
    private Vector2 prevTouchPos;
    private float prevPinchDistance;
    private RectTransform rectTransformBG;
    private CanvasScaler canvasScalerHome;
    private RectTransform targetChara;
    /// <summary>
    /// x is width/height and y is height/width, so 1920x1080 gives about 1.778 and 0.5625.
    /// </summary>
    private Vector2 screenRatio;
    private HomeSDCharaControl sdCharaControl;

    private float startAnimeTimeCount;
    private bool startAnimeFlag;
    /// <summary>
    /// One-shot request for AdjustOffsetBG, cleared after the clamp runs.
    /// </summary>
    private bool adjustOffsetFlag;
    private bool homeLoaded;
    /// <summary>
    /// Static, so it outlives this instance; after the first Home entry, the intro (info, zoom) is
    /// skipped on later entries.
    /// </summary>
    private static bool startedHome;
    /// <summary>
    /// Non-null while StartAnime runs; during that time IsCanselTouch never blocks touches.
    /// </summary>
    private Coroutine startAnimeCoroutine;

	#endregion

    #region AnimationTraget

	/// <summary>
	/// 対象のRectTransform へズームイン 演出を行います。
	/// </summary>
    public void PlayZoomInAnimation(RectTransform target)
    {
        // A null target is ignored and any running animation continues.
        if (target == null) return;
        
        targetChara = target;
        startAnimeTimeCount = 0f;
        startAnimeFlag = true;
    }

    #endregion

    #region UnityEvent
	/// <summary>
	/// 初期化時に呼出されるメソッド
	/// </summary>
	void Start()
	{
		current = this;

        // With no BG, SetPos and UpdatePos return early.
        rectTransformBG = (BG != null)? BG.GetComponent<RectTransform>(): null;
        canvasScalerHome = gameObject.GetComponent<CanvasScaler>();
        // The screen aspect is captured once here and reused for all later zoom math.
        screenRatio.x = (float)Screen.width / (float)Screen.height;
        screenRatio.y = (float)Screen.height / (float)Screen.width;
        sdCharaControl = GetComponent<HomeSDCharaControl>();

        if (homeControl != null)
        {
            // homeLoaded is flipped by the home's load event; without a homeControl it counts as
            // loaded at once.
            homeControl.onLoaded.AddListener(() =>
            {
                homeLoaded = true;
            });
        }
        else
        {
            homeLoaded = true;
        }

        startAnimeCoroutine = StartCoroutine(StartAnime(startZoomRate, endZoomRate, startAnimeTime));
    }

    /// <summary>
    /// Sets the start zoom, then waits in a fixed order: loading, home data, fade end, SD character
    /// setup, then info bookmark and unlock effect. After that it starts the mission popup,
    /// releases the fade block, may open the mission list, and on first entry picks a zoom target.
    /// </summary>
    IEnumerator StartAnime(float startRate, float endRate, float animeTime)
    {
        SetPos(startRate);

        // playedStart is true only when the Home scene was already entered earlier; other scenes
        // always behave as a first entry.
        bool isHome = GetSceneName() == "Home";
        bool playedStart = isHome? startedHome: false;

        if (isHome)
        {
            startedHome = true;
        }

        bool maskFadeEnd = false;

        if (maskFade != null)
        {
            // Both blocks are set here; the GameControl block is released in the fade-end
            // callback.
            GameControl.SetBlockObject(this.gameObject);
            maskFade.SetBlockObject(this.gameObject);
            maskFade.SetOnStartFadeOutEndFunc(() =>
            {
                maskFadeEnd = true;
                
                // Blockキー解除
                GameControl.SetBlockObject(null);
                
                if (!playedStart)
                    ShowInfo();
            });
        }
        else
        {
            if (!playedStart)
                ShowInfo();
                
            maskFadeEnd = true;
        }

        while (GameControl.IsLoading())
        {
            yield return null;
        }

        Input.multiTouchEnabled = true;

        while (!homeLoaded)
        {
            yield return null;
        }

        while (!maskFadeEnd)
        {
            yield return null;
        }

        if (sdCharaControl != null)
        {
            sdCharaControl.Load();
            while (!sdCharaControl.setup)
            {
                yield return null;
            }
        }

        // Holds while the info bookmark is shown or an unlock effect object still exists.
        while (homeControl != null && (homeControl.infoBookmark.isActiveAndEnabled || homeControl.menuUnlockEffect != null))
        {
            yield return null;
        }

        HeaderControl.StartMissionPopup();

        if (maskFade != null)
        {
            // After the block is removed, one frame is yielded before IsFading is polled.
            maskFade.RemoveBlockPbject(this.gameObject);
            yield return null;

            while (maskFade.IsFading())
            {
                yield return null;
            }
        }

        Debug.LogWarning("ミッションリストを表示: " + PlayerStatus.current.isMissionOnce);
        // isMissionOnce is a one-shot flag, cleared right after the mission list opens.
        if (PlayerStatus.current.isMissionOnce && homeControl != null)
        {
            homeControl.OnMission();
            PlayerStatus.current.isMissionOnce = false;
        }

        if (!playedStart)
        {
            if (!ArrayExtentions.IsNullOrEmpty(zoomInTarget))
            {
                var pickTargets = zoomInTarget.FindAll((RectTransform buff) => buff != null);
                
                // The filtered result is checked again because every entry may have been null.
                if (!ArrayExtentions.IsNullOrEmpty(pickTargets))
                {
                    // The int overload of Random.Range excludes its upper bound, so any index is
                    // valid.
                    PlayZoomInAnimation(pickTargets[Random.Range(0, pickTargets.Length)]);
                }
            }
            else if (sdCharaControl != null)
            {
                PlayZoomInAnimation(sdCharaControl.GetRandomCharaRectTransform());
            }
        }

        // Clearing the handle lets IsCanselTouch start blocking touches over UI.
        startAnimeCoroutine = null;
    }

    void ShowInfo() {
    }

    /// <summary>
    /// sizeRate sets the reference resolution, and rate blends the focus point from posStart to
    /// rectBuff. For example, width 2000, zoom-in 0.5, zoom-out 1 and sizeRate 0.75 give a zoomRate
    /// of 0.875, a reference width of 1750 and, at a 0.5625 ratio, a height of about 984.
    /// </summary>
    void SetPos(float sizeRate, float rate = 0f, RectTransform rectBuff = null)
    {
        if (canvasScalerHome == null || rectTransformBG == null) return;

        float zoomRate = zoomInMaxRate + (zoomOutMaxRate - zoomInMaxRate) * sizeRate;
        Vector2 newReso = Vector2.zero;
        
        newReso.x = rectTransformBG.sizeDelta.x * zoomRate;
        newReso.y = newReso.x * screenRatio.y;

        canvasScalerHome.referenceResolution = newReso;
        
        Vector3 posStart = Vector3.zero;
        Vector3 posEnd = Vector3.zero;
        Vector3 BGCenterOffset = Vector3.zero;
        
        // Offset from the top-left origin to the background's center: half the width rightward and
        // half the height downward (negative y).
        BGCenterOffset.x += rectTransformBG.sizeDelta.x * 0.5f;
        BGCenterOffset.y -= rectTransformBG.sizeDelta.y * 0.5f;

        posStart = (startPosTarget != null)? startPosTarget.localPosition: BGCenterOffset;
        posEnd = (rectBuff != null)? rectBuff.localPosition: posStart;
        
        Vector2 newPos =  (Vector2)(posStart + (posEnd - posStart) * rate);
        
        // Subtracting half the reference area and negating moves the background so the blended
        // point sits mid-view.
        newPos.x -= canvasScalerHome.referenceResolution.x * 0.5f;
        newPos.y += canvasScalerHome.referenceResolution.y * 0.5f;
        rectTransformBG.anchoredPosition = -newPos;
        // With prevPinchDistance at zero, this adds no pinch delta and only applies the zoom
        // limits.
        UpdateZoom(0f);
        adjustOffsetFlag = true;
    }

    /// <summary>
    /// アップデート時に呼出されるメソッド
    /// </summary>
    void Update()
    {
        // During the tutorial, neither the animation nor touch input is processed.
        if (Tiger.Common.LocalSaveData.Instance.IsTutorial())
            return;

        if (startAnimeFlag)
        {
            // For example, with startAnimeTime 1 and a counter of 0.5, progress is 0.5 before
            // easing.
            float animeRate = startAnimeTimeCount / startAnimeTime;
            // Progress is clamped to 1, so the final frame still lands exactly on the end zoom and
            // target.
            if (animeRate >= 1.0f)
            {
                animeRate = 1.0f;
                startAnimeFlag = false;
            }

            animeRate = zoomCurve.Evaluate(animeRate);
            SetPos(startZoomRate + (endZoomRate - startZoomRate) * animeRate, animeRate, targetChara);
        }

        // Resetting prevTouchCount makes the next accepted touch re-seed its reference values.
        if (IsCanselTouch())
        {
            prevTouchCount = 0;
            return;
        }

        int touchCount = TBinput.GetTouchCount();

        if (touchCount > 0)
        {
            // Any touch ends the zoom animation and requests a clamp.
            startAnimeFlag = false;
            adjustOffsetFlag = true;
        }

        // Only one of these acts, depending on whether the count is 1 or 2.
        OneTouchUpdete(touchCount);
        TwoTouchUpdete(touchCount);

        prevTouchCount = touchCount;
    }

    /// <summary>
    /// アップデートの後に呼出されるメソッド
    /// </summary>
    void LateUpdate()
    {
        AdjustOffsetBG();
    }

    /// <summary>
    /// 物理演算の描画更新前に呼出されるメソッド
    /// </summary>
    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the timer advances per
        // physics tick.
        if (startAnimeFlag) { startAnimeTimeCount += Time.deltaTime; }
    }

    /// <summary>
    /// 破壊時に呼出されるメソッド
    /// </summary>
    void OnDestroy()
    {
        if (current == this) { current = null; }
    }

    #endregion

	#region Input

	/// <summary>
	/// 背景スワイプを中止するか否か
	/// </summary>
    bool IsCanselTouch()
    {
        // While the intro coroutine runs, touches are never cancelled.
        if (startAnimeCoroutine != null)
        {
            return false;
        }

        EventSystem eventSystem = EventSystem.current;
        if (eventSystem == null)
        {
            return false;
        }

        int touchCount = TBinput.GetTouchCount();

        for (int touchIndex = 0; touchIndex < touchCount; touchIndex++)
        {
            Vector2 touchPos = Vector2.zero;
            TBinput.GetTouchPosition(touchIndex, ref touchPos);

            PointerEventData pev = new PointerEventData(eventSystem);
            pev.position = touchPos;

            List<RaycastResult> hitObjlist = new List<RaycastResult>();
            eventSystem.RaycastAll(pev, hitObjlist);

            // Any raycast hit that is not an SD character cancels background input.
            foreach (RaycastResult hitObj in hitObjlist)
            {
                if (sdCharaControl != null && sdCharaControl.IsSDChara(hitObj.gameObject))
                {
                    continue;
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// ホーム背景の一本指更新
    /// </summary>
    /// <param name="touchCount">タッチ数</param>
    void OneTouchUpdete(int touchCount)
    {
        if (touchCount != 1)
        {
            return;
        }

        Vector2 touchPos = Vector2.zero;
        TBinput.GetTouchPosition(0, ref touchPos);

        // On the first frame of a one-finger touch, the delta starts at zero.
        if (touchCount != prevTouchCount)
        {
            prevTouchPos = touchPos;
        }

        UpdatePos(touchPos);
    }

    /// <summary>
    /// 位置を更新する
    /// </summary>
    /// <param name="touchPos">タッチ位置</param>
    void UpdatePos(Vector2 touchPos)
    {
        if (rectTransformBG == null || canvasScalerHome == null)
        {
            return;
        }

        Vector2 direction = touchPos - prevTouchPos;

        // For example, a limit rate of 0.1 on a 1080-wide screen ignores jumps of 108 px or more,
        // while prevTouchPos still follows the finger.
        if (direction.magnitude < swipeLimitRate * Screen.width)
        {
            Vector2 pos = rectTransformBG.anchoredPosition;

            // Screen pixels are scaled to reference units, so a 54 px drag with a 1500 reference
            // width on a 1080 screen moves 75 units.
            pos.x += canvasScalerHome.referenceResolution.x * (direction.x / Screen.width);
            pos.y += canvasScalerHome.referenceResolution.y * (direction.y / Screen.height);

            rectTransformBG.anchoredPosition = pos;
        }

        prevTouchPos = touchPos;
    }

    /// <summary>
    /// ホーム背景の二本指更新
    /// </summary>
    /// <param name="touchCount">タッチ数</param>
    void TwoTouchUpdete(int touchCount)
    {
        if (touchCount != 2)
        {
            return;
        }

        Vector2 firstTouch = Vector2.zero, secondTouch = Vector2.zero;
        TBinput.GetTouchPosition(0, ref firstTouch);
        TBinput.GetTouchPosition(1, ref secondTouch);
        
        float pinchDistance =  (firstTouch - secondTouch).magnitude;

        if (touchCount != prevTouchCount)
        {
            prevPinchDistance = pinchDistance;
        }

        UpdateZoom(pinchDistance);
    }

    /// <summary>
    /// ズームを更新する
    /// </summary>
    /// <param name="distance">タッチ間の距離</param>
    void UpdateZoom(float distance)
    {
        // Spreading the fingers shrinks the reference width, which zooms in.
        float scaleValue = distance - prevPinchDistance;
        float x = canvasScalerHome.referenceResolution.x - scaleValue;

        float xMin = rectTransformBG.sizeDelta.x * zoomOutMaxRate;
        float xMax = rectTransformBG.sizeDelta.x * zoomInMaxRate;

        // Caps x at the zoom-out width and floors it at the zoom-in width.
        x = (x > xMin)? xMin: x;
        x = (x < xMax)? xMax: x;

        float y = x * screenRatio.y;

        float yMin = rectTransformBG.sizeDelta.y * zoomOutMaxRate;
        // If the derived height exceeds the background's zoom-out height, the height is capped and
        // the width is recomputed from the aspect ratio.
        if (y > yMin)
        {
            y = yMin;
            x = y * screenRatio.x;
        }

        Vector2 pos =  rectTransformBG.anchoredPosition;

        // Shifting by half the size change keeps the view's center fixed while zooming.
        pos.x += (x - canvasScalerHome.referenceResolution.x) * 0.5f;
        pos.y -= (y - canvasScalerHome.referenceResolution.y) * 0.5f;
        
        rectTransformBG.anchoredPosition = pos;

        canvasScalerHome.referenceResolution = new Vector2(x, y);
        prevPinchDistance = distance;
    }

    /// <summary>
    /// 右下の位置を取得する。
    /// </summary>
    /// <returns>右下の位置</returns>
    Vector2 GetBottomRight()
    {
        Vector2 bottomRight = Vector2.zero;
        if (canvasScalerHome != null && rectTransformBG != null)
        {
            // The most negative x and most positive y the background may reach before its right or
            // bottom edge enters the view.
            bottomRight.x = -(rectTransformBG.rect.width - canvasScalerHome.referenceResolution.x);
            bottomRight.y = rectTransformBG.rect.height - canvasScalerHome.referenceResolution.y;
        }

        return bottomRight;
    }

    /// <summary>
    /// 背景の位置を補正する
    /// </summary>
    void AdjustOffsetBG()
    {
        if (!adjustOffsetFlag)
        {
            return;
        }
    
        Vector2 pos = rectTransformBG.anchoredPosition;
        Vector2 bottomRight = GetBottomRight();

        // The position is clamped between these limits and zero on each axis.
        pos.x = pos.x < bottomRight.x? bottomRight.x: pos.x;
        pos.y = pos.y > bottomRight.y? bottomRight.y: pos.y;

        #region 左辺と上辺が内側に入った時は戻す

        pos.x = pos.x > 0f? 0f: pos.x;
        pos.y = pos.y < 0f? 0f: pos.y;

        #endregion
        
        rectTransformBG.anchoredPosition = pos;

        adjustOffsetFlag = false;
    }

    #endregion

    /// <summary>
    /// シーン名を取得する
    /// </summary>
    /// <returns>シーン名</returns>
    private static string GetSceneName()
    {
        // Compared against "Home" to decide whether the intro was already played.
        return SceneManager.GetActiveScene().name;
    }
}
}
