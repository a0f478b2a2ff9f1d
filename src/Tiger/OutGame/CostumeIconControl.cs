/*
 * Builds a row of costume icons from costume data, loads each icon's sprite asynchronously, and
 * lets the player drag one icon with a single finger onto a drop area so RoomControl changes the
 * costume. Setup must run first. It stores the RoomControl, costume type and parent, creates the
 * drag icon on a canvas shared by every instance, and clones iconBase once per entry. Update then
 * compares touch counts frame to frame, shows a copy of the touched icon under the finger, and
 * hides the original. On release it raycasts at the copy's position to decide whether the drop
 * landed.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DBaccessor;
using AssetBundles;
using Tiger.Common;
using brivovio;

namespace Tiger.OutGame
{
    public class CostumeIconControl : MonoBehaviour
    {
        /// <summary>キャンバスのサイズ（幅）</summary>
        private const float CANVAS_W = 1280;
        /// <summary>キャンバスのサイズ（高さ）</summary>
        private const float CANVAS_H = 720;
        /// <summary>キャンバスの描画順（手前に描画）</summary>
        private const int CANVAS_SORTING_ORDER = 1;
        /// <summary>キャンバスの距離</summary>
        private const float CANVAS_DISTANCE = 0.5f;
        /// <summary>
        /// ドラッグ中アイコン制御用キャンバス
        /// </summary>
        private static Canvas dragIconCanvas;

        [SerializeField]
        private Camera mainCamera;
        [SerializeField]
        private ButtonAdapter[] defaultButton;

        private RoomControl roomControl;
        private RoomControl.CostumeType costumeType;
        /// <summary>
        /// Filled by SetupIcon. Nothing here removes entries, so calling Setup again appends to the
        /// existing icons.
        /// </summary>
        private List<CostumeIcon> iconList = new List<CostumeIcon>();
        [SerializeField]
        private CostumeIcon iconBase;
        private Transform iconParent;
        /// <summary>
        /// Clone of iconBase that follows the finger; dragRect is its RectTransform.
        /// </summary>
        private CostumeIcon dragIcon;
        /// <summary>
        /// The icon from iconList being dragged. It is hidden while its copy is shown and made
        /// visible again when the drag ends.
        /// </summary>
        private CostumeIcon dragCostumeIconBuff;
        private RectTransform dragRect;
        /// <summary>
        /// Touch count from the previous frame, used to detect the press (0 to 1) and the release
        /// (1 to 0).
        /// </summary>
        private int prevTouchCount;
        private Vector2 dragPos;

        /// <summary>
        /// True from the frame an icon is picked up until the touch ends or leaves the screen area.
        /// </summary>
        public bool drag { get; protected set; }
        /// <summary>
        /// Drop target checked on release. When it is null, any UI hit under the release point
        /// counts as a drop.
        /// </summary>
        public RectTransform dropRect { get; set; }

        void Start()
        {
            // iconBase is only a template for Instantiate, so it is hidden; SetupIcon activates
            // each clone.
            this.iconBase.gameObject.SetActive(false);
            this.SetupDefaultButton();
        }
        public void Setup(RoomControl setRoomControl, RoomControl.CostumeType setCostumeType, Transform setIconParent, List<CharacterList.CostumeData> setList, params uint[] removeId)
        {
            this.roomControl = setRoomControl;
            this.costumeType = setCostumeType;
            this.iconParent = setIconParent;
            // Runs before the empty-list check, so the drag icon exists even when there are no
            // icons to show.
            this.SetupDragIcon();

            if (setList.IsNullOrEmpty()) { return; }
            for (int i = 0; i < setList.Count; i++)
            {
                // Entries whose id appears in removeId are skipped; with no removeId, every entry
                // gets an icon.
                if (!removeId.IsNullOrEmpty() && removeId.Exists(id => id == setList[i].id)) { continue; }
                this.SetupIcon(setList[i]);
            }
        }
        public void NewFlagOff()
        {
            if (this.iconList.IsNullOrEmpty()) { return; }
            for (int i = 0; i < this.iconList.Count; i++)
            {
                if (this.iconList[i] == null) { continue; }
                this.iconList[i].newFlag = false;
            }
        }
        public void SetupIcon(CharacterList.CostumeData setData)
        {
            if (setData == null) { return; }
            // アイコンセットアップ
            var costumeIconBuff = Instantiate(this.iconBase, this.iconParent);
            costumeIconBuff.id = setData.id;
            costumeIconBuff.newFlag = setData.newFlag;
            if (!costumeIconBuff.icon.IsNullOrEmpty())
            {
                // Body costumes read the icon resource from the body table; every other costume
                // type reads it from the hair table.
                var iconResId = (this.costumeType == RoomControl.CostumeType.Body) ? DBaccessor.DB.Instance.CostumeBody.iconResource(setData.id) : DBaccessor.DB.Instance.CostumeHair.iconResource(setData.id);
                // The load runs as a coroutine tied to this component with AddTo, so it stops if
                // the component is destroyed first. The icon is shown at once and gets its sprite
                // when the load completes.
                Observable.FromCoroutine((CancellationToken _) => this.LoadSetIcon(iconResId, costumeIconBuff.icon)).Subscribe().AddTo(this);
            }
            costumeIconBuff.gameObject.SetActive(true);
            this.iconList.Add(costumeIconBuff);
        }
        public void SetSelect(uint targetId)
        {
            if (this.iconList.IsNullOrEmpty()) { return; }
            for (int i = 0; i < this.iconList.Count; i++)
            {
                if (this.iconList[i] == null) { return; }
                // Sets select on each icon, true only where the id matches, and clears the new
                // mark on the matching icon.
                if (this.iconList[i].select = (this.iconList[i].id == targetId))
                {
                    this.iconList[i].newFlag = false;
                }
            }
        }
        /// <summary>
        /// アイコンの親の差し替え
        /// </summary>
        public void SetIconParent(Transform setParent, float dragIconRoll)
        {
            if (this.iconList.IsNullOrEmpty()) { return; }
            for (int i = 0; i < this.iconList.Count; i++)
            {
                if (this.iconList[i] == null) { return; }
                // SetParent keeps the world position by default; local rotation is then reset to
                // zero so the icons line up with the new parent.
                this.iconList[i].transform.SetParent(setParent);
                this.iconList[i].transform.localRotation = Quaternion.Euler(0, 0, 0);
            }
            // The drag icon stays on the shared canvas and only gets the given roll around z.
            if (this.dragRect != null) { this.dragRect.localRotation = Quaternion.Euler(0, 0, dragIconRoll); }
        }
        private void OnDisable()
        {
            // The drag icon lives on the shared canvas rather than under this object, so disabling
            // this component would not hide it otherwise.
            if (this.dragIcon != null) { this.dragIcon.gameObject.SetActive(false); }
        }
        private void SetupDefaultButton()
        {
            if (this.defaultButton.IsNullOrEmpty()) { return; }
            for (int i = 0; i < this.defaultButton.Length; i++)
            {
                if (this.defaultButton[i] == null) { continue; }
                this.defaultButton[i].onClick.AddListener(this.OnDefaultButton);
            }
        }
        public void SetOnDefaultButton(bool interactable)
        {
            if (this.defaultButton.IsNullOrEmpty()) { return; }
            for (int i = 0; i < this.defaultButton.Length; i++)
            {
                if (this.defaultButton[i] == null) { continue; }
                this.defaultButton[i].interactable = interactable;
            }
        }
        private void OnDefaultButton()
        {
            if (this.roomControl == null) { return; }
            this.roomControl.SetDefault(this.costumeType);
        }
        /// <summary>
        /// ドラッグアイコンのセットアップ
        /// </summary>
        private void SetupDragIcon()
        {
            // Only the first call creates the drag icon; later Setup calls reuse it.
            if (this.dragIcon != null) { return; }
            this.SetupCanvas();

            this.dragIcon = Instantiate(this.iconBase, dragIconCanvas.transform);
            this.dragRect = this.dragIcon.gameObject.GetComponent<RectTransform>();
            // Bottom-left anchors with a centred pivot. Update sets position directly, so the icon
            // is centred on the touch point.
            this.dragRect.anchorMax = new Vector2(0, 0);
            this.dragRect.anchorMin = new Vector2(0, 0);
            this.dragRect.pivot = new Vector2(0.5f, 0.5f);
            this.dragRect.gameObject.SetActive(false);
        }
        private void SetupCanvas()
        {
            if (dragIconCanvas != null) { return; }
            GameObject go = new GameObject("TutorialUICanvas");
            CostumeIconControl.dragIconCanvas = go.AddComponent<Canvas>();
            // In overlay mode, world position equals screen pixels. That lets Update place the
            // icon from raw touch coordinates and lets IsChangeCostume raycast at that position.
            // Sorting order 1 draws it over overlay canvases left at order 0.
            CostumeIconControl.dragIconCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
            CostumeIconControl.dragIconCanvas.sortingOrder = CANVAS_SORTING_ORDER;
            go.AddComponent<GraphicRaycaster>();
            CanvasScaler cs = go.AddComponent<CanvasScaler>();
            // Lays out UI as if the screen were 1280x720, scaling by width or height as the
            // scaler's match mode decides.
            cs.referenceResolution = new Vector2(CANVAS_W, CANVAS_H);
            cs.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            cs.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        }

        void Update()
        {
            // There is nothing to drag until Setup has created icons and the drag icon.
            if (this.iconList.IsNullOrEmpty() || this.dragIcon == null || this.dragRect == null) { return; }
            var touchCount = brivovio.TBinput.GetTouchCount();
            var touchPos = new Vector2();
            brivovio.TBinput.GetTouchPosition(0, ref touchPos);
            // A drag continues only with exactly one finger inside the screen margin. A second
            // finger, or a touch in the edge zone, ends it.
            if (touchCount == 1 && !this.IsScreenOut(touchPos))
            {
                if (this.prevTouchCount == 0)
                {
                    // On the press frame the icon is found from the EventSystem's selected object,
                    // so the touch must select something at or inside an icon.
                    this.dragCostumeIconBuff = this.CheckGetIcon(EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null);
                    // Returning here skips storing prevTouchCount, so it stays 0. Each later frame
                    // of the same touch then tries again to pick an icon.
                    if (this.dragCostumeIconBuff == null) { return; }
                    this.SetDragIcon(this.dragCostumeIconBuff);
                    this.dragRect.gameObject.SetActive(true);
                    this.dragCostumeIconBuff.display = false;
                    this.drag = true;
                }
                // Runs on every frame of the drag, including the first.
                this.dragRect.position = new Vector3(touchPos.x, touchPos.y, 0);
            }
            else if (this.drag)
            {
                this.dragRect.gameObject.SetActive(false);
                // Only lifting the single finger can change the costume. Ending through a second
                // finger or the edge margin just cancels, because touchCount is then not 0.
                if (touchCount == 0 && this.prevTouchCount == 1 && this.IsChangeCostume(this.dragRect.position))
                {
                    this.ChangeCostume();
                }
                // Restores the original icon in every ending case.
                if (this.dragCostumeIconBuff != null) { this.dragCostumeIconBuff.display = true; }
                this.drag = false;
            }
            this.prevTouchCount = touchCount; // タッチした指の本数を記憶
        }
        private void SetDragIcon(CostumeIcon setIcon)
        {
            if (this.dragIcon == null || setIcon == null) { return; }
            // Copies the marks and the first non-null sprite of the source onto every image of the
            // drag icon.
            this.dragIcon.newFlag = setIcon.newFlag;
            this.dragIcon.select = setIcon.select;
            Sprite targetSprite = null;
            if (setIcon.icon.IsNullOrEmpty()) { return; }
            for (int i = 0; i < setIcon.icon.Length; i++)
            {
                if (setIcon.icon[i] == null) { continue; }
                targetSprite = setIcon.icon[i].sprite;
                break;
            }
            // When the source has no sprite, the drag icon keeps the sprite it already had.
            if (targetSprite == null || this.dragIcon.icon.IsNullOrEmpty()) { return; }
            for (int i = 0; i < setIcon.icon.Length; i++)
            {
                if (this.dragIcon.icon[i] == null) { continue; }
                this.dragIcon.icon[i].sprite = targetSprite;
            }
        }
        private CostumeIcon CheckGetIcon(GameObject selectedObject)
        {
            if (selectedObject == null || this.iconList.IsNullOrEmpty()) { return null; }
            for (int i = 0; i < this.iconList.Count; i++)
            {
                // IsChildOf is also true when the selected object is the icon itself; the first
                // matching icon wins.
                if (this.IsTargetObj(this.iconList[i].gameObject, selectedObject))
                {
                    return this.iconList[i];
                }
            }
            return null;
        }
        private bool IsTargetObj(GameObject target, GameObject checkObj)
        {
            return target != null && checkObj.transform.IsChildOf(target.transform);
        }
        private bool IsScreenOut(Vector2 pos)
        {
            // Without a drag icon, no position is treated as outside.
            if (this.dragRect == null) { return false; }
            Vector2 outRate;
            // The margin is 2% of each screen dimension. On a 1280x720 screen, x below 25.6 or
            // above 1254.4, or y below 14.4 or above 705.6, counts as outside.
            outRate.x = Screen.width * 0.02f;
            outRate.y = Screen.height * 0.02f;
            return ((pos.x < outRate.x) || (pos.x > Screen.width - outRate.x) || (pos.y < outRate.y) || (pos.y > Screen.height - outRate.y));
        }
        private void ChangeCostume()
        {
            if (this.roomControl == null || this.dragCostumeIconBuff == null) { return; }
            // Passes the dragged icon's id and its new mark to RoomControl.
            this.roomControl.ChangeCostume(this.costumeType, this.dragCostumeIconBuff.id, this.dragCostumeIconBuff.newFlag);
        }
        private bool IsChangeCostume(Vector2 pos)
        {
            if (EventSystem.current == null) { return false; }
            // Raycasts through every raycaster at the release point, which is the drag icon's
            // screen position.
            var pointer = new PointerEventData(EventSystem.current);
            pointer.position = pos; //タッチ座標
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointer, results); //Canvas内のRaycastを発射
            var fitFlag = false;
            for (int i = 0; i < results.Count; i++)
            {
                // A hit counts when it is dropRect's object, and the first match ends the search.
                if (this.dropRect != null && this.dropRect.gameObject != results[i].gameObject) { continue; }
                fitFlag = true;
                break;
            }
            return fitFlag;
        }
        private System.Collections.IEnumerator LoadSetIcon(uint resId, Image[] icon)
        {
            // Resource id 0 loads nothing and leaves the icon images as they are.
            if (resId == 0) { yield break; }
            LoadAssetOperation asyncOperation = AssetBundleManager.LoadAssetAsync(resId, typeof(Sprite));
            if (asyncOperation != null)
            {
                // Waits frame by frame until the asset bundle load reports done.
                yield return new WaitUntil(asyncOperation.IsDone);
                Sprite sprite = asyncOperation.GetAsset<Sprite>();
                if (sprite == null)
                {
                    var path = DB.Instance.ResourceFiles.fileName(resId);
                }
                else
                {
                    // The loaded sprite goes onto every non-null image of the icon.
                    this.SetIconSprite(sprite, icon);
                }
            }
            else
            {
                var name = DB.Instance.ResourceFiles.assetBundleName(resId);
            }
        }
        private void SetIconSprite(Sprite sprite, Image[] targetIcon)
        {
            if (targetIcon.IsNullOrEmpty()) { return; }
            for (int i = 0; i < targetIcon.Length; i++)
            {
                if (targetIcon[i] == null) { continue; }
                targetIcon[i].sprite = sprite;
            }
        }
    }
}
