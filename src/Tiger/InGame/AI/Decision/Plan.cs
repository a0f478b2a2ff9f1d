/*
 * Holds one AI record's runtime state and decides whether it acts on a given check. MightAction
 * first requires uses left and a random roll against Rate, then the attached condition, then the
 * optional charge. It then picks an action through SelectAction, triggers it, spends one use and
 * runs the attached post-process. DecisionRoutine and ChainBuilder set the condition and
 * post-process after Initialize, and they must, because Initialize resets both to the shared
 * do-nothing defaults.
 */
namespace Tiger.InGame.AI.Decision
{
    public class Plan
    {
        /// <summary>
        /// Shared defaults, one always matching and one doing nothing afterward; Clear restores
        /// both.
        /// </summary>
        public static readonly IUniqueCondition NilCondition = new Condition.NilCondition();
        public static readonly IPostDecisionProcess NilPostProcess = new PostProcess.NilPostProcess();

        RandomValueGenerator rand;
        Actor owner;
        SelectAction actionSelector;

        IUniqueCondition condition = NilCondition;
        IPostDecisionProcess postProcess = NilPostProcess;

        public uint RecordUid{ get; private set; }

        /// <summary>
        /// Use ends when LeftCount is exactly 0. An executeLimit of 0 makes the plan limited from
        /// the start, and a negative one never reaches 0 because unlimited plans are not
        /// decremented.
        /// </summary>
        public bool IsLimit{ get { return 0 == LeftCount; } }
        public bool IsUnlimited { get { return 0 > MaxCount; } }
        int MaxCount{ get; set; }
        int LeftCount{ get; set; }
        int Rate{ get; set; }
        uint NeedsChargeActionDefUid{ get; set; }


        public Plan(RandomValueGenerator rand)
        {            
            this.rand = rand;
            actionSelector = new SelectAction();
        }


        /// <summary>
        /// RecordUid and the action selector are left as they are; Initialize overwrites both right
        /// after.
        /// </summary>
        public void Clear()
        {
            owner = null;
            condition = NilCondition;
            postProcess = NilPostProcess;
            MaxCount = 0;
            LeftCount = MaxCount;
            Rate = 0;
            NeedsChargeActionDefUid = 0;
        }

        public void Initialize(Actor owner, DBaccessor.BATTLEAI record)
        {
            Clear();

            this.owner        = owner;
            RecordUid         = record.uid;
            MaxCount          = record.condition.executeLimit;
            LeftCount         = MaxCount;
            Rate              = record.condition.rate;
            NeedsChargeActionDefUid = record.condition.needsCharge;
            actionSelector.Attach(record, rand);
        }

        public void SetCondition(IUniqueCondition condition)
        {
            this.condition = condition;
        }
        public void SetPostActionProcess(IPostDecisionProcess postProcess)
        {
            this.postProcess = postProcess;
        }


        /// <summary>
        /// Returns true whenever the gates and the condition pass, even if a missing charge blocks
        /// the action. The routine then stops at this plan and a use is still spent; the selected
        /// uid is written only when the action runs.
        /// </summary>
        public bool MightAction(ref uint dstSelectedActionParamUid)
        {
            if(!CanCheck())
            {
                return false;
            }

            if(!condition.IsMatch())
            {
                return false;
            }

            bool enableAction = true;
            bool shouldCheckCharge = ShouldCheckCharge();
            if (shouldCheckCharge)
            {
                enableAction = owner.HasCharging(NeedsChargeActionDefUid);
            }

            if (enableAction)
            {
                dstSelectedActionParamUid = actionSelector.Decide();
                ExecuteAction(dstSelectedActionParamUid, shouldCheckCharge);
            }

            // The post-process sees the count after this decrement: with executeLimit 1, LeftCount
            // drops to 0 here and a reset process fires on this same call.
            if (!IsUnlimited)
            {
                --LeftCount;
            }

            postProcess.OnPostDecision(this);          
            return true;
        }

        bool ShouldCheckCharge()
        {
            return 0 != NeedsChargeActionDefUid;
        }


        public void ResetLimit()
        {
            LeftCount = MaxCount;
        }



        /// <summary>
        /// An action uid of 0, which SelectAction returns when no weighted entry is picked, resets
        /// active-skill slot 0 and resumes charging instead of readying a skill. Categories other
        /// than active skill and extra action do nothing.
        /// </summary>
        void ExecuteAction(uint actionUid, bool needsCharge)
        {
            if (0 == actionUid)
            {
                // Actable: Attack
                owner.ActiveSkill.Reset(0);
                owner.ChargeResume();
                return;
            }

            byte actionCategory = DBaccessor.DB.Instance.BattleActionParam.get_category(actionUid);
            switch (actionCategory)
            {
                case (byte)CategoryType.ACTIVE_SKILL:
                    BattleManager.Instance.ActionProcessor.ComboReady(owner, actionUid, 0);

                    if (needsCharge)
                    {
                        owner.MightStandbyDischarge(actionUid);
                    }
                    break;
                case (byte)CategoryType.EXTRA_ACTION:
                    BattleManager.Instance.ActionProcessor.ExtraAttackReady(owner, actionUid);

                    if (needsCharge)
                    {
                        owner.MightStandbyDischarge(actionUid);
                    }
                    break;
                default:
                    break;
            }


        }



        /// <summary>
        /// The roll is made only while uses remain, and before the condition is checked, so it
        /// happens even when the condition then fails.
        /// </summary>
        bool CanCheck()
        {
            return !IsLimit && rand.IsWin(Rate);
        }
    }
}
