/*
 * Runs the multiplayer event menu. Start waits for loading, loads player data, and stops if the
 * deck list is empty. Otherwise it wires the search dialog and room window, starts two one-second
 * UniRx timers, and builds event banners once the stage-list request returns. Pushing a banner
 * scrolls the banner column to it. Pushing a stage opens a room-select dialog. From there the
 * player can create a room (paid in stamina or an item), random-match, join by a typed room
 * number, or browse a filtered room list. Server calls run as coroutines held in apiCoroutine,
 * which also guards against overlapping requests, and each success configures MultiRoomSettings
 * and loads the MultiMatching scene.
 */
using Caltenex.WebNetwork;
using Tiger.Photon;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame {
    /// <summary>
    /// The static event and room lists are only read in this class and never assigned here, so the
    /// banner and room-list builders do nothing until other code has filled them.
    /// </summary>
    public class MultiMainControl : MonoBehaviour {
        /// <summary>
        /// These signatures match the handlers OnPushBanner, OnPushStage and OnPushRoom that are
        /// handed to the banners.
        /// </summary>
        public delegate void PushEvent(uint pushEventId);
        public delegate void PushStage(uint pushEventId, uint pushStageId);
        public delegate void PushRoom(NwoRoom pushRoom);

        #region class
        /// <summary>
        /// One room-window tab. The toggle picks which room list filters the room banners, and
        /// newObj is the marker shown when that tab's static list is non-empty.
        /// </summary>
        [System.Serializable]
        private class TabSetting {
            public Toggle toggle = null;
            public GameObject newObj = null;
        }
        #endregion // class

        /// <summary>
        /// Read by SetupEventBanner to build one banner per non-null event, and by GetStageData to
        /// resolve the chosen stage before room creation.
        /// </summary>
        public static List<NwoMultievent> eventList = null;

        /// <summary>
        /// Keyed by event id. SetupRoomList skips key 0 and builds one event banner plus its room
        /// banners for every other key.
        /// </summary>
        public static Dictionary<uint, NwoMultieventsearch> roomList = null;
        /// <summary>
        /// The all list only drives its tab's new marker. The friend and club lists also filter
        /// which room banners show, matched by room_name.
        /// </summary>
        public static List<NwoRoom> allRoomList = null;
        public static List<NwoRoom> friendRoomList = null;
        public static List<NwoRoom> clubRoomList = null;

        [SerializeField]
        private DialogControl errorDialog = null;

        [Space]
        [SerializeField]
        private MultiMainTeam team = null;

        [Space]
        [SerializeField]
        private MultiMainBanner bannerBase = null;
        [SerializeField]
        private Transform bannerStage = null;
        [SerializeField]
        private RectTransform resetRect = null;

        [Space]
        [SerializeField]
        private DialogControl roomSelectDialog = null;
        [SerializeField]
        private ButtonAdapter roomCreateButton = null;
        [SerializeField]
        private ButtonAdapter roomMatchingButton = null;
        [SerializeField]
        private Image roomCreateCostIcon = null;
        [SerializeField]
        private Text roomCreateCostText = null;
        [SerializeField]
        private Image roomMatchingCostIcon = null;
        /// <summary>
        /// The live clones of bannerBase, rebuilt by SetupEventBanner and searched by eventId in
        /// OnPushBanner.
        /// </summary>
        private List<MultiMainBanner> eventBannerList = new List<MultiMainBanner>();
        /// <summary>
        /// Scroll-animation state. OnPushBanner sets movePlay and the start and target positions,
        /// and UpdateEventBannerMove clears movePlay once moveTimeCount passes moveTime.
        /// </summary>
        private bool movePlay = false;
        private float moveBasePos = 0f;
        private float moveTargetPos = 0f;
        [SerializeField]
        private float moveTime = 0.250f;
        private float moveTimeCount = 0f;
        private RectTransform moveRect = null;

        [Space]
        [SerializeField]
        private ButtonAdapter roomIdButton = null;
        [SerializeField]
        private DialogControl roomIdDialog = null;
        [SerializeField]
        private DialogControl searchFailedDialog = null;
        [SerializeField]
        private ButtonAdapter[] numberButton = null;
        [SerializeField]
        private ButtonAdapter backSpaseButton = null;
        [SerializeField]
        private ButtonAdapter clearButton = null;
        [SerializeField]
        private InputField idNumberText = null;
        [SerializeField]
        private Text searchFailedText = null;
        /// <summary>
        /// Largest room number accepted by the keypad, loaded from CommonKeyValue in
        /// SetupSearchDialog.
        /// </summary>
        private int searchNumberMax = 0;
        /// <summary>
        /// The typed room number. -1 means nothing entered; 0 or more is a value ready to search.
        /// </summary>
        private int searchNumber = -1;

        [Space]
        [SerializeField]
        private ButtonAdapter roomWindowButton = null;
        [SerializeField]
        private ButtonAdapter roomWindowUpdateButton = null;
        [SerializeField]
        private DialogControl roomWindow = null;
        [SerializeField]
        private TabSetting allTab = null;
        [SerializeField]
        private TabSetting friendTab = null;
        [SerializeField]
        private TabSetting clubTab = null;
        [SerializeField]
        private ButtonAdapter allEventBannerButton = null;
        [SerializeField]
        private MultiMainBanner roomEventBannerBase = null;
        [SerializeField]
        private Transform roomEventBannerStage = null;
        [SerializeField]
        private MultiMainStageBanner roomBannerBase = null;
        [SerializeField]
        private Transform roomBannerStage = null;
        [SerializeField]
        private GameObject roomNonListTextObj = null;
        /// <summary>
        /// Event filter for the room window. 0 means no filter, so every event's banners and rooms
        /// show.
        /// </summary>
        private uint selectEventId = 0u;
        private List<MultiMainBanner> roomEventBannerList = new List<MultiMainBanner>();
        private List<MultiMainStageBanner> roomBannerList = new List<MultiMainStageBanner>();

        [Space]
        [SerializeField]
        private DialogControl itemShortageDialog = null;
        [SerializeField]
        private Text itemShortageTitle = null;
        [SerializeField]
        private Text itemShortageText = null;
        [SerializeField]
        private ItemIconControl itemShortageIcon = null;

        [Space]
        [SerializeField]
        private DialogControl itemConfirmDialog = null;
        [SerializeField]
        private Text itemConfirmTitle = null;
        [SerializeField]
        private Text itemConfirmTopText = null;
        [SerializeField]
        private Text itemConfirmNumberText = null;
        [SerializeField]
        private Text itemConfirmBottomText = null;
        [SerializeField]
        private ItemIconControl itemConfirmIcon = null;
        [SerializeField]
        private ButtonAdapter itemConfirmButton = null;

        /// <summary>
        /// The event and stage picked in OnPushStage, kept for the create, matching and search
        /// requests that follow from the dialogs.
        /// </summary>
        private uint eventIdBuff = 0u;
        private uint stageIdBuff = 0u;
        /// <summary>
        /// Non-null while a request coroutine runs. Each Api coroutine sets it back to null at its
        /// end, and handlers that check it refuse to start another request meanwhile.
        /// </summary>
        private Coroutine apiCoroutine = null;

        //==============================================================
        // MonoBehaviour method.
        //==============================================================
        private IEnumerator Start() {
            // Init runs before the loading wait; Setup runs only after player data is loaded and a
            // deck exists.
            if (team != null) {
                team.Init();
            }

            // Button listeners and the template hiding are set up before the loading wait, so they
            // are in place even when Start ends early on an empty deck list.
            InitEventBanner();
            InitItemDialog();

            while (GameControl.IsLoading()) {
                yield return null;
            }

            // Player data must be loaded before the deck list check below reads it.
            yield return StartCoroutine(PlayerStatus.current.LoadData());

            // The search dialog, room window, timers and banner request below are never set up on
            // this path.
            if (PlayerStatus.current.deckList.IsNullOrEmpty()) {
                //decklistが空の場合はイベント画面を進む前に早期リターンする
                yield break;
            }
            HeaderControl.StartMissionPopup();
            HeaderControl.SetTitle(12632u);
            HeaderControl.ClearState();
            // The tutorial is started as its own coroutine and is not awaited, so setup continues
            // at once.
            StartCoroutine(FeatureTutorialControl.PlayTutorial(200u, gameObject, null));

            if (team != null) {
                team.Setup();
            }

            SetupSearchDialog();
            InitRoomWindow();

            // AddTo(this) ties each subscription to this component's lifetime, so the one-second
            // timers stop when it is destroyed.
            Observable.Interval(System.TimeSpan.FromSeconds(1)).Subscribe(_ => {
                UpdateEventBannerTime();
            }).AddTo(this);

            // Culls off-screen room banners once per second rather than every frame.
            Observable.Interval(System.TimeSpan.FromSeconds(1)).Subscribe(_ => {
                UpdateRoomWindow();
            }).AddTo(this);

            // The response argument is ignored; SetupEventBanner reads the static eventList
            // instead.
            StartCoroutine(ApiControl.MultiEventStagelist((response) => {
                SetupEventBanner();
            }));
        }

        /// <summary>
        /// Only the banner scroll needs per-frame work; everything else is event- or timer-driven.
        /// </summary>
        private void Update() {
            UpdateEventBannerMove();
        }

        //==============================================================
        // EventBanner.
        //==============================================================
        private void InitEventBanner() {
            // bannerBase is a hidden template; only its clones are activated.
            if (bannerBase != null) {
                bannerBase.gameObject.SetActive(false);
            }

            if (roomCreateButton != null) {
                roomCreateButton.onClick.AddListener(OnRoomCreateButton);
            }
            if (roomMatchingButton != null) {
                roomMatchingButton.onClick.AddListener(OnRoomMatchingButton);
            }

            // The scroll moves bannerStage's RectTransform; when it is null, OnPushBanner and
            // UpdateEventBannerMove do nothing.
            moveRect = (bannerStage != null) ? bannerStage.GetComponent<RectTransform>() : null;
        }

        private void SetupEventBanner() {
            // Returns before touching existing banners when there are no events, so old banners
            // stay as they were.
            if (bannerBase == null || bannerStage == null || eventList.IsNullOrEmpty()) {
                return;
            }

            if (eventBannerList == null) {
                eventBannerList = new List<MultiMainBanner>();
            }

            // Previous entries are passed to Destroy and the list is cleared, so a rebuild starts
            // from an empty list.
            if (eventBannerList.Count > 0) {
                for (int index = 0; index < eventBannerList.Count; index++) {
                    if (eventBannerList[index] == null) {
                        continue;
                    }
                    Destroy(eventBannerList[index]);
                }
                eventBannerList.Clear();
            }

            // Null events are skipped, so banner positions can differ from event indexes. With
            // events [A, null, B], B becomes banner 1.
            for (int eventIndex = 0; eventIndex < eventList.Count; eventIndex++) {
                if (eventList[eventIndex] == null) {
                    continue;
                }
                MultiMainBanner banner = Instantiate(bannerBase, bannerStage);
                banner.SetEvent(eventList[eventIndex], OnPushBanner, OnPushStage);
                banner.gameObject.SetActive(true);
                if (eventBannerList != null) {
                    eventBannerList.Add(banner);
                }
            }

            // Only the first built banner gets SetBG.
            if (!eventBannerList.IsNullOrEmpty() && eventBannerList[0] != null) {
                eventBannerList[0].SetBG();
            }

            // Stretches resetRect to its parent's full size; its height is later the viewport
            // height used to clamp the scroll.
            if (resetRect != null) {
                resetRect.anchorMin = Vector2.zero;
                resetRect.anchorMax = Vector2.one;
            }
        }

        /// <summary>
        /// Called each second. All banners get one shared server time so their countdowns agree.
        /// </summary>
        private void UpdateEventBannerTime() {
            if (eventBannerList.IsNullOrEmpty()) {
                return;
            }

            System.DateTime nowTime = Utility.NowServerDateTime();
            for (int index = 0; index < eventBannerList.Count; index++) {
                if (eventBannerList[index] == null) {
                    continue;
                }
                eventBannerList[index].TimeUpdata(nowTime);
            }
        }

        /// <summary>
        /// Linear interpolation per frame. With moveTime 0.25, base 0 and target 400, after 0.125 s
        /// scale is 0.5 and y is 200.
        /// </summary>
        private void UpdateEventBannerMove() {
            if (moveRect == null || !movePlay) {
                return;
            }

            float scale = (moveTimeCount < moveTime) ? (moveTimeCount / moveTime) : 1f;
            Vector3 setPos = moveRect.anchoredPosition;
            setPos.y = moveBasePos + ((moveTargetPos - moveBasePos) * scale);
            moveRect.anchoredPosition = setPos;
            moveTimeCount += Time.deltaTime;

            // Once the elapsed time passes moveTime, y is set exactly to the target and the
            // animation stops, so rounding from deltaTime does not leave it short.
            if (moveTimeCount > moveTime) {
                setPos.y = moveTargetPos;
                moveRect.anchoredPosition = setPos;
                movePlay = false;
            }

            if (resetRect == null) {
                return;
            }

            // Upper bound of the scroll: content height minus viewport height. With 1000 and 600,
            // a target of 700 is held at 400 so the list does not scroll past its end.
            float maxPos = moveRect.rect.height - resetRect.rect.height;
            if (moveRect.anchoredPosition.y > maxPos) {
                setPos.y = maxPos;
                moveRect.anchoredPosition = setPos;
            }
        }

        /// <summary>
        /// Scrolls the banner column so the pushed event's banner comes to the top of the stage.
        /// </summary>
        private void OnPushBanner(uint pushEventId) {
            if (moveRect == null || eventBannerList.IsNullOrEmpty()) {
                return;
            }

            MultiMainBanner banner = eventBannerList.Find((MultiMainBanner a) => { return a != null && a.eventId == pushEventId; });
            RectTransform bannerRect = (banner != null) ? banner.GetComponent<RectTransform>() : null;
            if (bannerRect == null) {
                return;
            }

            movePlay = true;
            moveTimeCount = 0f;
            moveBasePos = moveRect.anchoredPosition.y;
            // The banner's y is negated so moving the stage by it brings the banner to the stage
            // origin; a banner at y -300 gives a target of 300.
            moveTargetPos = -bannerRect.anchoredPosition.y;
        }

        private void OnPushStage(uint setEventId, uint setStageId) {
            // Ignores zero ids, a blocked screen, or a request already in flight.
            if ((setEventId == 0u) || (setStageId == 0u) || GameControl.IsBlocked() || (apiCoroutine != null)) {
                return;
            }

            // The ids are stored before the team check, so they update even when the check fails
            // and the dialog stays closed.
            eventIdBuff = setEventId;
            stageIdBuff = setStageId;

            if (!IsExistTeam()) {
                return;
            }

            // costType 0 is the stamina cost, shown with this fixed icon id; any other type shows
            // the cost item's mini icon.
            uint costiconId = 139911u;
            if (DBaccessor.DB.Instance.StageInfo.costType(stageIdBuff) != 0) {
                uint costitemId = DBaccessor.DB.Instance.StageInfo.costItem(stageIdBuff);
                costiconId = DBaccessor.DB.Instance.ItemInfo.mini_icon(costitemId);
            }

            if (roomCreateCostIcon != null) {
                ImageCache.SubscribeToImage(roomCreateCostIcon, costiconId);
            }
            if (roomMatchingCostIcon != null) {
                ImageCache.SubscribeToImage(roomMatchingCostIcon, costiconId);
            }
            // costStamina is shown for both cost types; in the item case the same number is the
            // item count OnRoomCreateButton requires.
            if (roomCreateCostText != null) {
                uint costStaminaValue = DBaccessor.DB.Instance.StageInfo.costStamina(stageIdBuff);
                roomCreateCostText.text = costStaminaValue.ToString();
            }
            ShowDiaLog(roomSelectDialog);
        }

        /// <summary>
        /// Creates a room for the buffered stage. Stamina stages start the request at once; item
        /// stages first check the item count and then go through a confirm dialog.
        /// </summary>
        private void OnRoomCreateButton() {
            if (GameControl.IsBlocked()) {
                return;
            }

            int stageNeedStamina = DBaccessor.DB.Instance.StageInfo.costStamina(stageIdBuff);
            if (DBaccessor.DB.Instance.StageInfo.costType(stageIdBuff) == 0) {
                // Not enough stamina hands off to the header's stamina flow, and the room-select
                // dialog stays open.
                if (PlayerStatus.current.stamina.staminaNow < stageNeedStamina) {
                    HeaderControl.OnStamina();
                    return;
                }

                apiCoroutine = StartCoroutine(ApiCreateRoom(team.deckIndex, team.teamIndex, eventIdBuff, stageIdBuff));
                CloseDiaLog(roomSelectDialog);
            } else {
                // For item stages, costStamina is the number of items needed. With a need of 3 and
                // 2 held, the shortage dialog opens.
                Item findItem = PlayerStatus.current.FindItem(DBaccessor.DB.Instance.StageInfo.costItem(stageIdBuff));
                if ((findItem == null) || (findItem.count < stageNeedStamina)) {
                    if (itemShortageTitle != null) {
                        itemShortageTitle.text = Message.MessageManager.Instance.GetMessage(16938u);
                    }
                    if (itemShortageText != null) {
                        // A missing item gives an empty name in the shortage message.
                        itemShortageText.text = Message.MessageManager.Instance.GetMessage(15620u, (findItem != null) ? findItem.name : string.Empty);
                    }
                    if (itemShortageIcon != null) {
                        itemShortageIcon.item = findItem;
                    }
                    ShowDiaLog(itemShortageDialog);
                    return;
                }

                if (itemConfirmTitle != null) {
                    itemConfirmTitle.text = Message.MessageManager.Instance.GetMessage(16938u);
                }
                if (itemConfirmTopText != null) {
                    itemConfirmTopText.text = Message.MessageManager.Instance.GetMessage(15621u, findItem.name, stageNeedStamina);
                }
                if (itemConfirmNumberText != null) {
                    itemConfirmNumberText.text = Message.MessageManager.Instance.GetMessage(15622u, findItem.name);
                }
                if (itemConfirmIcon != null) {
                    itemConfirmIcon.item = findItem;
                }
                if (itemConfirmBottomText != null) {
                    itemConfirmBottomText.text = Message.MessageManager.Instance.GetMessage(15623u, findItem.name, stageNeedStamina);
                }
                // Creation waits for OnConfirmItem, bound to itemConfirmButton in InitItemDialog.
                ShowDiaLog(itemConfirmDialog);
            }
        }

        private void OnRoomMatchingButton() {
            if (GameControl.IsBlocked()) {
                return;
            }

            // Random matching uses the stage buffered in OnPushStage; the deck and team actually
            // sent are read from currentMultiTeam inside the coroutine.
            apiCoroutine = StartCoroutine(ApiMatchingRoom(team.deckIndex, team.teamIndex, eventIdBuff, stageIdBuff));
            CloseDiaLog(roomSelectDialog);
        }

        private void SetupSearchDialog() {
            if (roomIdButton != null) {
                // The team check here also stores currentMultiTeam, which the search coroutine
                // reads later.
                roomIdButton.onClick.AddListener(() => {
                    if (!IsExistTeam() || (apiCoroutine != null) || GameControl.IsBlocked()) {
                        return;
                    }
                    ShowDiaLog(roomIdDialog);
                });
            }
            if (roomIdDialog != null) {
                roomIdDialog.onClose.AddListener(OnCloseRoomIdDialog);
            }
            if (searchFailedDialog != null) {
                searchFailedDialog.onClose.AddListener(OnCloseSearchFailedDialog);
            }
            if (!numberButton.IsNullOrEmpty()) {
                for (int index = 0; index < numberButton.Length; index++) {
                    if (numberButton[index] == null) {
                        continue;
                    }
                    // Each closure gets its own copy of the index; button i on the keypad enters
                    // digit i.
                    int setNum = index;
                    numberButton[index].onClick.AddListener(() => {
                        PushNumberButton(setNum);
                    });
                }
            }
            if (backSpaseButton != null) {
                backSpaseButton.onClick.AddListener(PushBackSpaseButton);
            }
            if (clearButton != null) {
                clearButton.onClick.AddListener(PushClearButton);
            }
            // Starts with an empty number (-1) and a blank field.
            PushClearButton();
            searchNumberMax = DBaccessor.DB.Instance.CommonKeyValue.value_int(14010u);
        }

        /// <summary>
        /// Only positive numbers are displayed. A lone 0 leaves the field blank even though it
        /// counts as an entered value.
        /// </summary>
        private void UpdatetSearchDialog() {
            if (idNumberText != null) {
                idNumberText.text = (searchNumber > 0) ? searchNumber.ToString() : null;
            }
        }

        /// <summary>
        /// Only a Yes close searches. The failure text is filled before the search so
        /// searchFailedDialog can show the number tried.
        /// </summary>
        private void OnCloseRoomIdDialog(DialogControl dialog) {
            if ((dialog == null) || (dialog.result != DialogControl.DialogResult.Yes)) {
                return;
            }

            if (searchFailedText != null) {
                searchFailedText.text = GetMessage(11689u) + searchNumber.ToString();
            }

            PlaySearchRoom();
        }

        /// <summary>
        /// Yes on the failure dialog retries the same number.
        /// </summary>
        private void OnCloseSearchFailedDialog(DialogControl dialog) {
            if ((dialog == null) || (dialog.result != DialogControl.DialogResult.Yes)) {
                return;
            }
            PlaySearchRoom();
        }

        /// <summary>
        /// Refuses while another request runs, and shows an error when no digit has been entered
        /// (-1).
        /// </summary>
        private void PlaySearchRoom() {
            if (apiCoroutine != null) {
                return;
            }

            if (searchNumber < 0) {
                ShowDiaLog(errorDialog, GetMessage(11690u), GetMessage(17996u));
                return;
            }

            // The number is sent as the room name for a join.
            apiCoroutine = StartCoroutine(ApiSearchRoom(team.deckIndex, team.teamIndex, searchNumber.ToString(), eventIdBuff, stageIdBuff));
        }

        /// <summary>
        /// Appends a digit. From 12, pressing 3 gives 123. With a max of 999, pressing 4 after 123
        /// would give 1234, so the press is ignored.
        /// </summary>
        private void PushNumberButton(int setNum) {
            if (searchNumber < 0) {
                searchNumber = 0;
            }

            int buffer = (searchNumber * 10) + setNum;
            if (buffer > searchNumberMax) {
                return;
            }
            searchNumber = buffer;

            UpdatetSearchDialog();
        }

        /// <summary>
        /// Drops the last digit. 123 becomes 12, and any single digit (or -1) becomes -1, meaning
        /// empty.
        /// </summary>
        private void PushBackSpaseButton() {
            if (searchNumber < 10) {
                searchNumber = -1;
            } else {
                searchNumber = searchNumber / 10;
            }

            UpdatetSearchDialog();
        }

        private void PushClearButton() {
            searchNumber = -1;
            UpdatetSearchDialog();
        }

        /// <summary>
        /// Templates are hidden and the empty-list text shows until rooms are built. Passing true
        /// to SetTabNew here is what binds each tab toggle's listener, once.
        /// </summary>
        private void InitRoomWindow() {
            if (roomWindowButton != null) {
                roomWindowButton.onClick.AddListener(OnRoomWindowButton);
            }
            if (roomWindowUpdateButton != null) {
                roomWindowUpdateButton.onClick.AddListener(OnUpdateRoomWindowButton);
            }
            if (allEventBannerButton != null) {
                // Calls the filter with the default 0, clearing the event filter.
                allEventBannerButton.onClick.AddListener(() => { UpdateBannerDisplsy(); });
            }
            if (roomEventBannerBase != null) {
                roomEventBannerBase.gameObject.SetActive(false);
            }
            if (roomBannerBase != null) {
                roomBannerBase.gameObject.SetActive(false);
            }
            if (roomNonListTextObj != null) {
                roomNonListTextObj.SetActive(true);
            }
            SetTabNew(allTab, false, true);
            SetTabNew(friendTab, false, true);
            SetTabNew(clubTab, false, true);
        }

        /// <summary>
        /// Opens the room window only after a successful room search; the list is built before the
        /// window is shown.
        /// </summary>
        private void OnRoomWindowButton() {
            if (!IsExistTeam() || GameControl.IsBlocked() || (apiCoroutine != null)) {
                return;
            }

            apiCoroutine = StartCoroutine(ApiRoomSearch(() => {
                SetupRoomList();
                GameControl.SetBlockObject(null);
                ShowDiaLog(roomWindow);
            }));
        }

        /// <summary>
        /// Refreshes the room list without reopening the window.
        /// </summary>
        private void OnUpdateRoomWindowButton() {
            if (!IsExistTeam() || GameControl.IsBlocked() || (apiCoroutine != null)) {
                return;
            }

            apiCoroutine = StartCoroutine(ApiRoomSearch(() => {
                SetupRoomList();
            }));
        }

        /// <summary>
        /// Culls room banners outside the visible range each second by turning off their children
        /// and image. It skips the empty-list text and the template.
        /// </summary>
        private void UpdateRoomWindow() {
            RectTransform bannerStageRect = (roomBannerStage != null) ? roomBannerStage.GetComponent<RectTransform>() : null;
            if (bannerStageRect == null) {
                return;
            }

            Transform parent = roomBannerStage.parent;
            RectTransform parentRect = (parent != null) ? parent.GetComponent<RectTransform>() : null;
            if (parentRect == null) {
                return;
            }

            // Visible band in content space, from the stage's y down one viewport height. With
            // stage y 200 and viewport 600, the band is 200 to 800.
            float currentStagePos = bannerStageRect.anchoredPosition.y;
            float currentStagePosMax = currentStagePos + parentRect.rect.height;
            float currentYPos = 0f;
            float currentYPosMax = 0f;
            for (int index = 0; index < roomBannerStage.childCount; index++) {
                Transform child = roomBannerStage.GetChild(index);
                if ((roomNonListTextObj.transform == child) || (roomBannerBase.transform == child)) {
                    continue;
                }

                RectTransform rect = (child != null) ? child.GetComponent<RectTransform>() : null;
                if (rect == null) {
                    continue;
                }

                // The child's band in the same space. A child at y -900 with yMin -50 and height
                // 100 spans 850 to 950, so against 200 to 800 it is culled.
                currentYPos = -rect.anchoredPosition.y + rect.rect.yMin;
                currentYPosMax = currentYPos + rect.rect.height;
                bool isInRange = (currentStagePos < currentYPosMax) && (currentStagePosMax > currentYPos);
                SetChildrenActive(child, isInRange);

                Image image = (child != null) ? child.GetComponent<Image>() : null;
                if (image == null) {
                    continue;
                }
                image.enabled = isInRange;
            }
        }

        /// <summary>
        /// Only direct children are toggled; the target object itself stays active.
        /// </summary>
        private void SetChildrenActive(Transform target, bool setActive) {
            if (target == null) {
                return;
            }

            for (int index = 0; index < target.childCount; index++) {
                Transform child = target.GetChild(index);
                if (child == null) {
                    continue;
                }
                child.gameObject.SetActive(setActive);
            }
        }

        private void SetupRoomList() {
            // When roomList is null or empty this returns before ClearRoomBanner, so banners from
            // an earlier build stay.
            if ((roomList == null) || (roomList.Count <= 0) || (roomEventBannerBase == null) || (roomEventBannerStage == null) ||
                (roomEventBannerList == null) || (roomBannerBase == null) || (roomBannerStage == null) || (roomBannerList == null)) {
                return;
            }

            ClearRoomBanner();

            // Each event id gets one event banner with its frame on, followed by its rooms. All
            // room banners share roomBannerStage and are later filtered by their eventId.
            foreach (uint id in roomList.Keys) {
                if (id == 0u) {
                    continue;
                }

                MultiMainBanner eventBanner = Instantiate(roomEventBannerBase, roomEventBannerStage);
                eventBanner.SetEvent(id, UpdateBannerDisplsy);
                eventBanner.gameObject.SetActive(true);
                eventBanner.SetSelectFlameActive(true);
                roomEventBannerList.Add(eventBanner);

                List<NwoRoom> setRoomList = roomList[id].room_list;
                if (setRoomList.IsNullOrEmpty()) {
                    continue;
                }

                for (int index = 0; index < setRoomList.Count; index++) {
                    if (setRoomList[index] == null) {
                        continue;
                    }

                    MultiMainStageBanner roomBanner = Instantiate(roomBannerBase, roomBannerStage);
                    roomBanner.SetRoom(setRoomList[index], OnPushRoom);
                    roomBanner.gameObject.SetActive(true);
                    roomBannerList.Add(roomBanner);
                }
            }

            // Setup is false here, so no extra toggle listeners are added on rebuilds.
            SetTabNew(allTab, !allRoomList.IsNullOrEmpty());
            SetTabNew(friendTab, !friendRoomList.IsNullOrEmpty());
            SetTabNew(clubTab, !clubRoomList.IsNullOrEmpty());

            // Reapplies the previous event filter; UpdateBannerDisplsy falls back to 0 if that
            // event is gone.
            UpdateBannerDisplsy(selectEventId);
        }

        /// <summary>
        /// Joins a room picked from the list. The join coroutine reads currentMultiTeam, which was
        /// stored when the window was opened through IsExistTeam.
        /// </summary>
        private void OnPushRoom(NwoRoom pushRoom) {
            if (!team.IsExistTeam() || GameControl.IsBlocked()) {
                return;
            }

            // Rank-limited rooms need the leader's level to be at least the stage's recommended
            // level; 25 against 30 shows the error.
            if (pushRoom.rank_limit) {
                int needRank = DBaccessor.DB.Instance.StageInfo.recommendedLevel(pushRoom.stage_id);
                Card leader = team.GetLeader();
                if ((leader == null) || (leader.level < needRank)) {
                    ShowDiaLog(errorDialog, GetMessage(11691u), GetMessage(18853u));
                    return;
                }
            }

            apiCoroutine = StartCoroutine(ApiMatchingRoom(team.deckIndex, team.teamIndex, pushRoom));
            CloseDiaLog(roomSelectDialog);
        }

        /// <summary>
        /// Shows or hides the tab's new marker. Only InitRoomWindow passes setupOnPush true, so
        /// each toggle gets a single listener that refilters when it turns on.
        /// </summary>
        private void SetTabNew(TabSetting target, bool setNew, bool setupOnPush = false) {
            if ((target == null) || (target.newObj == null)) {
                return;
            }
            target.newObj.SetActive(setNew);

            if (!setupOnPush || (target.toggle == null)) {
                return;
            }
            target.toggle.onValueChanged.AddListener((bool isOn) => {
                if (isOn) {
                    UpdateBannerDisplsy(selectEventId);
                }
            });
        }

        /// <summary>
        /// Applies both filters: the event filter from id and the tab filter from whichever toggle
        /// is on.
        /// </summary>
        private void UpdateBannerDisplsy(uint id = 0u) {
            selectEventId = id;

            if (roomEventBannerList != null) {
                // An id with no matching event banner falls back to 0, so everything shows instead
                // of nothing.
                selectEventId = roomEventBannerList.Exists(a => { return (a.eventId == selectEventId); }) ? selectEventId : 0u;
                for (int index = 0; index < roomEventBannerList.Count; index++) {
                    if (roomEventBannerList[index] == null) {
                        continue;
                    }
                    bool isActive = (selectEventId > 0u) ? (selectEventId == roomEventBannerList[index].eventId) : true;
                    roomEventBannerList[index].SetSelectFlameActive(isActive);
                }
            }

            if (roomBannerList != null) {
                bool existBannerData = false;
                // This local shadows the static roomList. It stays null for the all tab, and null
                // means no tab filtering.
                List<NwoRoom> roomList = null;
                if ((friendTab.toggle != null) && friendTab.toggle.isOn) {
                    roomList = friendRoomList;
                } else if ((clubTab.toggle != null) && clubTab.toggle.isOn) {
                    roomList = clubRoomList;
                }

                for (int index = 0; index < roomBannerList.Count; index++) {
                    if (roomBannerList[index] == null) {
                        continue;
                    }

                    bool bannerActive = (selectEventId > 0u) ? (selectEventId == roomBannerList[index].eventId) : true;
                    // The friend and club filters match on room_name. With event 5 and the friend
                    // tab, a banner shows only if its eventId is 5 and its room name is in
                    // friendRoomList.
                    bool setRoomList = (roomList != null) ? roomList.Exists((NwoRoom room) => { return (room.room_name == roomBannerList[index].roomData.room_name); }) : true;
                    roomBannerList[index].gameObject.SetActive(bannerActive && setRoomList);
                    existBannerData = existBannerData ? existBannerData : bannerActive && setRoomList;
                }

                // The empty-list text shows when no banner passed both filters.
                if (roomNonListTextObj != null) {
                    roomNonListTextObj.SetActive(!existBannerData);
                }
            }
        }

        /// <summary>
        /// Destroys whole banner objects, both event and room, and empties both lists.
        /// </summary>
        private void ClearRoomBanner() {
            if (roomEventBannerList != null) {
                for (int index = 0; index < roomEventBannerList.Count; index++) {
                    if (roomEventBannerList[index] == null) {
                        continue;
                    }
                    Destroy(roomEventBannerList[index].gameObject);
                }
                roomEventBannerList.Clear();
            }

            if (roomBannerList != null) {
                for (int index = 0; index < roomBannerList.Count; index++) {
                    if (roomBannerList[index] == null) {
                        continue;
                    }
                    Destroy(roomBannerList[index].gameObject);
                }
                roomBannerList.Clear();
            }
        }

        private void InitItemDialog() {
            if (itemConfirmButton != null) {
                itemConfirmButton.onClick.AddListener(OnConfirmItem);
            }
        }

        /// <summary>
        /// Starts creation for the item-cost path, then closes both the confirm and room-select
        /// dialogs.
        /// </summary>
        private void OnConfirmItem() {
            if (GameControl.IsBlocked()) {
                return;
            }
            apiCoroutine = StartCoroutine(ApiCreateRoom(team.deckIndex, team.teamIndex, eventIdBuff, stageIdBuff));
            CloseDiaLog(itemConfirmDialog);
            CloseDiaLog(roomSelectDialog);
        }

        /// <summary>
        /// Besides checking, this stores the selected team in currentMultiTeam, where the matching
        /// and join coroutines read deck and team numbers.
        /// </summary>
        private bool IsExistTeam() {
            if ((team == null) || (!team.IsExistTeam())) {
                ShowDiaLog(errorDialog, GetMessage(11692u), GetMessage(18162u));
                return false;
            }

            PlayerStatus.current.currentMultiTeam = team.GetTeam();
            return true;
        }

        /// <summary>
        /// A null label shows the dialog as is; otherwise it becomes an alert with that label and
        /// title. A GetMessage(0) label is null and so takes the plain path.
        /// </summary>
        private void ShowDiaLog(DialogControl target, string setLabel = null, string title = null) {
            if (target == null) {
                return;
            }

            if (setLabel == null) {
                target.Show();
            } else {
                target.ShowAlertDialog(setLabel, title);
            }
        }

        /// <summary>
        /// Closing with result None means onClose listeners such as OnCloseRoomIdDialog treat it as
        /// not confirmed.
        /// </summary>
        private void CloseDiaLog(DialogControl target) {
            if (target == null) {
                return;
            }

            target.Close(DialogControl.DialogResult.None);
        }

        /// <summary>
        /// Returns null when the event or stage id is not found in eventList.
        /// </summary>
        private NwoStage GetStageData(uint eventId, uint stageId) {
            NwoStage retStage = null;
            NwoMultievent retEvent = eventList.Find((NwoMultievent e) => { return (e.multi_event_id == eventId); });

            if (retEvent != null) {
                retStage = retEvent.stage_list.Find((NwoStage s) => { return (s.stage_id == stageId); });
            }

            return retStage;
        }

        /// <summary>
        /// Id 0 yields null, which ShowDiaLog treats as no label.
        /// </summary>
        private string GetMessage(uint id) {
            if (id == 0) {
                return null;
            }
            return Message.MessageManager.Instance.GetMessage(id);
        }

        #region campus api.
        /// <summary>
        /// Blocks input during the search. The block and apiCoroutine are both cleared before
        /// onComplete, so onComplete can show UI or start the next request.
        /// </summary>
        private IEnumerator ApiRoomSearch(System.Action onComplete) {
            GameControl.SetBlockObject(gameObject);
            bool completeApi = false;

            yield return ApiControl.MultiRoomSearch(null, (ApiRpcSearch res) => {
                completeApi = true;
            });

            GameControl.SetBlockObject(null);
            apiCoroutine = null;

            // onComplete runs only if the success callback fired; the response itself is not read,
            // and the room lists come from the static fields.
            if (!completeApi || (onComplete == null)) {
                yield break;
            }
            onComplete();
        }

        /// <summary>
        /// The failure flag starts true and flips only in the success callback. Without a recorder,
        /// or on an error, the block is lifted and the error dialog shown.
        /// </summary>
        private IEnumerator ApiCreateRoom(int deckId, int teamId, uint eventId, uint stageId) {
            GameControl.SetBlockObject(gameObject);

            bool roomCreateFailed = true;
            if (MultiMatchingEventRecorder.current != null) {
                InitializeEventRecorder(true);

                yield return StartCoroutine(ApiControl.MultiRoomCreate(eventId, stageId, deckId, teamId, (ApiRpcMultiinfo res) => {
                    roomCreateFailed = false;
                    // On success the stage and event are recorded before Matching changes scene;
                    // the block object is left set on this path.
                    StageSelectRecord.current.Stage = new Stage(GetStageData(eventId, stageId), 2);
                    MultiRoomSettings.current.EventId = eventId;
                    Matching(true, res.response.respace.address, res.response.respace.roomname, DBaccessor.DB.Instance.CommonKeyValue.value_int(15010u));
                }, (ApiRpcMultiinfo res) => {
                    // The error callback only clears the recorder; the flag stays true, so the
                    // failure dialog below follows.
                    OnError();
                }));
            }

            if (roomCreateFailed) {
                GameControl.SetBlockObject(null);
                ShowDiaLog(errorDialog, GetMessage(11693u), GetMessage(18922u));
            }
            apiCoroutine = null;
        }

        private IEnumerator ApiMatchingRoom(int deckId, int teamId, uint eventId, uint stageId) {
            GameControl.SetBlockObject(gameObject);

            bool matchingFailed = true;
            if (MultiMatchingEventRecorder.current != null) {
                InitializeEventRecorder(false);

                // Deck and team numbers come from currentMultiTeam, set by IsExistTeam.
                Team team = PlayerStatus.current.currentMultiTeam;
                yield return StartCoroutine(ApiControl.MultiRandomMatching(eventId, stageId, team.deck_number, team.number, (ApiRpcRandommatch res) => {
                    // A nonzero ResultCode counts as failure even when the success callback runs.
                    if (res.ResultCode == 0) {
                        matchingFailed = false;
                        Matching(false, res.response.respace.address, res.response.respace.roomname, DBaccessor.DB.Instance.CommonKeyValue.value_int(15013u));
                    } else {
                        OnError();
                    }
                }, (ApiRpcRandommatch res) => {
                    OnError();
                }));
            }

            if (matchingFailed) {
                GameControl.SetBlockObject(null);
                ShowDiaLog(errorDialog, GetMessage(11694u), GetMessage(18853u));
            }
            apiCoroutine = null;
        }

        /// <summary>
        /// Joins the pushed room by name; a null room skips the call and shows the failure dialog.
        /// </summary>
        private IEnumerator ApiMatchingRoom(int deckId, int teamId, NwoRoom pushRoom) {
            GameControl.SetBlockObject(gameObject);

            bool searchFailed = true;
            if ((pushRoom != null) && (MultiMatchingEventRecorder.current != null)) {
                InitializeEventRecorder(false);

                Team team = PlayerStatus.current.currentMultiTeam;
                yield return StartCoroutine(ApiControl.MultiRoomJoin(pushRoom.room_name, team.deck_number, team.number, (ApiRpcMultiinfo res) => {
                    // A nonzero Result leaves searchFailed true without clearing the recorder.
                    if (res.Result != 0) return;
                    searchFailed = false;
                    Matching(false, res.response.respace.address, res.response.respace.roomname, DBaccessor.DB.Instance.CommonKeyValue.value_int(15012u));
                }, (ApiRpcMultiinfo res) => {
                    // Network errors also bump the Photon error counter before the recorder is
                    // cleared.
                    PhotonManager.Instance.IncrementError();
                    OnError();
                }));
            }

            if (searchFailed) {
                GameControl.SetBlockObject(null);
                ShowDiaLog(errorDialog, GetMessage(11694u), GetMessage(18853u));
            }
            apiCoroutine = null;
        }

        /// <summary>
        /// Joins by typed number. Failure opens searchFailedDialog, whose Yes retries through
        /// OnCloseSearchFailedDialog with the same number.
        /// </summary>
        private IEnumerator ApiSearchRoom(int deckId, int teamId, string roomName, uint eventId, uint stageId) {
            GameControl.SetBlockObject(gameObject);

            bool searchFailed = true;
            if (MultiMatchingEventRecorder.current != null) {
                InitializeEventRecorder(false);

                Team team = PlayerStatus.current.currentMultiTeam;
                yield return StartCoroutine(ApiControl.MultiRoomJoin(roomName, team.deck_number, team.number, (ApiRpcMultiinfo res) => {
                    if (res.Result == 0) {
                        searchFailed = false;
                        Matching(false, res.response.respace.address, res.response.respace.roomname, DBaccessor.DB.Instance.CommonKeyValue.value_int(15011u));
                    }
                }, (ApiRpcMultiinfo res) => {
                    PhotonManager.Instance.IncrementError();
                    OnError();
                }));
            }

            if (searchFailed) {
                GameControl.SetBlockObject(null);
                ShowDiaLog(searchFailedDialog);
            }
            apiCoroutine = null;
        }

        /// <summary>
        /// Resets the recorder that InitializeEventRecorder prepared for this attempt.
        /// </summary>
        private void OnError() {
            MultiMatchingEventRecorder.current.Clear();
        }

        /// <summary>
        /// Room creation records as host; random matching and joins record as guest.
        /// </summary>
        private void InitializeEventRecorder(bool isHost) {
            MultiMatchingEventRecorder.MultiMatchingMode mode = (isHost) ? MultiMatchingEventRecorder.MultiMatchingMode.Host : MultiMatchingEventRecorder.MultiMatchingMode.Guest;
            MultiMatchingEventRecorder.current.Initialize(mode);
        }

        /// <summary>
        /// Clears earlier room settings before applying the new ones, then changes scene. The join
        /// type comes from a different CommonKeyValue key on each path: 15010 create, 15011 typed
        /// join, 15012 list join, 15013 random.
        /// </summary>
        private void Matching(bool isHost, string address, string roomName, int JoinType) {
            MultiRoomSettings.current.Reset();
            MultiRoomSettings.current.Matching(isHost, address, roomName, JoinType);
            GameControl.GotoScene("MultiMatching", true, true, true);
        }
        #endregion // campus api.
    }
}
