/*
 * Wraps one friend's player record and team, built from a network friend-team object, so friend
 * lists can show and sort them. The constructor converts the network data and caches the team's
 * total power. GetSorter turns a sort name and direction into a Comparison that a
 * SortHandler-based list can apply. The display controls in the other files read the player, team
 * and total power through this object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Tiger
{
	namespace OutGame
	{

		public class FriendTeam : SortHandler<FriendTeam>
		{
			public Friend player;
			public Team team;
			/// <summary>
			/// Cached team total power; -1 means not yet computed, and the getter below fills it in
			/// on first read.
			/// </summary>
			int _totalPower = -1;
			/// <summary>
			/// Raw friend-type key; FriendTypeIcon casts it to uint to index the FriendType table.
			/// </summary>
			public int target_user_type;
			
			/// <summary>
			/// The player is converted from friend_info with the flag false and the team from the
			/// whole network object; the power is then cached at once, so later reads skip
			/// recomputing unless the team reported a negative value.
			/// </summary>
			public FriendTeam(Caltenex.WebNetwork.NwoFriendTeam friend_team)
			{
				player = Caltenex.WebNetwork.NetConvert.Convert(friend_team.friend_info, false);
				team = Caltenex.WebNetwork.NetConvert.Convert(friend_team);
				target_user_type = friend_team.target_user_type;
				_totalPower = team.TotalPower;
			}

			/// <summary>
			/// Icon id for this friend's type, looked up in the FriendType table on every read with
			/// no caching.
			/// </summary>
			public uint FriendTypeIcon {
				get {
					return DBaccessor.DB.Instance.FriendType[(uint)target_user_type].icon;
				}
			}

			public int TotalPower {
				get {
					// A negative cached value triggers a recompute, so a team whose TotalPower is
					// negative is recomputed on every read.
					if (_totalPower < 0) {
						_totalPower = team.TotalPower;
					}
					return _totalPower;
				}
			}
			
			public override string ToString() {
				return string.Format("FriendTeam[{0}, leader={1}, tank={2}]", player, team.Leader, team.tank);
			}

			#region ソートロジック

			/// <summary>
			/// Maps the sort names a caller may pass to GetSorter onto ascending comparisons; any
			/// other name has no sorter.
			/// </summary>
			static Dictionary<string, Comparison<FriendTeam>> comparisons = new Dictionary<string, Comparison<FriendTeam>>() {
				{"Rank", SortByRank},
				{"TotalPower", SortByTotalPower},
				{"LoginTime", SortByLoginTime},
			};
			
			/// <summary>
			/// Ascending by player rank: rank 10 against rank 20 gives -10, so the lower rank sorts
			/// first.
			/// </summary>
			public static int SortByRank(FriendTeam a, FriendTeam b)
			{
				return a.player.playerRank - b.player.playerRank;
			}

			public static int SortByTotalPower(FriendTeam a, FriendTeam b)
			{
				return a.TotalPower - b.TotalPower;
			}

			public static int SortByLoginTime(FriendTeam a, FriendTeam b)
			{
				// Ascending by last login, so the earliest login sorts first.
				return DateTime.Compare(a.player.lastLogin, b.player.lastLogin);
			}

			/// <summary>
			/// Returns null for a null, empty or unknown name, so callers must handle having no
			/// sorter.
			/// </summary>
			public override Comparison<FriendTeam> GetSorter(string sortName, bool isDescending)
			{
				if (!string.IsNullOrEmpty(sortName) && comparisons.ContainsKey(sortName)) {
					Comparison<FriendTeam> comp = comparisons[sortName];
					// Descending swaps the arguments rather than negating the result. With Rank, a
					// at 10 and b at 20 gives comp(b, a) = 10, so b sorts first.
					return isDescending ? (a, b) => comp(b, a) : comp;
				}
				return null;
			}
			
			#endregion
			
		}
		
	}
}
