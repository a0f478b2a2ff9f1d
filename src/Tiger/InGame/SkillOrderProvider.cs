/*
 * Fires one skill slot by ordering the pre-order first and then the order, each skipped when
 * locked. When the owning actor belongs to the local user it also plays a sound effect, whether or
 * not either half was sent.
 */
using Sound;
using static DBaccessor.SOUNDSE;

namespace Tiger.InGame
{
    /// <summary>
    /// スキルキューイングのサービスから、スキルキューイングの先に送るために凝固する操作。
    /// </summary>
    public class SkillOrderProvider
    {
        private SkillPreOrder preOrder;
        private SkillOrder order;

        public SkillOrderProvider(SkillPreOrder preOrder, SkillOrder order)
        {
            this.preOrder = preOrder;
            this.order = order;
        }

        public void Order()
        {
            preOrder.Order();
            order.Order();
            if (BattleManager.Instance.Info.User.IsMineActor(order.GetValue().owner))
            {
                SoundManager.PlaySE(Defs.SE_0004);
            }
        }
    }
}
