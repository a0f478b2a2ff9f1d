/*
 * Supplies the stage and raid reference data that a battle reads through IFixedDataBase.
 * FixedDataBase builds it from the player's game data and the master database. It uses a live
 * RaidProperty only when GameStatus.IsRaid holds, and the shared InvalidRaidProperty otherwise.
 * EmulateDataBase holds settable variants instead, and their SetEmulate methods choose the stage,
 * battle stage parameters, boss and round limit before use. A battle stage parameter uid is found
 * by looking up the stage uid in the StageInfo table.
 */
using Tiger.OutGame;
using Tiger.Common;
using WebNetwork = Caltenex.WebNetwork;

namespace Tiger.InGame.DataAccessor
{
    /// <summary>
    /// 固定の基本データ情報.
    /// </summary>
    public class FixedDataBase : IFixedDataBase
    {
        public FixedDataBase(Data gameData, DBaccessor.DB db)
        {
            this.Stage = new StageData(gameData, db.StageInfo);

            // The raid target is read in every case, but it is only used when GameStatus.IsRaid is
            // true.
            var raid = OutGame.RaidDetailControl.target;
            this.Raid = GameStatus.IsRaid
            ? (IRaidProperty)new RaidProperty(gameData.BattleData, raid, db.BattleRivalParam, db.RaidBossBase)
                : InvalidRaidProperty.Instance;
        }
    

        /// <summary>
        /// ステージ情報
        /// </summary>
        public IStageData Stage { get; private set; }


        /// <summary>
        /// レイド情報
        /// </summary>
        public IRaidProperty Raid { get; private set; }
    }

    public class EmulateDataBase : IFixedDataBase
    {
        public EmulateDataBase(DBaccessor.DB db)
        {
            this.StageControl = new EmulateStageData(db.StageInfo);
            this.RaidControl = new EmulateRaidProperty(db.BattleRivalParam);
        }


        /// <summary>
        /// The interface properties return the same objects as StageControl and RaidControl, which
        /// are the ones callers use for SetEmulate.
        /// </summary>
        public IStageData Stage { get { return this.StageControl; } }
        public IRaidProperty Raid { get { return this.RaidControl; } }


        /// <summary>
        /// 演算用ステージ情報
        /// </summary>
        public EmulateStageData StageControl { get; private set; }


        /// <summary>
        /// 演算用レイド情報
        /// </summary>
        public EmulateRaidProperty RaidControl { get; private set; }
    }




    /// <summary>
    /// レイド参照データ.
    /// </summary>
    public class RaidProperty : IRaidProperty
    {
        /// <summary>
        /// レイド固有の参照
        /// </summary>
        BattleData netRaidProperty;

        /// <param name="battleData">レイド情報</param>
        /// <param name="netRaidProperty">ウィンドウ用のレイド情報</param>
        public RaidProperty(BattleData battleData, WebNetwork.NwoRaid netRaidProperty, DBaccessor.BattleRivalParam_accessor rivalParam, DBaccessor.RaidBossBase_accessor bossBase)
        {
            // Must be assigned first: the BossRivalUid getter, used for the maximum HP lookup
            // below, reads this field.
            this.netRaidProperty = battleData;
            InvalidRaidProperty raidNullObj = InvalidRaidProperty.Instance;

            // Here netRaidProperty is the constructor parameter, not the field. When it is null,
            // both uids come from InvalidRaidProperty.
            this.RaidUid = (netRaidProperty == null) ? raidNullObj.RaidUid : netRaidProperty.raid_id;
            this.BossBaseUid = (netRaidProperty == null) ? raidNullObj.BossBaseUid : netRaidProperty.raidboss_base_id;
            // Without the rival table, the maximum HP is 1.
            this.BossMaxHp = (rivalParam == null) ? 1 : rivalParam.get_spec_hp(BossRivalUid);


            // The message id for the boss name comes from the boss base table, or from a fixed id
            // when the table is absent. Without a MessageManager, the name is empty.
            uint bossBaseUid = (uint)((bossBase == null) ? 16378 : bossBase.get_name(BossBaseUid));
            this.BossName = (null == Message.MessageManager.Instance) ? string.Empty : Message.MessageManager.Instance.GetMessage(bossBaseUid);
        }


        public long RaidUid { get; private set; }


        public uint BossBaseUid { get; private set; }


        /// <summary>
        /// These getters read the battle data again on each access. RaidUid, BossBaseUid, BossMaxHp
        /// and BossName are instead fixed at construction.
        /// </summary>
        public uint BossRivalUid { get { return this.netRaidProperty.GetRaidBossRivalUid(); } }


        public uint BossLevel { get { return this.netRaidProperty.GetRaidBossLevel(); } }


        public int BossLeftHp { get { return this.netRaidProperty.GetRaidBossLeftHp(); } }


        public int BossMaxHp { get; private set; }


        public uint LimitRound { get { return this.netRaidProperty.GetRaidRoundLimit(); } }


        public string BossName { get; private set; }
    }

    public class EmulateRaidProperty : IRaidProperty
    {
        DBaccessor.BattleRivalParam_accessor rivalParam;


        public EmulateRaidProperty(DBaccessor.BattleRivalParam_accessor rivalParam)
        {
            this.rivalParam = rivalParam;
            // Until SetEmulate runs, the maximum HP is the value from the invalid raid.
            this.BossMaxHp = InvalidRaidProperty.Instance.BossMaxHp;
        }


        public long RaidUid { get { return InvalidRaidProperty.Instance.RaidUid; } }
        public uint BossBaseUid { get; set; }
        public uint BossRivalUid { get; set; }
        public uint BossLevel { get; set; }

        public uint LimitRound { get; set; }
        public string BossName { get { return string.Empty; } }


        /// <summary>
        /// シミュレート用にセットする
        /// </summary>
        public void SetEmulate(uint bossRivalUid, uint bossLevel, uint limitRound)
        {
            // The rival uid must be stored before the HP lookup, which reads BossRivalUid, and the
            // remaining HP is then reset to the new maximum. Example: with the rival table
            // present, the table's HP for the new rival becomes both BossMaxHp and BossLeftHp.
            this.BossRivalUid = bossRivalUid;
            this.BossLevel = bossLevel;
            this.LimitRound = limitRound;
            this.BossMaxHp = (rivalParam == null) ? InvalidRaidProperty.Instance.BossMaxHp : rivalParam.get_spec_hp(BossRivalUid);
            this.BossLeftHp = BossMaxHp;
        }


        public int BossLeftHp { get; set; }
        public int BossMaxHp { get; private set; }
    }




    /// <summary>
    /// ステージ参照データ.
    /// </summary>
    public class StageData : IStageData
    {
        Stage fixedStageData;
        DBaccessor.StageInfo_accessor stageInfo;


        /// <summary>
        /// 実際の出撃時に参照する限定情報.
        /// </summary>
        /// <param name="gameData">出撃情報を取得するための基本データ</param>
        /// <param name="stageInfo">ステージ情報</param>
        public StageData(Data gameData, DBaccessor.StageInfo_accessor stageInfo)
        {
            // The Stage reference is read once, here. A later reassignment of StageSelect.Stage
            // does not reach this object.
            this.fixedStageData = gameData.StageSelect.Stage;
            this.stageInfo = stageInfo;
        }


        /// <summary>
        /// 参照すべきステージ情報、敵勢力情報を取得する.
        /// </summary>
        public uint GetStageInfoUid()
        {
            return this.fixedStageData.StageId;
        }


        /// <summary>
        /// 参照すべきバトルステージのパラメータを参照する.
        /// </summary>
        public uint GetBattleStageParamUid()
        {
            // Each call looks up the battle stage uid for the current stage in the StageInfo
            // table.
            return this.stageInfo.get_battleStage(GetStageInfoUid());
        }
    }

    /// <summary>
    /// シミュレート専用のステージ参照データ実装.
    /// </summary>
    public class EmulateStageData : IStageData
    {
        DBaccessor.StageInfo_accessor stageInfo;

        /// <summary>
        /// Both values stay 0 until SetEmulate is called.
        /// </summary>
        uint emulateStageInfoUid;
        uint emulateBattleStageParamUid;


        public EmulateStageData(DBaccessor.StageInfo_accessor stageInfo)
        {
            this.stageInfo = stageInfo;
        }


        public void SetEmulate(uint stageInfoUid, uint battleStageParamUid = 0)
        {
            this.emulateStageInfoUid = stageInfoUid;
            this.emulateBattleStageParamUid = battleStageParamUid;
        }


        /// <summary>
        /// 参照すべき勢力情報を取得する
        /// </summary>
        public uint GetStageInfoUid()
        {
            return this.emulateStageInfoUid;
        }


        /// <summary>
        /// バトルとして使用するパラメータ
        /// </summary>
        public uint GetBattleStageParamUid()
        {
            // 0 means there is no override. Example: after SetEmulate(10) stage 10 is looked up in
            // the table, while after SetEmulate(10, 7) the method returns 7 directly.
            return (0 == this.emulateBattleStageParamUid) ?
                this.stageInfo.get_battleStage(GetStageInfoUid()) : this.emulateBattleStageParamUid;
        }
    }
}
