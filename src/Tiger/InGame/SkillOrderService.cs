/*
 * Assembles the skill queuing system from a builder: two OrderLists sharing the builder's
 * throttle, a pairing list, a facade over them, and the senders and receivers. Orders go out
 * through the builder's sender and come back in through the lazily injected ReceiveSkillOrder,
 * while pre-orders go straight to ReceiveSkillPreOrder. Lookups by team id, in-team unique id and
 * slot go through the pairing list. Turn-end notifications are passed to the builder's eventer,
 * which may call back into Save, MightRestore and the lock levels. After Dispose the fields are
 * null, so no other method may be called.
 */
using Tiger.InGame.UI;
using System;
using Tiger.Common;

namespace Tiger.InGame
{
    /// <summary>
    /// 可変の主人公サービス。要求された依存オブジェクトをもらう＆意味的に共通する操作へ凝固する。
    /// スキルキューイング注文提供責任を負う。
    /// </summary>
    public class SkillOrderService : IDisposable
    {
        /// <summary>
        /// Flag value sent with every skill order RPC by SkillPropertyExtensions.SendToRPC.
        /// </summary>
        public const int UseOrderService = 1;
        public const int UnuseOrderService = 0;

        private SkillOrderPairingList pairingList;

        private SkillOrderListFacade listFacade;

        private OrderList<SkillProperty> orderList;

        //ビルダが依存オブジェクト注入を効率的に行うためのスタブ
        private IOrderSendable<SkillProperty> orderSender;//自分で送る
        private IOrderReceivable<SkillProperty> orderReceiver;//自分が受け取る

        private OrderList<SkillProperty> preOrderList;
        private IOrderSendable<SkillProperty> preOrderSender;
        private IOrderReceivable<SkillProperty> preOrderReceiver;

        /// <summary>
        /// Set by Save and cleared by MightRestore or ResetStatus, so Restore runs at most once for
        /// each Save.
        /// </summary>
        private bool isSaved;

        private ISkillOrderServiceEvent eventer;

        public SkillOrderService(SkillOrderServiceBuilder builder)
        {
            // Both lists get the same throttle instance from the builder.
            orderList = new OrderList<SkillProperty>(builder.GetThrottle());
            preOrderList = new OrderList<SkillProperty>(builder.GetThrottle());

            pairingList = new SkillOrderPairingList();
            listFacade = new SkillOrderListFacade(orderList, preOrderList, pairingList);
            // Puts the ReceiveSkillOrder into the builder's lazy injector, and that injector
            // becomes this service's order receiver.
            orderReceiver = builder.GetReceiver(new ReceiveSkillOrder(listFacade));
            orderSender = builder.GetSender();

            //先行入力は自動で入力したオーダーを繰り返すので、送受信の手間を省く。
            preOrderReceiver = new ReceiveSkillPreOrder(listFacade);
            preOrderSender = new SendSkillOrderDirectly(preOrderReceiver);

            eventer = builder.GetEventer();
            // The eventer gets a back reference so its turn-end hooks can call Save, WorkInLocal
            // and the other methods.
            eventer.SetService(this);
        }

        public void Dispose()
        {
            eventer = null;
            if (null != orderList)
            {
                orderList.Clear();
                orderList = null;
            }
            orderSender = null;
            orderReceiver = null;

            
            if (null != preOrderList)
            {
                preOrderList.Clear();
                preOrderList = null;
            }
            preOrderSender = null;
            preOrderReceiver = null;

            if (null != listFacade)
            {
                listFacade.Clear();
                listFacade = null;
            }

            if (null != pairingList)
            {
                pairingList.Clear();
                pairingList = null;
            }
        }

        public void ResetStatus()
        {
            listFacade.Clear();
            // Default unlocks every registered pre-order and order once the queues are empty.
            pairingList.SetOrderLevel(SkillOrderProvideLevel.Default);
            isSaved = false;
        }

        public SkillOrderProvider CreateProvider(SkillProperty property, ISkillControl control)
        {
            // Both halves share one SkillProperty instance, so a turn count stamped by SendToRPC
            // can be read through either of them.
            SkillPreOrder preOrder = new SkillPreOrder(property, control, preOrderSender);
            SkillOrder order = new SkillOrder(property, control, orderSender);
            SkillOrderProvider provider = new SkillOrderProvider(preOrder, order);

            var id = property.owner.JoinTeam.teamId;
            var inTeamUniqueId = (uint)property.owner.JoinTeam.uniqueId;
            pairingList.Add(id, inTeamUniqueId, property.slotIndex, preOrder, order, provider);
            return provider;
        }

        public void RemoveProvider(TeamID id, uint inTeamUniqueId, int slotIndex)
        {
            var currentValue = pairingList.FindOrder(id, inTeamUniqueId, slotIndex);
            if (null != currentValue)
            {
                // The facade removal runs first because it finds the pre-order through the pairing
                // entry that is deleted next.
                listFacade.RemoveOrder(currentValue);
            }
            pairingList.Remove(id, inTeamUniqueId, slotIndex);
        }

        public bool RemoveOrder(TeamID id, uint inTeamUniqueId, int slotId)
        {
            IOrder<SkillProperty> order = pairingList.FindOrder(id, inTeamUniqueId, slotId);
            if (null==order)
            {
                return false;
            }
            listFacade.RemoveOrder(order);
            return true;
        }

        public void RemoveOrder(TeamID id, uint inTeamUniqueId)
        {
            // 2 matches the two slots per actor in SkillOrderPairingList.
            for (int i = 0; i < 2; i++)
            {
                RemoveOrder(id, inTeamUniqueId, i);
            }
        }

        public void MightLockListFront(Actor owner, int slotId)
        {
            // Locks only when the given owner and slot are the oldest accepted order.
            if (listFacade.IsOrderFront(owner, slotId)){
                listFacade.LockFront();
            }
        }

        public void UnlockListFront(){
            listFacade.UnlockFront();
        }

        public void WorkInLocal()
        {
            pairingList.SetOrderLevel(SkillOrderProvideLevel.Local);
        }

        public void WorkInDefault()
        {
            pairingList.SetOrderLevel(SkillOrderProvideLevel.Default);
        }

        public bool Receive(TeamID id, uint inTeamUniqueId, int slotId, uint actionParamUid, long turnCount)
        {
            IOrder<SkillProperty> order = pairingList.FindOrder(id, inTeamUniqueId, slotId);
            if (null==order)
            {
                return false;
            }
            // Passes the order already registered for this key, not a new one; through
            // ReceiveSkillOrder this adds it to the queue or takes it out.
            orderReceiver.Receive(order);
            return true;
        }

        public void Save() 
        {
            listFacade.Save();
            isSaved = true;
        }

        public void MightRestore()
        {
            if (false == isSaved) 
            {
                return;
            }
            listFacade.Restore();
            isSaved = false;
        }

        public void OnSendTurnEnd()
        {
            eventer.OnSendTurnEnd();
        }

        public void OnProcessTurnEndCommand()
        {
            eventer.OnProcessTurnEndCommand();
        }

        public void OnReceivedTurnEnd()
        {
            eventer.OnFinishTurnEnd();
        }

        public bool CanOrderWithoutOverflow(TeamID id, uint inTeamUniqueId, int slotId)
        {
            IOrder<SkillProperty> preOrder = pairingList.FindPreOrder(id, inTeamUniqueId, slotId);
            if (null==preOrder)
            {
                return false;
            }
            // True only when the actor has a registered pre-order and adding it would not displace
            // an unlocked pre-order of the same actor.
            return (false == listFacade.OverflowsPreOrder(preOrder));
        }

        public void Order(TeamID id, uint inTeamUniqueId, int slotId)
        {
            SkillOrderProvider provider = pairingList.FindProvider(id, inTeamUniqueId, slotId);
            if (null == provider) 
            {
                return;
            }
            provider.Order();
        }
    }
}
