/*
 * Turn-end hooks for multiplayer. When the turn end is sent, the queue is saved and orders are
 * locked at Local level. The turn-end command restores the saved queue if there is one, and
 * finishing the turn end unlocks everything again. SetService must be called before any hook.
 */
using Tiger.InGame.UI;
using Tiger.Common;

namespace Tiger.InGame
{
    /// <summary>
    /// スキルキューイングにイベントを差し込む
    /// </summary>
    public class SkillOrderServiceEventForMulti : ISkillOrderServiceEvent
    {
        private SkillOrderService service;

        public SkillOrderServiceEventForMulti()
        {
        }

        public void SetService(SkillOrderService service)
        {
            this.service = service;
        }

        public void OnSendTurnEnd()
        {
            service.Save();
            service.WorkInLocal();
        }

        public void OnProcessTurnEndCommand()
        {
            service.MightRestore();
        }

        public void OnFinishTurnEnd()
        {
            service.WorkInDefault();
        }
    }
}
