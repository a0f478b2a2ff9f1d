/*
 * Holds one stage's state and its derived display values. Assigning data, from a constructor or
 * the setter, looks the stage info up by stage_id and rebuilds the three challenges, the cleared
 * and new flags, the best time and the next reset date from it. Create instead builds a stage from
 * an info uid alone, with nothing cleared and no data. Most other properties read the stage info
 * or related DB tables on each access, while the index, title and synopsis texts are looked up
 * once and cached. GetDropItems walks the stage's own drop table and then every wave reachable
 * from its two begin waves to collect the distinct items that can drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Caltenex.WebNetwork;
using DBaccessor;
using Message;

namespace Tiger.OutGame
{
    [Serializable]
    public class Stage : SortHandler<Stage>
    {
        /// <summary>
        /// Null for stages built by Create; RemainTime is then 0 and the data-based fields keep the
        /// values Create set.
        /// </summary>
        [SerializeField] private NwoStage _data;
        [SerializeField] private STAGEINFO _info;
        [SerializeField] private int _difficulty;
        [SerializeField] private DateTime _restorableDate;
        [SerializeField] private int _stageState;
        [SerializeField] private string _stageName;
        [SerializeField] private string _stageNum;
        [SerializeField] private Challenge[] _challenges;

        [SerializeField] private bool _isNew;
        [SerializeField] private bool _isCleared;
        [SerializeField] private int _bestTime;

        /// <summary>
        /// Caches for the lazily looked-up texts; an empty result is looked up again on the next
        /// access.
        /// </summary>
        [SerializeField] private string _indexMsg;
        [SerializeField] private string _title;
        [SerializeField] private string _synopsis;

        /// <summary>
        /// Set only by the constructors and Create, and passed on by the copy constructor.
        /// </summary>
        private int _battleMode;

        /// <summary>
        /// Battle modes a stage is played in, as the values of GameStatus.BattleMode.
        /// </summary>
        public static class PlayType
        {
            public const int Raid = (int)Tiger.Common.GameStatus.BattleMode.Raid;
        }

        protected Stage()
        {
        }

        public Stage(NwoStage data, int battleMode = 0)
        {
            this.data = data;
            _battleMode = battleMode;
        }

        /// <summary>
        /// With data, the setter rebuilds info, challenges, flags, best time and reset date from
        /// it. Without data, only info, a shallow clone of the challenge array, stage state and
        /// reset date are copied; cleared, new, best time, difficulty and the cached texts keep
        /// their defaults.
        /// </summary>
        public Stage(Stage copy)
        {
            this.data = copy.data;
            if (copy.data == null)
            {
                _info = copy._info;
                _challenges = copy._challenges == null ? null : (Challenge[])copy._challenges.Clone();
                _stageState = copy._stageState;
                _restorableDate = copy._restorableDate;
            }
            _battleMode = copy._battleMode;
        }

        public NwoStage data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
                // Assigning null only clears _data: the earlier info, challenges and flags stay as
                // they were.
                if (_data != null)
                {
                    _info = DB.Instance.StageInfo[_data.stage_id];

                    // Always three slots, read from the first three entries of the info's
                    // challenge list. Bit i of challenge_state gives slot i its flag; e.g. a state
                    // of 5 (binary 101) gives true to slots 0 and 2 and false to slot 1.
                    _challenges = new Challenge[3];
                    for (int i = 0; i < _challenges.Length; ++i)
                    {
                        STAGEINFO_CHALLENGE_LIST list = _info.challenge_list[i];
                        _challenges[i] = new Challenge(list.challenge, list.reward, (_data.challenge_state & (1 << i)) > 0);
                    }

                    _isCleared = _data.is_cleared;
                    _isNew = _data.is_new;
                    // The next reset time is computed when data is assigned and not refreshed
                    // later.
                    _restorableDate = DB.Instance.ResetSchedule.GetNextResetDateTime(_info.resetSchedule);
                    _bestTime = _data.best_clear_time;
                }
            }
        }

        public STAGEINFO info
        {
            get { return _info; }
        }

        public uint StageId
        {
            get { return _info.uid; }
        }

        public int Difficulty
        {
            get { return _difficulty; }
        }

        public string IndexMsg
        {
            get
            {
                if (_indexMsg.IsNullOrEmpty())
                {
                    _indexMsg = MessageManager.Instance.GetMessage(info.indexMsg);
                }
                return _indexMsg;
            }
        }

        public string Title
        {
            get
            {
                if (_title.IsNullOrEmpty())
                {
                    _title = MessageManager.Instance.GetMessage(info.title);
                }
                return _title;
            }
        }

        public string Synopsis
        {
            get
            {
                if (_synopsis.IsNullOrEmpty())
                {
                    _synopsis = MessageManager.Instance.GetMessage(info.synopsis);
                }
                return _synopsis;
            }
        }

        public bool IsNew
        {
            get { return _isNew; }
        }

        public bool IsCleared
        {
            get { return _isCleared; }
        }

        public uint FirstClearItemUid
        {
            get
            {
                return info.firstTimeClearBonus_item;
            }
        }

        public uint FirstClearCoinUid
        {
            get
            {
                return info.firstTimeClearBonus_coin;
            }
        }

        public Challenge[] Challenges
        {
            get { return _challenges; }
        }

        public int ChallengeCount
        {
            get
            {
                // Counts only valid challenges; a null or empty array gives 0.
                return _challenges.IsNullOrEmpty() ? 0 : _challenges.FindAll(c => c.IsValid).Length;
            }
        }

        public int ClearedChallengeCount
        {
            get
            {
                return _challenges.IsNullOrEmpty() ? 0 : _challenges.FindAll(c => c.IsValid && c.IsCleared).Length;
            }
        }

        public bool IsComplete
        {
            // Invalid challenges do not count against completion, so a cleared stage whose
            // challenges are all invalid is complete, while a null challenge array never is.
            get { return _challenges != null && IsCleared && _challenges.All(c => c.IsCleared || !c.IsValid); }
        }
        public int RemainTime
        {
            get { return _data != null ? _data.remain_times : 0; }
        }

        public DateTime RestorableDate
        {
            get
            {
                return _restorableDate;
            }
        }

        public int CostStamina
        {
            get { return _info.costStamina; }
        }

        public int CostSpeedTicket
        {
            // Not per stage: every stage reads the same common value 12000.
            get { return DB.Instance.CommonKeyValue.IntValue(12000); }
        }

        public bool IsStory
        {
            get
            {
                // A story stage has a talk before battle and no battle stage.
                return info.talkBeforeBattle != 0 && info.battleStage == 0;
            }
        }

        public bool IsEvent
        {
            get
            {
                return true;
            }
        }

        public uint EventPointUid
        {
            get
            {
                return info.eventPointId;
            }
        }

        public bool EnableSortie
        {
            get
            {
                // Story stages can never be sortied; for others a RemainTime of 0 blocks it, so
                // any stage from Create, having no data, is blocked.
                return !IsStory && RemainTime != 0;
            }
        }

        public bool EnableContinue
        {
            get
            {
                return info.enableContinue > 0;
            }
        }

        public bool EnableMulti
        {
            get
            {
                return info.enableMulti > 0;
            }
        }

        public int RecommendedLevel
        {
            get
            {
                return info.recommendedLevel;
            }
        }

        private BATTLESTAGEPARAM BattleStageParam
        {
            get
            {
                return DB.Instance.BattleStageParam[_info.battleStage];
            }
        }

        public ATTRIBUTETYPE[] RecommendAttribute
        {
            get
            {
                // Maps each recommended attribute id of the battle stage to its attribute record,
                // keeping order and duplicates.
                return BattleStageParam.recommendAttribute
                    .Select(id=>DB.Instance.AttributeType[id])
                    .ToArray();
            }
        }

        public ATTRIBUTETYPE RecommendAttributeForBoss
        {
            get
            {
                return DB.Instance.AttributeType[BattleStageParam.recommendAttributeForBoss];
            }
        }

        public uint StageTerrainIcon
        {
            get
            {
                return DB.Instance.StageBackGroundParam[BattleStageParam.stage_terrain].icon;
            }
        }

        public int BestTime
        {
            get
            {
                return _bestTime;
            }
        }

        public string BestTimeString
        {
            get
            {
                return GetBestTimeString(_bestTime, _isCleared);
            }
        }

        public int BattleMode
        {
            get
            {
                return _battleMode;
            }
        }

        /// <summary>
        /// Skips the data setter: info comes straight from the uid, the three challenges are built
        /// all false from the info's list, and the reset date is the default DateTime; best time
        /// stays 0 and cleared is false, so BestTimeString gives the not-cleared message.
        /// </summary>
        public static Stage Create(uint stageInfoUid, int battleMode)
        {
            Stage stage = new Stage();
            stage._data = null;
            stage._info = DB.Instance.StageInfo[stageInfoUid];
            
            stage._challenges = new Challenge[3];
            for (int i = 0; i < stage._challenges.Length; ++i)
            {
                STAGEINFO_CHALLENGE_LIST list = stage._info.challenge_list[i];
                stage._challenges[i] = new Challenge(list.challenge, list.reward, false);
            }
            
            stage._isCleared = false;
            stage._isNew = false;
            stage._stageState = -1;
            stage._restorableDate = new DateTime();
            stage._battleMode = battleMode;

            return stage;
        }


        #region Extentions

        /// <summary>
        /// Not cleared gives message 10110 whatever the time. Otherwise a negative time, or one at
        /// or above common value 20022, gives message 10112; any other time is split into time / 60
        /// and time % 60 for message 10111, e.g. 125 gives 2 and 5.
        /// </summary>
        public static string GetBestTimeString(int time, bool isCleared = true)
        {
            if (!isCleared)
            {
                return MessageManager.Instance.GetMessage(10110);
            }
            else
            {
                int limitTime = DB.Instance.CommonKeyValue.IntValue(20022);
                if (time < 0 || time >= limitTime)
                {
                    return MessageManager.Instance.GetMessage(10112);
                }
                else
                {
                    string msg = MessageManager.Instance.GetMessage(10111);
                    return string.Format(msg, time / 60, time % 60);
                }
            }
        }

        // ドロップ品の獲得リストを返す
        public List<Item> GetDropItems()
        {
            // Keyed by reward value, so an item found in the stage table and in several waves
            // appears only once in the result.
            Dictionary<uint, Item> itemList = new Dictionary<uint, Item>();
            uint battle_stage = info.battleStage;
            BattleStageParam_accessor bsp = DB.Instance.BattleStageParam;
            BattleDropStageParam_accessor bdsp = DB.Instance.BattleDropStageParam;
            RewardInfo_accessor ri = DB.Instance.RewardInfo;
            uint dropSetting = bsp.get_dropSettings(battle_stage);
            // The stage's own drop setting has four slots; a slot is kept only if its reward is in
            // group 1u and has a nonzero value.
            for (int i = 0; i < 4; i++)
            {
                // アイテムを抽出
                uint reward_drop = bdsp.get_drops_item(dropSetting, i);
                if (ri.get_Group(reward_drop) != 1u)
                {
                    continue;
                }
                uint reward_value = ri.get_Value(reward_drop);
                if (reward_value == 0)
                {
                    continue;
                }
                Item item;
                if (!itemList.TryGetValue(reward_value, out item))
                {
                    itemList.Add(reward_value, new Item(reward_value, 0));
                }
            }
            // ウェーブをさかのぼって判定
            uint check_wave_uid = bsp.get_beginWave(battle_stage);
            // NextWaveCheck checks only the waves after the one it is given, so the begin wave
            // itself needs the WaveCheck first.
            WaveCheck(check_wave_uid, itemList);
            NextWaveCheck(check_wave_uid, itemList);
            // The second begin wave is walked the same way into the same dictionary.
            check_wave_uid = bsp.get_anotherBeginWave(battle_stage);
            WaveCheck(check_wave_uid, itemList);
            NextWaveCheck(check_wave_uid, itemList);

            return itemList.Values.ToList();
        }
        /// <summary>
        /// Reads the five tank slots of a wave and the four drop slots of each tank, with the same
        /// group and nonzero-value filter as the stage table.
        /// </summary>
        private void WaveCheck(uint wave_uid, Dictionary<uint, Item> list)
        {
            BattleWaveParam_accessor bwp = DB.Instance.BattleWaveParam;
            BattleRivalParam_accessor brp = DB.Instance.BattleRivalParam;
            BattleDropRivalParam_accessor brdp = DB.Instance.BattleDropRivalParam;
            RewardInfo_accessor ri = DB.Instance.RewardInfo;
            // 敵を検索し、そのドロップ品を抽出
            for (int i = 0; i < 5; i++)
            {
                uint rival_param = bwp.get_tanks(wave_uid, i);
                uint dropSetting = brp.get_dropSettings(rival_param);
                for (int j = 0; j < 4; j++)
                {
                    // アイテムを抽出
                    uint reward_drop = brdp.get_drops_item(dropSetting, j);
                    if (ri.get_Group(reward_drop) != 1u)
                    {
                        continue;
                    }
                    uint reward_value = ri.get_Value(reward_drop);
                    if (reward_value == 0)
                    {
                        continue;
                    }
                    Item item;
                    if (!list.TryGetValue(reward_value, out item))
                    {
                        list.Add(reward_value, new Item(reward_value, 0));
                    }
                }
            }
        }
        /// <summary>
        /// Follows up to two next links from the wave, where 0 means no link, checking each next
        /// wave and recursing from it; the walk ends only when every branch reaches 0. A wave
        /// reachable by two paths is checked again, which the dictionary absorbs.
        /// </summary>
        private void NextWaveCheck(uint wave_uid, Dictionary<uint, Item> list)
        {
            BattleWaveParam_accessor bwp = DB.Instance.BattleWaveParam;
            // 次のウェーブに渡す
            for (int i = 0; i < 2; i++)
            {
                uint next = bwp.get_nextTo(wave_uid, i);
                if (next == 0)
                {
                    continue;
                }
                WaveCheck(next, list);
                NextWaveCheck(next, list);
            }
        }
        #endregion
    }
}
