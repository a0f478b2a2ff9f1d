/*
 * Sends an order's SkillProperty to remote clients through the Photon manager. SendToRPC stamps
 * the current turn count on it and does nothing when the manager, the net info or the owner is
 * missing.
 */
using Tiger.InGame.Net;
using Tiger.Photon;

namespace Tiger.InGame 
{
    /// <summary>
    /// スキル注文要請をリモートクライアントに送る
    /// </summary>
    public class SendSkillOrderToRPC : IOrderSendable<SkillProperty> 
    {
        private PhotonManager networkManager;
        private BattleNetInfo netInfo;

        public SendSkillOrderToRPC(PhotonManager networkManager, BattleNetInfo netInfo) 
        {
            this.networkManager = networkManager;
            this.netInfo = netInfo;
        }

        public void Send(IOrder<SkillProperty> order)
        {
            if (null == order)
            {
                return ;
            }
            order.GetValue().SendToRPC(networkManager, netInfo);
        }
    }
}
