/*
 * Collects a throttle, an order sender and an eventer through chained setters and passes itself to
 * SkillOrderService, whose constructor reads them back through the Get methods. Its lazy receiver
 * exists from construction, so Receiver can be handed to other code before Create, and the service
 * fills it later through GetReceiver. Values that were never set are passed on as null.
 */
using Tiger.Photon;
using Tiger.InGame.Net;
using Tiger.InGame.UI;
using UnityEngine;

namespace Tiger.InGame
{
    /// <summary>
    /// 可変の主人公サービスをつくる人
    /// </summary>
    public class SkillOrderServiceBuilder
    {
        private LazyInjectReceiveSkillOrder receiverInjector = new LazyInjectReceiveSkillOrder();

        private IOrderListThrottle<SkillProperty> listThrottle;
        private IOrderSendable<SkillProperty> sender;
        private ISkillOrderServiceEvent eventer;

        public SkillOrderServiceBuilder()
        {
        }

        /// <summary>
        /// 注文を受け取ることがある人
        /// </summary>
        public IOrderReceivable<SkillProperty> Receiver 
        {
            get 
            {
                return receiverInjector;
            }
        }

        public SkillOrderServiceBuilder SetThrottle(IOrderListThrottle<SkillProperty> listThrottle)
        {
            this.listThrottle = listThrottle;
            return this;
        }

        public SkillOrderServiceBuilder SetOrderSender(IOrderSendable<SkillProperty> sender)
        {
            this.sender = sender;
            return this;
        }

        public SkillOrderServiceBuilder SetEventer(ISkillOrderServiceEvent eventer)
        {
            this.eventer = eventer;
            return this;
        }

        public SkillOrderService Create()
        {
            return new SkillOrderService(this);
        }

        public IOrderReceivable<SkillProperty> GetReceiver(IOrderReceivable<SkillProperty> injectReceiver)
        {
            // Each call replaces the injected receiver, so if two services are built from one
            // builder, the shared injector forwards to the latest one.
            receiverInjector.SetReceiver(injectReceiver);
            return receiverInjector;
        }

        public IOrderListThrottle<SkillProperty> GetThrottle()
        {
            return listThrottle;
        }

        public IOrderSendable<SkillProperty> GetSender()
        {
            return sender;
        }
        public ISkillOrderServiceEvent GetEventer()
        {
            return eventer;
        }
    }
}
