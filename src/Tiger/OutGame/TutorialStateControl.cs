/*
 * Runs a step-by-step tutorial across scenes. The static StartTutorial coroutine maps the saved
 * progress number to a starting stage and scene. One instance of this component per scene runs the
 * steps set up for its own stage. Shared statics (tutorialNowState, tutorialPrevState, next,
 * titleTalkStart) carry the current stage between scenes, and only the instance whose myState
 * equals tutorialNowState acts each frame. Update pulls each step through SetNextState, which
 * builds the highlight, cursor, text and models, while SettingUpdate waits for the click, dialog,
 * selection or touch release that moves on.
 */
using DBaccessor;
using Message;
using System;
using System.Collections;
using System.Collections.Generic;
using Tiger.Common;
using Tiger.OutGame.StageSelect;
using Caltenex.WebNetwork;
using Caltenex.WebNetwork.AutoReflection;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Tiger.OutGame
{
    public class TutorialStateControl : MonoBehaviour
    {
        private const float CHARA_POS_X = 0.3f;
        private const float CHARA_POS_Y = -0.5f;

        private const int DIALOG_UPPER_SORTING_ORDER = 20000;

        /// <summary>
        /// The Title stage puts the filter canvas at -100 and the title canvas at -101, so the
        /// filter sorts one step above the title canvas.
        /// </summary>
        private const int BG_UNDER_SORTING_ORDER = -100;
        private const int TITLE_UNDER_SORTING_ORDER = -101;

        /// <summary>
        /// Shared by every instance and scene. The previous value lets Start notice a stage change
        /// once and record progress for it.
        /// </summary>
        public static TutorialState tutorialNowState = TutorialState.Home_00;
        public static TutorialState tutorialPrevState = TutorialState.Home_00;
        private static bool _tutorialStop = false;
        /// <summary>
        /// Setting this also sets GameControl.LoadingNow to the same value. While it is true,
        /// Update skips all step handling.
        /// </summary>
        public static bool tutorialStop { get { return _tutorialStop; } set { GameControl.LoadingNow = _tutorialStop = value; } }

        /// <summary>
        /// Order matters because stages advance with myState + 1. For example, Home_00 is followed
        /// by GashaTop, StageDetail by DeckSelect, and Title by GameStart.
        /// </summary>
        public enum TutorialState
        {
            Home_00,
            GashaTop,
            GashaResult,

            Home_01,
            UnitEdit_00,
            CardList,
            UnitEdit_01,

            Home_02,
            StageSelect,
            StageDetail,

            DeckSelect,

            Title,
            GameStart,
            End,

            // Named by the tutorial canvas; no step reaches it, so it comes after End.
            DuelStandbyPod,
        }

        /// <summary>
        /// The stage this instance drives. It is compared with tutorialNowState every frame and
        /// checked against saved progress in IsMyState.
        /// </summary>
        [SerializeField]
        TutorialState myState;

        [SerializeField]
        SupportTeamControl supportTeamControl;

        [SerializeField]
        Canvas titleCanvas;

        /// <summary>
        /// One configured step. The mode picks how the step is shown and advanced, and tableUid
        /// keys the TutorialProgress table for message, name, voice and model data.
        /// </summary>
        [Serializable]
        private class State
        {
            public Setting mode;
            public uint tableUid;
            public RectTransform pickupUI;
            public Button button;
            public ScrollRect scrollRect;
            public RectTransform cursorTarget;
            public Vector2 cursorOffset;
            public float cursorRoll;

            /// <summary>
            /// For CardSelect, StageSelect and FriendSelect steps, this is the container searched
            /// for a target. SetNextState clears it once a target is found, which ends its polling
            /// loop.
            /// </summary>
            public Transform ButtonListParent;
        }
        public enum Setting
        {
            Button,
            Chara,
            Dialog,
            Back,
            FriendSelect,
            End,
            Next,
            EndState,
            CardSelect,
            DialogButton,
            GashaButton,
            StageSelect,
        }

        [Space]
        [SerializeField]
        private State[] stateArray;
        /// <summary>
        /// A working queue copied from stateArray in Start. Steps are removed from the front, so
        /// they run in array order.
        /// </summary>
        private List<State> stateList;
        /// <summary>
        /// Null before the first step and after the list runs out, which makes Update request
        /// another step.
        /// </summary>
        private State nowState;

        private bool started;
        private bool pushWait;
        /// <summary>
        /// The touch count of the previous frame, used to detect a release (the count falling from
        /// above zero to zero).
        /// </summary>
        private int prevTouch;

        /// <summary>
        /// Subscriptions for the cursor, text and up to three model coroutines. They are disposed
        /// before the next step sets new ones.
        /// </summary>
        private IDisposable cursor;
        private IDisposable message;
        private IDisposable[] chara;

        private int messageIndex;

        private int reactionIndex;

        /// <summary>
        /// Shared flag for Next steps. SetNextState clears it, and SettingUpdate ends the stage
        /// once it is true again; Start sets it when an instance activates.
        /// </summary>
        private static bool next = false;
        /// <summary>
        /// Set only by StartTutorial for progress 1300 to 9999. The first Title step waits for it
        /// before showing.
        /// </summary>
        private static bool titleTalkStart = false;

        private bool charaLode = false;
        /// <summary>
        /// Guards against running SetNextState twice. Each exit path resets it except the
        /// GashaButton path.
        /// </summary>
        private Coroutine SetNextCoroutine;

        /// <summary>
        /// Chooses the starting stage from saved progress by range: under 400 Home_00, under 800
        /// Home_01, under 1100 Home_02, under 1200 DeckSelect, under 1300 the tutorial battle,
        /// under 10000 the Title talk. For example, 950 fetches tutorial info, sets Home_02 and
        /// loads Home. At 10000 or more, only the loading flag is cleared.
        /// </summary>
        public static IEnumerator StartTutorial()
        {
            GameControl.LoadingNow = true;

            uint saveState = LocalSaveData.Instance.tutorial_progress;
            if(saveState < 400)
            {
                yield return ApiControl.TutorialInformation();

                tutorialNowState = TutorialState.Home_00;
                GameControl.GotoScene(sceneName: "Home", addHistory: true);
            }
            else if (saveState < 800)
            {
                yield return ApiControl.TutorialInformation();

                tutorialNowState = TutorialState.Home_01;
                GameControl.GotoScene(sceneName: "Home", addHistory: true);
            }
            else if (saveState < 1100)
            {
                yield return ApiControl.TutorialInformation();

                tutorialNowState = TutorialState.Home_02;
                GameControl.GotoScene(sceneName: "Home", addHistory: true);
            }
            else if (saveState < 1200)
            {
                yield return SetupTutorialStage();

                tutorialNowState = TutorialState.DeckSelect;
                GameControl.GotoScene(sceneName: "DeckSelect_002", backScene: true, stamina: HeaderControl.StaminaType.Stamina, bg: 10000, isTutorial: true);
            }
            else if (saveState < 1300)
            {
                yield return SetupTutorialStage();
                // The battle branch sets up the scripted support team before the stage start
                // request.
                PlayerStatus.current.currentBattleFriend = CreateTutorialBattleFriendList();

                tutorialNowState = TutorialState.Title;
                yield return ApiControl.TutorialStageStart((result) => {
                    GameStatus.CurrentBattleMode = GameStatus.BattleMode.Single;

                    // The stage drop list is replaced with an empty one before the Battle scene
                    // loads.
                    NetRefStageStart.ReplaceDrop(new List<NwoStagedrop>());

                    HeaderControl.ClearState();
                    ImageCache.Clear();
                    GameControl.GotoScene("Battle", false, false, false, HeaderControl.StaminaType.Stamina, 1, 0, true, 15, 100, (obj) =>
                    {
                        tutorialNowState = TutorialState.Title;
                    });
                });
            }
            else if (saveState < 10000)
            {
                // The filter gets no target, player data is loaded, and titleTalkStart releases
                // the wait in SetNextState.
                PickupUiFilter.Instance.SetTarget(null, Color.clear, true);

                yield return PlayerStatus.current.LoadData();

                tutorialNowState = TutorialState.Title;
                titleTalkStart = true;
            }

            GameControl.LoadingNow = false;
            yield break;
        }

        /// <summary>
        /// Used by the DeckSelect and battle branches. The callback sets
        /// StageSelectRecord.current.Stage from the response's stage_info.
        /// </summary>
        private static IEnumerator SetupTutorialStage()
        {
            yield return PlayerStatus.current.LoadData();

            // ステージ情報のみいれておく
            yield return ApiControl.TutorialInformation((_) => {
                StageSelectRecord.current.Stage = new Stage(_.response.replace.stage_info, 0);
            });
        }

        /// <summary>
        /// Builds the support team from TutorialFriendTeam row 0: the tank, six card slots, and
        /// friend info whose leader comes from slot 0. A slot whose card id has no CardInfo record
        /// stays null, so the list always holds six entries in position.
        /// </summary>
        public static FriendTeam CreateTutorialBattleFriendList()
        {
            NwoFriendTeam team = new NwoFriendTeam();

            int index = 0;

            team.team_tank = new NwoTank();
            team.team_tank.tank_id = DB.Instance.TutorialFriendTeam.get_tank(index);
            team.team_tank.level = DB.Instance.TutorialFriendTeam.get_tankLv(index);

            team.team_card_list = new List<NwoCard>();
            for (int i = 0; i < 6; i++)
            {
                uint cardId = DB.Instance.TutorialFriendTeam.get_card_id(index, i);
                int lv = DB.Instance.TutorialFriendTeam.get_card_lv(index, i);

                NwoCard card = null;
                if (DB.Instance.CardInfo.HasUIDRecord(cardId))
                {
                    card = new NwoCard();
                    card.card_id = cardId;
                    card.level = lv;
                    // Extra attack and all five skill levels start at 1; only the card level comes
                    // from the table.
                    card.extra_attack_level = 1;
                    card.skill_1_level = 1;
                    card.skill_2_level = 1;
                    card.skill_3_level = 1;
                    card.skill_4_level = 1;
                    card.skill_5_level = 1;
                }

                team.team_card_list.Add(card);
            }

            team.friend_info = new NwoFriend();
            team.friend_info.friend_id = 1;
            team.friend_info.player_name = MessageManager.Instance.GetMessage(DB.Instance.TutorialFriendTeam.get_name(index));
            team.friend_info.player_rank = 1;
            team.friend_info.leader_card_uid = DB.Instance.TutorialFriendTeam.get_card_id(index, 0);
            team.friend_info.leader_card_level = DB.Instance.TutorialFriendTeam.get_card_lv(index, 0);
            team.target_user_type = 3;
            team.friend_info.last_login = Utility.NowServerUnixTime();

            return new FriendTeam(team);
        }

        /// <summary>
        /// Runs on scene load. It prepares the Title visuals, records progress for finished stages,
        /// then either removes this component or queues its steps.
        /// </summary>
        void Start()
        {
            if(tutorialNowState == TutorialState.Title && IsMyState())
            {
                HeaderControl.SetBG(10000, true);
                if (titleCanvas != null)
                {
                    titleCanvas.sortingOrder = TITLE_UNDER_SORTING_ORDER;
                }
                PickupUiFilter.Instance.SetTarget(null, Color.black, true);
            }

            // Handled once per stage change. Leaving UnitEdit_01 saves 800 and leaving StageDetail
            // saves 1100, the thresholds StartTutorial and IsMyState use for the following stages.
            if (tutorialPrevState != tutorialNowState)
            {
                if(tutorialPrevState == TutorialState.UnitEdit_01)
                {
                    LocalSaveData.Instance.SetTutorialProgress(800);
                }
                if (tutorialPrevState == TutorialState.StageDetail)
                {
                    LocalSaveData.Instance.SetTutorialProgress(1100);
                }

                tutorialPrevState = tutorialNowState;
            }
            // An instance with no steps, or one not matching saved progress, frees the tutorial UI
            // and removes only this component.
            if (stateArray.IsNullOrEmpty() || !IsMyState())
            {
                TutorialUI.Instance.ReleaseResource();

                Destroy(this);
                return;
            }

            TutorialUI.Instance.DeleteCharaModel(-1);

            stateList = new List<State>(stateArray);
            // Sets the shared flag, so a Next step still waiting on it can end its stage.
            next = true;
        }

        /// <summary>
        /// Uses the same progress ranges as StartTutorial. For example, progress 600 accepts
        /// Home_01, UnitEdit_00, CardList and UnitEdit_01. The battle range 1200 to 1299 accepts
        /// nothing. From 10000, only GameStart is accepted, and only while the global stage is also
        /// GameStart.
        /// </summary>
        bool IsMyState()
        {
            uint stage = LocalSaveData.Instance.tutorial_progress;
            if (stage < 400)
            {
                return myState == TutorialState.Home_00 || myState == TutorialState.GashaTop || myState == TutorialState.GashaResult;
            }
            if (stage < 800)
            {
                return myState == TutorialState.Home_01 || myState == TutorialState.UnitEdit_00 || myState == TutorialState.CardList || myState == TutorialState.UnitEdit_01;
            }
            if (stage < 1100)
            {
                return myState == TutorialState.Home_02 || myState == TutorialState.StageSelect || myState == TutorialState.StageDetail;
            }
            if(stage < 1200)
            {
                return myState == TutorialState.DeckSelect;
            }
            if (stage < 1300)
            {
                return false;
            }
            if (stage < 10000)
            {
                return myState == TutorialState.Title;
            }

            return myState == TutorialState.GameStart && tutorialNowState == TutorialState.GameStart;
        }

        void Update()
        {
            // While a dialog is shown, the header distance is kept just inside the camera's clip
            // range. Camera.current is used when set, otherwise Camera.main.
            if (DialogControl.exist)
            {
                Camera camera = Camera.current != null ? Camera.current : Camera.main;
                HeaderControl.SetDistance(camera, camera.nearClipPlane + 0.01f, camera.farClipPlane - 0.01f);
            }

            if (myState != tutorialNowState || tutorialStop)
            {
                return;
            }

            // SetNextState runs synchronously up to its first yield, so nowState is usually set by
            // here. It stays null while the first Title step waits for titleTalkStart.
            if (nowState == null)
            {
                StartSetNextState();

                if (nowState == null)
                {
                    return;
                }
            }

            SettingUpdate(nowState.mode);
        }

        /// <summary>
        /// Runs after every Update of the frame, so the UI and filter follow targets moved this
        /// frame, but only while a step is active.
        /// </summary>
        void LateUpdate()
        {
            if (nowState == null)
            {
                return;
            }

            TutorialUI.Instance.UpdateUI();
            PickupUiFilter.Instance.UpdateFilter();
        }

        /// <summary>
        /// Destroying the current stage's instance, for example on a scene change, ends the stage
        /// and advances tutorialNowState.
        /// </summary>
        void OnDestroy()
        {
            if (myState != tutorialNowState)
            {
                return;
            }
            StateEnd();
        }

        /// <summary>
        /// Touch, button, dialog and selection paths may all request the next step. Only one
        /// SetNextState runs at a time.
        /// </summary>
        void StartSetNextState()
        {
            if (SetNextCoroutine != null)
                return;
            SetNextCoroutine = StartCoroutine(SetNextState());
        }

        /// <summary>
        /// Takes the next step from stateList and sets up its screen. This covers an optional
        /// search for a target in a list, the filter, cursor, text or models, and the listeners
        /// that advance the step. With the list empty, it ends the stage instead.
        /// </summary>
        IEnumerator SetNextState()
        {
            TutorialUI.Instance.DeleteCursor();

            if (stateList.IsNullOrEmpty())
            {
                nowState = null;

                EndTutorialStateState();
                SetNextCoroutine = null;
                yield break;
            }

            // For the first step of a Title stage, the background, title canvas order and music
            // are set, then the method waits for titleTalkStart before any step shows.
            if (!started)
            {
                if(tutorialNowState == TutorialState.Title)
                {
                    HeaderControl.SetBG(10000, false);
                    if (titleCanvas != null)
                    {
                        titleCanvas.sortingOrder = TITLE_UNDER_SORTING_ORDER;
                    }

                    Sound.SoundManager.PlayBGM(1);

                    while (!titleTalkStart)
                    {
                        yield return null;
                    }
                }

                started = true;
            }

            nowState = stateList[0];
            stateList.Remove(nowState);

            // The header back action is allowed only during GameStart or on a Back step.
            HeaderControl.SetEnableOnBack(tutorialNowState == TutorialState.GameStart || nowState != null && nowState.mode == Setting.Back);

            int i;
            // Input is blocked while polling. Each frame, the first active child with a
            // CardIconControl that is not already the pickup target becomes the target and the
            // selected card. A null ButtonListParent skips the loop and keeps the configured
            // targets.
            if(nowState.mode == Setting.CardSelect)
            {
                GameControl.SetBlockObject(gameObject);
                while (nowState.ButtonListParent != null)
                {
                    yield return null;

                    for (i = 0; i < nowState.ButtonListParent.childCount; i++)
                    {
                        Transform child = nowState.ButtonListParent.GetChild(i);
                        if(child == null || !child.gameObject.activeSelf)
                        {
                            continue;
                        }

                        CardIconControl icon = child.GetComponent<CardIconControl>();
                        if (icon == null)
                        {
                            continue;
                        }

                        RectTransform rect = child.GetComponent < RectTransform>();
                        if(nowState.pickupUI == rect)
                        {
                            continue;
                        }

                        PlayerStatus.current.targetCard = icon.card;
                        nowState.pickupUI = rect;
                        nowState.button = icon.button;
                        nowState.cursorTarget = rect;

                        nowState.ButtonListParent = null;

                        break;
                    }
                }

                GameControl.SetBlockObject(null);
            }

            // Uses the same polling as CardSelect, but takes the first active StageIconControl
            // child without comparing it to the current pickup.
            if (nowState.mode == Setting.StageSelect)
            {
                GameControl.SetBlockObject(gameObject);
                while (nowState.ButtonListParent != null)
                {
                    yield return null;

                    for (i = 0; i < nowState.ButtonListParent.childCount; i++)
                    {
                        Transform child = nowState.ButtonListParent.GetChild(i);
                        if (child == null || !child.gameObject.activeSelf)
                        {
                            continue;
                        }

                        StageIconControl icon = child.GetComponent<StageIconControl>();
                        if (icon == null)
                        {
                            continue;
                        }

                        nowState.pickupUI = icon.GetComponent<RectTransform>();
                        nowState.button = icon.GetComponent<Button>();
                        nowState.cursorTarget = icon.GetComponent<RectTransform>();

                        nowState.ButtonListParent = null;

                        break;
                    }
                }

                GameControl.SetBlockObject(null);
            }

            // Takes the first active DeckFriendTeamControl that has a select button. No button is
            // assigned, so SettingUpdate advances this step once a friend is chosen.
            if (nowState.mode == Setting.FriendSelect)
            {
                GameControl.SetBlockObject(gameObject);
                while (nowState.ButtonListParent != null)
                {
                    yield return null;

                    for (i = 0; i < nowState.ButtonListParent.childCount; i++)
                    {
                        Transform child = nowState.ButtonListParent.GetChild(i);
                        if (child == null || !child.gameObject.activeSelf)
                        {
                            continue;
                        }

                        DeckFriendTeamControl control = child.GetComponent<DeckFriendTeamControl>();
                        if (control == null || control.selectButton == null)
                        {
                            continue;
                        }

                        nowState.pickupUI = control.selectButton.GetComponent<RectTransform>();
                        nowState.cursorTarget = control.selectButton.GetComponent<RectTransform>();

                        nowState.ButtonListParent = null;

                        break;
                    }
                }

                GameControl.SetBlockObject(null);
            }

            if (nowState.mode == Setting.Next)
            {
                next = false;
            }

            // End and EndState clear every overlay. Only EndState also ends the stage; an End step
            // leaves nowState set.
            if(nowState.mode == Setting.End || nowState.mode == Setting.EndState)
            {
                PickupUiFilter.Instance.DeleteFilter();
                TutorialUI.Instance.DeleteCharaTalkLog();
                TutorialUI.Instance.DeleteCharaModel(-1);
                TutorialUI.Instance.DeleteTextLog();
                TutorialUI.Instance.DeleteCursor();

                if (nowState.mode == Setting.EndState)
                {
                    EndTutorialStateState();
                }
                SetNextCoroutine = null;
                yield break;
            }

            // A touch release advances the step only in modes other than Dialog and FriendSelect,
            // and only when the step has no button.
            pushWait = IsTouchWaitSetting(nowState.mode) && nowState.button == null;

            // Black on the Title stage, clear when a target is highlighted, otherwise black at
            // alpha 0.5. For example, a Chara step with no pickupUI outside Title gets the
            // half-transparent filter.
            Color setColor = tutorialNowState == TutorialState.Title
                ? Color.black : nowState.pickupUI != null
                ? Color.clear
                : new Color(0f, 0f, 0f, 0.5f);

            if (tutorialNowState != TutorialState.GameStart)
            {
                PickupUiFilter.Instance.SetTarget(nowState.pickupUI, setColor, !pushWait);
            }
            else
            {
                PickupUiFilter.Instance.DeleteFilter();
            }

            // The model slot array is created once, with three entries to match the three model
            // slots used below.
            EndCoroutine(ref cursor);
            EndCoroutine(ref message);
            if (chara == null)
            {
                chara = new IDisposable[3];
            }
            for (i = 0; i < 3; i++)
            {
                EndCoroutine(ref chara[i]);
            }


            if(nowState.cursorTarget != null)
            {
                cursor = Observable.FromCoroutine(_ => TutorialUI.Instance.SetCursor(nowState.cursorTarget, nowState.cursorOffset, nowState.cursorRoll)).Subscribe().AddTo(this);
            }
            else
            {
                TutorialUI.Instance.DeleteCursor();
            }

            // Clears the overlays and returns without resetting SetNextCoroutine, so
            // StartSetNextState starts no further step here. SettingUpdate and StateEnd also
            // ignore this mode.
            if (nowState.mode == Setting.GashaButton)
            {
                PickupUiFilter.Instance.DeleteFilter();
                TutorialUI.Instance.DeleteCharaTalkLog();
                TutorialUI.Instance.DeleteCharaModel(-1);
                TutorialUI.Instance.DeleteTextLog();
                yield break;
            }

            // もし対象がボタンならボタンでしか次に進めないようにする
            if (nowState.button)
            {
                nowState.button.onClick.AddListener(OnButton);
            }
            if(nowState.scrollRect != null)
            {
                nowState.scrollRect.vertical = false;
            }

            // Targets the header's back button found at run time, placing the text by the table's
            // screen ratio. With no header or back button, the step falls through to the common
            // settings below.
            if (nowState.mode == Setting.Back)
            {
                HeaderControl headerControl = FindObjectOfType<HeaderControl>();
                if (headerControl != null && headerControl.backButton != null)
                {
                    RectTransform backButtonRect = headerControl.backButton.GetComponent<RectTransform>();
                    PickupUiFilter.Instance.SetTarget(backButtonRect, Color.clear, true);

                    cursor = Observable.FromCoroutine(_ => TutorialUI.Instance.SetCursor(backButtonRect, nowState.cursorOffset, nowState.cursorRoll)).Subscribe().AddTo(this);

                    TutorialUI.Instance.DeleteCharaTalkLog();
                    TutorialUI.Instance.DeleteCharaModel(-1);
                    message = Observable.FromCoroutine(_ => TutorialUI.Instance.TextLog(GetMessage(nowState.tableUid), backButtonRect, DB.Instance.TutorialProgress.get_screenRatio(nowState.tableUid))).Subscribe().AddTo(this);

                    SetNextCoroutine = null;
                    yield break;
                }
            }
            else if (nowState.mode == Setting.Dialog)
            {
                TutorialUI.Instance.DeleteCharaTalkLog();
                TutorialUI.Instance.DeleteCharaModel(-1);
                TutorialUI.Instance.DeleteTextLog();
                TutorialUI.Instance.DeleteCursor();
            }
            else if (DB.Instance.TutorialProgress.HasUIDRecord(nowState.tableUid))
            {
                // Shows the talk log and up to three models. A slot whose character id has no
                // CharacterInfo record has its model removed. Each model subscription clears its
                // own slot when done, using the copied index because i keeps changing.
                if (nowState.mode == Setting.Chara)
                {
                    TutorialUI.Instance.DeleteTextLog();
                    message = Observable.FromCoroutine(_ => TutorialUI.Instance.CharaTalkLog(GetMessage(nowState.tableUid), GetName(nowState.tableUid), GetVoice(nowState.tableUid), GetVoiceWait(nowState.tableUid))).Subscribe().AddTo(this);

                    for (i = 0; i < 3; i++)
                    {
                        uint charaID = DB.Instance.TutorialProgress.get_modelTalk_CharaId(nowState.tableUid, i);
                        if (!DB.Instance.CharacterInfo.HasUIDRecord(charaID))
                        {
                            TutorialUI.Instance.DeleteCharaModel(i);
                            continue;
                        }

                        Vector2 charaPos = new Vector2(DB.Instance.TutorialProgress.get_modelTalk_X(nowState.tableUid, i),
                                                        DB.Instance.TutorialProgress.get_modelTalk_Y(nowState.tableUid, i));

                        int index = i;
                        chara[i] = Observable.FromCoroutine(_ => TutorialUI.Instance.CharaModel(nowState.tableUid, i, charaPos, charaID))
                            .Subscribe(_ => chara[index] = null)
                            .AddTo(this);
                    }
                }
                else
                {
                    // Other modes with a table record show a plain text log placed near pickupUI.
                    TutorialUI.Instance.DeleteCharaTalkLog();
                    TutorialUI.Instance.DeleteCharaModel(-1);
                    message = Observable.FromCoroutine(_ => TutorialUI.Instance.TextLog(GetMessage(nowState.tableUid), nowState.pickupUI, GetMessageOffset(nowState.tableUid))).Subscribe().AddTo(this);
                }
            }

            // Raises both the filter and tutorial canvases to 20000 for this step.
            if (nowState.mode == Setting.DialogButton)
            {
                if (PickupUiFilter.Instance.filterCanvas != null)
                {
                    PickupUiFilter.Instance.filterCanvas.sortingOrder = DIALOG_UPPER_SORTING_ORDER;
                }
                if (TutorialUI.tutorialCanvas != null)
                {
                    TutorialUI.tutorialCanvas.sortingOrder = DIALOG_UPPER_SORTING_ORDER;
                }
            }

            // On the Title stage, the filter has no target and sits at -100.
            if (PickupUiFilter.Instance.filterCanvas != null && tutorialNowState == TutorialState.Title)
            {
                PickupUiFilter.Instance.SetTarget(null, Color.clear, true);
                PickupUiFilter.Instance.filterCanvas.sortingOrder = BG_UNDER_SORTING_ORDER;
            }

            // GameStart shows one step, then moves the global stage to End, so this instance stops
            // acting.
            if(tutorialNowState == TutorialState.GameStart)
            {
                tutorialNowState = TutorialState.End;
            }

            SetNextCoroutine = null;
        }

        /// <summary>
        /// Disposes the subscription and clears the caller's field through ref; a null field is
        /// left alone.
        /// </summary>
        void EndCoroutine(ref IDisposable target)
        {
            if(target == null)
            {
                return;
            }

            target.Dispose();
            target = null;
        }

        /// <summary>
        /// Adapters with dialog and toggle signatures that advance the step the same way a button
        /// click does.
        /// </summary>
        void OnDialog(DialogControl dialog)
        {
            OnButton();
        }

        void OnToggle(bool setActive)
        {
            OnButton();
        }

        /// <summary>
        /// Resetting prevTouch stops the same press from also counting as a release. Removing the
        /// listener stops a later click from advancing twice.
        /// </summary>
        void OnButton()
        {
            pushWait = false;
            prevTouch = 0;
            nowState.button.onClick.RemoveListener(OnButton);
            StartSetNextState();
        }

        /// <summary>
        /// For the Title stage, saves progress 10000, frees the tutorial UI, restores the title
        /// canvas order and moves straight to GameStart. Every other stage goes through StateEnd.
        /// </summary>
        void EndTutorialStateState()
        {
            if(tutorialNowState == TutorialState.Title)
            {
                TitleControl.tutorialEnd = false;
                LocalSaveData.Instance.SetTutorialProgress(10000);

                TutorialUI.Instance.ReleaseResource();

                if(titleCanvas != null)
                {
                    titleCanvas.sortingOrder = 0;
                }
                tutorialPrevState = myState;
                tutorialNowState = myState + 1;
                return;
            }

            StateEnd();
        }

        void StateEnd()
        {
            // Leaves tutorialNowState unchanged once the tutorial is over or on a GashaButton
            // step.
            if (!LocalSaveData.Instance.IsTutorial() || (nowState != null && nowState.mode == Setting.GashaButton))
            {
                return;
            }

            if (tutorialNowState == TutorialState.CardList)
            {
                HeaderControl.SetEnableOnBack(true);
                HeaderControl.OnBack();
            }

            // Leaving Home_01 selects deck 0 and empties the first card slot of team 0 in both the
            // current and arranged copies.
            if (tutorialNowState == TutorialState.Home_01)
            {
                PlayerStatus.current.currentDeckIndex = 0;
                PlayerStatus.current.currentDeck = new Deck(PlayerStatus.current.deckList[0]);
                PlayerStatus.current.arrangedDeck = new Deck(PlayerStatus.current.currentDeck);

                PlayerStatus.current.currentDeck.team[0].card[0] = null;
                PlayerStatus.current.arrangedDeck.team[0].card[0] = null;
            }

            if (tutorialNowState == TutorialState.UnitEdit_00)
            {
                PlayerStatus.current.cardSort = new CardSortRule("IdSort", true);
            }

            // For example, myState UnitEdit_00 gives CardList. Start in the next scene then sees
            // the previous and current stages differ.
            tutorialPrevState = myState;
            tutorialNowState = myState + 1;
        }

        /// <summary>
        /// Dialog and FriendSelect steps advance on their own conditions, never on a touch release.
        /// </summary>
        bool IsTouchWaitSetting(Setting checkTarget)
        {
            return checkTarget != Setting.Dialog && checkTarget != Setting.FriendSelect;
        }

        /// <summary>
        /// Called each frame for the current step. Mode-specific checks run first, then the shared
        /// touch-release handling.
        /// </summary>
        void SettingUpdate(Setting nowSetting)
        {
            if (nowState.mode == Setting.GashaButton)
            {
                return;
            }
            else if (nowState.mode == Setting.Dialog)
            {
                // Works in two phases: pushWait latches once a dialog appears, then the step
                // advances once no dialog remains. A dialog that never opens keeps the step
                // waiting.
                if (!pushWait)
                {
                    pushWait = DialogControl.exist;
                }
                else if (!DialogControl.exist)
                {
                    StartSetNextState();
                }
            }
            else if (nowState.mode == Setting.FriendSelect)
            {
                // With no SupportTeamControl assigned, the step advances at once. Otherwise it
                // waits for a chosen friend and copies it to PlayerStatus.
                if (supportTeamControl == null || supportTeamControl.currentBattleFriend != null)
                {
                    if (supportTeamControl != null)
                    {
                        PlayerStatus.current.currentBattleFriend = supportTeamControl.currentBattleFriend;
                    }
                    StartSetNextState();
                }
            }
            else if (nowState.mode == Setting.Chara)
            {
                // While a model loads or a dialog is open, touches are ignored and prevTouch is
                // not updated.
                if (TutorialUI.Instance.IsLoadingCharaModel() || DialogControl.exist) { return; }
            }
            else
            {
                // While the shared flag is still false, a Next step falls through to touch
                // handling.
                if (nowState.mode == Setting.Next && next)
                {
                    next = true;
                    EndTutorialStateState();
                    return;
                }
                else if (nowState.mode == Setting.Back) { return; }
            }

            if (!pushWait || !IsTouchWaitSetting(nowSetting))
            {
                return;
            }

            // For example, counts of 1 then 0 act once, while 0 then 0 do nothing.
            int touch = brivovio.TBinput.GetTouchCount();
            if (prevTouch > 0 && touch == 0)
            {
                // While IsEndCharaTalkLog reports true, a release calls EndCharaTalkLog. Otherwise
                // all three model slots are finished at once and the next step starts.
                if (nowState.mode == Setting.Chara && TutorialUI.Instance.IsEndCharaTalkLog())
                {
                   TutorialUI.Instance.EndCharaTalkLog();
                }
                else
                {
                    for (int i = 0; i < 3; i++)
                    {
                        EndCoroutine(ref chara[i]);
                        TutorialUI.Instance.SkipCharaAction(nowState.tableUid, i, DB.Instance.TutorialProgress.get_modelTalk_CharaId(nowState.tableUid, i));
                    }
                    StartSetNextState();
                }
            }
            prevTouch = touch;
        }

        /// <summary>
        /// These table lookups each return 0 when tableId has no TutorialProgress record.
        /// </summary>
        private uint GetMessage(uint tableId)
        {
            if (!DB.Instance.TutorialProgress.HasUIDRecord(tableId))
            {
                return 0;
            }

            return DB.Instance.TutorialProgress.get_message(tableId);
        }
        private uint GetName(uint tableId)
        {
            if (!DB.Instance.TutorialProgress.HasUIDRecord(tableId))
            {
                return 0;
            }

            return DB.Instance.TutorialProgress.get_charaName(tableId);
        }
        private float GetMessageOffset(uint tableId)
        {
            if (!DB.Instance.TutorialProgress.HasUIDRecord(tableId))
            {
                return 0;
            }

            return DB.Instance.TutorialProgress.get_screenRatio(tableId);
        }
        private int GetVoice(uint tableId)
        {
            if (!DB.Instance.TutorialProgress.HasUIDRecord(tableId))
            {
                return 0;
            }

            return (int)DB.Instance.TutorialProgress.get_voice(tableId);
        }
        private float GetVoiceWait(uint tableId)
        {
            if (!DB.Instance.TutorialProgress.HasUIDRecord(tableId))
            {
                return 0;
            }

            return DB.Instance.TutorialProgress.get_voiceWait(tableId);
        }
    }
}
