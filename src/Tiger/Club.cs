/*
 * Club record used in sortable lists, built from a network NwoClub or, with no arguments, filled
 * with fixed placeholder values. mark_icon resolves the mark id to an image through the
 * ClubMarkInfo table. Sorting goes through named comparisons: GetSorter forwards to GetComparison,
 * which knows only "IdSort" and returns null for any other or empty name.
 */
using System.Collections.Generic;
using UnityEngine;
using Message;
using DBaccessor;

namespace Tiger
{
    namespace OutGame
    {
        public class Club : SortHandler<Club>
        {
            public long id;
            public string name;
            public uint mark_id;
            public string introduction;
            public uint policy_type;
            public uint approval_type;
            public int member_count;
            public Friend master = null;

            /// <summary>
            /// ダミー construct
            /// </summary>
            public Club()
            {
                this.id = 123;
                this.name = "クラブ名（仮）";
                // Reads ClubMarkInfo entry 2, so the DB must be loaded before this constructor
                // runs.
                this.mark_id = DB.Instance.ClubMarkInfo[2].uid;
                this.introduction = "（クラブの紹介文。３０文字まで。）";
                this.policy_type = 1001;
                this.approval_type = 0;
                this.member_count = 3;

                this.master = new Friend();
                this.master.friendId = 1;
                this.master.playerName = "クラブ長の名前";
            }

            public Club(Caltenex.WebNetwork.NwoClub nwoClub)
            {
                this.id = nwoClub.club_id;
                this.name = nwoClub.name;
                this.mark_id = nwoClub.mark_id;
                this.introduction = nwoClub.introduction;
                this.policy_type = nwoClub.policy_type;
                this.approval_type = nwoClub.approval_type;
                this.member_count = nwoClub.member_count;

                // The master comes from converting friend_info; the placeholder constructor builds
                // it by hand.
                this.master = Caltenex.WebNetwork.NetConvert.Convert(nwoClub.friend_info);
            }

            public uint mark_icon
            {
                get
                {
                    // Resolved on each read, so changing mark_id changes the icon at once.
                    return DB.Instance.ClubMarkInfo[this.mark_id].image;
                }
            }

            static int CompareId(Club a, Club b)
            {
                // Ascending by id: id 5 sorts before id 12.
                return a.id.CompareTo(b.id);
            }

            public static int SortById(Club a, Club b)
            {
                var Comparisons = new System.Comparison<Club>[] { CompareId };
                return BasicExtentions.MultiSort(Comparisons, a, b);
            }

            /// <summary>
            /// Static name-to-comparison map shared by all instances; GetComparison only reads it.
            /// </summary>
            static Dictionary<string, System.Comparison<Club>> comparisons = new Dictionary<string, System.Comparison<Club>>
            {
                { "IdSort", SortById},
            };

            public static System.Comparison<Club> GetComparison(string name, bool isDescending = true)
            {
                if (!string.IsNullOrEmpty(name) && comparisons.ContainsKey(name))
                {
                    System.Comparison<Club> comp = comparisons[name];
                    // Descending order comes from swapping the arguments, so with the default
                    // true, id 12 sorts before id 5.
                    if (isDescending)
                    {
                        return delegate(Club a, Club b)
                        {
                            return comp(b, a);
                        };
                    }
                    return comp;
                }
                return null;
            }

            public override System.Comparison<Club> GetSorter(string sortName, bool isDescending)
            {
                return GetComparison(sortName, isDescending);
            }
        }
    }
}
