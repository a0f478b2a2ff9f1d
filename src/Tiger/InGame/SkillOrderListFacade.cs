/*
 * Coordinates two OrderLists, one for orders and one for pre-orders, and uses the pairing list to
 * keep each order and its pre-order together. originList records accepted orders in the sequence
 * they were accepted. Changes to it also ready or cancel the matching action in BattleManager's
 * ActionProcessor, so it should change only through AddOrigin and RemoveOrigin. Save copies
 * originList, and Restore later puts those orders back and trims the pre-order list to match. The
 * front of originList can be locked so the throttle cannot displace it.
 */
using System.Collections.Generic;

namespace Tiger.InGame 
{
    /// <summary>
    /// 失敗一回限りの外向けインターフェース
    /// 同じオーダー条件である場合は、管理用のマネージャが供給し
    /// サービスは使わずに破棄する。
    /// 次のターンへ繰り越そうがすべて再供給される。
    /// </summary>
    public class SkillOrderListFacade 
    {
        private OrderList<SkillProperty> preOrderList;
        private OrderList<SkillProperty> orderList;
        /// <summary>
        /// 互いの注文に結び付けられた操作を見つける
        /// 外向け機能に含めても良い
        /// </summary>
        private SkillOrderPairingList pairingList;



        public SkillOrderListFacade(OrderList<SkillProperty> orderList, OrderList<SkillProperty> preOrderList, SkillOrderPairingList pairingList)
        {
            this.preOrderList = preOrderList;
            this.orderList = orderList;
            this.pairingList = pairingList;
        }

        /// <summary>
        /// Orders accepted through AddOrder, oldest first; its first entry is the front that
        /// IsOrderFront, LockFront and UnlockFront work on.
        /// </summary>
        private List<IOrder<SkillProperty>> originList = new List<IOrder<SkillProperty>>();
        /// <summary>
        /// Snapshot filled by Save and emptied by Restore or Clear; Save appends, so two Saves
        /// without a Restore in between store the orders twice.
        /// </summary>
        private List<IOrder<SkillProperty>> saveOriginList = new List<IOrder<SkillProperty>>();

        /// <summary>
        /// Scratch buffers used by Restore and cleared before it returns.
        /// </summary>
        protected List<IOrder<SkillProperty>> samplingListBuffer = new List<IOrder<SkillProperty>>();
        protected List<IOrder<SkillProperty>> bindSaveOriginPreOrderList = new List<IOrder<SkillProperty>>();

        public bool ContainsPreOrder(IOrder<SkillProperty> order)
        {
            return preOrderList.Contains(order);
        }
        public bool ContainsOrder(IOrder<SkillProperty> order)
        {
            // Membership is checked against originList, not orderList, so an order the throttle
            // refused counts as absent.
            return originList.Contains(order);
        }

        public void Save()
        {
            saveOriginList.AddRange(originList);
        }

        public void Restore()
        {
            for (int i = 0; i < saveOriginList.Count; i++)
            {
                // Each saved order is mapped to its paired pre-order; a missing pair adds null.
                bindSaveOriginPreOrderList.Add(pairingList.FindPreOrder(saveOriginList[i]));
            }
            // CorrectDifference collects into samplingListBuffer the entries that differ between
            // the live pre-order list and the saved pairs; each of them is then removed from the
            // pre-order list.
            preOrderList.CorrectDifference(bindSaveOriginPreOrderList, samplingListBuffer);
            for (int i = 0; i < samplingListBuffer.Count; i++)
            {
                preOrderList.Remove(samplingListBuffer[i]);
            }
            samplingListBuffer.Clear();
            bindSaveOriginPreOrderList.Clear();

            //注入その１
            for (int i = 0; i < saveOriginList.Count; i++)
            {
                // Only saved orders that are no longer in orderList are put back, at their saved
                // index; for saved [X, Y] with X still queued, Y is inserted at index 1.
                if (0 > orderList.FindIndex(saveOriginList[i])){
                    orderList.TryInsert(saveOriginList[i], i);
                }
            }
            samplingListBuffer.Clear();
            saveOriginList.Clear();
        }

        public void Clear()
        {
            // Has to run before originList is cleared, because UnlockFront reads originList[0].
            UnlockFront();
            saveOriginList.Clear();
            originList.Clear();
            orderList.Clear();
            preOrderList.Clear();
        }

        public bool OverflowsPreOrder(IOrder<SkillProperty> preOrder)
        {
            return preOrderList.Overflows(preOrder);
        }

        public void AddPreOrder(IOrder<SkillProperty> preOrder)
        {
            if (null == preOrder)
            {
                return;
            }
            // A new pre-order may displace an older pre-order of the same actor; OnCutOffPreOrder
            // then also drops the displaced pre-order's paired order.
            preOrderList.TryAdd(preOrder, OnCutOffPreOrder);
        }

        private void OnCutOffPreOrder(IOrder<SkillProperty> preOrder)
        {
            IOrder<SkillProperty> order = pairingList.FindOrder(preOrder);
            // A locked order stays even though its pre-order was cut, so a front order locked by
            // LockFront is kept.
            if (null != order && !order.IsLocked())
            {
                RemoveOrigin(order);
                orderList.Remove(order);
            }
        }

        public void RemovePreOrder(IOrder<SkillProperty> preOrder)
        {
            if (null == preOrder)
            {
                return;
            }
            IOrder<SkillProperty> order = pairingList.FindOrder(preOrder);

            if (null != order)
            {
                orderList.Remove(order);
            }
            preOrderList.Remove(preOrder);
        }

        public void AddOrder(IOrder<SkillProperty> order)
        {
            if (null == order)
            {
                return;
            }

            // If the paired pre-order is not yet queued, it is queued here first. Any pre-order it
            // displaces takes its paired order out as well, whether that order is locked or not.
            IOrder<SkillProperty> preOrder = pairingList.FindPreOrder(order);

            if (null != preOrder && false == preOrderList.Contains(preOrder))
            {
                preOrderList.TryAdd(preOrder, OnCutOffPreOrderInAddOrder);
            }
            // Orders displaced by the throttle go through RemoveOrder, which also drops their
            // pre-orders. Only an accepted order enters originList and readies its action.
            if (orderList.TryAdd(order, RemoveOrder))
            {
                AddOrigin(order);
            }
        }

        private void OnCutOffPreOrderInAddOrder(IOrder<SkillProperty> preOrder)
        {
            IOrder<SkillProperty> order = pairingList.FindOrder(preOrder);
            if (null != order)
            {
                RemoveOrigin(order);
                orderList.Remove(order);
            }
        }


        public void RemoveOrder(IOrder<SkillProperty> order)
        {
            if (null == order)
            {
                return;
            }
            RemoveOrigin(order);
            orderList.Remove(order);
            // Removing the order also removes its pre-order, whose OnRemove ends the standby shown
            // by the skill control.
            IOrder<SkillProperty> preOrder = pairingList.FindPreOrder(order);
            if (null != preOrder) 
            {
                preOrderList.Remove(preOrder);
            }
        }

        public bool IsOrderFront(Actor owner, int slotId)
        {
            if (ArrayExtentions.IsNullOrEmpty(originList))
            {
                return false;
            }
            // Compares the oldest accepted order by owner and slot through SkillProperty.IsSame.
            return originList[0].GetValue().IsSame(owner, slotId);
        }

        public void LockFront()
        {
            if (ArrayExtentions.IsNullOrEmpty(originList))
            {
                return;
            }
            // Locking both halves stops Order from sending them again. It also stops
            // SkillOwnerExclusion from cutting them or any entry of the same actor queued before
            // them.
            originList[0].Lock();
            IOrder<SkillProperty> preOrder = pairingList.FindPreOrder(originList[0]);
            if (null != preOrder) 
            {
                preOrder.Lock();
            }
        }

        public void UnlockFront() 
        {
            if (ArrayExtentions.IsNullOrEmpty(originList))
            {
                return;
            }
            IOrder<SkillProperty> preOrder = pairingList.FindPreOrder(originList[0]);
            if (null != preOrder)
            {
                preOrder.Unlock();
            }
            originList[0].Unlock();
        }


        //専門クラスを独立させるか迷ったけど、原注文リストをList<>に抽象化するのがそもそも正しくない。
        protected void AddOrigin(IOrder<SkillProperty> order)
        {
            originList.Add(order);
            SkillProperty prop = order.GetValue();
            // Tells the action processor about the accepted order, passing its owner, action uid,
            // requested turn and slot.
            BattleManager.Instance.ActionProcessor.ReadyActionForSkillOrder(prop.owner, prop.actionParamUid, prop.requestTurnCount, prop.slotIndex);
        }

        protected void RemoveOrigin(IOrder<SkillProperty> order)
        {
            SkillProperty prop = order.GetValue();
            BattleManager.Instance.ActionProcessor.CancelActionForSkillOrder(prop.owner, prop.slotIndex);
            originList.Remove(order);
        }
    }
}
