/*
 * Holds one battle's outcome for the result screens, read through current from Data.Instance,
 * emptied by Clear and refilled by the Set methods. SetupBeforeData snapshots the player and the
 * event points before the battle. SetupAfterData takes a second player snapshot. SetEventResult
 * then builds event totals from the before-event snapshot, so it must follow SetupBeforeData. Drop
 * lists are reordered by type before they are stored, and coin drops are merged into one entry.
 * Scene models are parked under a shared holder by SetBgModels and SetTankModels and later
 * destroyed by Remove3dModels.
 */
using DBaccessor;
using System;
using System.Collections.Generic;
using System.Linq;
using Message;
using Tiger.Common;
using Caltenex.WebNetwork;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Tiger.OutGame
{
	public class ResultData
	{
        /// <summary>
        /// Every list is created here and, apart from ChallengeList with its public setter, is
        /// never replaced. Clear and the Set methods empty and refill these same list objects, so a
        /// list reference taken earlier sees later contents.
        /// </summary>
        public ResultData()
        {
            TakeDownTankIdList = new List<int>();
            ChallengeList = new List<int>();
            FirstClearRewardList = new List<Reward>();
            ChallengeRewardList = new List<Reward>();
            HostBonus = new List<Drop>();
            LuckBonusList = new List<Drop>();
            DropList = new List<Drop>();
            PreFollowerList = new List<Friend>();
            TeamData = new List<Team>();
        }
        /// <summary>
        /// Reads Data.Instance on every access instead of caching the instance.
        /// </summary>
        public static ResultData current
        {
            get { return Data.Instance.ResultData; }
        }

        [Serializable]
        public enum ResultType
        {
            Single_Win,
            MultiHost_Win,
            MultiGuest_Win,
            PvP_Win,
            PvP_Lose,
        }

        /// <summary>
        /// Only SetResultType and Clear write this; every Is* property below is derived from it.
        /// </summary>
        private ResultType _type;
        public ResultType Type { get { return _type; } }
        public List<Team> TeamData { get; private set; }
        public Transform[] BgBlockModels { get; private set; }
        public Transform BgSkydomeModel { get; private set; }
        public Transform[] TankModels { get; private set; }

        public ResultRecord BeforeData { get; private set; }
        public ResultRecord AfterData { get; private set; }
        public List<int> TakeDownTankIdList { get; private set; }
        public List<int> ChallengeList { get; set; }
        public bool IsFirstClear { get; private set; }
        public List<Reward> FirstClearRewardList { get; private set; }
        public BeforeEventPointData BeforeEventPoint { get; private set; }
        public EventResultData EventResult { get; private set; }
        public List<Reward> ChallengeRewardList { get; private set; }
        public List<Drop> HostBonus { get; private set; }
        public List<Drop> LuckBonusList { get; private set; }
        public List<Drop> DropList { get; private set; }
        public List<Friend> PreFollowerList { get; private set; }
        public int CharacterExp { get; private set; }
        public PvpResultData PvpResult { get; private set;}
        public int BattleTime { get; private set; }
        public uint SingleKpi_AliveTeamCount { get; private set; }
        public bool MultiKpi_IsAliveSelf { get; private set; }

        /// <summary>
        /// Every type except PvP_Lose counts as a win, so single and multi results always report
        /// true.
        /// </summary>
        public bool IsWin     { get { return _type != ResultType.PvP_Lose; } }
        public bool IsSingle  { get { return _type == ResultType.Single_Win; } }
        public bool IsMulti   { get { return _type == ResultType.MultiHost_Win  || _type == ResultType.MultiGuest_Win; } }
        public bool IsMultiHost  { get { return _type == ResultType.MultiHost_Win; } }
        public bool IsMultiGuest { get { return _type == ResultType.MultiGuest_Win; } }
        public bool IsPvp     { get { return _type == ResultType.PvP_Win  || _type == ResultType.PvP_Lose; } }

        /// <summary>
        /// Returns everything to the constructor state except the model arrays, which
        /// Remove3dModels handles. ChallengeList alone is null-checked because its public setter
        /// lets outside code assign null. The type falls back to Single_Win.
        /// </summary>
        public void Clear()
        {
            if (ChallengeList != null)
            {
                ChallengeList.Clear();
            }
            _type = ResultType.Single_Win;
            TakeDownTankIdList.Clear();
            BeforeData = null;
            AfterData = null;
            IsFirstClear = false;
            FirstClearRewardList.Clear();
            ChallengeRewardList.Clear();
            HostBonus.Clear();
            LuckBonusList.Clear();
            DropList.Clear();
            PreFollowerList.Clear();
            CharacterExp = 0;
            TeamData.Clear();
            BeforeEventPoint = null;
            EventResult = null;
            PvpResult = null;
            BattleTime = 0;
            SingleKpi_AliveTeamCount = 0;
            MultiKpi_IsAliveSelf = false;
        }

        /// <summary>
        /// Each non-null model is moved under the model holder with worldPositionStays false, so it
        /// keeps its local position, rotation and scale relative to the holder. Null entries are
        /// stored but not moved.
        /// </summary>
        public void SetBgModels(Transform[] groundBlocks, Transform skydome)
        {
            BgBlockModels = groundBlocks;
            BgSkydomeModel = skydome;
            if (groundBlocks != null)
            {
                for (int i = 0; i < groundBlocks.Length; i++)
                {
                    var block = groundBlocks[i];
                    if(block == null) continue;
                    block.SetParent(Data.Instance.ModelHolder.transform, false);
                }
            }

            if (skydome != null)
            {
                skydome.SetParent(Data.Instance.ModelHolder.transform, false);
            }
        }

        /// <summary>
        /// Same reparenting as SetBgModels; a null array is stored and nothing is moved.
        /// </summary>
        public void SetTankModels(Transform[] models)
        {
            TankModels = models;
            if (models == null) return;

            for (int i = 0; i < models.Length; i++)
            {
                var tank = models[i];
                if (tank == null) continue;
                tank.SetParent(Data.Instance.ModelHolder.transform, false);
            }
        }

        /// <summary>
        /// Gathers the GameObjects of every non-null model recorded by the two setters, drops the
        /// references, then destroys them in one pass. UnityEngine.Object.Destroy takes effect at
        /// the end of the current frame, not immediately.
        /// </summary>
        public void Remove3dModels()
        {
            List<GameObject> objectsToRemove = new List<GameObject>();

            if (!BgBlockModels.IsNullOrEmpty())
            {
                for (int i = 0; i < BgBlockModels.Length; i++)
                {
                    var model = BgBlockModels[i];
                    if (model == null) continue;
                    objectsToRemove.Add( model.gameObject );
                }
                BgBlockModels.Clear();
            }

            if( BgSkydomeModel != null )
            {
                objectsToRemove.Add(BgSkydomeModel.gameObject);
                BgSkydomeModel = null;
            }

            if (!TankModels.IsNullOrEmpty())
            {
                for (int i = 0; i < TankModels.Length; i++)
                {
                    var model = TankModels[i];
                    if (model == null) continue;
                    objectsToRemove.Add(model.gameObject);
                }
                TankModels.Clear();
            }

            objectsToRemove.ForEach((obj) => { UnityEngine.Object.Destroy(obj); });
        }

        public void SetResultType(ResultType type = ResultType.Single_Win)
        {
            _type = type;
        }

        /// <summary>
        /// Copies the ids into the owned list; a null argument just leaves it empty.
        /// </summary>
        public void SetTakeDownTankIdList(List<int> list)
        {
            TakeDownTankIdList.Clear();
            if (list != null)
            {
                TakeDownTankIdList.AddRange(list);
            }
        }

        /// <summary>
        /// Calling with no arguments empties the team data; an explicit null array reaches
        /// AddRange, which throws ArgumentNullException.
        /// </summary>
        public void SetTeamData(params Team[] team)
        {
            TeamData.Clear();
            TeamData.AddRange(team);
        }

        /// <summary>
        /// Keeps, in their given order, only the entries that are non-null and whose isFriend is
        /// not true.
        /// </summary>
        public void SetPreFollowerList(params Friend[] preFollower)
        {
            PreFollowerList.Clear();

            if (preFollower.IsNullOrEmpty())
                return;

            for (int i = 0; i < preFollower.Length; i++)
            {
                if( preFollower[i] == null || preFollower[i].isFriend == true )
                    continue;

                PreFollowerList.Add(preFollower[i]);
            }
        }

        /// <summary>
        /// Clamps into 0 through the maximum read from the common key-value table under key 20022u.
        /// If that value were 600, -3 would become 0 and 900 would become 600.
        /// </summary>
        public void SetBattleTime(int time = 0)
        {
            var maxTime = DBaccessor.DB.Instance.CommonKeyValue.IntValue(20022u);  
            BattleTime = Mathf.Clamp( time, 0, maxTime );
        }

        /// <summary>
        /// The three non-PvP types share one track and both PvP types share another; NONE is
        /// reached only for a value outside the enum.
        /// </summary>
        public DBaccessor.SOUNDBGM.Defs GetBgm()
        {
            switch (_type)
            {
                case ResultType.Single_Win:
                case ResultType.MultiHost_Win:
                case ResultType.MultiGuest_Win: return SOUNDBGM.Defs.BGM_0011;  //result音
                case ResultType.PvP_Win:
                case ResultType.PvP_Lose: return SOUNDBGM.Defs.BGM_0012;  //対戦結果音楽
            }
            return SOUNDBGM.Defs.NONE;
        }

        public void SetKpiData_Single(uint aliveTeamCount)
        {
            SingleKpi_AliveTeamCount = aliveTeamCount;
        }

        public void SetKpiData_Multi(bool isAliveSelf)
        {
            MultiKpi_IsAliveSelf = isAliveSelf;
        }

        public void SetFirstClear(bool isFirst)
        {
            IsFirstClear = isFirst;
        }

        /// <summary>
        /// Like the other reward and drop setters, this empties the owned list and copies the
        /// argument in, so later changes to the caller's list are not seen.
        /// </summary>
        public void SetFirstClearReward(List<Reward> rewards)
        {
            FirstClearRewardList.Clear();
            FirstClearRewardList.AddRange(rewards);
        }

        /// <summary>
        /// Pairs the server result with BeforeEventPoint. If SetupBeforeData has not run since
        /// Clear, BeforeEventPoint is null and the result keeps default values: zero points and
        /// false flags.
        /// </summary>
        public void SetEventResult(NwoEventresult nwo)
        {
            var result = new EventResultData(BeforeEventPoint, nwo);
            SetEventResult(result);
        }

        void SetEventResult(EventResultData data)
        {
            EventResult = data;
        }

        public void SetChallengeReward(List<Reward> rewards)
        {
            ChallengeRewardList.Clear();
            ChallengeRewardList.AddRange(rewards);
        }

        public void SetHostBonus(List<Drop> host)
        {
            HostBonus.Clear();
            HostBonus.AddRange(host);
        }

        public void SetLuckBonusList(List<Drop> lucks)
        {
            SortDrop(ref lucks);
            
            LuckBonusList.Clear();
            LuckBonusList.AddRange(lucks);
        }

        /// <summary>
        /// Sorting runs before Combine, so the surviving coin entry is the first coin in sorted
        /// order. Both steps act on the caller's own list, which ends up sorted, with the extra
        /// coin entries removed and the first coin's content replaced.
        /// </summary>
        public void SetDropList(List<Drop> drops)
        {
            SortDrop(ref drops);
            Combine(ref drops);

            DropList.Clear();
            DropList.AddRange(drops);
        }

        public void SetPvpResult(PvpResultData result)
        {
            PvpResult = result;
        }

        /// <summary>
        /// Call before the battle: ResultRecord snapshots the player's rank and experience at
        /// construction, and the event points held at this moment are what SetEventResult later
        /// adds to.
        /// </summary>
        public void SetupBeforeData(Stage stage)
        {
            BeforeData = new ResultRecord();
            BeforeEventPoint = new BeforeEventPointData(stage);
        }

        /// <summary>
        /// A second snapshot of the player status at the time of the call; ResultPlayerExpBar
        /// animates from BeforeData to this one.
        /// </summary>
        public void SetupAfterData()
        {
            AfterData = new ResultRecord();
        }

        /// <summary>
        /// タイプとリストID順で並び替え
        /// </summary>
        /// <param name="drops"></param>
        void SortDrop(ref List<Drop> drops)
        {
            // Orders by type, largest first, and breaks ties by position in a copy taken before
            // sorting, because List.Sort is not stable. Example: A, B, C with types 1, 3, 1 become
            // B, A, C. IndexOf uses Drop's default reference equality.
            var copy = new List<Drop>(drops);
            drops.Sort((a, b) => {
                var result = b.type.CompareTo(a.type);
                if (result == 0)
                {
                    result = copy.IndexOf(a) - copy.IndexOf(b);
                }

                return result;
            });
        }

        /// <summary>
        /// コイン報酬が複数あったらまとめる
        /// </summary>
        /// <param name="drops"></param>
        void Combine(ref List<Drop> drops)
        {
            // Reward.Combine receives the first coin's content together with the contents of all
            // coins, that first one included. Its result replaces the first coin's content, and
            // the other coin entries are then removed from the list. With zero or one coin,
            // nothing changes.
            var coins = drops.Where(d => d.IsCoin).ToArray();
            if (coins.Length > 1)
            {
                coins[0].content = Reward.Combine(coins[0].content, coins.Select(c => c.content).ToArray());
                for (int i = 1; i < coins.Length; i++)
                {
                    drops.Remove(coins[i]);
                }
            }
        }

        public void DummyData_FirstClear()
        {
            SetFirstClear(true);
            var rewards = new List<Reward>();
            rewards.Add(DummyDrop().content);
            SetFirstClearReward(rewards);
        }

        public void DummyData_EventResult()
        {
            // Uses BeforeEventPoint just like SetEventResult, so without SetupBeforeData this
            // sample result also stays at its defaults.
            var result = new EventResultData(BeforeEventPoint, 999999, true, 999999);
            SetEventResult(result);
        }

        public void DummyData_PvpResult()
        {
            // Gives 100 points gained and 100 × 99 = 9900 in total.
            var getPoint = 100;
            var rate = 99;
            var result = new PvpResultData(getPoint, getPoint * rate);
            SetPvpResult(result);
        }

        Drop DummyDrop()
        {
            return new Drop(2, new Reward(1u, 10000u, 999999));
        }

        public void DummyData_Challenge()
        {
            // The array is one longer than the challenge-id table, and entries 0 through 10 are
            // written, so that table needs at least 10 rows. Every entry ends up 0.
            int[] clearList = new int[DBaccessor.DB.Instance.BattleChallengeId.GetSize() + 1];

            clearList[0] = 0;
            clearList[1] = 0;
            clearList[2] = 0;
            clearList[3] = 0;
            clearList[4] = 0;
            clearList[5] = 0;
            clearList[6] = 0;
            clearList[7] = 0;
            clearList[8] = 0;
            clearList[10] = 0;
            clearList[9] = 0;

            ChallengeList.Clear();
            ChallengeList.AddRange(clearList);
        }

        /// <summary>
        /// Both points default to -1, and Clear returns them to -1.
        /// </summary>
        public class PvpResultData
        {
            public PvpResultData(int getPoint = -1, int totalPoint = -1)
            {
                GetPoint = getPoint;
                TotalPoint = totalPoint;
            }

            public int GetPoint { get; private set; }

            public int TotalPoint { get; private set; }

            public void Clear()
            {
                GetPoint = -1;
                TotalPoint = -1;
            }
        }

        /// <summary>
        /// Records the stage's event point id, plus the current and cumulative amounts that
        /// StageSelectRecord holds for it before the battle. For a null or non-event stage, all
        /// three stay 0.
        /// </summary>
        public class BeforeEventPointData
        {
            public BeforeEventPointData(Stage stage)
            {
                // イベントでなければ何もしない
                if (stage == null || !stage.IsEvent) return;

                PointUid = stage.EventPointUid;

                // イベント開始前の状態を保持
                Current = StageSelectRecord.current.GetCurrentEventPoint(PointUid);
                Cumulative = StageSelectRecord.current.GetCumulativeEventPoint(PointUid);
            }

            public uint PointUid { get; private set; }
            public int Current { get; private set; }
            public int Cumulative { get; private set; }
        }

        /// <summary>
        /// Each input point is clamped to 0 through the point item's max. TotalPoint is the
        /// unclamped sum of stage and drop points, while CurrentPoint and CumulativePoint add it to
        /// the before values and clamp again. Example with max 100: before 90, stage 20 and drop 5
        /// give TotalPoint 25 and CurrentPoint 100.
        /// </summary>
        public class EventResultData
        {
            /// <summary>
            /// Takes stage_point, is_campaign and drop_point from the server message.
            /// </summary>
            public EventResultData(
                BeforeEventPointData beforeData,
                NwoEventresult nwoData) 
                : this(beforeData, nwoData.stage_point, nwoData.is_campaign, nwoData.drop_point) {}



            /// <summary>
            /// With null before data, every property keeps its default: zero points, and IsCampaign
            /// and NeedShowCurrent false. Otherwise the max comes from an Item built for the point
            /// id.
            /// </summary>
            public EventResultData(
                BeforeEventPointData beforeData, 
                int stagePoint = 0,
                bool isCampaign = false,
                int dropPoint = 0)
            {
                // 保持データがなければ何もしない
                if (beforeData == null) return;

                var point = new Item(beforeData.PointUid, 0);
                PointMax = point.max;

                StagePoint = Mathf.Clamp(stagePoint, 0, PointMax);
                IsCampaign = isCampaign;
                DropPoint = Mathf.Clamp(dropPoint, 0, PointMax);

                BeforePoint = Mathf.Clamp(beforeData.Current, 0, PointMax);
                BeforeCumulativePoint = Mathf.Clamp(beforeData.Cumulative, 0, PointMax);

                // 表示するポイント計算
                NeedShowCurrent = BeforePoint >= 0;
            }

            /// <summary>
            /// キャンペーン中か？
            /// </summary>
            public bool IsCampaign { get; private set; }

            /// <summary>
            /// ステージ報酬
            /// </summary>
            public int StagePoint { get; private set; }

            /// <summary>
            /// ドロップ報酬
            /// </summary>
            public int DropPoint { get; private set; }

            /// <summary>
            /// 合計報酬
            /// </summary>
            public int TotalPoint 
            { 
                get
                {
                    return StagePoint + DropPoint;
                }
            }

            /// <summary>
            /// イベント開始前の所有ポイント
            /// </summary>
            public int BeforePoint { get; private set; }

            /// <summary>
            /// 今の所有ポイント
            /// </summary>
            public int CurrentPoint
            {
                get
                {
                    return Mathf.Clamp(BeforePoint + TotalPoint, 0, PointMax);
                }
            }

            /// <summary>
            /// イベント開始前の累計ポイント
            /// </summary>
            int BeforeCumulativePoint { get; set; }

            /// <summary>
            /// 今の累計ポイント
            /// </summary>
            public int CumulativePoint
            {
                get
                {
                    return Mathf.Clamp(BeforeCumulativePoint + TotalPoint, 0, PointMax);
                }
            }

            /// <summary>
            /// ポイントの上限
            /// </summary>
            int PointMax { get; set; }

            /// <summary>
            /// 表示が必要な所有量かどうか
            /// </summary>
            public bool NeedShowCurrent { get; private set; }
        }

		/// <summary>
		/// A reward paired with a drop type. The type orders drops in SortDrop and picks the box
		/// icon in ResultItemIconControl.
		/// </summary>
		public class Drop
		{
			public uint type;
			public Reward content;

			//Constructor
			public Drop(uint type, Reward content)
			{
				this.type = type;
				this.content = content;
			}

			/// <summary>
			/// Builds from a server drop-chest message, casting its type to uint.
			/// </summary>
			public Drop(NwoDropchest data)
			{
				this.type = (uint)data.type;
				this.content = new Reward(data.content);
			}

            public bool IsCoin
            {
                get
                {
                    // A drop counts as a coin when its content is non-null and its Value equals
                    // 10000u; Combine merges these.
                    return content != null && content.Value == 10000u;
                }
            }

			public override string ToString()
			{
				return string.Format("Drop: {0}, {1}", type, content);
			}
		}

	}
}
