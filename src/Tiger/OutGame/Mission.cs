/*
 * Wraps one player mission. The constructor loads its MISSIONINFO row by id, and other code fills
 * endTime, count and progress. progress indexes info.progress_list to pick the current step: that
 * step's arg is the goal (max) and its group, id and num form the reward, which is built once and
 * cached. The try-button properties map the clear type to a button type through the database; the
 * ENEMYLIST type also searches the clear type's stage list for a stage that can be sortied.
 * CompareTo orders missions by id and then by max.
 */
using System;
using Message;
using DBaccessor;
using AssetBundles;

namespace Tiger.OutGame
{
    //===============================================
    // ミッション関連クラス
    //===============================================
    public sealed class Mission : SortHandler<Mission>, IComparable<Mission>
    {
        public MISSIONINFO info;
        public uint missionId;
        public DateTime endTime;
        public int count;
        public int progress;

        private Reward _reward;

        public Mission(uint missionId)
        {
            this.missionId = missionId;
            this.info = DB.Instance.MissionInfo[missionId];

            // A mismatched uid only logs an error, and the object is still built from that row.
            if( missionId != this.info.uid )
            {
                UnityEngine.Debug.LogError("無効なミッションです: " + missionId );
            }
        }

        public override string ToString()
        {
            return string.Format("Mission[{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}]"
                , missionId, info.uid, title, detail, tabType, priority, progress, reward, endTime);
        }

        public string title
        {
            get
            {
                return this.info.title;
            }
        }

        public string detail
        {
            get
            {
                // The detail message is formatted with the current goal value.
                return MessageManager.Instance.GetMessage(this.info.detail, this.max);
            }
        }

        public bool IsInfinity
        {
            // An unset endTime means the mission has no deadline.
            get { return this.endTime == default(DateTime); }
        }

        public TimeSpan remainTime
        {
            get
            {
                // Measured against the server clock, the value turns negative once the deadline
                // has passed.
                return this.endTime - Caltenex.WebNetwork.Utility.NowServerDateTime();
            }
        }

        public bool isComplete
        {
            get
            {
                // Requires an exact match. A count above max does not count as complete, and a
                // mission without a progress list (max 0) is complete at count 0.
                return this.count == this.max;
            }
        }

        public uint tabType
        {
            get
            {
                return this.info.tab_type;
            }
        }

        public int priority
        {
            get
            {
                return this.info.priority;
            }
        }

        public bool HasReward
        {
            get
            {
                // Only checks that the list exists; an empty list still reports true.
                return (this.info.progress_list != null);
            }
        }

        public MISSIONINFO_PROGRESS_LIST progressList
        {
            get
            {
                // progress must be a valid index into progress_list.
                return this.info.progress_list[this.progress];
            }
        }

        public Reward reward
        {
            get
            {
                // Built from the step current at the first access and then cached, so a later
                // change to progress does not change the reward.
                if (this.HasReward && this._reward == null)
                {
                    this._reward = new Reward(this.progressList.group, this.progressList.id, this.progressList.num);
                }
                return this._reward;
            }
        }

        public int max
        {
            get
            {
                if (!this.HasReward)
                {
                    return 0;
                }
                return this.info.progress_list[this.progress].arg;
            }
        }

        public uint clearType
        {
            get { return info.clear_type; }
        }

        public uint tryButtonType
        {
            get { return DB.Instance.MissionClearType.get_tryButtonType(clearType); }
        }

        public bool isActiveTryButton
        {
            // A completed mission never shows the try button, whatever its type.
            get { return !isComplete && tryButtonType != (uint)MissionClearType.TryButtonTypeEn.INACTIVE; }
        }

        public bool isInteractableTryButton
        {
            get
            {
                switch (tryButtonType)
                {
                case (uint)MissionClearType.TryButtonTypeEn.STORY: // ストーリー対戦
                case (uint)MissionClearType.TryButtonTypeEn.FREEMATCH: // フリー対戦
                case (uint)MissionClearType.TryButtonTypeEn.MULTO: // マルチ
                    return true;
                case (uint)MissionClearType.TryButtonTypeEn.ENEMYLIST: // 挑む
                    // The ENEMYLIST type is clickable only when some stage in its list can be
                    // sortied.
                    return EnableSortieStage != null;
                default:
                    return false;
                }
            }
        }

        // 出撃できるステージがあれば返す
        public Stage EnableSortieStage
        {
            get
            {
                // The clear type's parameter holds stage ids. The search runs only while the try
                // button is active, so a completed mission returns null.
                uint[] stageIdList = DB.Instance.MissionClearType[clearType].parameter;
                if (isActiveTryButton && !stageIdList.IsNullOrEmpty())
                {
                    Stage stage = null;
                    for (int i=0; i<stageIdList.Length; i++)
                    {
                        // Zero ids are skipped, and the first stage that can be sortied wins.
                        if (stageIdList[i] == 0) continue;

                        stage = StageSelectRecord.current.GetStage(stageIdList[i], true);
                        if (stage != null && stage.EnableSortie)
                        {
                            return stage;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// IComparable<Mission>実装 
        /// </summary>
        public int CompareTo(Mission other)
        {
            // A null other returns -1, placing this mission before it.
            if (other == null) return -1;

            // Subtracts the ids as int; for example, ids 10 and 7 give 3, so 10 sorts after 7.
            int retValue = (int)this.missionId - (int)other.missionId;
            if (retValue == 0)
            {
                // Missions with equal ids are ordered by their current goal value.
                retValue = this.max - other.max;
            }
            return retValue;
        }
    }
}
