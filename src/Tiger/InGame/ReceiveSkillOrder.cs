/*
 * Receiving an order toggles it: an order already in the facade's accepted-order list is removed,
 * otherwise it is added, so receiving the same order twice takes it back out.
 */
using Tiger.InGame;

namespace Tiger.InGame
{
    /// <summary>
    /// スキル注文の通知を受け取れる。
    /// </summary>
    public class ReceiveSkillOrder : IOrderReceivable<SkillProperty>
    {
        private SkillOrderListFacade orderList;

        public ReceiveSkillOrder(SkillOrderListFacade orderList)
        {
            this.orderList = orderList;
        }

        public void Receive(IOrder<SkillProperty> order)
        {
            if (orderList.ContainsOrder(order))
            {
                orderList.RemoveOrder(order);
            }
            else
            {
                orderList.AddOrder(order);
            }
        }
    }
}
