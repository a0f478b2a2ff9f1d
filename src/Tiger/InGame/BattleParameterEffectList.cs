/*
 * Tracks the timed parameter effects on one actor and decides whether a new effect may land.
 * Effects are stored per action-def uid. Two librarians index the stored uids by group and by
 * category, and groupPriority caches the strongest priority per group. Add, Remove and the bulk
 * removals keep all of these in step and report each outcome to the battle's status-effect
 * history. Initialize binds the owner first; IterateTurn then counts turns down, removes expired
 * entries and runs post actions in priority order.
 */
namespace Tiger.InGame
{
    using DBaccessor;
    using System;
    using System.Collections.Generic;

    public class BattleParameterEffectList
    {
        private Actor owner;
        private StatusEffectHistory history;
        /// <summary>
        /// The key is the action-def uid and the list holds the entries stacked under it; an
        /// emptied list stays in the dictionary.
        /// </summary>
        private Dictionary<uint, List<BattleParameterEffect>> effects = new Dictionary<uint, List<BattleParameterEffect>>();
        private EffectCategoryLibrarian categoryLibrarian = new EffectCategoryLibrarian();
        private EffectGroupLibrarian groupLibrarian = new EffectGroupLibrarian();
        /// <summary>
        /// Keyed by the group uid from the action-def table, not by action-def uid. It holds the
        /// signed priority of largest magnitude among the group's stored uids; a missing key reads
        /// as 0.
        /// </summary>
        private Dictionary<uint, int> groupPriority = new Dictionary<uint, int>();
        /// <summary>
        /// Static, so every instance shares this buffer; IterateTurn fills it and empties it before
        /// returning.
        /// </summary>
        private static List<PostActionData> TemporaryPostActionOrder = new List<PostActionData>(5);

        public BattleParameterEffectList()
        {
        }

        /// <summary>
        /// A refused effect is recorded as Miss and returns false. Otherwise the effect is applied
        /// to the owner's stats before it is stored, then both librarians and the group's cached
        /// priority are updated and an Add result is recorded.
        /// </summary>
        public bool Add(Actor from, BattleParameterEffect desc)
        {
            StatusEffectResult result;
            if (!this.CanWrite(from, desc))
            {
                result.actionDefUid = desc.actionDefUid;
                result.condition = StatusEffectResult.Condition.Miss;
                this.history.Enqueue(this.owner, result);
                return false;
            }
            // Clears what the group already holds so the new effect is not stacked on an older one
            // of its group; these removals are recorded as WearOff, not ClearEffect.
            this.RemoveGroup(desc.actionDefUid, false);
            List<BattleParameterEffect> targetEffectList = this.GetTargetEffectList(desc.actionDefUid);
            if (targetEffectList == null)
            {
                targetEffectList = this.CreateRegisteredEffectList(desc.actionDefUid);
            }
            desc.ApplyTo(this.owner);
            targetEffectList.Add(desc);
            this.groupLibrarian.Add(desc.actionDefUid);
            this.categoryLibrarian.Add(desc.actionDefUid);
            int topPriorityInGroup = this.GetTopPriorityInGroup(desc.actionDefUid);
            this.SetGroupPriority(desc.actionDefUid, topPriorityInGroup);
            result.actionDefUid = desc.actionDefUid;
            result.condition = StatusEffectResult.Condition.Add;
            this.history.Enqueue(this.owner, result);
            return true;
        }

        /// <summary>
        /// An empty group always accepts. Otherwise the override rule comes from the action-def
        /// table, picked by whether the sender shares the owner's team (overrideByAlly) or not
        /// (overrideByRival). Any value other than the four handled options refuses.
        /// </summary>
        public bool CanWrite(Actor from, BattleParameterEffect desc)
        {
            if (!this.ExistGroup(desc.actionDefUid))
            {
                return true;
            }
            switch (this.GetOverrideType(from, desc.actionDefUid))
            {
                case (byte)BATTLEACTIONDEFOPTION.Override_Disable:
                    return false;

                case (byte)BATTLEACTIONDEFOPTION.Override_Always:
                    return true;

                case (byte)BATTLEACTIONDEFOPTION.Override_Priority_Greater_Equal:
                    return this.IsGreaterPriority(desc.actionDefUid, true);

                case (byte)BATTLEACTIONDEFOPTION.Override_Priority_Greater:
                    return this.IsGreaterPriority(desc.actionDefUid, false);
            }
            return false;
        }

        private int GetCurrentPriorityInGroup(uint actionDefUid)
        {
            uint key = this.GetGroupUID(actionDefUid);
            int priority = 0;
            this.groupPriority.TryGetValue(key, out priority);
            return priority;
        }

        private uint GetGroupUID(uint actionDefUid)
        {
            return DB.Instance.BattleActionDef.get_group(actionDefUid);
        }

        private byte GetOverrideType(Actor from, uint actionDefUid)
        {
            // Only team ids are compared, so an effect an actor casts on itself counts as coming
            // from an ally.
            return (this.owner.JoinTeam.teamId == from.JoinTeam.teamId) ? DB.Instance.BattleActionDef.get_overrideByAlly(actionDefUid) : DB.Instance.BattleActionDef.get_overrideByRival(actionDefUid);
        }

        private List<BattleParameterEffect> GetTargetEffectList(uint actionDefUid)
        {
            List<BattleParameterEffect> list = null;
            this.effects.TryGetValue(actionDefUid, out list);
            return list;
        }

        /// <summary>
        /// Picks the stored priority with the largest magnitude and keeps its sign; on equal
        /// magnitude the earlier one stays. For example, priorities 3, -5, 5 give -5. Returns 0
        /// when the librarian has nothing.
        /// </summary>
        private int GetTopPriorityInGroup(uint actionDefUid)
        {
            List<uint> list = this.groupLibrarian.FindList(actionDefUid);
            if (list == null)
            {
                return 0;
            }
            int topPriority = 0;
            for (int i = 0; i < list.Count; i++)
            {
                int priority = DB.Instance.BattleActionDef.get_priority(list[i]);
                if (brivovio.TBMath.Abs(priority) > brivovio.TBMath.Abs(topPriority))
                {
                    topPriority = priority;
                }
            }
            return topPriority;
        }

        public bool Exist(uint actionDefUid)
        {
            List<BattleParameterEffect> targetEffectList = this.GetTargetEffectList(actionDefUid);
            return ((targetEffectList != null) && (0 < targetEffectList.Count));
        }

        /// <summary>
        /// The bad-status uid list is built lazily by InitializeExtensions on first use; the method
        /// returns true at the first listed uid that has a live entry.
        /// </summary>
        public bool ExistBadStatus()
        {
            BattleActionDef_accessor battleActionDef = DB.Instance.BattleActionDef;
            if (battleActionDef.BadStatusAssignedUidList == null)
            {
                battleActionDef.InitializeExtensions();
            }
            List<uint> badStatusAssignedUidList = battleActionDef.BadStatusAssignedUidList;
            for (int i = 0; i < badStatusAssignedUidList.Count; i++)
            {
                if (this.Exist(badStatusAssignedUidList[i]))
                {
                    return true;
                }
            }
            return false;
        }

        public bool ExistGroup(uint actionDefUid)
        {
            List<uint> list = this.groupLibrarian.FindList(actionDefUid);
            return ((list != null) && (0 < list.Count));
        }

        /// <summary>
        /// Must run before any Add, because the history is only assigned here. Live effects are
        /// disapplied from the previous owner's stats before the new owner is taken and the
        /// librarians are reset.
        /// </summary>
        public void Initialize(Actor owner)
        {
            // Assigned before RemoveAll because WearOff records every removal into this history.
            this.history = BattleManager.Instance.ToolBox.StatusEffectHistory;
            this.RemoveAll(false);
            this.owner = owner;
            this.categoryLibrarian.Clear(false);
            this.groupLibrarian.Clear(false);
            this.groupPriority.Clear();
        }

        /// <summary>
        /// Walks each uid's entries from last to first. An entry flagged to skip this turn only
        /// loses the flag. A finite entry loses one turn and, once worn off, the uid's first entry
        /// is removed with a WearOff record. Infinite entries are left untouched.
        /// </summary>
        public void IterateTurn()
        {
            PostActionData data = new PostActionData();
            foreach (KeyValuePair<uint, List<BattleParameterEffect>> pair in this.effects)
            {
                List<BattleParameterEffect> value = pair.Value;
                for (int index = value.Count - 1; 0 <= index; index--)
                {
                    // The check looks at the uid, not the entry, so a uid with a post action
                    // queues it once per stored entry on every turn.
                    if (this.HasPostAction(pair.Key, ref data))
                    {
                        TemporaryPostActionOrder.Add(data);
                        // Sorts by orderPriority, highest first: priorities 1, 5, 3 run as 5, 3,
                        // 1. List.Sort is not stable, so equal priorities have no fixed order.
                        TemporaryPostActionOrder.Sort((x, y) => (x.orderPriority != y.orderPriority) ? ((x.orderPriority > y.orderPriority) ? -1 : 1) : 0);
                    }
                    // Skips the slot if removals have left the list no longer than index.
                    if (index < value.Count)
                    {
                        BattleParameterEffect effect = value[index];
                        if (effect.IsSkipIterateTurn())
                        {
                            effect.skipIterateTurn = false;
                            value[index] = effect;
                        }
                        else if (!effect.IsInfinity())
                        {
                            effect.leftTurnCount = value[index].leftTurnCount - 1;
                            value[index] = effect;
                            if (value[index].IsWearOff())
                            {
                                // Remove takes out the entry at position 0 for this uid, which is
                                // the entry at index only when index is 0.
                                this.Remove(pair.Key, false);
                            }
                        }
                    }
                }
            }
            // Post actions run only after the walk over all effects has finished, in the sorted
            // order; the buffer is then emptied for the next call.
            BattleActionProcessor actionProcessor = BattleManager.Instance.ActionProcessor;
            for (int i = 0; i < TemporaryPostActionOrder.Count; i++)
            {
                actionProcessor.PostAction(this.owner, TemporaryPostActionOrder[i].postActionUid);
            }
            TemporaryPostActionOrder.Clear();
        }

        /// <summary>
        /// Returns true and fills dstData only when the table names a non-zero post action;
        /// otherwise dstData is left as it was.
        /// </summary>
        private bool HasPostAction(uint actionDefUid, ref PostActionData dstData)
        {
            BattleActionDef_accessor battleActionDef = DB.Instance.BattleActionDef;
            uint postActionUid = battleActionDef.get_onPostAction(actionDefUid);
            if (postActionUid != 0)
            {
                dstData.orderPriority = battleActionDef.get_postActionOrderPriority(actionDefUid);
                dstData.postActionUid = postActionUid;
                return true;
            }
            return false;
        }

        /// <summary>
        /// A cached priority of 0 never blocks, and a new priority of 0 never beats a non-zero one.
        /// Opposite signs (x / |x| gives +1 or -1) always win, and same signs compare magnitudes.
        /// Example: with current 4, a new -2 wins, and a new 4 wins only when equalIsTrue.
        /// </summary>
        private bool IsGreaterPriority(uint actionDefUid, bool equalIsTrue = false)
        {
            int currentPriorityInGroup = this.GetCurrentPriorityInGroup(actionDefUid);
            int newPriority = DB.Instance.BattleActionDef.get_priority(actionDefUid);
            if (currentPriorityInGroup == 0)
            {
                return true;
            }
            if (newPriority == 0)
            {
                return false;
            }
            if ((currentPriorityInGroup / brivovio.TBMath.Abs(currentPriorityInGroup)) != (newPriority / brivovio.TBMath.Abs(newPriority)))
            {
                return true;
            }
            return (equalIsTrue ? (brivovio.TBMath.Abs(newPriority) >= brivovio.TBMath.Abs(currentPriorityInGroup)) : (brivovio.TBMath.Abs(newPriority) > brivovio.TBMath.Abs(currentPriorityInGroup)));
        }

        /// <summary>
        /// Dictionary.Add throws on an existing key, so this is only called after the lookup
        /// returned null.
        /// </summary>
        private List<BattleParameterEffect> CreateRegisteredEffectList(uint actionDefUid)
        {
            List<BattleParameterEffect> list = new List<BattleParameterEffect>();
            this.effects.Add(actionDefUid, list);
            return list;
        }

        /// <summary>
        /// Removes only the first entry under the uid. It records WearOff or ClearEffect, reverses
        /// the entry's stat change, updates both librarians and recomputes the group's cached
        /// priority. Returns false when the uid holds nothing.
        /// </summary>
        public bool Remove(uint actionDefUid, bool isClearEffect)
        {
            List<BattleParameterEffect> targetEffectList = this.GetTargetEffectList(actionDefUid);
            if ((targetEffectList == null) || (0 >= targetEffectList.Count))
            {
                return false;
            }
            this.WearOff(actionDefUid, targetEffectList[0], isClearEffect);
            targetEffectList.RemoveAt(0);
            this.groupLibrarian.Remove(actionDefUid);
            this.categoryLibrarian.Remove(actionDefUid);
            int topPriorityInGroup = this.GetTopPriorityInGroup(actionDefUid);
            this.SetGroupPriority(actionDefUid, topPriorityInGroup);
            return true;
        }

        /// <summary>
        /// Reverses and records every stored entry, leaving empty lists under their keys, then
        /// resets both librarians and the priority cache.
        /// </summary>
        public void RemoveAll(bool isClearEffect)
        {
            foreach (KeyValuePair<uint, List<BattleParameterEffect>> pair in this.effects)
            {
                List<BattleParameterEffect> value = pair.Value;
                for (int index = value.Count - 1; 0 <= index; index--)
                {
                    this.WearOff(pair.Key, value[index], isClearEffect);
                    value.RemoveAt(index);
                }
            }
            this.categoryLibrarian.Clear(true);
            this.groupLibrarian.Clear(true);
            this.groupPriority.Clear();
        }

        /// <summary>
        /// Calls Remove for each uid the category librarian returns, walking from the end. Returns
        /// true if at least one Remove succeeded, and false for an unknown category.
        /// </summary>
        public bool RemoveCategory(uint actionDefOptionUid, bool isClearEffect)
        {
            List<uint> list = this.categoryLibrarian.FindListFromCategoryUid(actionDefOptionUid);
            if (list == null)
            {
                return false;
            }
            bool removed = false;
            for (int i = list.Count - 1; 0 <= i; i--)
            {
                if (this.Remove(list[i], isClearEffect))
                {
                    removed = true;
                }
            }
            return removed;
        }

        public bool RemoveGroup(uint actionDefUid, bool isClearEffect = false)
        {
            List<uint> list = this.groupLibrarian.FindList(actionDefUid);
            if (list == null)
            {
                return false;
            }
            bool removed = false;
            for (int i = list.Count - 1; 0 <= i; i--)
            {
                if (this.Remove(list[i], isClearEffect))
                {
                    removed = true;
                }
            }
            return removed;
        }

        /// <summary>
        /// Within the group of groupActionDefUid, removes only the uids whose processor in the
        /// action-def table equals categoryDefOptionUid. Removed uids are appended to
        /// dstRemovedActionDefUids when it is non-null, and that list is not cleared first.
        /// </summary>
        public bool RemoveGroupAndCategory(uint groupActionDefUid, uint categoryDefOptionUid, List<uint> dstRemovedActionDefUids, bool isClearEffect)
        {
            List<uint> list = this.groupLibrarian.FindList(groupActionDefUid);
            if (list == null)
            {
                return false;
            }
            bool removed = false;
            BattleActionDef_accessor battleActionDef = DB.Instance.BattleActionDef;
            for (int i = list.Count - 1; 0 <= i; i--)
            {
                uint actionDefUid = list[i];
                if (categoryDefOptionUid == battleActionDef.get_processor(actionDefUid))
                {
                    if (this.Remove(actionDefUid, isClearEffect))
                    {
                        if (dstRemovedActionDefUids != null)
                        {
                            dstRemovedActionDefUids.Add(actionDefUid);
                        }
                        removed = true;
                    }
                }
            }
            return removed;
        }

        /// <summary>
        /// Makes up to count attempts, each at a random position in the category's list.
        /// dstRemovedActionDefUids must be non-null and is cleared even when the category is
        /// unknown. The loop stops early once that list is empty, and a count of 0 or less removes
        /// nothing.
        /// </summary>
        public bool RemoveRandomFromCategory(uint actionDefOptionUid, int count, List<uint> dstRemovedActionDefUids, bool isClearEffect)
        {
            dstRemovedActionDefUids.Clear();
            List<uint> list = this.categoryLibrarian.FindListFromCategoryUid(actionDefOptionUid);
            if (list == null)
            {
                return false;
            }
            bool removed = false;
            for (int i = 0; i < count; i++)
            {
                if (0 >= list.Count)
                {
                    break;
                }
                int index = RandomValueGenerator.Instance.Range(0, list.Count - 1);
                uint actionDefUid = list[index];
                if (this.Remove(actionDefUid, isClearEffect))
                {
                    dstRemovedActionDefUids.Add(actionDefUid);
                    removed = true;
                }
            }
            return removed;
        }

        /// <summary>
        /// The key is the group uid of actionDefUid, so all uids of one group share one slot; an
        /// existing value is overwritten.
        /// </summary>
        private void SetGroupPriority(uint actionDefUid, int priorityInGroup)
        {
            uint key = this.GetGroupUID(actionDefUid);
            if (this.groupPriority.ContainsKey(key))
            {
                this.groupPriority[key] = priorityInGroup;
            }
            else
            {
                this.groupPriority.Add(key, priorityInGroup);
            }
        }

        /// <summary>
        /// The result is recorded before DisapplyTo reverses the stat change; isClearEffect only
        /// selects the condition that is recorded.
        /// </summary>
        private void WearOff(uint actionDefUid, BattleParameterEffect effect, bool isClearEffect)
        {
            StatusEffectResult result;
            result.actionDefUid = actionDefUid;
            result.condition = isClearEffect ? StatusEffectResult.Condition.ClearEffect : StatusEffectResult.Condition.WearOff;
            this.history.Enqueue(this.owner, result);
            effect.DisapplyTo(this.owner);
        }

        private struct PostActionData
        {
            public uint postActionUid;
            public int orderPriority;
        }
    }
}
