/*
 * Keeps an ordered queue of IOrder items whose admission is decided by a pluggable throttle. Every
 * add or insert first runs the throttle, which may take existing entries out of the list into
 * cutOffList; those are reported through an optional callback and the buffer is then emptied.
 * After each change UpdateOrders renumbers the entries from 1, and removed entries get OnUpdate(0)
 * and then OnRemove. With a null throttle nothing can be added, because TryAdjust returns false.
 */
using System.Collections.Generic;
using Tiger.Common;

namespace Tiger.InGame 
{
    public class OrderList<T> 
    {
        /// <summary>
        /// Called once for every entry the throttle cut out during the current add or adjust.
        /// </summary>
        public delegate void ToCutOff(IOrder<T> cutOffOrder);

        private IOrderListThrottle<T> onAddThrottle;

        private List<IOrder<T>> list = new List<IOrder<T>>();

        /// <summary>
        /// Scratch buffer the throttle writes cut entries into; it is emptied at the end of every
        /// TryAdjust, so it never carries entries from one call to the next.
        /// </summary>
        private List<IOrder<T>> cutOffList = new List<IOrder<T>>();

        public OrderList(IOrderListThrottle<T> throttle) 
        {
            onAddThrottle = throttle;
        }

        /// <summary>
        /// リストは空。
        /// </summary>
        public bool IsEmpty 
        {
            get 
            {
                return (0 >= list.Count);
            }
        }

        /// <summary>
        /// リストの要素数。
        /// </summary>
        public int Count 
        {
            get 
            {
                return list.Count;
            }
        }

        /// <summary>
        /// 挿入したい値がリストに含まれているかどうか返す。
        /// </summary>
        public bool Contains(IOrder<T> order)
        {
            return list.Contains(order);
        }

        /// <summary>
        /// 増えているかもしれない要素について、フィルタリングだけしたい場合に使う。
        /// </summary>
        public void Adjust(IOrder<T> order, ToCutOff toCutoffEvent = null)
        {
            // Renumbering happens only when the throttle accepted the order; the order itself is
            // not added here.
            if (TryAdjust(order, toCutoffEvent))
            {
                UpdateOrders();
            }
        }

        /// <summary>
        /// ゲームのOverなどをした場合、予約している注文をキャンセルする。
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < list.Count; i++)
            {
                // Each entry is first told it has no position and then released; no renumbering
                // follows because the list ends up empty.
                list[i].OnUpdate(0);
                list[i].OnRemove();
            }
            list.Clear();
        }

        /// <summary>
        /// 要素を挿入するとき使う
        /// </summary>
        public bool TryAdd(IOrder<T> order, ToCutOff toCutOffEvent = null)
        {
            // Cut-off callbacks have already run by the time this check returns, so the list may
            // be shorter than it was before the call.
            if (false == TryAdjust(order, toCutOffEvent))
            {
                return false;
            }
            list.Add(order);
            // OnAdd runs after the order is in the list and before renumbering, so the order gets
            // its position number only after OnAdd.
            order.OnAdd();
            UpdateOrders();
            return true;
        }

        /// <summary>
        /// 要素を消したいとき。
        /// </summary>
        public void Remove(IOrder<T> order)
        {
            if (null == order)
            {
                return;
            }
            order.OnUpdate(0);
            order.OnRemove();
            list.Remove(order);
            UpdateOrders();
        }

        /// <summary>
        /// 挿入失敗ならfalse。
        /// </summary>
        public bool TryInsert(IOrder<T> order, int index, ToCutOff toCutOffEvent = null)
        {
            if (null == order) 
            {
                return false;
            }

            if (false == TryAdjust(order, toCutOffEvent))
            {
                return false;
            }
            // index refers to the list as it stands after the throttle's cuts; List.Insert throws
            // if index is greater than Count.
            list.Insert(index, order);
            order.OnAdd();
            UpdateOrders();
            return true;
        }

        protected void UpdateOrders() 
        {
            //0は特別な値。
            for (int i = 0; i < list.Count; i++) 
            {
                // The front entry is reported as 1, so in a three-entry list the last entry gets
                // 3.
                list[i].OnUpdate((uint)(i + 1));
            }
        }

        public T Dequeue() 
        {
            //FrontがNullは想定外。
            T value = list[0].GetValue();
            // The taken entry gets no OnRemove or OnUpdate(0); only the remaining entries are
            // renumbered. Callers must check IsEmpty first, because list[0] throws on an empty
            // list.
            list.RemoveAt(0);
            UpdateOrders();
            return value;
        }

        public bool TryAdjust(IOrder<T> order, ToCutOff toCutOffEvent = null)
        {
            if (null == onAddThrottle)
            {
                return false;
            }
            // The throttle may remove entries from list directly and copy them into cutOffList;
            // isOk says whether the new order may be added.
            bool isOk = onAddThrottle.Adjust(list, order, cutOffList);
            if (null != toCutOffEvent)
            {
                for (int i = 0; i < cutOffList.Count; i++)
                {
                    toCutOffEvent(cutOffList[i]);
                }
            }
            cutOffList.Clear();
            return isOk;
        }

        public int FindIndex(IOrder<T> order)
        {
            if (null == order)
            {
                return -1;
            }

            // Returns -1 for null or for an absent order; interface references are compared by
            // reference.
            return list.FindIndex(x => x == order);
        }

        /// <summary>
        /// 二つのリストから、一つのリストだけに存在する要素を見つける。
        /// </summary>
        public int CorrectDifference(List<IOrder<T>> compareList, List<IOrder<T>> dstList)
        {
            // Fills dstList through the List extension and returns the number of entries dstList
            // then holds.
            list.CorrectDifference(compareList, dstList);
            return dstList.Count;
        }

        public bool Overflows(IOrder<T> order)
        {
            if (null == onAddThrottle)
            {
                return false;
            }
            // Only asks the throttle; OrderList itself changes nothing here.
            return onAddThrottle.Overflows(list, order);
        }
    }
}
