/*
 * Applies a regeneration heal to the unit's target and always marks the unit as a hit. The amount
 * is derived from the target alone, and it is both applied to the target and stored as the unit's
 * Value.
 */
using Tiger.InGame.DataAccessor;

namespace Tiger.InGame.BattleCommandProcess
{
    public class RegenerateProcessor : IBattleCommandProcessor
    {
        public RegenerateProcessor()
        {
        }

        public BattleCommandUnit Process(BattleCommandUnit unit)
        {
            Actor to = unit.To;

            unit.IsHit = true;

            int regenerate = BattleCalculator.CalculateRegenerateAmount(to);

            to.ApplyRecovery(regenerate);
            unit.Value = regenerate;

            return unit;
        }
    }
}
