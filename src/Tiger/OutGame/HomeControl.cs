/*
 * Drives the home screen: Start gates footer buttons by player level, loads save data, prepares
 * the raid button and starts the LoadData coroutine. LoadData blocks input on this object through
 * GameControl.SetBlockObject while it awaits player status, tutorial or home information, club
 * notifications and banners. It then unblocks, wires buttons and badge subscriptions in
 * SetupButton, fires onLoaded and plays pending feature-unlock effects one after another. The
 * menuUnlockEffect field is shared state: while it holds an effect, further unlock effects and
 * OnInfo are held back, and the effect's completion callback clears it.
 */
using System.Collections;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using Tiger.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Linq;
using Sound;
using Message;

namespace Tiger.OutGame
{
    /// <summary>
    /// Most footer handlers return at once while GameControl reports this object blocked. Otherwise
    /// they switch scenes through GameControl.GotoScene.
    /// </summary>
    public class HomeControl : MonoBehaviour
    {
        // ボタン.
        [Header("Footer Button")]
        public ButtonAdapter missionButton;
        public ButtonAdapter questButton;
        public ButtonAdapter multiButton;
        public ButtonAdapter matchButton;
        public ButtonAdapter deckButton;
        public ButtonAdapter garageButton;
        public ButtonAdapter roomButton;
        [Space]
        public ButtonAdapter guildButton;
        /// <summary>
        /// Shown only while the club feature is locked by player level. It then holds message 14171
        /// formatted with the required level.
        /// </summary>
        [SerializeField] private Text _guildUnlockText = null;
        /// <summary>
        /// Visible only when the club is under maintenance and also unlocked, so a locked club
        /// shows the unlock text instead.
        /// </summary>
        [SerializeField] private Image _guildMaintenanceImage = null;
        [Space]
        public ButtonAdapter gashaButton;
        /// <summary>
        /// Visible exactly while the gasha maintenance flag is true. The gasha button is disabled
        /// at the same time.
        /// </summary>
        [SerializeField] private Image _gashaMaintenanceImage = null;
        [Space]
        public ButtonAdapter infoButton;
        public ButtonAdapter presentButton;
        public ButtonAdapter shopButton;
        public ButtonAdapter walkButton;
        public ButtonAdapter optionButton;
        public ButtonAdapter worldMapButton;
        public ButtonAdapter giftShopButton;

        // プレゼントとミッションの数表示テキスト
        [Header("Present")]
        public Text presentCountText;
        [Header("Mission")]
        public Text missionCountText;

        /// <summary>
        /// Shown by OpenBokoDialog only after the mission list request finishes. Its open and close
        /// events are forwarded to bokoNote in SetupButton.
        /// </summary>
        public DialogControl bokoDialog;
        public MissionTabControl bokoNote;

        //バナー.
        [Header("Banner")]
        public HomeBannerHolder bannerHolder;

        // Informaionブックマーク
        [Header("Info")]
        public BookmarkControl infoBookmark;

        /// <summary>
        /// Hidden in Start. LoadData shows it only when the home information reports a raid status
        /// different from common key 34019u.
        /// </summary>
        public UnityEngine.UI.Button raid;
        public GameObject raidBoss;
        public GameObject raidAccept;

        // キャンペーン.
        [Header("Campaign")]
        public GameObject campaignGasha;
        public GameObject campaignQuset;
        public GameObject campaignMissson;
        public GameObject campaignPvp;

        // 機能解禁
        [Header("Function Unlock")]
        public GameObject menuUnlockPrefab;
        /// <summary>
        /// Non-null while an unlock effect is playing. SetButtonUnlockEffect and OnInfo both check
        /// it to avoid overlap, and the effect's completion callback sets it back to null.
        /// </summary>
        public MenuUnlockEffect menuUnlockEffect;

        /// <summary>
        /// Passed to bannerHolder.LoadData and then invoked again by LoadData itself once buttons
        /// are wired.
        /// </summary>
        public UnityEvent onLoaded = new UnityEvent();

        void Start()
        {
            // Records the active scene as the home scene on the shared PlayerStatus before
            // anything else runs.
            PlayerStatus.current.homeSceneName = SceneManagerHelper.ActiveSceneName;
            // 解禁状態判定.
            CheckUnlock();

            // The save data is loaded before IsTutorial is read, here for the banner and below in
            // Start and LoadData, so it runs whether or not the scene holds a banner.
            LocalSaveData.Load();
            // チュートリアル進行中はバナーを非表示にする
            if (bannerHolder != null)
            {
                // During the tutorial the banner stays hidden. LoadData still calls
                // bannerHolder.LoadData without a null check, so the scene is expected to provide
                // the holder.
                bannerHolder.gameObject.SetActive(!LocalSaveData.Instance.IsTutorial());
            }

            if (raid != null)
            {
                // Kept hidden until LoadData knows the raid status. That way a stale raid button
                // is never shown while data loads.
                raid.gameObject.SetActive(false);
                raid.onClick.AddListener(() => {
                    // Taps during LoadData hit the block set by SetBlockObject and are ignored.
                    if (GameControl.IsBlocked(gameObject))
                    {
                        return;
                    }

                    RaidListControl.GoRaid(gameObject, null);
                    });
            }
            // チュートリアル進行中は、ステート情報を取得しない。
            if (LocalSaveData.Instance.IsTutorial())
            {
                // State polling is paused for the tutorial. LoadData clears this flag only after
                // the tutorial information request has completed.
                TutorialStateControl.tutorialStop = true;
            }

            // All network loading and button wiring happens in this coroutine, so every handler
            // attached in SetupButton only exists once it has finished.
            StartCoroutine(LoadData());
        }

        private int GetCommonKeyInt(uint id)
        {
            // An id of 0 returns 0 without touching the DB; every caller in this class passes a
            // nonzero key.
            if (id == 0) return 0;
            return DBaccessor.DB.Instance.CommonKeyValue.get_value_int(id);
        }

        /// <summary>
        /// 登録したイベントの処理と初期値を設定する.
        /// </summary>
        void SetupButton()
        {
            //ボタン.
            questButton.onClick.AddListener(OnQuest);
            // SetupButton is called once, near the end of LoadData. That is why these listeners
            // are added only after input has been unblocked and player data is loaded.
            multiButton.onClick.AddListener(OnMulti);
            matchButton.onClick.AddListener(OnMatch);
            deckButton.onClick.AddListener(OnDeck);
            garageButton.onClick.AddListener(OnGarage);
            roomButton.onClick.AddListener(OnRoom);
            guildButton.onClick.AddListener(OnGuild);
            gashaButton.onClick.AddListener(OnGasha);
            shopButton.onClick.AddListener(OnShop);
            walkButton.onClick.AddListener(OnWalk);
            infoButton.onClick.AddListener(OnInfo);
            presentButton.onClick.AddListener(OnPresent);
            optionButton.onClick.AddListener(OnOption);
            worldMapButton.onClick.AddListener(OnWorldMap);
            missionButton.onClick.AddListener(OnMission);
            giftShopButton.onClick.AddListener(OnGiftShop);

            // The mission note follows the dialog's lifecycle, so opening or closing the dialog
            // through any path keeps the note in step.
            bokoDialog.onOpen.AddListener((DialogControl _) => { bokoNote.OnOpen(); });
            bokoDialog.onClose.AddListener((DialogControl _) => { bokoNote.OnClose(); });

            //プレゼントとミッション達成数購読.
            PlayerStatus.current.presentCount.Subscribe(OnPresentCount).AddTo(this);
            // AddTo(this) ties each subscription to this component's lifetime, so the
            // subscriptions end when the home object is destroyed.
            PlayerStatus.current.missionCount.Subscribe(OnMissionCount).AddTo(this);

            // Notifiationバッジを初期化
            PlayerStatus.current.UpdateBadge();

            // 各NotificationBadge
            PlayerStatus.current.questNewBadge.SubscribeToSelect(questButton).AddTo(this);
            // Each badge property drives its button's notification display through
            // SubscribeToSelect. The badge values were just refreshed by UpdateBadge, so the first
            // values shown are current.
            PlayerStatus.current.multiBadge.SubscribeToSelect(multiButton).AddTo(this);
            PlayerStatus.current.matchBadge.SubscribeToSelect(matchButton).AddTo(this);
            PlayerStatus.current.deckBadge.SubscribeToSelect(deckButton).AddTo(this);
            PlayerStatus.current.garageBadge.SubscribeToSelect(garageButton).AddTo(this);
            PlayerStatus.current.roomBadge.SubscribeToSelect(roomButton).AddTo(this);
            PlayerStatus.current.guildBadge.SubscribeToSelect(guildButton).AddTo(this);
            PlayerStatus.current.gashaNewBadge.SubscribeToSelect(gashaButton).AddTo(this);
            PlayerStatus.current.shopBadge.SubscribeToSelect(shopButton).AddTo(this);
            PlayerStatus.current.missionBadge.SubscribeToSelect(missionButton).AddTo(this);
            PlayerStatus.current.infoBadge.SubscribeToSelect(infoButton).AddTo(this);
            PlayerStatus.current.presentBadge.SubscribeToSelect(presentButton).AddTo(this);
            // optionBadge is not computed anywhere else in this class. The CombineLatest below
            // writes friendBadge OR albumBadge into it, and this subscription then reflects that
            // on the option button.
            PlayerStatus.current.optionBadge.SubscribeToSelect(optionButton).AddTo(this);
            PlayerStatus.current.worldMapBadge.SubscribeToSelect(worldMapButton).AddTo(this);

            // オプションのバッジ
            Observable.CombineLatest(PlayerStatus.current.friendBadge, PlayerStatus.current.albumBadge, (x, y) => PlayerStatus.current.optionBadge.Value = x || y)
                .Subscribe()
                .AddTo(this);

            PlayerStatus.current.walkBadge.SubscribeToSelect(walkButton).AddTo(this);
        }

        private void CheckUnlock()
        {
            // If the DB is not ready, the buttons keep their scene-authored state; nothing is
            // disabled or relabelled.
            if (!DBaccessor.DB.IsReady)
            {
                Debug.LogWarning("DBの準備ができていません");
                return;
            }

            // Multi, walk and match are gated here by level alone. The club button is gated in
            // CheckPartialMaintenance because it also depends on the club maintenance flag.
            SetButtonUnlockState(multiButton, 22004u);
            SetButtonUnlockState(walkButton, 22003u);
            SetButtonUnlockState(matchButton, 22006u);
        }

        bool CheckUnlockEffect()
        {
            // Features are tried in a fixed order: multi, walk, match, then club. The method
            // returns true as soon as one effect starts, so each call plays at most one. LoadData
            // keeps calling it, waiting for each effect to end, until it returns false.
            if(SetButtonUnlockEffect(multiButton, 22004u, 
                ref LocalSaveData.Instance.is_unlockMulti, "マルチ機能", new Vector2(0, 100.0f), 180.0f))
            {
                return true;
            }
            if (SetButtonUnlockEffect(walkButton, 22003u, 
                ref LocalSaveData.Instance.is_unlockWalk, "おでかけ機能", new Vector2(100, 0), 90.0f))
            {
                return true;
            }
            if (SetButtonUnlockEffect(matchButton, 22006u, 
                ref LocalSaveData.Instance.is_unlockMatch, "対戦機能", new Vector2(0, 100.0f), 180.0f))
            {
                return true;
            }
            // The club effect is skipped while the club is under maintenance. Its saved flag stays
            // unset, so the effect can still play on a later visit once maintenance ends.
            var maintenance = PlayerStatus.current.isUnderMaintenance_club.Value;
            if (!maintenance)
            {
                if(SetButtonUnlockEffect(guildButton, 22005u, 
                    ref LocalSaveData.Instance.is_unlockGuild, "クラブ機能", new Vector2(100, 0), 90.0f))
                {
                    return true;
                }
            }
            return false;
        }

        // The rank keys that unlock the home buttons; the shrine (walk) screen shares the walk
        // button's key.
        public static class HomeButton
        {
            /// <summary>
            /// Public so other screens can gate their own entry points on the same rank keys as the
            /// home buttons.
            /// </summary>
            public const uint Multi = DBaccessor.COMMONKEYVALUE.REQUIRED_USER_RANK_UNLOCK_MODE_MULTI;
            public const uint Shrine = DBaccessor.COMMONKEYVALUE.REQUIRED_USER_RANK_UNLOCK_MODE_GOOUT;
        }

        /// <summary>
        /// ボタンの解禁確認
        /// </summary>
        public static void SetButtonUnlockState(ButtonAdapter button, uint definedRankValueUid)
        {
            if(button != null)
            {
                // Reads the required level from the common key table. Example: with a threshold of
                // 10 and player level 9, the button becomes non-interactable and its label becomes
                // message 14171 with 10. At level 10 the button becomes interactable.
                int unlockPlayerLevel = DBaccessor.DB.Instance.CommonKeyValue.IntValue(definedRankValueUid);

                bool isUnlocked = PlayerStatus.current.playerLevel.Value >= unlockPlayerLevel;
                button.targetButton.interactable = isUnlocked;
                if(isUnlocked == false)
                {
                    button.buttonLabel.text = MessageManager.Instance.GetMessage(14171, unlockPlayerLevel);
                }
            }
        }

        /// <summary>
        /// Returns false without doing anything while the info dialog is open, the saved flag is
        /// already set, the button is missing or another effect is playing. If the player's level
        /// reaches the threshold, it marks the feature unlocked, saves, and starts an effect
        /// anchored on the button.
        /// </summary>
        bool SetButtonUnlockEffect(ButtonAdapter button, uint definedRankValueUid, ref bool isUnlocked, 
            string funcName, Vector2 offset, float rotateAngle)
        {
            if(infoBookmark.isActiveAndEnabled)
            {
                return false;
            }

            if (isUnlocked)
            {
                return false;
            }

            if(button == null)
            {
                return false;
            }

            if(menuUnlockEffect != null)
            {
                return false;
            }

            int unlockPlayerLevel = DBaccessor.DB.Instance.CommonKeyValue.IntValue(definedRankValueUid);
            bool newUnlock = PlayerStatus.current.playerLevel.Value >= unlockPlayerLevel;
            if (newUnlock)
            {
                // The flag is set and saved before the effect plays. The effect therefore does not
                // repeat on later visits even if the scene is left mid-animation.
                isUnlocked = true;
                LocalSaveData.Save();

                // If the prefab has no MenuUnlockEffect component, the method returns false with
                // the flag already saved. That feature's effect is then not shown, and the loop in
                // LoadData moves on.
                menuUnlockEffect = Instantiate(menuUnlockPrefab).GetComponent<MenuUnlockEffect>();
                if(menuUnlockEffect != null)
                {
                    SoundManager.PlaySE(DBaccessor.SOUNDSE.Defs.SE_1080);
                    // The completion callback clears menuUnlockEffect. This ends the wait loop in
                    // LoadData and lets the next feature's effect or OnInfo proceed.
                    menuUnlockEffect.Init(button.GetComponent<RectTransform>(), 
                        funcName,
                        () => { menuUnlockEffect = null; },
                        offset, rotateAngle);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ボタンの部分メンテ確認
        /// </summary>
        private void CheckPartialMaintenance()
        {
            //ガシャ判定.
            PlayerStatus.current.isUnderMaintenance_gasha.Subscribe(isUnderMaintenance =>
            {
                // Re-evaluated on every change of the gasha maintenance flag, so the button and
                // the maintenance image always stay opposite.
                gashaButton.targetButton.interactable = !isUnderMaintenance;
                _gashaMaintenanceImage.gameObject.SetActive(isUnderMaintenance);
            }).AddTo(this);

            //クラブ判定.
            PlayerStatus.current.isUnderMaintenance_club.Subscribe(isUnderMaintenance =>
            {
                // The club state combines level and maintenance. Unlocked and not in maintenance
                // gives an active button. Unlocked and in maintenance gives a disabled button with
                // the maintenance image. Locked gives a disabled button with the unlock text,
                // whatever the maintenance flag is.
                int definedRankValue = DBaccessor.DB.Instance.CommonKeyValue.IntValue(22005u);
                bool isUnlocked = PlayerStatus.current.playerLevel.Value >= definedRankValue;
                guildButton.interactable = !isUnderMaintenance && isUnlocked;
                _guildMaintenanceImage.gameObject.SetActive(isUnderMaintenance && isUnlocked);
                _guildUnlockText.gameObject.SetActive(!isUnlocked);
                // The text is filled in even when it is hidden, so it is already correct if the
                // object is shown later.
                _guildUnlockText.text = MessageManager.Instance.GetMessage(14171, definedRankValue);
            }).AddTo(this);
        }

        /// <summary>
        /// キャンペーンの表示確認
        /// </summary>
        private void SetupCampaignDisplay()
        {
            if (campaignGasha != null)
            {
                // Each marker reflects the campaign manager's answer at the time of the call. It
                // is not refreshed after LoadData finishes.
                campaignGasha.SetActive(CampaignManager.IsCampaign(13001u, -1));
            }
            if (campaignQuset != null)
            {
                campaignQuset.SetActive(CampaignManager.IsCampaign(14001u, -1));
            }
            if (campaignMissson != null)
            {
                campaignMissson.SetActive(CampaignManager.IsCampaign(15001u, -1));
            }
            if (campaignPvp != null)
            {
                int playerLevel = PlayerStatus.current.playerLevel.Value;
                int playerRankdefinedRankValue = GetCommonKeyInt(22006u);

                // The PvP campaign marker appears only once the player's level reaches the
                // threshold under key 22006u, the same key that gates the match button. Below
                // that, it is hidden regardless of any campaign.
                campaignPvp.SetActive((playerLevel >= playerRankdefinedRankValue) ? CampaignManager.IsCampaign(16001u, -1) : false);
            }
        }

        /// <summary>
        /// プレゼントBOXに通知するかどうか判定.
        /// </summary>
        /// <param name="count">プレゼントの数.</param>
        void OnPresentCount(int count)
        {
            if (count > 0)
            {
                // The display is capped at two digits: a count of 150 shows "99", while the badge
                // only depends on the count being positive.
                count = Mathf.Min(count, 99);
                presentCountText.text = count.ToString();
                PlayerStatus.current.presentBadge.Value = true;
            }
            else
            {
                PlayerStatus.current.presentBadge.Value = false;
            }
        }

        /// <summary>
        /// ミッションに通知するかどうか判定.
        /// </summary>
        /// <param name="count">ミッションの数.</param>
        void OnMissionCount(int count)
        {
            if (count > 0)
            {
                count = Mathf.Min(count, 99);
                missionCountText.text = count.ToString();
                PlayerStatus.current.missionBadge.Value = true;
            }
            else
            {
                PlayerStatus.current.missionBadge.Value = false;
            }
        }

        /// <summary>
        /// デッキ画面へ遷移.
        /// </summary>
        public void OnDeck()
        {
            if(GameControl.IsBlocked(gameObject) == true)
            {
                return;
            }
            GameControl.GotoScene("UnitEdit", true, true, false,
                                  HeaderControl.StaminaType.Stamina,
                                  10005u,
                                  10123u,
                                  true);
        }

        /// <summary>
        /// ガレージ画面へ遷移
        /// </summary>
        public void OnGarage()
        {
            if(GameControl.IsBlocked(gameObject) == true)
            {
                return;
            }
            // A list mode of CardLevelUp or TankLevelUp is kept, so the garage reopens on the last
            // tab. Any other mode stored by other screens is reset to CardLevelUp.
            if (LocalSaveData.Instance.listMode != ListControl.ListMode.CardLevelUp
                && LocalSaveData.Instance.listMode != ListControl.ListMode.TankLevelUp)
            {
                LocalSaveData.Instance.listMode = ListControl.ListMode.CardLevelUp;
            }
            GameControl.GotoScene("CardAndTankList", true, true, false,
                                  HeaderControl.StaminaType.Stamina,
                                  10000u,
                                  10115u,
                                  true);
        }

        /// <summary>
        /// クエスト画面へ遷移.
        /// </summary>
        public void OnQuest()
        {
            if(GameControl.IsBlocked(gameObject) == true)
            {
                return;
            }
            GameControl.GotoScene("StageSelect_002", true, true, false,
                                  HeaderControl.StaminaType.Stamina,
                                  10000u,
                                  0u,
                                  false);
        }

        /// <summary>
        /// マルチ画面へ遷移.
        /// </summary>
        public void OnMulti()
        {
            if(GameControl.IsBlocked(gameObject) == true)
            {
                return;
            }
            GameControl.GotoScene("MultiMain", true, true, false,
                                  HeaderControl.StaminaType.Stamina,
                                  10006u,
                                  0u,
                                  true);
        }

        /// <summary>
        /// 対戦画面へ遷移.
        /// </summary>
        public void OnMatch()
        {
            if(GameControl.IsBlocked(gameObject) == true)
            {
                return;
            }
            GameControl.GotoScene("PvPmain_002", true, true, false,
                                  HeaderControl.StaminaType.PvPTicket,
                                  10008u,
                                  12496u,
                                  true);
        }


        /// <summary>
        /// クラブ画面へ遷移.
        /// </summary>
        public void OnGuild()
        {
            if(GameControl.IsBlocked(gameObject) == true)
            {
                return;
            }
            GameControl.GotoScene("Guild", true, true, false,
                                  HeaderControl.StaminaType.Stamina,
                                  10002u,
                                  12846u,
                                  true);
        }


        /// <summary>
        /// ルーム画面へ遷移.
        /// </summary>
        public void OnRoom()
        {
            if(GameControl.IsBlocked(gameObject) == true)
            {
                return;
            }
            GameControl.GotoScene("MemberSelect", true, true, false,
                                  HeaderControl.StaminaType.Stamina,
                                  10005u,
                                  15098u,
                                  true);
        }


        /// <summary>
        /// 運営メッセージ一覧画面へ遷移.
        /// </summary>
        public void OnInfo()
        {
            // There is no block check here. This is not a button-only path: LoadData also calls it
            // directly, and it is suppressed only while an unlock effect is playing.
            if(menuUnlockEffect == null)
            {
                infoBookmark.SetBookmark(new Bookmark[] { BookmarkManager.GetBookmark(10u) });
                infoBookmark.ShowDialog();
            }
        }


        /// <summary>
        /// プレゼントBOX画面へ遷移.
        /// </summary>
        public void OnPresent()
        {
            if(GameControl.IsBlocked(gameObject) == true)
            {
                return;
            }
            GameControl.GotoScene("PresentBox", true, true, false,
                                  HeaderControl.StaminaType.Stamina,
                                  10005u,
                                  15149u,
                                  true);
        }


        /// <summary>
        /// ショップ画面へ遷移.
        /// </summary>
        public void OnShop()
        {
            if(GameControl.IsBlocked(gameObject) == true)
            {
                return;
            }
            GameControl.GotoScene("Shop", true, true, false,
                                  HeaderControl.StaminaType.Stamina,
                                  10003u,
                                  15082u,
                                  true);
        }


        /// <summary>
        /// おでかけ画面へ遷移.
        /// </summary>
        public void OnWalk()
        {
            if(GameControl.IsBlocked(gameObject) == true)
            {
                return;
            }
            GameControl.GotoScene("Walk", true, true, false,
                                  HeaderControl.StaminaType.Stamina,
                                  1u,
                                  15097u,
                                  true);
        }

        public void OnMission()
        {
            // There is no block check. The dialog opens only after the mission list request has
            // been yielded on, so it shows refreshed data.
            StartCoroutine(OpenBokoDialog());
        }

        public void OnGiftShop()
        {
            HeaderControl.OnShop(false);
        }

        IEnumerator OpenBokoDialog()
        {
            yield return ApiControl.MissionList(null);
            bokoDialog.Show();
        }

        public static void GotoMission()
        {
            // Sets the flag on the shared PlayerStatus before loading the Home scene, so the flag
            // survives the scene change.
            PlayerStatus.current.isMissionOnce = true;
            GameControl.GotoScene("Home", true, false, false,
                                  HeaderControl.StaminaType.Stamina,
                                  1u,
                                  0u,
                                  true);
        }

        /// <summary>
        /// ガチャ画面へ遷移.
        /// </summary>
        public void OnGasha()
        {
            if(GameControl.IsBlocked(gameObject) == true)
            {
                return;
            }
            // Resets the gasha category to 0 before opening the gasha scene.
            PlayerStatus.current.gashaCategoryId = 0;
            GameControl.GotoScene("Gasha", false, false, false,
                                  HeaderControl.StaminaType.Stamina,
                                  10005u,
                                  10124u,
                                  true);
        }


        /// <summary>
        /// オプション画面へ遷移.
        /// </summary>
        public void OnOption()
        {
            if(GameControl.IsBlocked(gameObject) == true)
            {
                return;
            }
            GameControl.GotoScene("Option", true, true, false,
                                  HeaderControl.StaminaType.Stamina,
                                  10000u,
                                  0u,
                                  true);
        }


        /// <summary>
        /// ワールドマップへ遷移.
        /// </summary>
        public void OnWorldMap()
        {
            if(GameControl.IsBlocked(gameObject) == true)
            {
                return;
            }
            // The world map transition runs as a coroutine hosted on this component, so it stops
            // if this object is destroyed first.
            StartCoroutine(WorldMapControl.GoToWorldMap());
        }

        /// <summary>
        /// ホーム画面のロード
        /// </summary>
        IEnumerator LoadData()
        {
            // The campaign markers are hidden for the whole load. SetupCampaignDisplay turns on
            // the applicable ones once data is in.
            if (campaignGasha != null)
            {
                campaignGasha.SetActive(false);
            }
            if (campaignQuset != null)
            {
                campaignQuset.SetActive(false);
            }
            if (campaignMissson != null)
            {
                campaignMissson.SetActive(false);
            }
            if (campaignPvp != null)
            {
                campaignPvp.SetActive(false);
            }

            // Blocks this object's handlers until SetBlockObject(null) near the end. If any
            // yielded request never finishes, the home buttons stay blocked.
            GameControl.SetBlockObject(gameObject);
            yield return PlayerStatus.current.LoadData();

            // チュートリアル進行中
            if (LocalSaveData.Instance.IsTutorial())
            {
                // Tutorial information is fetched before polling resumes. This matches the flag
                // set in Start.
                yield return StartCoroutine(ApiControl.TutorialInformation(null));
                TutorialStateControl.tutorialStop = false;
            }

            //ヘッダーのBackボタンを有効にする
            HeaderControl.SetExitOnBack(true);
            //各ヘルプ用特殊処理の除去
            HeaderControl.ClearState();

            if (!LocalSaveData.Instance.IsTutorial())
            {
                // Home情報を取得
                yield return ApiControl.HomeInformation(!PlayerStatus.current.isHomeUpdated, (ApiHomeInformation res) =>
                {

                    // A raid status equal to common key 34019u leaves the raid UI hidden.
                    // Otherwise the button appears, and the boss and accept objects show when the
                    // status equals keys 34020u and 34021u respectively.
                    if (PlayerStatus.current.raid_status != GetCommonKeyInt(34019u))
                    {
                        if (raid != null)
                        {
                            raid.gameObject.SetActive(true);
                        }
                        if (raidBoss != null)
                        {
                            raidBoss.SetActive(PlayerStatus.current.raid_status == GetCommonKeyInt(34020u));
                        }
                        if (raidAccept != null)
                        {
                            raidAccept.SetActive(PlayerStatus.current.raid_status == GetCommonKeyInt(34021u));
                        }
                    }

                    // Maintenance subscriptions are set up inside the home information callback,
                    // after the response arrives. In the tutorial, where no home request is made,
                    // they are set up directly.
                    CheckPartialMaintenance();
                });
            }
            else
            {
                CheckPartialMaintenance();
            }

            // Marks home data as fetched. Later visits then pass false as the first argument of
            // HomeInformation.
            PlayerStatus.current.isHomeUpdated = true;

            // キャンペーン表示設定.
            SetupCampaignDisplay();

            // クラブ情報取得.
            if (!LocalSaveData.Instance.IsTutorial())
            {
                // Club notifications are requested only outside the tutorial. The club badge icon
                // is refreshed from the response.
                yield return ApiControl.ClubNotificationlist((ApiClubNotificationlist res) =>
                {
                    PlayerStatus.current.UpdateClubBadgeIcon();
                });
            }

            // Notifiationバッジを更新
            PlayerStatus.current.UpdateBadge();

            // バナーのロード
            yield return bannerHolder.LoadData(onLoaded);

            // デッキ、チーム編成（仮配置）を破棄
            PlayerStatus.current.DiscardDeckAndTeamArrange();

            // Input is unblocked before buttons are wired and before the unlock effects run. Taps
            // are therefore accepted while effects play, but OnInfo is held back.
            GameControl.SetBlockObject(null);

            // 登録したイベントの処理と初期値を設定する.
            SetupButton();

            // Fires after SetupButton, so listeners see a fully wired screen.
            onLoaded.Invoke();

            CardIconControl.SetStatusType("LevelSort");
            TankIconControl.SetStatusType("LevelSort");

            // デッキのオーダーデータをクリア
            Deck.ClearAll();

            // 自動でInfomationを開く
            if (PlayerStatus.current.isNewsUpdated && !LocalSaveData.Instance.IsTutorial())
            {
                // News opens automatically at most once per update outside the tutorial, because
                // the flag is cleared right after.
                OnInfo();
                PlayerStatus.current.isNewsUpdated = false;
            }

            // Waits for the info dialog to close. SetButtonUnlockEffect refuses to start while it
            // is open, so effects would otherwise be skipped.
            while(infoBookmark.isActiveAndEnabled)
            {
                yield return null;
            }

            // Plays pending unlock effects one at a time. Each pass starts at most one effect, and
            // the inner loop waits until its completion callback clears menuUnlockEffect.
            while(CheckUnlockEffect())
            {
                while(menuUnlockEffect != null)
                {
                    yield return null;
                }
            }
        }
    }
}
