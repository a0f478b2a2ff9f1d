/*
 * Friend requests: searching users, listing follows and followers, following, unfollowing,
 * rejecting followers, and fetching an expanded follow list. A search result is read from the
 * request object rather than applied. List calls use respace or replace sections, and single
 * changes use insert or delete. Follows and followers go to separate NetRefFriendList entry
 * points: Respace and Delete for follows, RespaceFollower and DeleteFollower for followers.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiFriendSearch : ApiCore<ApiFriendSearch.Response>
	{
		/// <summary>
		/// response is set only once a reply envelope has been read, so read this after a parsed
		/// reply. It returns null when the reply had no replace section or no friend, and otherwise
		/// converts the NwoFriend anew on every read.
		/// </summary>
		public Tiger.OutGame.Friend friend
		{
			get { return response.replace != null && response.replace.friend != null ? NetConvert.Convert(response.replace.friend) : null; }
		}

		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public NwoFriend friend;
		}

		/// <summary>
		/// There is no Apply, so a found user is never stored in friend state by this call.
		/// </summary>
		public ApiFriendSearch SetRequest(long search_id)
		{
			Set("search_id", search_id);
			return this;
		}
	}

	public class ApiFriendSearchlist : ApiCore<ApiFriendSearchlist.Response>
	{
		public class Response
		{
		}

		/// <summary>
		/// Sends the id list as a JSON array. The Response has no fields and there is no Apply, so
		/// nothing is stored.
		/// </summary>
		public ApiFriendSearchlist SetRequest(List<long> search_id_list)
		{
			Set("search_id_list", search_id_list);
			return this;
		}
	}

	public class ApiFriendFollowlist : ApiCore<ApiFriendFollowlist.Response>
	{
		public class Response
		{
			public Respace respace;
		}

		public class Respace
		{
			public List<NwoFriend> follow_list;
		}

		/// <summary>
		/// The follow list comes in a respace section and goes to NetRefFriendList.Respace,
		/// separate from the follower list.
		/// </summary>
		protected override void Apply()
		{
			var respace = response.respace;
			if (respace != null) {
				Put(respace.follow_list, NetRefFriendList.Respace);
			}
		}
	}

	public class ApiFriendFollow : ApiCore<ApiFriendFollow.Response>
	{
		public class Response
		{
			public Insert insert;
		}

		public class Insert
		{
			/// <summary>
			/// An array rather than a list; NetRefFriendList.Insert receives it as sent.
			/// </summary>
			public NwoFriend[] follow_user;
		}

		/// <summary>
		/// Several ids can be followed at once; they are sent as a JSON array under search_id.
		/// </summary>
		public ApiFriendFollow SetRequest(List<long> search_id)
		{
			Set("search_id", search_id);
			return this;
		}

		protected override void Apply()
		{
			var insert = response.insert;
			if (insert != null) {
				Put(insert.follow_user, NetRefFriendList.Insert);
			}
		}
	}

	public class ApiFriendUnfollow : ApiCore<ApiFriendUnfollow.Response>
	{
		public class Response
		{
			public Delete delete;
		}

		public class Delete
		{
			public long? friend_id;
		}

		public ApiFriendUnfollow SetRequest(long search_id)
		{
			Set("search_id", search_id);
			return this;
		}

		/// <summary>
		/// friend_id is nullable, so Delete runs only when the reply sets it.
		/// </summary>
		protected override void Apply()
		{
			var delete = response.delete;
			if (delete != null) {
				Put(delete.friend_id, NetRefFriendList.Delete);
			}
		}
	}

	public class ApiFriendFollowerlist : ApiCore<ApiFriendFollowerlist.Response>
	{
		public class Response
		{
			public Respace respace;
		}

		public class Respace
		{
			public List<NwoFriend> follower_list;
		}

		protected override void Apply()
		{
			var respace = response.respace;
			if (respace != null) {
				Put(respace.follower_list, NetRefFriendList.RespaceFollower);
			}
		}
	}

	public class ApiFriendReject : ApiCore<ApiFriendReject.Response>
	{
		public class Response
		{
			public Delete delete;
		}

		public class Delete
		{
			public long? delete_id;
		}

		public ApiFriendReject SetRequest(long search_id)
		{
			Set("search_id", search_id);
			return this;
		}

		/// <summary>
		/// delete_id removes from the followers through DeleteFollower, not from the follow list.
		/// </summary>
		protected override void Apply()
		{
			var delete = response.delete;
			if (delete != null) {
				Put(delete.delete_id, NetRefFriendList.DeleteFollower);
			}
		}
	}

	public class ApiFriendExpandfollowlist : ApiCore<ApiFriendExpandfollowlist.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			/// <summary>
			/// Entries here are NwoFriendTeam, a different type from the respaced follow list, and
			/// go to NetRefFriendTeamList.
			/// </summary>
			public List<NwoFriendTeam> follow_list;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.follow_list, NetRefFriendTeamList.ReplaceFollowList);
			}
		}
	}
}
