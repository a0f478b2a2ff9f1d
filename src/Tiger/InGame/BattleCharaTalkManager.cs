/*
 * Chooses and schedules portrait-and-voice exchanges among the player's own team during battle, as
 * one scene-wide instance. Initialize, called once after the team exists, loads each member's
 * voice group and builds a table from talk uid to category to candidate lines. RequestCharaTalk
 * rolls the category's chance, weighs its priority against the running talk, orders members with
 * the acting one first, and turns each category slot into one line. The lines start at once on the
 * shared BattleCharaTalkUIController, wait as the single stock talk, or are held for the
 * three-step recovery exchange. Update drives the controller each frame and starts the stock talk
 * once it goes idle.
 */
using System.Collections.Generic;
using Tiger.InGame.UI;
using UnityEngine;


namespace Tiger.InGame
{
    /// <summary>
    /// 戦闘中コメント
    /// </summary>
    public class BattleCharaTalkManager : MonoBehaviour
    {
        // Talk categories asked for when a wave starts. A middle wave asks for Dangerous while the
        // lead tank holds at least half its HP, Middle otherwise (StateID RequestCharaTalk).
        public enum SituationType : uint
        {
            FirstMarch = DBaccessor.BATTLECHARTALKCATEGORY.FirstWave,
            Middle = DBaccessor.BATTLECHARTALKCATEGORY.StartWaveDisadvantage,
            Dangerous = DBaccessor.BATTLECHARTALKCATEGORY.StartWaveAdvantage,
            LastMarch = DBaccessor.BATTLECHARTALKCATEGORY.StartLastWave,
        }

        public const int LONG_TURN = 25;                                                                                    //  長いターン＋メンバーによっては倒されるメッセージ

        /// <summary>
        /// Upper bound of the chance roll in ProbabilityTalk; category probabilities are read
        /// against this scale of 1000.
        /// </summary>
        private const int                                           PROBABILITY_MAX     = 1000;

        /// <summary>
        /// Speech slots and the sound component are handed to the controller in Start; the sound
        /// also loads the voice groups in LoadVoiceGroup.
        /// </summary>
        [SerializeField]
        private List<UI.BattleCharaTalkUI>                          _charaTalkUIList    = null;
        [SerializeField]
        private BattleCharaSound                                    _charaSound         = null;

        /// <summary>
        /// Keyed first by the battle talk uid held in memberData.commanderUid, then by talk
        /// category id; each list holds every line one member may say for that category.
        /// </summary>
        private Dictionary<uint, Dictionary<uint, List<CharaTalkMessage>>> _charMessageIdDictionary;                        //  キャラクターとメッセージの関係を示すUidの登録

        private BattleCharaTalkUIController                         _controller         = null;
        /// <summary>
        /// Own-team members with a non-zero talk uid and card uid, in team order; ShuffleMember
        /// works on a copy, so this order is never changed.
        /// </summary>
        private List<memberData>                                    _memberList         = null;

        private bool                                                _isInitialized      = false;

        /// <summary>
        /// Categories whose reset type is WAVE are added after a request passes its checks, and
        /// ProbabilityTalk refuses them until ClearDisableOnWave empties the list.
        /// </summary>
        private List<uint>                                          _disableTrigerByWave;                                                               //  同じウェーブで同じメッセージが重複しないように

        /// <summary>
        /// At most one pending talk; a newer stocked talk overwrites it, and Update starts it when
        /// the controller is no longer playing.
        /// </summary>
        private StockTalk                                           _stockTalks;                                                                        //  予約分

        /// <summary>
        /// Action-side recovery lines stashed by SUPPORT_ACTION_RECOVERY; after a matching reaction
        /// they move, merged, into the field below until SUPPORT_RESPONSE_RECOVERY plays them.
        /// </summary>
        private List<CharaTalkData>                                 _reserve_Action_Recovery;
        private List<CharaTalkData>                                 _reserve_Reaction_Recovery;

        //  再生をポーズする
        private bool                                                _isPause            = false;


        /// <summary>
        /// インスタンス
        /// </summary>
        /// <value>The instance.</value>
        public static BattleCharaTalkManager        Instance { get; private set; }

        /// <summary>
        /// Reset to false by ClearDisableOnWave; otherwise only set and read through
        /// IsDamagedToOwn.
        /// </summary>
        bool                                        _isDamagedToOwn = false;

        public bool IsDamagedToOwn
        {
            get
            {
                return _isDamagedToOwn;
            }
            set
            {
                _isDamagedToOwn = value;
            }

        }

        private void Awake()
        {
            // A second instance destroys only this component, not its GameObject, and leaves the
            // existing Instance in place.
            if (null != Instance)
            {
                Destroy(this);
                return;
            }
            Instance = this;
            // Created in Awake rather than in Initialize, so Update, IsPalying and incoming
            // requests find non-null collections before Initialize runs.
            _charMessageIdDictionary = new Dictionary<uint, Dictionary<uint, List<CharaTalkMessage>>>();
            _controller = new BattleCharaTalkUIController();
            _memberList = new List<memberData>();
            _disableTrigerByWave = new List<uint>();
        }

        private void Start()
        {
            // Until this runs the controller has no UI list or sound.
            _controller.Initialize(_charaTalkUIList, _charaSound);
        }

        private void Update()
        {
            // While paused, UiUpdate is not called, so the controller's timer does not add
            // Time.deltaTime, and the stock talk does not start.
            if (_isPause)
            {
                return;
            }

            if (_controller.IsPlaying())
            {
                _controller.UiUpdate();
            }
            else if (_stockTalks != null)
            {
                // A stocked talk always starts unmuted; because the controller has left PLAY,
                // StartTalk gives it the full wait and its first line appears on the next update
                // frame.
                _controller.StartTalk(_stockTalks._data, _stockTalks._priority, false);

                _stockTalks = null;
            }
        }

        /// <summary>
        /// 初期設定
        /// </summary>
        public void Initialize()
        {
            // Guarded so voice groups are not requested twice and members are not appended to
            // _memberList a second time.
            if (_isInitialized)
            {
                return;
            }
            _isInitialized = true;
            // Both steps read the own team from BattleManager.Instance.Info.Team, so that must be
            // filled before this call.
            LoadVoiceGroup();
            SetTalkMember();
        }

        /// <summary>
        /// ウェーブが進んだときにクリア
        /// </summary>
        public void ClearDisableOnWave()
        {
            // Lets WAVE-reset categories be requested again in the new wave.
            _disableTrigerByWave.Clear();
            _isDamagedToOwn = false;
        }


        /// <summary>
        /// 戦闘中ボイスが再生中か
        /// </summary>
        /// <returns><c>true</c> if this instance is palying; otherwise, <c>false</c>.</returns>
        public bool IsPalying()
        {
            if (_controller != null)
            {
                // A pending stock talk counts as playing even when the controller is idle, since
                // Update will start it on the next unpaused frame.
                if (_stockTalks != null)
                {
                    return true;
                }

                return _controller.IsPlaying();
            }
            return false;
        }
        /// <summary>
        /// その戦闘中ボイスを鳴らしてよいかチェック
        /// </summary>
        /// <returns><c>true</c>, if talk was probability, <c>false</c> otherwise.</returns>
        /// <param name="talkType">Talk type.</param>
        private bool ProbabilityTalk(uint talkType)
        {
            DBaccessor.BATTLECHARTALKCATEGORY data = DBaccessor.DB.Instance.BattleCharTalkCategory[talkType];
            // A probability of zero turns the category off before any roll.
            if (data.probability == 0)
            {
                return false;
            }

            if (_disableTrigerByWave.Contains(talkType))
            {
                return false;
            }

            // Range gives 0 to 999, and the roll passes when it does not exceed the probability:
            // 300 passes on 0..300, a chance of 301 in 1000, and 999 or more always passes.
            int random = UnityEngine.Random.Range(0, PROBABILITY_MAX);
            if (data.probability < random)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 再生中のボイスリクエストからプライオリティの上書きをするかチェック
        /// </summary>
        /// <returns><c>true</c> if is override; otherwise, <c>false</c>.</returns>
        /// <param name="talkType">Talk type.</param>
        private bool OverrideTalk(uint talkType)
        {
            DBaccessor.BATTLECHARTALKCATEGORY data = DBaccessor.DB.Instance.BattleCharTalkCategory[talkType];
            // Smaller priority numbers are stronger. While a talk plays, a weaker request is
            // refused, an equal one is refused if a talk is already stocked (otherwise ReserveTalk
            // stocks it), and a stronger one drops the stock because it will start at once.
            // Example: playing 2, request 1 clears the stock; playing 1, request 2 is refused.
            if (_controller.IsPlaying())
            {
                if (_controller.Priority < data.priority)
                {
                    return false;
                }

                if (data.priority == _controller.Priority)
                {
                    if (_stockTalks != null)
                    {
                        return false;
                    }
                }
                else
                {
                    _stockTalks = null;
                }
            }

            return true;
        }


        /// <summary>
        /// 戦闘中ボイスをリクエスト
        /// </summary>
        /// <param name="talkType">Talk type.</param>
        public void RequestCharaTalk(uint talkType, Actor actor = null)
        {
            // The chance roll comes before the priority check, and both must pass before any
            // member is ordered or the wave block is set.
            if (!ProbabilityTalk(talkType))
            {
                return;
            }

            if (!OverrideTalk(talkType))
            {
                return;
            }

            List<uint> uidList = new List<uint>();
            DBaccessor.BATTLECHARTALKCATEGORY data = DBaccessor.DB.Instance.BattleCharTalkCategory[talkType];
            //Actorを先頭にして順番に並べてちょうだい
            List<memberData> shuffleMember = ShuffleMember(actor);

            uint uid = 0;
            int index = 0;
            // Slot 0 is taken from the Teammate table without the zero check that later slots get.
            uid = data.Teammate[index];

            //一人目はアクター確定
            uidList.Add(uid);

            //一応最大枠分回る
            int length = shuffleMember.Count;
            // Slots are read only up to the member count, so a party of three reads slots 0 to 2
            // at most and zero slots are left out.
            for (index = 1; index < length; ++index)
            {
                uid = data.Teammate[index];
                if (uid == 0)
                {
                    //誰もいない
                    continue;
                }
                uidList.Add(uid);
            }

            length = uidList.Count;
            if (length == 0 || shuffleMember.Count == 0)
            {
                //やること無くなっちゃった
                return;
            }

            // Marked once the checks have passed, even if no member ends up with a line below.
            if (data.resetType == (uint)CharaTalkResetType.WAVE)
            {
                _disableTrigerByWave.Add(talkType);
            }

            List<CharaTalkData> reserveList = new List<CharaTalkData>();
            
            int cnt = 0;
            uint GraphicId = 0;
            // cnt advances only when a line is made, so slot uidList[cnt] passes to the next
            // member in shuffled order when the current one has no table or no line for it.
            // Example: slots X and Y, members A, B, C with A lacking X: B says X and C says Y.
            for (index = 0; index < length; ++index)
            {
                memberData member = shuffleMember[index];
                // The bust-shot graphic for the member's card becomes the portrait shown with the
                // line.
                GraphicId = DBaccessor.DB.Instance.CardInfo.get_BustshotGraphicId(member.commanderCardUid);

                //誰が喋るのかチェック
                if (!_charMessageIdDictionary.ContainsKey(member.commanderUid))
                {
                    //登録ボイスが存在しない人
                    continue;
                }
                Dictionary<uint, List<CharaTalkMessage>> messageDic = _charMessageIdDictionary[member.commanderUid];

                //どのセリフを喋るかチェック
                if (!messageDic.ContainsKey(uidList[cnt]))
                {
                    //戦闘中ボイスがない人
                    continue;
                }
                List<CharaTalkMessage> messageList = messageDic[uidList[cnt]];

                if (messageList == null || messageList.Count < 0)
                {
                    continue;
                }
                //セリフが２つ以上ある時はランダムで
                int ran = UnityEngine.Random.Range(0, messageList.Count);
                
                // The speaker's card uid is kept so the reaction step can compare first speakers.
                CharaTalkData vo = new CharaTalkData();
                vo.commanderCardUid = member.commanderCardUid;
                vo.charaResourceUid = GraphicId;
                vo.messageId = messageList[ran].messageId;
                vo.voiceGroup = messageList[ran].voiceGroup;
                vo.voiceId = messageList[ran].voiceId;

                reserveList.Add(vo);
                cnt++;
            }

          

            // 以下、受注挨拶と迎撃戦時に使われる
            // ただし、各パーティの一人目にしか使わない
            // Actionはパーティ内で回復アクションを使用するカードがいない場合に使う
            // Reactionは相手側からの回復アクションを受けた時に使う
            // 合わせて同時にActionとReactionが成立した際には、自分側のものを優先し、ActionとReactionを同時発声させる
            switch (talkType)
            {
                // Action lines are only stashed here, not played; an empty result clears any
                // earlier stash.
                case (uint)BattleCharaTalkCategory.TYPE.SUPPORT_ACTION_RECOVERY:
                    if (reserveList.Count > 0)
                    {
                        _reserve_Action_Recovery = reserveList;
                    }
                    else
                    {
                        _reserve_Action_Recovery = null;
                    }
                    break;
                case (uint)BattleCharaTalkCategory.TYPE.SUPPORT_REACTION_RECOVERY:
                    // Merging needs a stashed action and a non-empty reaction whose first speaker
                    // differs from the action's first; the merged list, action lines first, moves
                    // to the reaction slot. Otherwise nothing changes and these reaction lines are
                    // dropped.
                    if (_reserve_Action_Recovery != null && reserveList.Count > 0)
                    {
                        CharaTalkData action_data = _reserve_Action_Recovery[0];
                        CharaTalkData reaction_data = reserveList[0];
                        if (action_data.commanderCardUid != reaction_data.commanderCardUid)
                        {
                            _reserve_Action_Recovery.AddRange(reserveList);

                            _reserve_Reaction_Recovery = _reserve_Action_Recovery;
                            _reserve_Action_Recovery = null;
                        }
                    }
                    break;
                case (uint)BattleCharaTalkCategory.TYPE.SUPPORT_RESPONSE_RECOVERY:
                    // The response plays the merged recovery list when one exists, at the response
                    // category's priority, and its own lines otherwise.
                    if (_reserve_Reaction_Recovery != null)
                    {
                        ReserveTalk(_reserve_Reaction_Recovery, data.priority);
                        _reserve_Reaction_Recovery = null;
                    }
                    else
                    {
                        ReserveTalk(reserveList, data.priority);
                    }
                    break;
                default:
                    // Every other category goes straight to ReserveTalk.
                    ReserveTalk(reserveList, data.priority);
                    break;
            }            
        }

        private void ReserveTalk(List<CharaTalkData> data,ushort priority)
        {
            // With nothing playing, or when stronger than the current talk, the talk starts right
            // away and replaces any current one. Otherwise it replaces the stock and waits its turn.
            if (!_controller.IsPlaying() || priority < _controller.Priority)
            {
                _controller.StartTalk(data, (int)priority);
            }
            else {
                // Overwrites any earlier stock; OverrideTalk has already refused an equal-priority
                // request while one was stocked.
                _stockTalks = new StockTalk(data, priority);
            }
        }

        
        /// <summary>
        /// 再生ポーズ設定
        /// </summary>
        /// <param name="isPause">If set to <c>true</c> is pause.</param>
        public void Pause(bool isPause)
        {
            // Setting the same value again changes nothing.
            if (isPause == _isPause)
            {
                return;
            }
            _isPause = isPause;
        }
        

        /// <summary>
        /// 通常ボイスの設定
        /// </summary>
        private void SetTalkMember()
        {
            // パーティーと一致
            TeamInfo myTeamData = Tiger.InGame.BattleManager.Instance.Info.Team;
            uint memberCount = myTeamData.GetMemberNum(TeamID.Own);
            Actor actor = null;
            for (uint i = 0; i < memberCount; i++)
            {
                actor = myTeamData.GetMember(TeamID.Own, i);
                if (actor == null || actor.CommanderUid == 0)
                {
                    continue;
                }
                memberData member;
                // The member key is the battle talk uid from CharacterInfo, stored in the field
                // named commanderUid.
                uint charaTalkID = DBaccessor.DB.Instance.CharacterInfo[actor.CommanderUid].battleTalkUid;
                member.commanderUid = charaTalkID;
                member.commanderCardUid = actor.CommanderCardUid;

                if (member.commanderUid == 0 || member.commanderCardUid == 0)
                {
                    continue;
                }
                // Added before the talk record is checked, so a member whose record has uid 0
                // still counts in ordering and slot counts but never gets a line.
                _memberList.Add(member);


                DBaccessor.BATTLECHARTALK talkData = DBaccessor.DB.Instance.BattleCharTalk[member.commanderUid];
                // A uid of 0 in the returned record marks the talk record as absent.
                if (talkData.uid == 0)
                {
                    continue;
                }
                Dictionary<uint, List<CharaTalkMessage>> messageDictionary = new Dictionary<uint, List<CharaTalkMessage>>();
                DBaccessor.BATTLECHARTALKDATA data;
                for (int j = 0; j < talkData.dataUid.Length; ++j)
                {
                    if (0 < talkData.dataUid[j])
                    {
                        data = DBaccessor.DB.Instance.BattleCharTalkData[talkData.dataUid[j]];
                        // Entries with message id 0 are skipped; the rest are grouped by their
                        // category id, and every line takes the voice group of the talk record.
                        if (data.messageId == 0)
                        {
                            continue;
                        }

                        if (!messageDictionary.ContainsKey(data.categoryId))
                        {
                            messageDictionary.Add(data.categoryId, new List<CharaTalkMessage>());
                        }
                        CharaTalkMessage talkMessage;
                        talkMessage.messageId = data.messageId;
                        talkMessage.voiceId = data.voiceId;
                        talkMessage.voiceGroup = talkData.voiceGroupId;
                        messageDictionary[data.categoryId].Add(talkMessage);
                    }
                }
                // When two members share a talk uid the first table is kept; both would be built
                // from the same record.
                if (!_charMessageIdDictionary.ContainsKey(member.commanderUid))
                {
                    _charMessageIdDictionary.Add(member.commanderUid, messageDictionary);
                }
            }
        }

        private List<memberData> ShuffleMember(Actor actor)
        {
            // Copied so the removals below leave _memberList untouched.
            List<memberData> list = new List<memberData>(_memberList);


            //リミット１枚だけの編成がある場合は絞る。
            if(list.Count < 2)
            {
                return list;
            }

            //先頭にAcotrを噛ます
            List<memberData> actorList = new List<memberData>();
            if (actor != null)
            {
                // The actor is matched by card uid; if it is not in the list, no member is put
                // first and the whole list is shuffled.
                int actorIndex = list.FindIndex((a) => { return a.commanderCardUid == actor.CommanderCardUid; });
                if (actorIndex >= 0)
                {
                    actorList.Add(list[actorIndex]);
                    list.RemoveAt(actorIndex);
                }


            }
            else
            {
                // Without an actor the first member in team order leads.
                actorList.Add(list[0]);
                list.RemoveAt(0);
            }

            // One remaining member is drawn at random per pass and the last is appended directly.
            // Example: members A, B, C, D with actor C give C first, then A, B and D in random
            // order.
            while (1 < list.Count)
            {
                int ran = UnityEngine.Random.Range(0, list.Count);

                actorList.Add(list[ran]);
                list.RemoveAt(ran);
            }
            actorList.Add(list[0]);
            return actorList;
        }

        /// <summary>
        /// /戦闘中ボイス用のボイスをロードしておく
        /// </summary>
        private void LoadVoiceGroup()
        {
            if (null == _charaSound)
            {
                return;
            }
            TeamInfo myTeamData = Tiger.InGame.BattleManager.Instance.Info.Team;
            Actor actor = null;
            uint memberCount = myTeamData.GetMemberNum(TeamID.Own);

            uint uid = 0;
            int groupUid = -1;
            List<int> voiceGroupList = new List<int>();
            for (uint i = 0; i < memberCount; i++)
            {
                actor = myTeamData.GetMember(TeamID.Own, i);
                if (actor == null || actor.CommanderUid == 0)
                {
                    continue;
                }
                uid = DBaccessor.DB.Instance.CharacterInfo[actor.CommanderUid].battleTalkUid;
                if (uid == 0)
                {
                    continue;
                }
                groupUid = DBaccessor.DB.Instance.BattleCharTalk[uid].voiceGroupId;
                // Only groups of 0 or more are loaded, each once even when several members share
                // it.
                if (-1 < groupUid && !voiceGroupList.Contains(groupUid))
                {
                    voiceGroupList.Add(groupUid);
                }

            }
            if (0 < voiceGroupList.Count)
            {
                // Loading runs as coroutines and finishes later; Initialize does not wait for it.
                StartCoroutine(_charaSound.SetupGroup(voiceGroupList));
            }
        }


        /// <summary>
        /// /戦闘中ボイスデータ
        /// </summary>
        public class CharaTalkData
        {
            public uint commanderCardUid;
            public uint charaResourceUid;
            public uint messageId;
            /// <summary>
            /// These defaults keep a line silent: NextTalk plays a voice only for a non-empty
            /// voiceId and a group above -1.
            /// </summary>
            public string voiceId = string.Empty;
            public int voiceGroup = -1;
        }

        /// <summary>
        /// The single pending talk with the priority it was requested at.
        /// </summary>
        private class StockTalk
        {
            public List<CharaTalkData> _data;
            public ushort _priority;

            public StockTalk(List<CharaTalkData> data,ushort priority)
            {
                _data = data;
                _priority = priority;
            }
        }

        public struct CharaTalkMessage
        {
            public uint messageId;
            public string voiceId;
            public int voiceGroup;
        }

        /// <summary>
        /// Talk uid and card uid of one own-team member.
        /// </summary>
        private struct memberData
        {
            public uint commanderUid;
            public uint commanderCardUid;
        }
    }
}
