/*
 * Manages the current player's friend and follower lists. Friends are cleared and rebuilt, or
 * removed by id. Followers are rebuilt while carrying over each known follower's isNew flag from
 * the previous list.
 */
using System;
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefFriendList
	{
		public static void Respace(List<NwoFriend> data)
		{
			PlayerStatus.current.friendList.Clear();
			NetRefFriendList.Insert(data.ToArray());
		}
		public static void Insert(NwoFriend[] data)
		{
			for (int i = 0; i < data.Length; i++)
			{
				PlayerStatus.current.friendList.Add(data[i].Convert(false));
			}
		}

		public static void Delete(long friend_id)
		{
			for (int i = 0; i < PlayerStatus.current.friendList.Count; i++)
			{
				if (PlayerStatus.current.friendList[i].friendId == friend_id)
				{
					PlayerStatus.current.friendList.RemoveAt(i);
					return;
				}
			}
		}

		public static void RespaceFollower(List<NwoFriend> list)
		{
			bool hadFollowers = !PlayerStatus.current.followerList.IsNullOrEmpty<Friend>();
			// A copy is taken before Clear because the flags of earlier followers are still needed
			// after the live list is emptied.
			List<Friend> previousFollowers = new List<Friend>(PlayerStatus.current.followerList);
			PlayerStatus.current.followerList.Clear();
			for (int i = 0; i < list.Count; i++)
			{
				// On the first load, with no earlier followers, nothing is marked new; on later
				// loads a known follower keeps its flag and an unseen id is marked new.
				bool isNew = false;
				if (hadFollowers)
				{
					Friend previous = previousFollowers.Find((Friend before) => before != null && list[i].friend_id == before.friendId);
					isNew = ((previous != null) ? previous.isNew : true);
				}
				PlayerStatus.current.followerList.Add(list[i].Convert(isNew));
			}
		}

		public static void DeleteFollower(long delete_id)
		{
			int index = PlayerStatus.current.followerList.FindIndex((Friend d) => d.friendId == delete_id);
			if (index != -1)
			{
				PlayerStatus.current.followerList.RemoveAt(index);
			}
		}
	}
}
