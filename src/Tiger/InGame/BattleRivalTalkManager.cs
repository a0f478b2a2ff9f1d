/*
 * Plays the stage's fixed rival exchange once at battle start on its own
 * BattleCharaTalkUIController and speech slots, as one scene-wide instance. Initialize, called
 * once, looks up the rival talk uid from StageInfo for the current stage, asks BattleCharaSound to
 * load its voice group, and builds the line list plus the distinct portrait resource uids.
 * StartRivalTalk hands that list to the controller only when at least one line exists and nothing
 * is playing, and Update forwards frames to the controller while it plays. Records are accepted
 * only when the uid they carry equals the uid looked up.
 */
using System.Collections.Generic;
using Tiger.InGame.UI;
using UnityEngine;

namespace Tiger.InGame
{
    public class BattleRivalTalkManager : MonoBehaviour
    {
        [SerializeField]
        private List<UI.BattleCharaTalkUI>                          _charaTalkUIList    = null;
        [SerializeField]
        private BattleCharaSound                                    _charaSound         = null;


        /// <summary>
        /// A separate controller from BattleCharaTalkManager's, so its priority and stock rules do
        /// not apply here.
        /// </summary>
        private BattleCharaTalkUIController                         _controller         = null;

        private bool                                                _isInitialized      = false;

        //  ボイスが再生できるかどうか
        private bool                                                _enable             = false;

        /// <summary>
        /// Built once by SetTalkData and passed to the controller as it is on each start.
        /// </summary>
        private List<BattleCharaTalkManager.CharaTalkData>          _charaTalkDatalist  = new List<BattleCharaTalkManager.CharaTalkData>();

        /// <summary>
        /// Each portrait resource uid appears once, in the order first met in the talk data.
        /// </summary>
        private List<uint>                                          _charaResourceList  = new List<uint>();

        /// <summary>
        /// インスタンス
        /// </summary>
        /// <value>The instance.</value>
        public static BattleRivalTalkManager                        Instance            { get; private set; }

        /// <summary>
        /// キャラID
        /// </summary>
        /// <value>The character resource list.</value>
        public List<uint> CharaResourceList
        {
            get
            {
                return _charaResourceList;
            }
        }

        private void Awake()
        {
            if (null != Instance)
            {
                // A second instance destroys only this component and leaves the existing Instance
                // in place.
                Destroy(this);
                return;
            }
            Instance = this;
            _controller = new BattleCharaTalkUIController();
        }

        void Start()
        {
            _controller.Initialize(_charaTalkUIList, _charaSound);
        }

        void Update()
        {
            //更新
            if (IsPlaying())
            {
                _controller.UiUpdate();
            }
        }
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Guarded so the voice group is not requested again and the lists are not rebuilt.
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;
            LoadVoiceGroup();
            SetTalkData();
        }

        /// <summary>
        /// 再生中かチェックする
        /// </summary>
        /// <returns><c>true</c> if is playing this instance; otherwise, <c>false</c>.</returns>
        public bool IsPlaying()
        {
            if (_controller != null)
            {
                return _controller.IsPlaying();
            }
            return false;
        }

        /// <summary>
        /// 戦闘開始時の台詞
        /// </summary>
        public void StartRivalTalk()
        {
            if (!_enable || IsPlaying())
            {
                return;
            }
            // Starts at priority 0 and unmuted; the first line shows on the next update frame.
            _controller.StartTalk(_charaTalkDatalist);
        }

        /// <summary>
        /// 再生できるかどうかをチェックしておく。
        /// </summary>
        private void SetTalkData()
        {
            uint stageInfoUid = BattleManager.Instance.FixedDataBase.Stage.GetStageInfoUid();
            uint taleDataUid = DBaccessor.DB.Instance.StageInfo.get_rivalTalkUid(stageInfoUid);
            if (taleDataUid == 0)
            {
                return;
            }

            DBaccessor.BATTLERIVALTALK rivalTalkData = DBaccessor.DB.Instance.BattleRivalTalk[taleDataUid];
            // A record whose uid differs from the requested one is treated as absent.
            if (rivalTalkData.uid != taleDataUid)
            {
                return;
            }

            uint[] dataUidList = rivalTalkData.dataUID;
            DBaccessor.BattleRivalTalkData_accessor dataAccess = DBaccessor.DB.Instance.BattleRivalTalkData;
            // Cleared before filling, so the lists hold only this stage's lines.
            _charaTalkDatalist.Clear();
            _charaResourceList.Clear();

            DBaccessor.BATTLERIVALTALKDATA data;
            for (int i = 0; i < dataUidList.Length; ++i)
            {
                // Zero entries in the uid list are empty slots.
                if (dataUidList[i] == 0)
                {
                    continue;
                }
                data = dataAccess[dataUidList[i]];
                if (data.uid != dataUidList[i])
                {
                    continue;
                }

                // Rival lines leave commanderCardUid at 0; every line takes the voice group of the
                // talk record.
                BattleCharaTalkManager.CharaTalkData talkData = new BattleCharaTalkManager.CharaTalkData();
                talkData.charaResourceUid = data.chraID;
                talkData.messageId = data.messageID;
                talkData.voiceId = data.voiceId;
                talkData.voiceGroup = rivalTalkData.voiceGroupId;
                _charaTalkDatalist.Add(talkData);
                if (_charaResourceList.FindIndex((uint d) => { return d == talkData.charaResourceUid; }) < 0)
                {
                    _charaResourceList.Add(talkData.charaResourceUid);
                }
            }

            // Stays false when no record passes the checks, which makes StartRivalTalk do nothing.
            _enable = 0 < _charaTalkDatalist.Count;
        }

        /// <summary>
        /// 戦闘開始前の発声用ボイス
        /// </summary>
        private void LoadVoiceGroup()
        {
            if (null == _charaSound)
            {
                return;
            }

            uint stageInfoUid = BattleManager.Instance.FixedDataBase.Stage.GetStageInfoUid();
            uint taleDataUid = DBaccessor.DB.Instance.StageInfo.get_rivalTalkUid(stageInfoUid);
            if (taleDataUid == 0)
            {
                return;
            }

            DBaccessor.BATTLERIVALTALK talkData = DBaccessor.DB.Instance.BattleRivalTalk[taleDataUid];
            if (talkData.uid != taleDataUid)
            {
                return;
            }
            int voiceGroupUid = talkData.voiceGroupId;
            // -1 marks a talk without voices; any other group is loaded.
            if (voiceGroupUid == -1)
            {
                return;
            }
            StartCoroutine(_charaSound.SetupGroup(voiceGroupUid));
        }

    }
}
