/*
 * Keeps PlayerStatus.current.blockListFriend in step with server block-list changes, matching by
 * friend id. Insert skips ids already present, ReplaceList rebuilds the list, and Delete removes
 * every entry with the id.
 */
using System.Collections.Generic;
using System.Linq;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefBlockUser
	{
		public static void Insert(NwoFriend blockUser)
		{
			// Repeated inserts of one friend id leave a single entry.
			if (!PlayerStatus.current.blockListFriend.Where((Friend a) => a.friendId == blockUser.friend_id).Any())
			{
				PlayerStatus.current.blockListFriend.Add(NetConvert.Convert(blockUser, false));
			}
		}

		public static void ReplaceList(List<NwoFriend> blockUserList)
		{
			PlayerStatus.current.blockListFriend = (from a in blockUserList
				select NetConvert.Convert(a, false)).ToList();
		}

		public static void Delete(long userProfileId)
		{
			if (PlayerStatus.current.blockListFriend.Where((Friend a) => a.friendId == userProfileId).Any())
			{
				PlayerStatus.current.blockListFriend.RemoveAll((Friend a) => a.friendId == userProfileId);
			}
		}
	}
}
