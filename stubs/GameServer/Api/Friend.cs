// Stand-in for the game server's friend/* actions: following other users of this server by their
// profile id; a user's followers are the users whose follow list holds it.
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		// Profile ids of the users this user follows, in the order followed.
		public List<long> follows = new List<long>();
	}

	static class FriendApi
	{
		// Another user as the viewer sees it; follow tells whether the viewer follows it.
		internal static NwoFriend View(User other, User viewer)
		{
			NwoFriend friend = ClubApi.FriendOf(other);
			friend.follow = viewer.follows.Contains(other.user_profile_id);
			friend.player_comment = other.comment ?? string.Empty;
			NwoCard leader = other.cards.FirstOrDefault(c => c.id == other.fav_card_id);
			if (leader != null)
			{
				friend.leader_card_uid = leader.card_id;
				friend.leader_card_level = leader.level;
				friend.leader_card_luck_level = leader.luck_level;
			}
			return friend;
		}

		// FollowLimit or FollowerLimit of the user's level (PlayerExpTable).
		static int Limit(User user, string column)
		{
			return (int)MasterData.Number("PlayerExpTable", (uint)user.level, column);
		}

		static List<User> FollowersOf(Call call, User user)
		{
			return call.Server.Users.All().Where(u => u.follows.Contains(user.user_profile_id)).ToList();
		}

		// The users the user follows who are still on this server, in the order followed.
		static IEnumerable<User> Followed(Call call)
		{
			return call.User.follows.Select(id => call.Server.Users.FindByProfileId(id)).Where(u => u != null);
		}

		[Route("friend/followlist")]
		static void Followlist(Call call)
		{
			call.Put("respace", "follow_list", Followed(call).Select(u => View(u, call.User)).ToList());
		}

		// The follow list with each one's first team, which the club screens offer to invite.
		[Route("friend/expandfollowlist")]
		static void ExpandFollowlist(Call call)
		{
			call.Put("replace", "follow_list", Followed(call).Select(ClubApi.FriendTeamOf).ToList());
		}

		[Route("friend/followerlist")]
		static void Followerlist(Call call)
		{
			call.Put("respace", "follower_list", FollowersOf(call, call.User).Select(u => View(u, call.User)).ToList());
		}

		// An unknown id (or the user's own) finds nobody: the reply then has no friend.
		[Route("friend/search")]
		static void Search(Call call)
		{
			User found = call.Server.Users.FindByProfileId(call.Get<long>("search_id"));
			if (found != null && found != call.User) call.Put("replace", "friend", View(found, call.User));
		}

		// Each id is followed unless it is unknown, the user's own, already followed, or a limit is
		// reached; follow_user lists the ones followed (empty: none, which the screen reports).
		[Route("friend/follow")]
		static void Follow(Call call)
		{
			User user = call.User;
			var followed = new List<NwoFriend>();
			foreach (long id in call.Get<List<long>>("search_id") ?? new List<long>())
			{
				User target = call.Server.Users.FindByProfileId(id);
				if (target == null || target == user || user.follows.Contains(id)) continue;
				if (user.follows.Count >= Limit(user, "FollowLimit")) continue;
				if (FollowersOf(call, target).Count >= Limit(target, "FollowerLimit")) continue;
				user.follows.Add(id);
				followed.Add(View(target, user));
			}
			call.Put("insert", "follow_user", followed);
		}

		[Route("friend/unfollow")]
		static void Unfollow(Call call)
		{
			long id = call.Get<long>("search_id");
			if (!call.User.follows.Remove(id)) throw new Refused(1, 0, "not followed");
			call.Put("delete", "friend_id", id);
		}

		// The follower stops following this user.
		[Route("friend/reject")]
		static void Reject(Call call)
		{
			long id = call.Get<long>("search_id");
			User follower = call.Server.Users.FindByProfileId(id);
			if (follower == null || !follower.follows.Remove(call.User.user_profile_id)) throw new Refused(1, 0, "not a follower");
			call.Server.Users.Save(follower);
			call.Put("delete", "delete_id", id);
		}
	}
}
