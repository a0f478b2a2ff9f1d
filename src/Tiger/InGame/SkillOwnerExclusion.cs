/*
 * Throttle that compares entries by owning actor. Adding an order for an actor first cuts that
 * actor's queued entries, working from the back of the list, until it reaches a locked one.
 * Overflows reports whether such a cut would happen, without changing the list.
 */
using System.Collections.Generic;

namespace Tiger.InGame
{
    /// <summary>
    /// アクターのスキルキューである場合に限る。
    /// スキルキューIDが一緒。つまり同じアクターを連続して指定するのを防げる。
    /// </summary>
    public class SkillOwnerExclusion : IOrderListThrottle<SkillProperty> 
    {

        public SkillOwnerExclusion()
        {
        }

        /// <summary>
        /// 同じアクターの注文をロックされていない範囲でリストから除外する。
        /// </summary>
        /// <returns>注文リストから除外されない場合はtrue</returns>
        public bool Adjust(List<IOrder<SkillProperty>> list, IOrder<SkillProperty> nowOrder, List<IOrder<SkillProperty>> dstCutOffList)
        {
            if (null == list || null == nowOrder)
            {
                return false;
            }
            bool isFound = false;//それ以前から調査する。
            bool isBeCut = false;//増えていたらはじく。
            //処理速度から考えて後ろから圧縮。
            Actor refActor = nowOrder.GetValue().owner;
            // Scans from the back. With [A1, B1, A2] and new A3, it cuts A2 and then A1 and
            // returns true. With [A1, A2 locked], it stops at A2, cuts nothing and returns false.
            for (int i = list.Count-1; 0 <= i; i--)
            {
                if (list[i].GetValue().owner != refActor)
                {
                    continue;
                }
                isFound = true;
                if (list[i].IsLocked())
                {
                    //ロック状態のオーダーは圧縮できない。
                    break;
                }

                // Cut entries get OnUpdate(0) and OnRemove and leave the list here, and are then
                // reported to OrderList through dstCutOffList.
                dstCutOffList.Add(list[i]);
                list[i].OnUpdate(0);
                list[i].OnRemove();
                list.RemoveAt(i);
                isBeCut = true;
            }
            // True when the actor had no entry or at least one was cut; false only when the
            // actor's last entry is locked.
            return (false == isFound || isBeCut);
        }

        public bool Overflows(List<IOrder<SkillProperty>> list, IOrder<SkillProperty> nowOrder)
        {
            if (null == list || null == nowOrder)
            {
                return false;
            }
            bool isOverFlow = false;
            //処理速度から考えて後ろから圧縮。
            Actor refActor = nowOrder.GetValue().owner;
            for (int i = list.Count - 1; 0 <= i; i--)
            {
                if (list[i].GetValue().owner != refActor)
                {
                    continue;
                }
                if (list[i].IsLocked())
                {
                    //ロック状態のオーダーは圧縮できない。
                    break;
                }
                // The actor's last entry is unlocked, so adding would cut it.
                isOverFlow = true;
                break;
            }
            return isOverFlow;
        }
    }
}
