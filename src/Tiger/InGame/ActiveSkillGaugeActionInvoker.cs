/*
 * Readies the skill in one watched active-skill slot when the actor can use it and the query
 * approves. TryReady stops if the actor is stunned from active skills or the slot is not
 * executable. Otherwise it reads the slot's action uid, asks the query and, on approval, readies a
 * combo for that slot.
 */
namespace Tiger.InGame
{
    public class ActiveSkillGaugeActionInvoker : IGaugeActionInvoker
    {
        int watchSlotIndex = -1;


        public ActiveSkillGaugeActionInvoker(int watchSlotIndex)
        {
            this.watchSlotIndex = watchSlotIndex;
        }


        /// <summary>
        /// actionUid is nil if readTo isn't watch named tag.
        /// </summary>
        public bool TryReady(Actor readTo, IActionQuery query)
        {
            if (!CanUseAction(readTo)) { return false; }

            uint actionUid = GetActionUid(readTo);
            if (!query.IsDeserveAction(readTo, actionUid)) { return false; }

            BattleManager.Instance.ActionProcessor.ComboReady(readTo, actionUid, watchSlotIndex);
            return true;
        }


        protected bool CanUseAction(Actor watchTo)
        {
            uint stunParam = 0;
            // The stun parameter written by this call is not used; only whether the stun applies
            // matters.
            if (watchTo.IsStunActiveSkill(ref stunParam, true)) { return false; }

            return watchTo.ActiveSkill.IsExecutable(watchSlotIndex);
        }

        protected uint GetActionUid(Actor watchTo)
        {
            return watchTo.ActiveSkill.GetActionUid(watchSlotIndex);
        }
    }
}
