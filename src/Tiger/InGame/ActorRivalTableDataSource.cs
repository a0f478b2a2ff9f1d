/*
 * Answers the builder's data questions from one BattleRivalParam row, fetched once in the
 * constructor and kept with its uid. Parameters and attribute are rebuilt from the uid on every
 * call, while rarity and card uid are constants.
 */
namespace Tiger.InGame
{
    using DBaccessor;

    public class ActorRivalTableDataSource : IActorDataSource
    {
        private BATTLERIVALPARAM source;
        private uint rivalParamUid;

        public ActorRivalTableDataSource(uint rivalParamUid)
        {
            this.rivalParamUid = rivalParamUid;
            this.source = DB.Instance.BattleRivalParam[rivalParamUid];
        }

        public AdditionalActionData CreateAdditionalData()
        {
            // lethalActionUid is set to 1 on every result, so a builder that skips the extra gauge
            // when that uid is 0 never skips it for this source.
            return new AdditionalActionData(this.rivalParamUid) { lethalActionUid = 1 };
        }

        public BattleParameter CreateParameter()
        {
            BattleParameter param = new BattleParameter();
            param.SetupFromRivalParamDB(this.rivalParamUid);
            return param;
        }

        public BattleAttribute GetAttribute()
        {
            BattleAttribute attribute = new BattleAttribute();
            attribute.SetupFromRivalParam(this.rivalParamUid);
            return attribute;
        }

        public int GetCommanderRarity()
        {
            return 1;
        }

        public uint GetCommanderCardUid()
        {
            return 0;
        }

        public uint GetCommanderUid()
        {
            return this.source.character;
        }

        public bool IsHideHp()
        {
            // HP is hidden only when the row's isHpSecret is exactly 1; any other value shows it.
            return (1 == this.source.isHpSecret);
        }

        public int GetWeight()
        {
            // The row holds only a tank id, so the weight comes from the TankInfo table.
            return DB.Instance.TankInfo.get_weightType(this.source.tank);
        }
    }
}
