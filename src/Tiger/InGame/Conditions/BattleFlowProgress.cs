/*
 * A condition that matches once the battle manager's progress count for one BattleProgress value
 * reaches a threshold.
 */
namespace Tiger.InGame.Conditions
{
    /// <summary>
    /// 指定した回数分、指定した経過に至ったかを調べるクラス
    /// </summary>
    public class BattleFlowProgress : ICondition, System.IDisposable
    {
        BattleManager manager;
        BattleProgress target;
        
        int borderCount = 1;

        public BattleFlowProgress(BattleManager battleManager, BattleProgress target, int borderCount = 1)
        {
            // A threshold of 0 or below becomes 1, so the condition always needs at least one
            // occurrence.
            if (0 >= borderCount)
            {
                borderCount = 1;
            }
            
            manager = battleManager;

            this.target = target;
            this.borderCount = borderCount;
        }

        public bool IsMatch()
        {
            // Example: with borderCount 3 the result is false for counts 0 to 2 and true from 3
            // on. Must not be called after Dispose, which drops the manager.
            return (this.borderCount <= manager.Progress.GetCount(target));
        }

        public void Dispose()
        {
            manager = null;
        }
    }
}
