/*
 * Answers the builder's data questions from an out-game Team. The leader supplies the commander
 * values and the attribute, the tank supplies the weight, and each Create call returns a newly
 * built object.
 */
namespace Tiger.InGame
{
    using Tiger.OutGame;

    public class ActorOutGameDataSource : IActorDataSource
    {
        private Team source;

        public ActorOutGameDataSource(Team source)
        {
            this.source = source;
        }

        public AdditionalActionData CreateAdditionalData()
        {
            return new AdditionalActionData(this.source.Leader, this.source.tank);
        }

        public BattleParameter CreateParameter()
        {
            BattleParameter param = new BattleParameter();
            param.SetupFromOutGameData(this.source);
            return param;
        }

        public BattleAttribute GetAttribute()
        {
            return new BattleAttribute(this.source.Leader);
        }

        public int GetCommanderRarity()
        {
            return this.source.Leader.Rarity;
        }

        public uint GetCommanderCardUid()
        {
            return this.source.Leader.card_id;
        }

        public uint GetCommanderUid()
        {
            return this.source.Leader.CharacterType;
        }

        /// <summary>
        /// Team-backed actors never hide their HP.
        /// </summary>
        public bool IsHideHp()
        {
            return false;
        }

        /// <summary>
        /// The weight is read from the tank's info as stored, not looked up in a table.
        /// </summary>
        public int GetWeight()
        {
            return this.source.tank.info.weightType;
        }
    }
}
