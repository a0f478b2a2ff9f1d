/*
 * Runs the stage-select screen, switching between the story chapter table and the event table and
 * opening chapter selection and stage details on demand. Start wires each button and table
 * selection to a coroutine, waits for player data, then picks the first view. During the tutorial
 * that is the story view; otherwise it is the event or story view, chosen by BattleMode after the
 * chapter list loads. Both views swap which table and buttons are visible, fill the table, record
 * the mode in BattleMode (0 story, 1 event) and fade in. Stage choices go through StageDetail,
 * which either starts the story talk scene or opens the detail layer, and _isOpen stops a second
 * open.
 */
namespace Tiger.OutGame.StageSelect
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections;
    using Tiger.Common;
    using Message;
    
    public class StageSelectControl : MonoBehaviour
    {
        [SerializeField]
        CompositeAnimatorGroup      _animator        = null;


        [Header("Story")]
        [SerializeField]
        StageIconTable              _stageIconTable  = null;
        [SerializeField]
        ButtonAdapter               _chapterSelect   = null;
        [SerializeField]
        ButtonAdapter               _toEvent         = null;

        [Header("Event")]
        [SerializeField]
        EventStageIconTable         _eventIconTable  = null;
        [SerializeField]
        ButtonAdapter               _toStory         = null;


        #region Privates
        /// <summary>
        /// Layers for the "EpisodeSelect" and "StageDetail" scenes, created in Start and loaded
        /// each time they are used.
        /// </summary>
        LayerControl  _chapter       = null;
        LayerControl  _stageDetail   = null;

        /// <summary>
        /// True while a StageDetail run is in progress; the RemainTime exit and the end of the
        /// detail path clear it.
        /// </summary>
        bool          _isOpen        = false;
        #endregion
        
        
        #region Methods
        private void Awake()
        {
            _animator.Seek(1f, false);
        }

		IEnumerator Start()
		{
            // Added at runtime; each layer gets its scene name before any Load is called on it.
            _chapter          = gameObject.AddComponent<LayerControl>();
            _chapter.sceneName = "EpisodeSelect";
            _chapterSelect.onClick.AddListener(() =>
            {
                StartCoroutine(ChapterSelect());
            });

            _toEvent.onClick.AddListener(() =>
            {
                StartCoroutine(ToEvent(0U, true));
            });

            _toStory.onClick.AddListener(() =>
            {
                StartCoroutine(ToStory(true));
            });
            
            _stageDetail      = gameObject.AddComponent<LayerControl>();
            _stageDetail.sceneName = "StageDetail";
            _stageIconTable.onSelect.AddListener((stageIcon) =>
            {
                Debug.Log("stage = " + stageIcon);
                StartCoroutine(StageDetail(stageIcon.Data));
            });

            _eventIconTable.onSelect.AddListener((stageIcon) =>
            {
                Debug.Log("stage = " + stageIcon);
                StartCoroutine(StageDetail(stageIcon.Data));
            });

            // Nothing below runs until player data has loaded.
            yield return PlayerStatus.current.LoadData();
            
            // In the tutorial, the chapter list request and the mission popup are skipped and the
            // story view opens straight away.
            if (LocalSaveData.Instance.IsTutorial())
            {
                yield return ToStory(false);
                yield break;
            }
            
            yield return ApiControl.ChapterList(null);
            HeaderControl.StartMissionPopup();
            
            int difficulty = 0;
            uint event_id = 0;
            // Reads the mode-1 info into event_id, which ToEvent opens when BattleMode reports
            // event mode.
            BattleMode.Instance.GetModeInfo(1u, ref event_id, ref difficulty);
            if (BattleMode.Instance.isEvent)
            {
                yield return ToEvent(event_id, false);
                yield break;
            }           
            
            yield return ToStory(false);
		}
		#endregion


        #region Privates
        IEnumerator ChapterSelect()
        {
            // Waits for the layer to load before fetching its root ChapterIconTable.
            yield return _chapter.Load<ChapterIconTable>();

            var control = _chapter.GetRootComponent<ChapterIconTable>();
            HeaderControl.SetTitle(0);

            // Chapter 100 and difficulty 0 seed the lookup of the recorded story chapter.
            // OpenTable is waited on, and then a selection, if any, replaces the stage table's
            // chapter and difficulty.
            uint chapter_id = 100u;
            int difficulty = 0;
            BattleMode.Instance.GetModeInfo(0u, ref chapter_id, ref difficulty);

            yield return control.OpenTable(chapter_id, difficulty);

            if (null != control.select)
            {
                _stageIconTable.SetChapter(control.select, control._difficulty);
            }

            HeaderControl.SetTitle(10386); // メインストーリー.
        }

        IEnumerator ToEvent(uint event_id, bool withOut)
        {
            // Button presses pass true and fade the current view out, waiting until the animator
            // stops; Start passes false.
            if (withOut)
            {
                _animator.FadeOut();
                yield return new WaitUntil(() => !_animator.isPlaying.Value);
            }

            // The feature tutorial runs alongside and is not waited on.
            StartCoroutine(FeatureTutorialControl.PlayTutorial(
                FeatureTutorialControl.FEATURE_ID.ID_700, gameObject));

            // Visibility is switched before SetChapter fills the event table.
            _eventIconTable.SetActive(true);
            _toStory.gameObject.SetActive(true);
            _stageIconTable.SetActive(false);
            _chapterSelect.gameObject.SetActive(false);
            _toEvent.gameObject.SetActive(false);
            
            _eventIconTable.SetChapter(event_id);

            BattleMode.Instance.SetMode(1u);

            HeaderControl.SetTitle(10388); // 期間限定.

            _animator.FadeIn();
        }

        IEnumerator ToStory(bool withOut)
        {
            if (withOut)
            {
                _animator.FadeOut();
                yield return new WaitUntil(() => !_animator.isPlaying.Value);               
            }

            _eventIconTable.SetActive(false);
            _toStory.gameObject.SetActive(false);
            _stageIconTable.SetActive(true);
            _chapterSelect.gameObject.SetActive(true);
            _toEvent.gameObject.SetActive(true);

            // Falls back to chapter 100 when the recorded chapter is missing or locked at the
            // recorded difficulty; the difficulty itself is kept.
            uint chapter_id = 100u;
            int difficulty = 0;
            BattleMode.Instance.GetModeInfo(0u, ref chapter_id, ref difficulty);
            var chapter = StageSelectRecord.current.GetChapter(chapter_id);
            if (null == chapter || chapter.IsLock(difficulty))
            {
                chapter = StageSelectRecord.current.GetChapter(100u);
            }

            // Runs after _stageIconTable.SetActive(true) above, which the StartCoroutine call
            // inside SetChapter needs.
            _stageIconTable.SetChapter(chapter, difficulty);

            BattleMode.Instance.SetMode(0u);

            HeaderControl.SetTitle(10386); // メインストーリー.

            _animator.FadeIn();

            // If a chapter is unlocked at this difficulty and IsUnlockEffect is false for it,
            // chapter selection opens once on top of the story view. The first such chapter stops
            // the scan.
            var list = StageSelectRecord.current.ChapterList;
            for (int i = 0, size = list.Count; i < size; ++i)
            {
                chapter = list[i];
                if (!chapter.IsLock(difficulty) && !chapter.IsUnlockEffect())
                {
                    StartCoroutine(ChapterSelect());
                    break;
                }
            }
        }

        IEnumerator StageDetail(Stage stage)
        {
            // Do not double startup
            if (_isOpen) { yield break; }

            // Set before any yield, so a second tap during the talk API call or the layer load is
            // ignored.
            _isOpen = true; 

            // Do not open at last time of deployment
            if (0 == stage.RemainTime) { _isOpen = false; yield break; }

            // The chosen stage becomes the shared current stage before either path runs.
            StageSelectRecord.current.Stage = stage;
            
            // Activate talk for story
            if (stage.IsStory)
            {
                // The talk API is only called for uncleared stories, with the mode and chapter (or
                // event) shown, as the battle start sends them.
                if (!stage.IsCleared)
                {
                    // 既読ではない場合、API実行.
                    uint mode = 0;
                    // chapter_id starts from the story table's chapter and is passed by ref to
                    // GetMode along with mode and difficulty. The result is then sent with the
                    // stage id.
                    uint chapter_id = _stageIconTable.chapter.ChapterId;
                    int difficulty = 0;
                    BattleMode.Instance.GetMode(ref mode, ref chapter_id, ref difficulty);
                    yield return ApiControl.StageTalk(stage.StageId, chapter_id, mode);
                }

                // Talk is set to play before battle, the header state is cleared, and the game
                // moves to the Talk scene.
                TalkSDControl.SetStageTalk(TalkSDControl.PlayMode.BeforeBattle);
                HeaderControl.ClearState();
                GameControl.GotoScene("Talk", shut_down: false, shut_out: false,
                                      stamina_type: HeaderControl.StaminaType.Stamina);
                yield break;
            }
            
            // Non-story stages load the StageDetail layer, activate its root, and wait until Open
            // finishes before allowing another open.
            yield return _stageDetail.Load<StageDetailControl>();

            var detail = _stageDetail.GetRootComponent<StageDetailControl>();
            detail.gameObject.SetActive(true);
            yield return detail.Open(stage);
            _isOpen = false;

            GameControl.SetBlockObject();
        }
        #endregion
    }
}
