/*
 * Forwards skill orders to a receiver that is attached after construction, so the object can be
 * handed out before the real receiver exists. SkillOrderServiceBuilder creates one, exposes it
 * through Receiver, and fills it through GetReceiver while SkillOrderService is being built.
 */
using Tiger.Common;
using Tiger.InGame.Net;
using Tiger.InGame.UI;
using Tiger.Photon;

namespace Tiger.InGame
{
    /// <summary>
    /// スキル注文受取を、Initializer処理では生成出来ない理由があるとき、
    /// 先に受け取れる場所を作ったら、スキル注文先の生成時に、その場所に渡す。
    /// </summary>
    public class LazyInjectReceiveSkillOrder : IOrderReceivable<SkillProperty> 
    {

        private IOrderReceivable<SkillProperty> receiver;

        /// <summary>
        /// ビルダの責任だね。
        /// </summary>
        public LazyInjectReceiveSkillOrder()
        {
        }

        /// <summary>
        /// ビルダの責任だね。
        /// </summary>
        public IOrderReceivable<SkillProperty> SetReceiver(IOrderReceivable<SkillProperty> receiver)
        {
            this.receiver = receiver;
            return this;
        }

        public void Receive(IOrder<SkillProperty> order)
        {
            // Orders that arrive before SetReceiver has run are dropped, not buffered.
            if (null == receiver)
            {
                return;
            }
            receiver.Receive(order);
        }
    }
}
