/*
 * Runs the full-screen super-attack sequence as a state machine that Update advances one step per
 * frame. Play counts the use, looks up the resource row and the commander card, and starts loading
 * the cut-in assets. Update then moves through cut-in loading, cut-in playback, a fade-out,
 * cutscene preparation, optional voice loading, a fade-in, cutscene playback and a closing fade. A
 * failed lookup in Play, a failed cutscene preparation, or a skip agreed through the network sends
 * the sequence to the RESET_* states, which release the same resources. Both routes end in one
 * shared fade-in wait that reports leftover time, lifts the input locks and sets FINISH.
 */
namespace Tiger.InGame.Directions
{
    using DBaccessor;
    using Message;
    using Sound;
    using Tiger.Common;
    using Tiger.InGame;
    using Tiger.InGame.UI;
    using Tiger.OutGame;
    using Tiger.Photon;
    using UnityEngine;
    using Button = UnityEngine.UI.Button;
    using Object = UnityEngine.Object;

    /// <summary>
    /// 超攻撃による発射アクション演出.
    /// </summary>
    public class Action_ExtraAttack : IBattleDirection
    {
        /// <summary>演出フェードアウト時間.</summary>
        private const float FADE_TIME = 0.7f;
        /// <summary>演出フェード待機時間.</summary>
        private const float WAIT_TIME = 30f;
        /// <summary>演出全体の時間.</summary>
        private const float DIRECTION_LENGTH = 64.3f;

        /// <summary>超攻撃アクションの減少時間の通知先デリゲート.</summary>
        public delegate void ReductionTimeDelegate(float time);

        /// <summary>演出の更新状態.</summary>
        protected enum eEffectStatus
        {
            /// <summary>
            /// The declaration order is part of the logic: Update advances the timer only while the
            /// status is below FINISH, and skip checks are ignored from END_FADEOUT_WAIT onward, so
            /// every RESET_* state, placed after FINISH, stops the timer and cannot be skipped
            /// again.
            /// </summary>
            NONE,
            CUTIN_LOAD_WAIT,
            CUTIN_PLAY,
            START_FADEOUT_WAIT,
            VOICE_LOAD_WAIT,
            INIT,
            START_FADEIN_WAIT,
            EFFECT_PLAY,
            END_FADEOUT_WAIT,
            END_FADEIN_WAIT,
            FINISH,
            RESET_START,
            RESET_FADEOUT,
            RESET_FADEOUT_WAIT,
            RESET_RELEASE,
            RESET_FADEIN_WAIT,
        }

        /// <summary>演出の更新状態.</summary>
        protected eEffectStatus _status;

        /// <summary>攻撃アクションを行っているActorクラスのインスタンス.</summary>
        protected Actor _attackActor;

        /// <summary>攻撃アクションを受けているActorクラスのインスタンス.</summary>
        protected Actor _targetkActor;

        /// <summary>実行アクションの要因となった発射スキルアクションUID.</summary>
        protected uint _actionUID;

        /// <summary>表示するスキルカットインUIのインスタンス.</summary>
        protected ExtraAttackCutin _cutinObj;

        /// <summary>カットインリソースのロードを制御するための変数.</summary>
        protected ExtraCutinResourceLoader _cutinLoader;

        /// <summary>経過時間を保持する.</summary>
        protected TimeWait _elapsedTime;

        /// <summary>超攻撃アクションの減少時間の通知先デリゲート.</summary>
        protected ReductionTimeDelegate _reductionDelegate;

        /// <summary>演出テロップキャプションの制御情報.</summary>
        protected IExtraCutsceneCaption _caption;

        /// <summary>演出をDB解析したデータを保持する.</summary>
        protected DBaccessor.BATTLEEXTRAATTACKRESOURCE _loadResource;

        /// <summary>演出カットシーンのコントローラー.</summary>
        protected ExtraAttackCutsceneController _cutsceneController = new ExtraAttackCutsceneController();

        /// <summary>演出パーツの親オブジェクト.</summary>
        protected ExtraAttackParent _parentObj;

        /// <summary>演出スキップボタン.</summary>
        protected Button _skipBtn;

        /// <summary>スキップした時点での対戦ターン数(未スキップ時点では-1).</summary>
        protected long cachedTurnCountOnSkip = -1;

        /// <summary>チャット.</summary>
        protected StampChatIngameControl _chat;

        /// <summary>コンストラクタ.</summary>
        public Action_ExtraAttack(Actor attack, Actor target, ReductionTimeDelegate callback, uint actionUID, bool isTalkSkip = false)
        {
            // Chat exists only in multiplayer; elsewhere the field stays null, and every later
            // show or hide checks for null first.
            _chat = GameStatus.IsMulti ? BattleManager.Instance.Views.FixUI.Chat : null;
            // The flag is raised at construction rather than in Play, and it is cleared only in
            // the shared final fade-in wait.
            BattleManager.Instance.ExtraAttack = true;

            _cutinLoader = new ExtraCutinResourceLoader();
            // The timer spans DIRECTION_LENGTH (64.3 seconds). Play starts it and Update advances
            // it. Whatever RestSecond holds at the end is passed to the reduction delegate.
            _elapsedTime = new TimeWait(this.GetDirectionLength(), null, BattleDirectionTyming.OnLastInActor);

            _attackActor = attack;
            _targetkActor = target;
            // An actionUID of 0 falls back to the attacker's lethal action. The resolved UID then
            // keys the caption message, the resource row, the discharge check, the skill name and
            // the main-action check in OnPostProcess.
            _actionUID = actionUID == 0 ? _attackActor.ActionSettings.lethalActionUid : actionUID;
            _reductionDelegate = callback;

            _parentObj = ExtraAttackParent.Instance;
            // The shared parent is activated here and deactivated only in the final wait state.
            // The cut-in instance is created under it.
            _parentObj.gameObject.SetActive(true);

            // The attacker's own team shows its caption on the left; any other team shows it on
            // the right.
            ExtraCutsceneCaptionBundle.Direction direction = attack.JoinTeam.teamId == TeamID.Own ? ExtraCutsceneCaptionBundle.Direction.Left : ExtraCutsceneCaptionBundle.Direction.Right;
            _caption = _parentObj.CaptionBundle.GetControl(direction);
            if (_caption != null)
            {
                ActionMessage msg = null;
                if (BattleManager.Instance.Views.FixUI.TryGetActionMessage(_actionUID, ref msg))
                {
                    // A level of 0 or below gives an empty level line. Otherwise the level is
                    // formatted into a message looked up by id.
                    string levelText = msg.level <= 0 ? string.Empty : Message.MessageManager.Instance.GetMessage(10021, msg.level);
                    _caption.SetCaption(msg.name)
                            .SetLevel(levelText)
                            .SetFlavor(msg.flavor);
                }
                else
                {
                    // When no action message exists for the UID, all three caption texts are
                    // blanked, so the control shows nothing.
                    _caption.SetCaption(string.Empty)
                            .SetLevel(string.Empty)
                            .SetFlavor(string.Empty);
                }
            }

            // The skip listener is attached here, but the button stays hidden until the INIT
            // state.
            this.InitSkipButton();

            // プレイヤー側のみ演出前に超攻撃キャラの会話を実行する処理
            if (attack.JoinTeam.teamId == TeamID.Own && !isTalkSkip)
            {
                BattleCharaTalkManager.Instance.RequestCharaTalk((int)BattleCharaTalkConstants.TRIGGERTYPE.BATTLE_CHARA_TALK_152_超攻撃演出開始, attack);
            }
        }

        /// <summary>演出が終了したか判断する.</summary>
        public bool IsFinish()
        {
            return _status == eEffectStatus.FINISH;
        }

        /// <summary>演出全体の時間を返す.</summary>
        public float GetDirectionLength()
        {
            return DIRECTION_LENGTH;
        }

        /// <summary>演出の開始タイミングを返す.</summary>
        public BattleDirectionTyming GetTyming()
        {
            return BattleDirectionTyming.OnLastOfAll;
        }

        /// <summary>演出に関係しているActorクラスを返す.</summary>
        public Actor GetActor()
        {
            return _attackActor;
        }

        /// <summary>演出の初期化時に1度だけ実行する.</summary>
        public virtual void Play()
        {
            var buttonBlockProvider = ButtonBlockProvider.Instance;
            if (buttonBlockProvider != null)
            {
                // Button blocking is widened for the length of the sequence. It is set back to
                // None only in the final wait state.
                buttonBlockProvider.ChangeTyming(ButtonBlockTyming.OnOutOfWave | ButtonBlockTyming.OnHitStop);
            }

            // The back key stays disabled until the end of the shared final fade-in wait.
            BackKeyService.Instance.SetEnable(false);

            // Counting happens before every early exit, so a sequence that aborts to RESET_RELEASE
            // is still counted.
            this.ChallangeCount();

            if (_attackActor.CanDischarge(_actionUID))
            {
                DirectionUtility.OnActionDischarge(_attackActor);
            }

            BattleManager battleManager = BattleManager.Instance;
            battleManager.OnStartExtra(_attackActor);

            _elapsedTime.Play();

            // A row whose uid is 0 means there are no resources for this action. The sequence then
            // jumps straight to cleanup, with no cut-in and no fade-out.
            _loadResource = DB.Instance.BattleExtraAttackResource[_actionUID];
            if (_loadResource.uid == 0)
            {
                this.ChangeStatus(eEffectStatus.RESET_RELEASE);
                return;
            }

            // アクターの死亡判定を行う
            {
                TankView animeActor = battleManager.Views.GetTankView(_attackActor);
                // A knocked-out attacker whose tank is already showing the Crash animation gets no
                // cut-in; the sequence goes to cleanup instead.
                if (_attackActor == null || (_attackActor.IsKnockOut && animeActor.GetTankAnimID() == TankAnimationID.Crash))
                {
                    this.ChangeStatus(eEffectStatus.RESET_RELEASE);
                    return;
                }
            }

            // isRight is true for the player's team. It selects the card source here and the
            // prefab definition below.
            bool isRight = (_attackActor.JoinTeam.teamId == TeamID.Own);

            uint charaUid = 0;
            if (isRight)
            {
                charaUid = _attackActor.CommanderCardUid;
            }
            else
            {
                // For the other side, a commander UID of 0 aborts. In PvP the card UID comes
                // straight from the actor; otherwise it is read from the commander's character
                // row.
                uint cardUid = _attackActor.CommanderUid;
                if (cardUid == 0)
                {
                    this.ChangeStatus(eEffectStatus.RESET_RELEASE);
                    return;
                }
                charaUid = (GameStatus.IsPvP) ? _attackActor.CommanderCardUid : DB.Instance.CharacterInfo[cardUid].card_uid;
            }

            CARDINFO cardInfo = DB.Instance.CardInfo[charaUid];
            if (cardInfo.uid == 0)
            {
                // An empty card row has no cut-in to show, so the sequence goes to cleanup.
                this.ChangeStatus(eEffectStatus.RESET_RELEASE);
                return;
            }

            // One of two fixed prefab definition ids is chosen by side. The card graphic, the
            // front image and a frame derived from attribute and rarity are then loaded alongside
            // it.
            uint prefabDefUID = (isRight) ? 272000u : 272001u;
            uint cardUID = cardInfo.CardGraphicId;
            uint card_frontUID = cardInfo.CardFrontImage;
            uint card_frameUID = DB.Instance.AttributeType.get_card_image_frame(cardInfo.AttributeType, cardInfo.Rarity);
            _cutinLoader.SetLoadTargetsFromUid(prefabDefUID, cardUID, card_frontUID, card_frameUID);
            // The load is asynchronous; CUTIN_LOAD_WAIT polls IsLoaded every frame.
            _cutinLoader.LoadAsync();

            this.ChangeStatus(eEffectStatus.CUTIN_LOAD_WAIT);
        }

        /// <summary>演出の更新.</summary>
        public virtual void Update(float elapsedSecond)
        {
            BattleView battleView = BattleManager.Instance.Views;
            // The timer stops at FINISH and in all RESET_* states, because those values sort after
            // FINISH. After a skip, RestSecond therefore holds the value it had when the reset
            // began.
            if (_status < eEffectStatus.FINISH)
            {
                _elapsedTime.Update(elapsedSecond);
            }

            // The skip check runs before the switch, so an agreed skip turns the status into
            // RESET_START before this frame's state handling.
            this.CheckSkipCondition();

            switch (_status)
            {
                case eEffectStatus.CUTIN_LOAD_WAIT:
                    if (_cutinLoader.IsLoaded)
                    {
                        uint uid = _loadResource.cutsceneID;
                        bool bEnemyField = false;
                        // The rival side uses its own cutscene only when enemyCutsceneID is
                        // positive; that choice also sets the enemy-field flag passed to PreLoad.
                        if (_attackActor.JoinTeam.teamId == TeamID.Rival && _loadResource.enemyCutsceneID > 0)
                        {
                            uid = _loadResource.enemyCutsceneID;
                            bEnemyField = true;
                        }
                        _cutsceneController.PreLoad(uid, _loadResource.isSimpleField != 0, bEnemyField);

                        // Game speed stays suspended from here until END_FADEOUT_WAIT or
                        // RESET_RELEASE resumes it.
                        GameSpeed.Instance.Suspend();   // カットイン開始時にスロー再生停止
                        this.AttachPrefabCutin();
                        this.ChangeStatus(eEffectStatus.CUTIN_PLAY);
                    }
                    break;

                case eEffectStatus.CUTIN_PLAY:
                    if (_cutinObj.IsFinish)
                    {
                        battleView.PlayFadeOut(FADE_TIME);
                        this.ChangeStatus(eEffectStatus.START_FADEOUT_WAIT);
                    }
                    break;

                case eEffectStatus.START_FADEOUT_WAIT:
                    // The state advances only when the fade-out has completed and the cutscene
                    // preload started in CUTIN_LOAD_WAIT has finished.
                    if (!battleView.IsFading() && _cutsceneController.IsLoaded())
                    {
                        bool canPlay = _cutsceneController.Prepare(_attackActor, _targetkActor, _loadResource.voiceGroupId);
                        if (!canPlay)
                        {
                            // A failed Prepare goes through RESET_START, so the fade and any
                            // pending loads are awaited before release. The return skips the rest
                            // of this frame.
                            this.ChangeStatus(eEffectStatus.RESET_START);
                            return;
                        }

                        BattleManager.Instance.ExtendAttackView(false);

                        // VOICE_LOAD_WAIT is skipped when the voice is already loaded.
                        this.ChangeStatus(_cutsceneController.IsLoadedVoice() ? eEffectStatus.INIT : eEffectStatus.VOICE_LOAD_WAIT);
                    }
                    break;

                case eEffectStatus.VOICE_LOAD_WAIT:
                    if (!battleView.IsFading() && _cutsceneController.IsLoadedVoice())
                    {
                        this.ChangeStatus(eEffectStatus.INIT);
                    }
                    break;

                // INIT lasts one frame. It hides chat, starts the fade-in and the cutscene
                // together, and reveals the skip button.
                case eEffectStatus.INIT:
                    // 演出中はチャット非表示
                    if (null != _chat)
                    {
                        _chat.gameObject.SetActive(false);
                    }

                    battleView.PlayFadeIn(FADE_TIME);
                    _cutsceneController.CutscenePlay();
                    if (null != _skipBtn)
                    {
                        _skipBtn.gameObject.SetActive(true);
                    }
                    this.ChangeStatus(eEffectStatus.START_FADEIN_WAIT);
                    break;

                case eEffectStatus.START_FADEIN_WAIT:
                    // The caption starts only after the fade-in has completed.
                    if (!battleView.IsFading())
                    {
                        this.ChangeStatus(eEffectStatus.EFFECT_PLAY);
                        if (_caption != null)
                        {
                            _caption.Play();
                        }
                    }
                    break;

                case eEffectStatus.EFFECT_PLAY:
                    // The end of cutscene playback triggers the closing fade-out.
                    if (!_cutsceneController.IsCutscenePlaying())
                    {
                        battleView.PlayFadeOut(FADE_TIME);
                        this.ChangeStatus(eEffectStatus.END_FADEOUT_WAIT);
                    }
                    break;

                case eEffectStatus.END_FADEOUT_WAIT:
                    if (!battleView.IsFading())
                    {
                        // チャットを表示する
                        if (null != _chat)
                        {
                            _chat.gameObject.SetActive(true);
                        }

                        // 超砲撃の処理後に落ちても安全にUIが戻るようにフェード処理を開始する
                        battleView.PlayFadeIn(FADE_TIME);

                        // Teardown happens in the same frame the fade-in starts: the cut-in is
                        // destroyed, the cutscene is finished, speed is resumed and the attack
                        // view is restored.
                        this.DetachPrefab();
                        _cutsceneController.CutsceneFinish();

                        GameSpeed.Instance.Resume();    // カットイン終了時にスロー再生再開
                        BattleManager.Instance.ExtendAttackView(true);
                        this.FinalizeSkipButton();

                        // OnPostProcess runs while the fade-in is in progress, so its camera move
                        // happens during that fade-in.
                        this.OnPostProcess();
                        this.ChangeStatus(eEffectStatus.END_FADEIN_WAIT);
                    }
                    break;

                case eEffectStatus.END_FADEIN_WAIT:
                // The normal and the reset routes converge here, so both release the input locks
                // and notify OnEndExtra the same way.
                case eEffectStatus.RESET_FADEIN_WAIT:
                    if (!battleView.IsFading())
                    {
                        BattleManager.Instance.ExtraAttack = false;
                        if (_reductionDelegate != null)
                        {
                            float restTime = _elapsedTime.RestSecond;
                            // Remaining time is reported only when positive, and the delegate is
                            // then cleared, so it fires at most once. For example, a RestSecond of
                            // 24.3 passes 24.3.
                            if (0f < restTime)
                            {
                                _reductionDelegate(restTime);
                                _reductionDelegate = null;
                            }
                        }

                        BattleManager.Instance.OnEndExtra(_attackActor);
                        _parentObj.gameObject.SetActive(false);
                        // The parent reference is dropped after deactivation.
                        _parentObj = null;

                        IProvideButtonBlock buttonBlockProvider = ButtonBlockProvider.Instance;
                        if (buttonBlockProvider != null)
                        {
                            buttonBlockProvider.ChangeTyming(ButtonBlockTyming.None);
                        }

                        BackKeyService.Instance.SetEnable(true);
                        this.ChangeStatus(eEffectStatus.FINISH);
                    }
                    break;

                case eEffectStatus.FINISH:
                    break;

                case eEffectStatus.RESET_START:
                    // A 0.35-second fade-out starts unless the current fade target alpha is
                    // already 1. The state moves on to the wait either way.
                    if (battleView.GetToAlpha() != 1f)
                    {
                        battleView.PlayFadeOut(0.35f);
                    }
                    this.ChangeStatus(eEffectStatus.RESET_FADEOUT_WAIT);
                    break;

                case eEffectStatus.RESET_FADEOUT_WAIT:
                    // Cleanup waits until the fade has finished and neither the cut-in loader nor
                    // the cutscene controller is loading, so nothing is released mid-load.
                    if (!battleView.IsFading() && !_cutinLoader.IsLoading && !_cutsceneController.IsLoading())
                    {
                        this.ChangeStatus(eEffectStatus.RESET_RELEASE);
                    }
                    break;

                case eEffectStatus.RESET_RELEASE:
                    if (_caption != null)
                    {
                        // The caption is stopped here because a skip can arrive while it is
                        // playing in EFFECT_PLAY.
                        _caption.Stop();
                    }
                    // Calling DetachPrefab and CutsceneFinish here is reachable from Play's early
                    // exits, before anything was loaded or instantiated.
                    this.DetachPrefab();
                    _cutsceneController.CutsceneFinish();

                    BattleManager.Instance.ExtendAttackView(true);
                    GameSpeed.Instance.Resume();    // カットイン終了時にスロー再生再開

                    // Chat is restored and the screen faded in only when the fade target alpha is
                    // not already 0.
                    if (battleView.GetToAlpha() != 0f)
                    {
                        // 超砲撃の処理後に落ちても安全にUIが戻るようにフェード処理を開始する
                        // チャットを表示する
                        if (null != _chat)
                        {
                            _chat.gameObject.SetActive(true);
                        }
                        battleView.PlayFadeIn(FADE_TIME);
                    }

                    this.FinalizeSkipButton();

                    this.OnPostProcess();
                    this.ChangeStatus(eEffectStatus.RESET_FADEIN_WAIT);
                    break;
            }
        }

        /// <summary>カットインUIの描画.</summary>
        protected virtual void AttachPrefabCutin()
        {
            // The loader builds the prefab and the card images. The instance is parented under the
            // shared parent, so deactivating the parent also hides it.
            var resource = _cutinLoader.CreateEntity();
            var name = BattleFixUI.Instance.GetSkillName(_actionUID);

            _cutinObj = Object.Instantiate<GameObject>(resource.prefabExtraAttack, _parentObj.transform).GetComponent<ExtraAttackCutin>();
            _cutinObj.Initialize(resource.card,resource.cardFront,resource.cardFrame,name);
            _cutinObj.Play();
            SoundManager.PlaySE(SOUNDSE.Defs.SE_0008);
        }

        /// <summary>リソースの破棄.</summary>
        protected void DetachPrefab()
        {
            // Each part is guarded, so calling this when no cut-in exists or nothing is loaded
            // does nothing for that part.
            if (_cutinObj != null)
            {
                Object.Destroy(_cutinObj.gameObject);
                _cutinObj = null;
            }
            if (_cutinLoader.IsLoaded)
            {
                _cutinLoader.Unload();
            }
        }

        /// <summary>後処理.</summary>
        protected virtual void OnPostProcess()
        {
            // Only the player's team gets its extra-attack switch re-enabled afterwards.
            if (_attackActor.JoinTeam.teamId == TeamID.Own)
            {
                BattleFixUI battleFixUI = BattleFixUI.Instance;
                if (null != battleFixUI)
                {
                    battleFixUI.SetEnableExtraSwitch(true, _attackActor);
                }
            }

            // When the action's main-action value is 1, the split direction is pointed at the
            // target's side (1 for the player's team, -1 otherwise), and the target team's camera
            // moves to the target's pre-crash location.
            if (1 == DB.Instance.BattleActionParam.get_main_action(_actionUID))
            {
                BattleView views = BattleManager.Instance.Views;
                TeamID targetTeamId = _targetkActor.JoinTeam.teamId;
                views.Split.Direction = (targetTeamId == TeamID.Own) ? 1f : -1f;
                CameraController cameraController = views.Cameras[targetTeamId.ToInt()];
                cameraController.MoveToLocation(_targetkActor.JoinTeam.teamIndex, CameraController.LocationMove.OnPreCrash);
            }
        }

        /// <summary>演出の更新状態を設定する.</summary>
        protected void ChangeStatus(eEffectStatus status)
        {
            _status = status;
        }

        /// <summary>超攻撃に使用した数を計算する.</summary>
        protected void ChallangeCount()
        {
            if (_attackActor == null)
            {
                return;
            }
            // Only attacks by the player's team are counted, keyed by the attacker's team slot.
            if (_attackActor.JoinTeam.teamId == TeamID.Own)
            {
                BattleManager.Instance.Challange.CountExtraAttack(_attackActor.JoinTeam.teamIndex);
            }
        }

        /// <summary>スキップボタンの初期設定.</summary>
        protected virtual void InitSkipButton()
        {
            _skipBtn = ExtraAttackParent.Instance.SkipBtn;
            if (null == _skipBtn)
            {
                return;
            }

            // A guest gets a hidden button with no listener, so FinalizeSkipButton later has
            // nothing to remove.
            if (GameStatus.IsGugst)
            {
                _skipBtn.gameObject.SetActive(false);
                return;
            }

            _skipBtn.onClick.AddListener(OnSkipButton);
            // Hidden for now; INIT shows it once the cutscene starts.
            _skipBtn.gameObject.SetActive(false);
        }

        /// <summary>スキップボタンの終了設定.</summary>
        protected void FinalizeSkipButton()
        {
            if (null == _skipBtn)
            {
                return;
            }

            // The listener is removed and the field nulled, so any later call returns at the null
            // check.
            _skipBtn.onClick.RemoveListener(OnSkipButton);
            _skipBtn.gameObject.SetActive(false);
            _skipBtn = null;
        }

        /// <summary>発射演出スキップ両者同意の状態を確認する.</summary>
        protected void CheckSkipCondition()
        {
            if (eEffectStatus.END_FADEOUT_WAIT <= _status)
            {
                return;
            }

            var netInfo = BattleManager.Instance.NetInfo;
            // A received skip turn count equal to the current turn count is treated as agreement.
            // For example, both at 12 switches the sequence to RESET_START.
            if (netInfo.ReceiveSpSkipTurnCount == netInfo.TurnCount)
            {
                this.ChangeStatus(eEffectStatus.RESET_START);
            }
        }

        /// <summary>スキップボタンを押したときに実行する.</summary>
        protected void OnSkipButton()
        {
            if (eEffectStatus.END_FADEOUT_WAIT <= _status)
            {
                return;
            }

            // cachedTurnCountOnSkip starts at -1. After the first press it holds a turn count of 0
            // or more, so each sequence sends at most one request.
            if (GameStatus.IsGugst || (0 <= cachedTurnCountOnSkip))
            {
                return;
            }

            long turnCount = BattleManager.Instance.NetInfo.TurnCount;
            cachedTurnCountOnSkip = turnCount;
            // Pressing only sends the request. The local skip happens later, when
            // CheckSkipCondition sees the matching turn count.
            PhotonManager.Instance.Send_RpcCommand((int)RpcEvent.ExtraSkipAccept, true, turnCount);
        }
    }
}
