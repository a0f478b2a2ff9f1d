/*
 * Picks a decision strategy from the bot type given at construction and wraps it with the target
 * actor in a BattleBot; optional values set through the chained setters must be set before Build,
 * which returns null for unhandled types.
 */
namespace Tiger.InGame
{
    public class BattleBotBuilder
    {
        BotType type;
        /// <summary>
        /// Only the Npc case reads this; left unset it stays 0.
        /// </summary>
        uint optRivalParamUid;
        /// <summary>
        /// Only the Auto case passes this on; left unset it is null.
        /// </summary>
        IBattleUserSetting optUserSetting;

        public BattleBotBuilder(BotType type)
        {
            this.type = type;
        }

        public BattleBotBuilder SetRivalParamUid(uint uid)
        {
            this.optRivalParamUid = uid;
            return this;
        }

        public BattleBotBuilder SetUserSetting(IBattleUserSetting setting)
        {
            this.optUserSetting = setting;
            return this;
        }

        public BattleBot Build(Actor controlTo)
        {
            IBotDecision decision = null;
            switch (this.type)
            {
                case BotType.Auto:
                    decision = new AutoDecision(this.optUserSetting);
                    break;

                case BotType.Npc:
                    // The routine handed to NpcDecision comes from the rival parameter table,
                    // keyed by the stored uid.
                    var rouineId = DBaccessor.DB.Instance.BattleRivalParam.get_routine(this.optRivalParamUid);
                    var npcDecision = new NpcDecision(controlTo, rouineId);
                    decision = npcDecision;
                    break;

                case BotType.PvPNpc:
                    decision = new PvPNpcDecision(controlTo);
                    break;

                default:
                    // Callers must check for null here.
                    return null;
            }

            return new BattleBot(controlTo, decision);
        }
    }
}
