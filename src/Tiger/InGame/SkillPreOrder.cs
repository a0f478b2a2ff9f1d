/*
 * The pre-order half of a skill slot pair. While it is in the pre-order list, OnAdd and OnRemove
 * keep the skill control in standby. Order sends it to its sender unless it is locked or has no
 * sender.
 */
using UniRx;
using Tiger.Common;
using Tiger.InGame.UI;

namespace Tiger.InGame
{

    /// <summary>
    /// スキル使用の先行注文。
    /// オーダーキューに格納されるとスキル操作を待機状態にする。
    /// </summary>
    public class SkillPreOrder : IOrder<SkillProperty> 
    {
        private IOrderSendable<SkillProperty> sender;
        private SkillProperty property;

        private ISkillControl control;
        private bool isLocked;

        public SkillPreOrder(SkillProperty property, ISkillControl control, IOrderSendable<SkillProperty> sender)
        {
            this.property = property;
            this.control = control;
            this.sender = sender;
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
        /// ロックされているか。
        /// </summary>
        public bool IsLocked()
        {
            return isLocked;
        }

        /// <summary>
        /// スキル注文をする。
        /// </summary>
        public void Order()
        {
            // Locked by LockFront and by the Banned level of SetOrderLevel; a locked pre-order is
            // neither sent nor cut by SkillOwnerExclusion.
            if (null == sender || IsLocked())
            {
                return;
            }
            sender.Send(this);
        }

        /// <summary>
        /// オーダーキューに格納された
        /// </summary>
        public void OnAdd()
        {
            control.Standby();
        }

        /// <summary>
        /// オーダーキューから解放された
        /// </summary>
        public void OnRemove()
        {
            control.Unstandby();
        }

        /// <summary>
        /// Position numbers from OrderList are ignored; the pre-order only shows standby or not.
        /// </summary>
        public void OnUpdate(uint orderNumber)
        {
        }

        public SkillProperty GetValue()
        {
            return property;
        }
    }
}
