/*
 * Turn-end hooks that do nothing, so in single play the queue is not saved, restored or locked at
 * turn end.
 */
using Tiger.InGame.UI;
using Tiger.Common;

namespace Tiger.InGame
{
    /// <summary>
    /// スキルキューイングにイベントを差し込む
    /// </summary>
    public class SkillOrderServiceEventForSingle : ISkillOrderServiceEvent
    {
        private SkillOrderService service;

        public SkillOrderServiceEventForSingle()
        {
        }

        public void SetService(SkillOrderService service)
        {
            this.service = service;
        }

        public void OnSendTurnEnd()
        {
        }

        public void OnProcessTurnEndCommand()
        {
        }

        public void OnFinishTurnEnd()
        {
        }
    }
}
