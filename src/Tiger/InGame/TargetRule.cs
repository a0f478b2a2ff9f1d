/*
 * Rules that TargetDecision uses to filter rival candidates. Each clears its output list, skips
 * null or knocked-out candidates and returns how many actors it selected, so the caller can tell a
 * single winner from a tie.
 */
using System;
using System.Collections.Generic;


namespace Tiger.InGame
{
    public static class TargetRule
    {
        static bool IsIgnore(Actor actor)
        {
            return null == actor || actor.IsKnockOut;
        }

        /// <summary>
        /// 挑発状態
        /// </summary>
        public static int SelectTaunt(Actor selector, List<Actor> candidates, List<Actor> dstSelects)
        {
            dstSelects.Clear();

            // Candidates for which IsSick(201) holds are kept, in list order.
            for (int i = 0; i < candidates.Count; ++i)
            {
                if (IsIgnore(candidates[i])) { continue; }

                if (candidates[i].IsSick(201))
                {
                    dstSelects.Add(candidates[i]);
                }
            }

            return dstSelects.Count;
        }

        /// <summary>
        /// ヘイト値が最も高いキャラクター
        /// </summary>
        public static int SelectHate(Actor selector, List<Actor> candidates, List<Actor> dstSelects)
        {
            dstSelects.Clear();
            selector.GetBestHates(dstSelects, candidates);

            // GetBestHates picks from the candidates, and ignored actors are removed afterward;
            // walking backward keeps RemoveAt from skipping the entry after a removed one.
            for(int i = dstSelects.Count - 1; i >= 0; --i)
            {
                if (IsIgnore(dstSelects[i])) { dstSelects.RemoveAt(i); }
            }

            return dstSelects.Count;
        }


        /// <summary>
        /// Keeps candidates for which GetChemistry from the selector, with -1 as its third
        /// argument, is positive.
        /// </summary>
        public static int SelectEffective(Actor selector, List<Actor> candidates, List<Actor> dstSelects)
        {
            dstSelects.Clear();
            for (int i = 0; i < candidates.Count; ++i)
            {
                if (IsIgnore(candidates[i])) { continue; }

                if (0 < BattleCalculator.GetChemistry(selector, candidates[i], -1))
                {
                    dstSelects.Add(candidates[i]);
                }
            }

            return dstSelects.Count;
        }

        /// <summary>
        /// Keeps every candidate sharing the lowest current HP. Trace: HPs 50, knocked out, 30, 30,
        /// 80 give 50 as the seed; the first 30 replaces it, the second 30 joins, and 80 is passed
        /// over, so 2 is returned.
        /// </summary>
        public static int SelectDying(Actor selector, List<Actor> candidates, List<Actor> dstSelects)
        {
            dstSelects.Clear();

            // The first pass finds the first usable candidate to seed the minimum; the second pass
            // starts right after it, so it is not counted twice.
            int iterBegin = 0;
            for (int i = 0; i < candidates.Count; ++i)
            {
                if (IsIgnore(candidates[i])) { continue; }

                dstSelects.Add(candidates[i]);
                iterBegin = i + 1;
                break;
            }

            if(0 >= dstSelects.Count) { return 0; }

            int actorHp = dstSelects[0].CurrentSpec.Core.HP;
            for (int i = iterBegin; i < candidates.Count; ++i)
            {
                if (IsIgnore(candidates[i])) { continue; }

                if (actorHp == candidates[i].CurrentSpec.Core.HP)
                {
                    dstSelects.Add(candidates[i]);
                }
                else if (actorHp > candidates[i].CurrentSpec.Core.HP)
                {
                    dstSelects.Clear();
                    dstSelects.Add(candidates[i]);
                    actorHp = candidates[i].CurrentSpec.Core.HP;
                }
            }

            return dstSelects.Count;
        }


        /// <summary>
        /// 追加行動条件がない場合はこちらに配置すること
        /// </summary>
        public static int SelectOrder(Actor selector, List<Actor> candidates, List<Actor> dstSelects)
        {
            // Returns 0 or 1: the first usable candidate in list order, so this rule ends the
            // search whenever anyone usable remains.
            dstSelects.Clear();

            for (int i = 0; i < candidates.Count; ++i)
            {
                if (IsIgnore(candidates[i])) { continue; }

                dstSelects.Add(candidates[i]);
                break;
            }

            return dstSelects.Count;
        }


        /// <summary>
        /// If any usable candidate is in the front row, back-row candidates are dropped; otherwise
        /// every usable one is kept. Candidates that are neither front nor back are kept in both
        /// cases.
        /// </summary>
        public static int SelectPosition(Actor selector, List<Actor> candidates, List<Actor> dstSelects)
        {
            dstSelects.Clear();
            bool includeBacks = true;

            for (int i = 0; i < candidates.Count; ++i)
            {
                if(IsIgnore(candidates[i])) { continue; }

                if (candidates[i].IsFront())
                {
                    // One front candidate is enough to exclude back rows, so the scan stops there.
                    includeBacks = false;
                    break;
                }
            }

            for (int i = 0; i < candidates.Count; ++i)
            {
                if (IsIgnore(candidates[i])) { continue; }
                if (!includeBacks && candidates[i].IsBack()) { continue; }

                dstSelects.Add(candidates[i]);
            }

            return dstSelects.Count;
        }

    }
}
