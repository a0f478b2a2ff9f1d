
/*
 * Hands an order straight to the receiver given at construction, with no network step in between,
 * and ignores null orders; SkillOrderService uses it for pre-orders.
 */
namespace Tiger.InGame
{
    /// <summary>
    /// スキル注文を受取先に直接連絡する
    /// </summary>
    public class SendSkillOrderDirectly : IOrderSendable<SkillProperty>
    {
        private IOrderReceivable<SkillProperty> receiver;

        public SendSkillOrderDirectly(IOrderReceivable<SkillProperty> receiver)
        {
            this.receiver = receiver;
        }

        public void Send(IOrder<SkillProperty> order)
        {
            if (null==order)
            {
                return ;
            }
            receiver.Receive(order);
        }
    }
}
