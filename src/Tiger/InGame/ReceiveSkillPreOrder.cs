/*
 * Toggles a pre-order in the facade's pre-order list, removing it when present and adding it when
 * absent. SkillOrderService feeds it through SendSkillOrderDirectly, so pre-orders do not go over
 * the network.
 */
using Tiger.InGame;

namespace Tiger.InGame
{
    /// <summary>
    /// スキル注文の通知を受け取れる。
    /// </summary>
    public class ReceiveSkillPreOrder : IOrderReceivable<SkillProperty>
    {
        private SkillOrderListFacade orderList;

        public ReceiveSkillPreOrder(SkillOrderListFacade orderList)
        {
            this.orderList = orderList;
        }

        public void Receive(IOrder<SkillProperty> order)
        {
            if (orderList.ContainsPreOrder(order))
            {
                orderList.RemovePreOrder(order);
            }
            else
            {
                orderList.AddPreOrder(order);
            }
        }
    }
}
