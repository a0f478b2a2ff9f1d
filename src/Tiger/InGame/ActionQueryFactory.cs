/*
 * Chooses which shared action query judges an actor's gauge action. Create(actor, gauge) reads the
 * action uid in that gauge's slot and maps it to a category using the action's definition in the
 * battle action table. It returns the query stored for that category, so every caller of one
 * factory gets the same four instances.
 */
using System;
using DBaccessor;

namespace Tiger.InGame
{
    public class ActionQueryFactory
    {
        enum Category
        {
            Nil = 0,
            Allow,
            Heal,
            Revive
        }

        /// <summary>
        /// The array is sized from the enum's member count and indexed by each member's value, so
        /// the constructor's entries must line up with the enum.
        /// </summary>
        static readonly int CategoryCount = Enum.GetNames(typeof(Category)).Length;

        IActionQuery[] invokers;


        public ActionQueryFactory()
        {
            invokers = new IActionQuery[CategoryCount];

            invokers[(int)Category.Nil]      = new NilActionQuery();
            invokers[(int)Category.Allow]    = new AllowActionQuery();
            invokers[(int)Category.Heal]     = new HealActionQuery();
            invokers[(int)Category.Revive]   = new ReviveActionInvoker();
        }


        public IActionQuery Create(Actor actor, AdditionalActionGauge target)
        {
            return Create(GetActionUid(actor, target));
        }

        public IActionQuery Create(uint actionUid)
        {
            return invokers[(int)CategoryFromActionUid(actionUid)];
        }


        /// <summary>
        /// Uid 0 gives Nil without a table lookup. An action flagged for revive gives Revive even
        /// if its main action is 2; main action 2 otherwise gives Heal, and anything else gives
        /// Allow.
        /// </summary>
        Category CategoryFromActionUid(uint actionUid)
        {
            if (0 == actionUid) { return Category.Nil; }

            var defUid = GetActionDefUid(actionUid);
            switch(defUid)
            {
                case 2: return Category.Heal;
                case 317: return Category.Revive;
            }

            return Category.Allow;
        }


        /// <summary>
        /// Gauges other than the three listed, and an Extra gauge when the actor has none, yield 0
        /// and so the Nil query.
        /// </summary>
        uint GetActionUid(Actor actor, AdditionalActionGauge target)
        {
            uint activeSkillUid = 0;
            switch(target)
            {
                case AdditionalActionGauge.Extra:
                    activeSkillUid = actor.HasExtra ? actor.Extra.ActionUid : 0;
                    break;
                case AdditionalActionGauge.ActiveSkill1:
                    activeSkillUid = actor.ActiveSkill.GetActionUid(0);
                    break;
                case AdditionalActionGauge.ActiveSkill2:
                    activeSkillUid = actor.ActiveSkill.GetActionUid(1);
                    break;
            }

            return activeSkillUid;
        }

        uint GetActionDefUid(uint actionUid)
        {
            var accessor = DBaccessor.DB.Instance.BattleActionParam;
            uint mainActionId = accessor.get_main_action(actionUid);

            // The revive check takes priority over the main action read above.
            if(accessor.HasRevive(actionUid)) { return 317; }

            return mainActionId;
        }


        uint GetActionCategoryUid(uint actionUid)
        {
            var accessor = DBaccessor.DB.Instance.BattleActionParam;
            byte category = accessor.get_category(actionUid);
            return category;
        }


    }
}
