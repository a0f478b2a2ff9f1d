/*
 * Holds one player's entry in a friend list and supplies the comparisons used to order such lists.
 * The public fields carry the raw data. titleName, titleImage and lastLoginNow work out display
 * values on every read, from the degree table, the message table and the server clock. Sorting
 * goes through GetSorter, which looks a sort name up in a static table and can reverse the order
 * by swapping the arguments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Tiger.OutGame
{
    public class Friend : SortHandler<Friend>
    {
        public long friendId;
        public Card card;
        public uint titleId;
        public int playerRank;
        public string playerName;
        public string playerComment;
        public DateTime lastLogin;
        public bool isFriend;
        public bool isNew;

        #region  field for show

        /// <summary>
        /// Looks titleId up in the degree table on every access; titleName, titleImage and ToString
        /// all depend on this lookup.
        /// </summary>
        private DBaccessor.DEGREEINFO DegreeInfo { get { return DBaccessor.DB.Instance.DegreeInfo[titleId]; } }

        #endregion   // field for show

        #region Sortable


        /// <summary>
        /// Only these two names are recognised by GetComparison; any other name gives no
        /// comparison.
        /// </summary>
        static Dictionary<string, Comparison<Friend>> comparisons = new Dictionary<string, Comparison<Friend>>()
        {
            { "LoginSort", SortByLastLogin },
            { "RankSort", SortByRank },
        };

        static int CompareId(Friend a, Friend b) { return a.friendId.CompareTo(b.friendId); }
        static int CompareLastLogin(Friend a, Friend b) { return a.lastLogin.CompareTo(b.lastLogin); }
        static int CompareRank(Friend a, Friend b) { return a.playerRank.CompareTo(b.playerRank); }

        public static int SortByLastLogin(Friend a, Friend b)
        {
            // Last login is listed first and friend id second for MultiSort, so the id serves as
            // the tiebreak key.
            var comparisons = new Comparison<Friend>[]
            {
                CompareLastLogin,
                CompareId,
            };
            return comparisons.MultiSort(a, b);
        }

        public static int SortByRank(Friend a, Friend b)
        {
            var comparisons = new Comparison<Friend>[]
            {
                CompareRank,
                CompareId,
            };
            return comparisons.MultiSort(a, b);
        }

        public static Comparison<Friend> GetComparison(string name, bool isDescending = true)
        {
            if (!string.IsNullOrEmpty(name) && comparisons.ContainsKey(name))
            {
                var comp = comparisons[name];
                // Descending wraps the comparison with its arguments swapped. For ranks 3 and 5
                // the ascending comparison is negative and the swapped one positive, so rank 5
                // sorts first. A null, empty or unknown name yields null.
                return isDescending ? ((a, b) => comp(b, a)) : comp;
            }
            return null;
        }

        public override Comparison<Friend> GetSorter(string sortName, bool isDescending)
        {
            return GetComparison(sortName, isDescending);
        }

        #endregion // Sortable

        public string titleName { get { return Message.MessageManager.Instance.GetMessage(DegreeInfo.name); } }
        public uint titleImage { get { return DegreeInfo.image; } }
        public string lastLoginNow { get { return BeforeTimeNow(lastLogin); } }

        public static string BeforeTimeNow(DateTime dt)
        {
            // A last login later than the server's current time gives a negative span.
            TimeSpan ts = Caltenex.WebNetwork.Utility.NowServerDateTime() - dt;
            return ts.ToRelativeTime();
        }

        public override string ToString()
        {
            return string.Format("Friend[{0}, {1}, {2}, {3}, {4}]", friendId, playerName, playerRank, lastLoginNow, titleName);
        }

    }
}
