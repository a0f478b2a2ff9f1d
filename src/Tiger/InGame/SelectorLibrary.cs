/*
 * Maps each target rule ID to a selector that is built once in the constructor and shared by every
 * Find for that ID. Rules cover position fallbacks, life filters, least/most picks by stat
 * comparers, a random pick, a shuffle and an exclusion by status effect. Some instances serve two
 * rules, such as the position filters and each comparer. Find returns null for rule IDs that have
 * no entry.
 */
using System.Collections.Generic;

namespace Tiger.InGame
{
    namespace ActorSelect
    {
        public class SelectorLibrary
        {
            Dictionary<uint, ISelectableActor> _selectors;


            public SelectorLibrary(TeamInfo teamInfo)
            {
                _selectors = CreateDictionary(teamInfo);
            }

            /// <summary>
            /// Unknown rule IDs give null, which callers must check before calling Select.
            /// </summary>
            public ISelectableActor Find(uint targetRuleUid)
            {
                ISelectableActor selector = null;
                if (_selectors.TryGetValue(targetRuleUid, out selector))
                {
                    return selector;
                }

                return null;
            }

            private Dictionary<uint, ISelectableActor> CreateDictionary(TeamInfo teamInfo)
            {
                // Dictionary.Add throws on a duplicate key, so each rule ID may be registered only
                // once or construction fails.
                Dictionary<uint, ISelectableActor> dic = new Dictionary<uint, ISelectableActor>();

                // Equal
                {
                    ISelectableActor forward = new SelectEqual(new PositionEquality(BattlePosition.Forward));
                    ISelectableActor back = new SelectEqual(new PositionEquality(BattlePosition.Back));

                    // Forward_Back keeps forward-position actors and falls back to back-position
                    // ones only when the list has no forward actor. Back_Forward is the reverse.
                    dic.Add((uint)TargetRuleId.Forward_Back, new SelectIfNotFound(forward, back));
                    dic.Add((uint)TargetRuleId.Back_Forward, new SelectIfNotFound(back, forward));
                    // Live keeps the actors that LifeEquality(true) matches, and Dying keeps those
                    // that LifeEquality(false) matches.
                    dic.Add((uint)TargetRuleId.Live, new SelectEqual(new LifeEquality(true)));
                    dic.Add((uint)TargetRuleId.Dying, new SelectEqual(new LifeEquality(false)));
                }

                // Best
                {
                    IComparer<Actor> hpCompare = new HpCompare();
                    // Each comparer instance serves both its Least and its Most rule. SelectBest
                    // keeps only the winner, so these rules leave at most one actor.
                    dic.Add((uint)TargetRuleId.HpLeast, new SelectBest(hpCompare, SelectBest.Choose.Least));
                    dic.Add((uint)TargetRuleId.HpMost, new SelectBest(hpCompare, SelectBest.Choose.Greatest));

                    IComparer<Actor> maxHpCompare = new MaxHpCompare();
                    dic.Add((uint)TargetRuleId.MaxHpLeast, new SelectBest(maxHpCompare, SelectBest.Choose.Least));
                    dic.Add((uint)TargetRuleId.MaxHpMost, new SelectBest(maxHpCompare, SelectBest.Choose.Greatest));

                    IComparer<Actor> attackCompare = new AttackCompare();
                    dic.Add((uint)TargetRuleId.AttackLeast, new SelectBest(attackCompare, SelectBest.Choose.Least));
                    dic.Add((uint)TargetRuleId.AttackMost, new SelectBest(attackCompare, SelectBest.Choose.Greatest));

                    IComparer<Actor> defenseComaper = new DefenseCompare();
                    dic.Add((uint)TargetRuleId.DefenseLeast, new SelectBest(defenseComaper, SelectBest.Choose.Least));
                    dic.Add((uint)TargetRuleId.DefenseMost, new SelectBest(defenseComaper, SelectBest.Choose.Greatest));

                    IComparer<Actor> reloadComaper = new ReloadCompare();
                    dic.Add((uint)TargetRuleId.ReloadTimeLeast, new SelectBest(reloadComaper, SelectBest.Choose.Least));
                    dic.Add((uint)TargetRuleId.ReloadTimeMost, new SelectBest(reloadComaper, SelectBest.Choose.Greatest));

                    IComparer<Actor> rarityComaper = new RarityCompare();
                    dic.Add((uint)TargetRuleId.RarityLeast, new SelectBest(rarityComaper, SelectBest.Choose.Least));
                    dic.Add((uint)TargetRuleId.RarityMost, new SelectBest(rarityComaper, SelectBest.Choose.Greatest));
                }

                // other
                {
                    dic.Add((uint)TargetRuleId.Random, new SelectOne());

                    dic.Add((uint)TargetRuleId.Shuffle, new Shuffle());

                    // Infection drops the actors that SickStatusEffectEquality matches for the
                    // given ID and keeps the rest.
                    dic.Add((uint)TargetRuleId.Infection, new SelectNotEqual(new SickStatusEffectEquality(207)));

                    IComparer<Actor> hpRateComaper = new HpRateCompare();
                    // As with the other stat pairs, one HpRateCompare instance serves both the
                    // least and the most rule.
                    dic.Add((uint)TargetRuleId.HpRateLeast, new SelectBest(hpRateComaper, SelectBest.Choose.Least));
                    dic.Add((uint)TargetRuleId.HpRateMost, new SelectBest(hpRateComaper, SelectBest.Choose.Greatest));
                }

                return dic;
            }
        }
    }
}
