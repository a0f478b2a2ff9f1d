/*
 * Wraps one server present record, NwoPresentInfo, for the present box. The constructor turns the
 * record's Unix timestamps into DateTime fields and builds a Reward whose display string it
 * caches. An expiry is set only when the record has a positive deadline; otherwise expire_time
 * stays default(DateTime), which IsEmpty, the formatters and the expiry comparison all read as "no
 * date". The static helpers format dates through MessageManager. The SortHandler overrides map
 * sort and filter names to the comparisons and predicates defined here.
 */
using System;
using System.Collections.Generic;
using Caltenex.WebNetwork;
using DBaccessor;

namespace Tiger.OutGame
{
    /// <summary>
    /// 個々のプレゼントの情報を表す
    /// </summary>
    public class Present : SortHandler<Present>
    {
        /// <summary>
        /// A present's content group (ITEMGROUP) as the capacity checks read it. No table group is a
        /// drawn card, so its value matches none.
        /// </summary>
        public enum ContentGroup : uint
        {
            Item = DBaccessor.ITEMGROUP.Item,
            NormalCard = DBaccessor.ITEMGROUP.Card,
            NormalTank = DBaccessor.ITEMGROUP.Tank,
            DrawCard = uint.MaxValue,
        }

        /// <summary>
        /// Raw record; Id, DescriptionText, the comparisons and the filters read it directly rather
        /// than from copies made in the constructor.
        /// </summary>
        public NwoPresentInfo data;
        /// <summary>
        /// All three times are set once in the constructor. expire_time is left as
        /// default(DateTime) when the record has no deadline.
        /// </summary>
        public DateTime drop_time;
        public DateTime expire_time;
        public DateTime open_time;

        /// <summary>
        /// Built once in the constructor, so DisplayName does not follow later changes to
        /// data.content.
        /// </summary>
        private Reward _content;
        private string _displayName;

        public Present(NwoPresentInfo data)
        {
            this.data = data;

            _content = new Reward(data.content);
            _displayName = _content.DisplayString;

            drop_time = Utility.FromUnixTime(data.get_datetime);
            // A deadline of zero or less leaves expire_time at default, so IsEmptyExpire is true.
            // In ExpireSort such a present ranks after every dated one before the order is
            // reversed.
            if (data.deadline_datetime > 0)
            {
                expire_time = Utility.FromUnixTime(data.deadline_datetime);
            }

            // Unlike the deadline, the receipt time is converted without a positive check.
            open_time = Utility.FromUnixTime(data.receipt_datetime);
        }

        /// <summary>
        /// プレゼントの中身
        /// </summary>
        public Reward Content
        {
            get
            {
                return _content;
            }
        }

        /// <summary>
        /// プレゼントの名前
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
        }

        /// <summary>
        /// プレゼントの説明
        /// </summary>
        public string DescriptionText
        {
            get
            {
                // Looked up on every get from title_id and args, so it is not cached like
                // DisplayName.
                return Message.MessageManager.Instance.GetMessage(data.title_id, data.args);
            }
        }

        /// <summary>
        /// プレゼントのID
        /// </summary>
        public long Id
        {
            get { return data.id; }
        }

        public bool IsEmptyExpire
        {
            get
            {
                return IsEmpty(expire_time);
            }
        }

        /// <summary>
        /// default(DateTime), which is DateTime.MinValue, marks a time that was never set.
        /// </summary>
        public static bool IsEmpty(DateTime dt)
        {
            return dt == default(DateTime);
        }

        /// <summary>
        /// An unset date returns a fixed message. Otherwise dt is formatted into the template from
        /// message 12932.
        /// </summary>
        public static string ToDateTimeString(DateTime dt)
        {
            if (IsEmpty(dt))
            {
                return Message.MessageManager.Instance.GetMessage(12931);
            }

            return string.Format(Message.MessageManager.Instance.GetMessage(12932), dt);
        }

        /// <summary>
        /// Same as ToDateTimeString, but uses the template from message 12933.
        /// </summary>
        public static string ToDateString(DateTime dt)
        {
            if (IsEmpty(dt))
            {
                return Message.MessageManager.Instance.GetMessage(12931);
            }

            return string.Format(Message.MessageManager.Instance.GetMessage(12933), dt);
        }

        /// <summary>
        /// Measures the time from server "now" to dt. A date already past gives a negative TimeSpan
        /// to ToRelativeTime.
        /// </summary>
        public static string AfterTimeNow(DateTime dt)
        {
            if (IsEmpty(dt))
            {
                return Message.MessageManager.Instance.GetMessage(12931);
            }

            return (dt - Utility.NowServerDateTime()).ToRelativeTime();
        }

        public override string ToString()
        {
            return "Present: " + Id;
        }

        #region for DataSorter

        /// <summary>
        /// Keys are the sort names GetComparison accepts. PresentSortDialog's order table uses the
        /// same keys as toggle names.
        /// </summary>
        static Dictionary<string, Comparison<Present>> comparisons = new Dictionary<string, Comparison<Present>>
        {
            { "FindSort", SortByFind },
            { "ExpireSort", SortByExpire }
        };

        static int CompareId(Present a, Present b)
        {
            return a.data.id.CompareTo(b.data.id);
        }

        static int CompareDrop(Present a, Present b)
        {
            return a.drop_time.CompareTo(b.drop_time);
        }

        /// <summary>
        /// In ascending order, a present without an expiry ranks after any present with one, and
        /// two without expiry tie. For example, none vs. a dated one returns 1, and a dated one vs.
        /// none returns -1.
        /// </summary>
        static int CompareExpire(Present a, Present b)
        {
            if (IsEmpty(a.expire_time))
            {
                if (IsEmpty(b.expire_time))
                {
                    return 0;
                }
                return 1;
            }
            else
            {
                if (IsEmpty(b.expire_time))
                {
                    return -1;
                }
            }

            return a.expire_time.CompareTo(b.expire_time);
        }

        /// <summary>
        /// Orders by drop time, with id listed after it in the chain handed to MultiSort.
        /// </summary>
        public static int SortByFind(Present a, Present b)
        {
            Comparison<Present>[] arr = new Comparison<Present>[]
            {
                CompareDrop,
                CompareId
            };

            return BasicExtentions.MultiSort(arr, a, b);
        }

        /// <summary>
        /// Orders by expiry, with id listed after it in the chain handed to MultiSort.
        /// </summary>
        public static int SortByExpire(Present a, Present b)
        {
            Comparison<Present>[] arr = new Comparison<Present>[]
            {
                CompareExpire,
                CompareId
            };

            return BasicExtentions.MultiSort(arr, a, b);
        }

        /// <summary>
        /// A null, empty or unknown name returns null. Descending is the default and swaps the
        /// arguments. FindSort then lists the newest drops first, and ExpireSort lists presents
        /// without expiry first, then the latest expiry.
        /// </summary>
        public static Comparison<Present> GetComparison(string name, bool isDescending = true)
        {
            if (!string.IsNullOrEmpty(name) && comparisons.ContainsKey(name))
            {
                Comparison<Present> comp = comparisons[name];

                if (isDescending)
                {
                    return (a, b) => { return comp(b, a); };
                }

                return comp;
            }

            return null;
        }

        public override Comparison<Present> GetSorter(string sortName, bool isDescending)
        {
            return GetComparison(sortName, isDescending);
        }

        /// <summary>
        /// Only ITEM-group contents pass, and only for the five listed item types. Each call does a
        /// DB type lookup.
        /// </summary>
        public static bool FilterItem(Present a)
        {
            if (a.data.content.group != (long)RewardGroup.ITEM)
            {
                return false;
            }

            uint type = DBaccessor.DB.Instance.ItemInfo.get_type(a.data.content.id);

            switch (type)
            {
                case (uint)ItemGroup.ITEMTYPE.MolleTrolle:
                case (uint)ItemGroup.ITEMTYPE.SoundEffect:
                case (uint)ItemGroup.ITEMTYPE.EmblemSlot:
                case (uint)ItemGroup.ITEMTYPE.CostumeSlot:
                case (uint)ItemGroup.ITEMTYPE.TankConstructionToken:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// MONEY-group contents pass directly. ITEM-group contents pass when their item type's
        /// present category is Money.
        /// </summary>
        public static bool FilterMoney(Present a)
        {
            if (a.data.content.group == (long)RewardGroup.MONEY)
            {
                return true;
            }

            if (a.data.content.group != (long)RewardGroup.ITEM)
            {
                return false;
            }

            uint type = DBaccessor.DB.Instance.ItemInfo.get_type(a.data.content.id);
            uint presentCategory = DBaccessor.DB.Instance.ItemTypeDef.get_PresentCategory(type);

            return presentCategory == (uint)ItemGroup.PRESENTCATEGORY.Money;
        }

        /// <summary>
        /// filterName is ignored. Only the first value is checked, and an empty array or an unknown
        /// value gives null.
        /// </summary>
        public override Predicate<Present> GetFilter(string filterName, string[] filterValues)
        {
            if (filterValues.Length == 0)
            {
                return null;
            }

            switch (filterValues[0])
            {
                case "ItemSort":
                    return FilterItem;
                case "MoneySort":
                    return FilterMoney;
                case "AllSort":
                    // AllSort keeps every present.
                    return (a) => { return true; };
            }

            return null;
        }
        #endregion
    }
}
