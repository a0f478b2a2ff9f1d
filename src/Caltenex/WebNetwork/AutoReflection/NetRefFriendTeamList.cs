/*
 * Builds the current player's battle friend team list from server data and drops teams whose tank
 * the tank table cannot resolve. It also stores a separate follow list of friend teams.
 */
using System.Linq;
using System.Collections.Generic;
using DBaccessor;
using Tiger.OutGame;
using UnityEngine;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefFriendTeamList
	{
		public static void Replace(List<NwoFriendTeam> friend_team_list)
		{
			PlayerStatus.current.battleFriendList = (from a in friend_team_list
									  select new FriendTeam(a)).ToList<FriendTeam>();
			// A team is dropped when the TANKINFO found for its tank_id carries a different uid;
			// each drop raises an assertion, and the total count is logged afterwards.
			int removedCount = PlayerStatus.current.battleFriendList.RemoveAll(delegate (FriendTeam friend)
			{
				DBaccessor.TANKINFO tankinfo = DB.Instance.TankInfo[friend.team.tank.tank_id];
				bool tankMismatch = friend.team.tank.tank_id != tankinfo.uid;
				if (tankMismatch)
				{
					Debug.AssertFormat(false, "戦車が見つかりません: " + friend.team.tank.tank_id.ToString(), new object[0]);
				}
				return tankMismatch;
			});
			if (removedCount > 0)
			{
				Debug.LogWarningFormat("{0} 件の友軍を除外しました", new object[]
				{
					removedCount
				});
			}
		}

		public static void ReplaceFollowList(List<NwoFriendTeam> list)
		{
			// A null list leaves the previous follow list in place.
			if (list != null)
			{
				PlayerStatus.current.expandFriendList = (from a in list
										  select new FriendTeam(a)).ToList<FriendTeam>();
			}
		}
	}
}
