/*
 * Applies a hate change from the command's effect parameters to one target. A roll against
 * successRate sets IsHit, and on a failed roll the unit is returned unchanged. The target's hate
 * toward the acting actor then shifts by arg0 times a sign chosen from the action definition uid.
 */
namespace Tiger.InGame.BattleCommandProcess
{
    public class HateProcessor : IBattleCommandProcessor
    {
        public HateProcessor()
        {
        }

        public BattleCommandUnit Process(BattleCommandUnit unit)
        {
            BattleCommand battleCommand = unit.RootCommand;
            DBaccessor.BATTLEACTIONPARAM_EFFECTS sub = battleCommand.GetSubParam();
            
            // [CS]ヘイト処理は命中成功率を無視
            unit.IsHit = RandomValueGenerator.Instance.IsWin((int)sub.successRate);
            if (false == unit.IsHit) return unit;

            Actor from = unit.RootCommand.RootAction.From;
            Actor to = unit.To;

            // Uid 302 adds, uid 303 subtracts, and any other uid multiplies arg0 by 0, which
            // changes nothing. Value is not set by this processor.
            int sign = 0;
            if (302 == battleCommand.ActionDefUid) sign = 1;
            if (303 == battleCommand.ActionDefUid) sign = -1;
            to.ApplyHate(from, sub.arg0 * sign);

            return unit;
        }
    }
}
