/*
 * Maps each actor, keyed by team id and in-team unique id, to a two-entry array indexed by skill
 * slot. Every entry holds a pre-order, its order and the provider that fires both. The facade and
 * the service use it to get from one half of a pair to the other and to find the provider for a
 * key. SetOrderLevel locks or unlocks every registered pre-order and order at once.
 */
using System.Collections.Generic;
using UniRx;

namespace Tiger.InGame 
{
    public class SkillOrderPairingList 
    {
        /// <summary>
        /// A value type, so entries read from the array are copies and changes have to be written
        /// back to the array slot.
        /// </summary>
        private struct PairingOrders 
        {
            public IOrder<SkillProperty> preOrder;
            public IOrder<SkillProperty> order;
            public SkillOrderProvider provider;

            public PairingOrders(IOrder<SkillProperty> preOrder, IOrder<SkillProperty> order, SkillOrderProvider provider) 
            {
                this.preOrder = preOrder;
                this.order = order;
                this.provider = provider;
            }

            public bool IsDisposed 
            {
                get 
                {
                    // A default entry, as found in a new array, counts as disposed because all
                    // three fields are null.
                    return null == preOrder && null == order && null == provider;
                }
            }
        }

        /// <summary>
        /// Each call builds a new key, so lookups depend on the tuple comparing equal by its two
        /// values.
        /// </summary>
        private Dictionary<Tuple<TeamID, uint>, PairingOrders[]> dictionary = new Dictionary<Tuple<TeamID, uint>, PairingOrders[]>();
        
        public void Clear()
        {
            dictionary.Clear();
        }

        public void Add(TeamID id, uint inTeamUniqueId, int slotIndex, IOrder<SkillProperty> preOrder, IOrder<SkillProperty> order, SkillOrderProvider provider)
        {
            var pairingKey = new Tuple<TeamID, uint>(id, inTeamUniqueId);

            if (false == dictionary.ContainsKey(pairingKey))
            {
                // Two slots per actor; a slotIndex other than 0 or 1 throws when the array is
                // written below.
                dictionary.Add(pairingKey, new PairingOrders[2]);
            }
            PairingOrders oneOfPair = new PairingOrders(preOrder, order, provider);
            // A second Add for the same key and slot replaces the earlier entry.
            dictionary[pairingKey][slotIndex] = oneOfPair;
        }

        public void Remove(TeamID id, uint inTeamUniqueId, int slotIndex)
        {
            Tuple<TeamID, uint> pairingKey = new Tuple<TeamID, uint>(id, inTeamUniqueId);
            PairingOrders[] orders = null;
            if(false == dictionary.TryGetValue(pairingKey, out orders))
            {
                return;
            }
            PairingOrders oneOfPair = orders[slotIndex];
            oneOfPair.order = null;
            oneOfPair.preOrder = null;
            oneOfPair.provider = null;
            // Writing the cleared copy back is what actually empties the slot.
            orders[slotIndex] = oneOfPair;

            bool isRemoveKey = true;
            for (int i = 0; i < orders.Length; i++)
            {
                if (false == orders[i].IsDisposed)
                {
                    isRemoveKey = false;
                    break;
                }
            }
            // The key is removed only once both slots are empty; clearing slot 0 while slot 1
            // still holds a pair keeps the key.
            if (isRemoveKey)
            {
                dictionary.Remove(pairingKey);
            }
        }

        public IOrder<SkillProperty> FindOrder(TeamID id, uint inTeamUniqueId, int slotIndex)
        {
            PairingOrders[] result = null;
            if (false == TryFind(out result, id, inTeamUniqueId))
            {
                return null;
            }
            // Returns null when the key is missing or when the slot was never filled or has been
            // cleared.
            return result[slotIndex].order;
        }

        public IOrder<SkillProperty> FindOrder(IOrder<SkillProperty> preOrder)
        {
            // The key is taken from the pre-order's SkillProperty, so a pre-order and an order
            // built from the same property lead to the same pair.
            SkillProperty prop = preOrder.GetValue();
            return FindOrder(
                prop.owner.JoinTeam.teamId,
                (uint)prop.owner.JoinTeam.uniqueId,
                prop.slotIndex);
        }

        public IOrder<SkillProperty> FindPreOrder(TeamID id, uint inTeamUniqueId, int slotIndex)
        {
            PairingOrders[] result = null;
            if (false == TryFind(out result, id, inTeamUniqueId))
            {
                return null;
            }
            return result[slotIndex].preOrder;
        }

        public IOrder<SkillProperty> FindPreOrder(IOrder<SkillProperty> order)
        {
            SkillProperty prop = order.GetValue();
            return FindPreOrder(
                prop.owner.JoinTeam.teamId,
                (uint)prop.owner.JoinTeam.uniqueId,
                prop.slotIndex);
        }

        public void SetOrderLevel(SkillOrderProvideLevel level) 
        {
            // Banned locks both pre-orders and orders, Local leaves pre-orders unlocked but locks
            // orders, and Default unlocks both; any other level acts like Local.
            bool isLock = (SkillOrderProvideLevel.Banned == level);
            bool isOpen = (SkillOrderProvideLevel.Default != level);

            foreach (var kv in dictionary)
            {
                for (int i = 0; i < kv.Value.Length; i++)
                {
                    PairingOrders order = kv.Value[i];
                    if (null != order.preOrder)
                    {
                        if (isLock)
                        {
                            order.preOrder.Lock();
                        }
                        else
                        {
                            order.preOrder.Unlock();
                        }
                    }
                    if (null != order.order)
                    {
                        if (isOpen)
                        {
                            order.order.Lock();
                        }
                        else
                        {
                            order.order.Unlock();
                        }
                    }
                }
            }
        }

        private bool TryFind(out PairingOrders[] result, TeamID id, uint inTeamUniqueId)
        {
            var pairingKey = new Tuple<TeamID, uint>(id, inTeamUniqueId);
            // Returns false with a null array when the key is not registered.
            return dictionary.TryGetValue(pairingKey, out result);
        }

        public SkillOrderProvider FindProvider(TeamID id, uint inTeamUniqueId, int slotIndex)
        {
            PairingOrders[] result = null;
            if (false == TryFind(out result, id, inTeamUniqueId))
            {
                return null;
            }
            return result[slotIndex].provider;
        }
    }
}
