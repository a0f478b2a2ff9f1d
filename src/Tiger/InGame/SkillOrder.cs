/*
 * Represents a queued request to use one skill slot of an actor. Order hands the object to its
 * sender unless it is locked or has no sender. The queue then drives OnAdd, OnUpdate and OnRemove,
 * which lock the owner's skill slot while the order is queued and show its queue position through
 * the skill control. The isLocked flag is separate from the slot lock: it stops Order from sending
 * again and stops SkillOwnerExclusion from cutting the order.
 */
using Tiger.InGame.UI;

namespace Tiger.InGame 
{
    /// <summary>
    /// スキル使用の注文
    /// </summary>
    public class SkillOrder : IOrder<SkillProperty> 
    {
        private IOrderSendable<SkillProperty> sender;
        private SkillProperty property;

        private ISkillControl control;
        private bool isLocked;

        public SkillOrder(SkillProperty property, ISkillControl control, IOrderSendable<SkillProperty> sender)
        {
            this.property = property;
            this.control = control;
            this.sender = sender;
        }

        /// <summary>
        /// スキル注文をする
        /// </summary>
        public void Order() 
        {
            if (null == sender || IsLocked())
            {
                return ;
            }
            sender.Send(this);
        }

        /// <summary>
        /// スキルのキューイングを待機します。
        /// </summary>
        public void Lock() 
        {
            isLocked = true;
        }

        /// <summary>
        /// スキルのキューイングにくわわる
        /// </summary>
        public void Unlock() 
        {
            isLocked = false;
        }

        /// <summary>
        /// ロックされているか
        /// </summary>
        /// <returns></returns>
        public bool IsLocked()
        {
            return isLocked;
        }

        /// <summary>
        /// オーダーキューに格納された
        /// </summary>
        public void OnAdd() 
        {
            // Pairs with the Unlock in OnRemove, so every path that drops the order from an
            // OrderList has to call OnRemove to free the slot again.
            property.owner.ActiveSkill.Lock(property.slotIndex);
        }

        /// <summary>
        /// オーダーキューから解放された
        /// </summary>
        public void OnRemove() 
        {
            property.owner.ActiveSkill.Unlock(property.slotIndex);
            
        }

        /// <summary>
        /// オーダーキュー内の順番が更新された。0は順番なし。
        /// </summary>
        public void OnUpdate(uint orderNumber)
        {
            // Gets positions counted from 1 from OrderList.UpdateOrders, and 0 when the order
            // leaves the queue.
            control.SetOrderNumber(orderNumber);
        }

        /// <summary>
        /// スキルポインタを返す
        /// </summary>
        public SkillProperty GetValue()
        {
            return property;
        }
    }
}
