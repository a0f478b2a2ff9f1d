/*
 * Builds and runs an NPC's ordered list of AI plans from a routine table entry. CreateRoutine
 * turns each nonzero record uid into a Plan with its condition from the factory, then lets
 * ChainBuilder link records into chains. MightAction later tries the plans in table order and
 * stops at the first that reports an action. Conditions must be set before the builder runs,
 * because chain linking replaces them for later chain members.
 */
using System;
using System.Collections.Generic;

using DBaccessor;

using Tiger.InGame.AI.Decision;


namespace Tiger.InGame
{
    public class DecisionRoutine
    {
        BattleAIRoutine_accessor routineTable;
        BattleAI_accessor aiTable;

        Actor owner;

        List<Plan> routine;
        List<Chain> chains;
        ChainCluster chainCluster;
        UniqueConditionFactory conditionFactory;

        uint routineUid;

        public DecisionRoutine(BattleAIRoutine_accessor routineTable, BattleAI_accessor aiTable, UniqueConditionFactory conditionFactory)
        {
            this.routineTable = routineTable;
            this.aiTable = aiTable;
            this.conditionFactory = conditionFactory;
        }

        /// <summary>
        /// Always returns true; MightAction returns false until this has built the list.
        /// </summary>
        public bool Initialize(Actor owner, uint routineUid)
        {
            this.owner = owner;
            this.routineUid = routineUid;

            CreateRoutine(this.routineUid);

            return true;
        }


        public bool MightAction(ref uint dstSelectedActionParamUid)
        {
            if(!CanCheckRoutine()) { return false; }

            // Order is priority: an earlier plan that passes blocks every later one for this call.
            for(int i = 0; i < routine.Count; ++i)
            {
                if (routine[i].MightAction(ref dstSelectedActionParamUid)) { return true; }
            }

            return false;
        }

        /// <summary>
        /// Chain creation repeats until the builder returns null, which happens when no terminal
        /// entry remains or a run of one record is met.
        /// </summary>
        void CreateRoutine(uint routineUid)
        {
            ChainBuilder builder = new ChainBuilder();
            routine = new List<Plan>();

            var records = routineTable[routineUid];
            for (int i = 0; i < records.routine.Length; ++i)
            {
                var plan = records.routine[i];
                if (0 == plan) { continue; }

                var record = aiTable[plan];
                Plan decision = new Plan(RandomValueGenerator.Instance);
                decision.Initialize(owner, record);
                routine.Add(decision);

                decision.SetCondition(conditionFactory.Create(owner, record.condition));

                builder.Add(record, decision);
            }

            chainCluster = new ChainCluster();
            chains = new List<Chain>();

            Chain chain = builder.Create(chainCluster);
            while(null != chain)
            {
                chains.Add(chain);
                chain = builder.Create(chainCluster);
            }
        }

        bool CanCheckRoutine()
        {
            if(null == routine || 0 >= routine.Count) { return false; }

            // Plans are checked only while active-skill slot 0 of the owner is executable.
            return owner.ActiveSkill.IsExecutable(0);
        }

    }
}
