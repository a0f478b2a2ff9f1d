/*
 * Collects the result members the player does not yet follow, skipping nulls, and hands them to
 * the current result data as the pre-follower list; a null or empty list leaves that data
 * untouched.
 */
using System;
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefMultiResult
	{
		public static void Insert(List<NwoFriend> member_list)
		{
			if (member_list.IsNullOrEmpty<NwoFriend>())
			{
				return;
			}
			List<Friend> list = new List<Friend>();
			for (int i = 0; i < member_list.Count; i++)
			{
				NwoFriend nwoFriend = member_list[i];
				if (nwoFriend != null)
				{
					if (!nwoFriend.follow)
					{
						list.Add(nwoFriend.Convert(false));
					}
				}
			}
			ResultData.current.SetPreFollowerList(list.ToArray());
		}
	}
}
