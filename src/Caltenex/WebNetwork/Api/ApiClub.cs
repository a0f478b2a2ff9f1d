/*
 * Club requests: founding, searching, editing, viewing, membership applications, invitations,
 * leaving, transferring the master role, expulsion and blocking. Most classes declare their own
 * reply shape. ApiClubClublist reuses ApiClubSearch.Response, and ApiClubBreakup and
 * ApiClubCancelrequest inherit their base's reply and Apply. Each of these still posts to its own
 * path, because the path comes from the runtime type name. On result 0, Apply hands each field
 * that is present to a NetRef applier. club and club_applying are passed directly even when null,
 * while all other fields go through Put and are skipped when absent.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiClubRegister : ApiCore<ApiClubRegister.Response>
	{
		/// <summary>
		/// Apply runs only when Result is 0, so any of these error codes leaves club, item and
		/// master state untouched.
		/// </summary>
		public enum RESULT_CODE
		{
			SUCCESS = 0,
			ERROR_ALREADY_IN_CLUB_MYSELF = 1,
			ERROR_NG_WORD_CLUB = 2,
			ERROR_LOW_ARENA_RANK = 3,
			ERROR_LOW_ARENA_RATING = 4,
			ERROR_LOW_RAID_SINGLE_RANK = 5,
			ERROR_LOW_RAID_MULTI_RANK = 6,
			ERROR_LACK_MONEY = 7,
			ERROR_ALREADY_IN_CLUB = 8,
		}

		/// <summary>
		/// Casts the raw Result. The -1 set by a failed send matches no member here.
		/// </summary>
		public RESULT_CODE ResultCode
		{
			get { return (RESULT_CODE)Result; }
		}

		public class Response
		{
			public Replace replace;
			public Insert insert;
			public Update update;
		}

		public class Replace
		{
			public bool? club_master;
		}

		public class Insert
		{
			public NwoClub club;
		}

		public class Update
		{
			public List<NwoItem> item_list;
		}

		/// <summary>
		/// All five fields are sent on every call. mark_id, policy and auth go as unsigned numbers.
		/// </summary>
		public ApiClubRegister SetRequest(string name, uint mark_id, string introduction, uint policy, uint auth)
		{
			Set("name", name);
			Set("mark_id", mark_id);
			Set("introduction", introduction);
			Set("policy", policy);
			Set("auth", auth);
			return this;
		}

		/// <summary>
		/// The new club is inserted first, then the master flag is replaced, then items are
		/// updated. Each step is skipped when its field is absent.
		/// </summary>
		protected override void Apply()
		{
			var insert = response.insert;
			if (insert != null) {
				Put(insert.club, NetRefClub.Insert);
			}
			var replace = response.replace;
			if (replace != null) {
				Put(replace.club_master, NetRefClubMaster.Replace);
			}
			var update = response.update;
			if (update != null) {
				Put(update.item_list, NetRefItemList.Update);
			}
		}
	}

	public class ApiClubSearch : ApiCore<ApiClubSearch.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoClub> club_list;
		}

		/// <summary>
		/// club_id is sent as an int here, while the other club calls send long ids. Both fields
		/// are sent on every call.
		/// </summary>
		public ApiClubSearch SetRequest(int club_id, string name)
		{
			Set("club_id", club_id);
			Set("name", name);
			return this;
		}

		protected override void Apply()
		{
			ApplyReplace(response.replace);
		}

		// ApiClubClublist answers with the same list.
		internal static void ApplyReplace(Replace replace)
		{
			// A reply with no replace section reaches here as null and applies nothing.
			if (replace != null) {
				Put(replace.club_list, NetRefClubList.Replace);
			}
		}
	}

	public class ApiClubEdit : ApiCore<ApiClubEdit.Response>
	{
		public class Response
		{
			public Update update;
		}

		public class Update
		{
			public NwoClub club;
		}

		/// <summary>
		/// Same fields as ApiClubRegister except that no name is sent.
		/// </summary>
		public ApiClubEdit SetRequest(uint mark_id, string introduction, uint policy, uint auth)
		{
			Set("mark_id", mark_id);
			Set("introduction", introduction);
			Set("policy", policy);
			Set("auth", auth);
			return this;
		}

		/// <summary>
		/// The edited club arrives in the update section, so it goes to NetRefClub.Update rather
		/// than Replace.
		/// </summary>
		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.club, NetRefClub.Update);
			}
		}
	}

	public class ApiClubInfo : ApiCore<ApiClubInfo.Response>
	{
		public class Response
		{
			public Replace replace;
			public Update update;
		}

		public class Replace
		{
			public NwoClub club;
			public bool? club_master;
			public List<NwoClubMember> club_member_list;
			public bool? restricting_to_registe_club;
		}

		public class Update
		{
			public int? club_point;
		}

		/// <summary>
		/// NetRefClub.Replace is called without Put, so a replace section with no club hands it
		/// null. The master flag, member list and registration restriction go through only when
		/// present. club_point is a nullable update, applied only when sent.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				NetRefClub.Replace(replace.club);
				Put(replace.club_master, NetRefClubMaster.Replace);
				Put(replace.club_member_list, NetRefClubMemberList.Replace);
				Put(replace.restricting_to_registe_club, NetRefRestrictingToRegisteClub.Replace);
			}
			var update = response.update;
			if (update != null) {
				Put(update.club_point, NetRefClubPoint.Update);
			}
		}
	}

	public class ApiClubApprovelist : ApiCore<ApiClubApprovelist.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoClubMember> club_approve_list;
			public List<NwoClubMember> club_member_list;
		}

		/// <summary>
		/// Applicants and members are replaced from the same reply, so both lists reflect one
		/// server state.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.club_approve_list, NetRefClubApproveList.Replace);
				Put(replace.club_member_list, NetRefClubMemberList.Replace);
			}
		}
	}

	public class ApiClubApplying : ApiCore<ApiClubApplying.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public NwoClub club_applying;
		}

		/// <summary>
		/// club_applying is passed straight through, null included. ApiClubCancelrequest inherits
		/// this Apply and posts to club/cancelrequest.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				NetRefClubApplying.Replace(replace.club_applying);
			}
		}
	}

	public class ApiClubNotificationlist : ApiCore<ApiClubNotificationlist.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoClubnotification> club_notification_list;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.club_notification_list, NetRefClubNotificationList.Replace);
			}
		}
	}

	public class ApiClubInvitation : ApiCore<ApiClubInvitation.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public int? invite_result_code;
			public List<long> invied_user_profile_id_list;
		}

		/// <summary>
		/// The single target id is sent as a long under target_user_profile_id.
		/// </summary>
		public ApiClubInvitation SetRequest(long target_user_profile_id)
		{
			Set("target_user_profile_id", target_user_profile_id);
			return this;
		}

		/// <summary>
		/// invite_result_code goes to NetRefChat rather than to a club applier. The invited id list
		/// replaces the one held as a whole.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.invite_result_code, NetRefChat.ReplaceInviteResultCode);
				Put(replace.invied_user_profile_id_list, NetRefClubInviedUserProfileIdList.Replace);
			}
		}
	}

	public class ApiClubCancelinvite : ApiCore<ApiClubCancelinvite.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<long> invied_user_profile_id_list;
		}

		public ApiClubCancelinvite SetRequest(long target_user_profile_id)
		{
			Set("target_user_profile_id", target_user_profile_id);
			return this;
		}

		/// <summary>
		/// Same list as ApiClubInvitation replaces, without a result code.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.invied_user_profile_id_list, NetRefClubInviedUserProfileIdList.Replace);
			}
		}
	}

	public class ApiClubAllowinvite : ApiCore<ApiClubAllowinvite.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public NwoClub club;
			public bool? club_master;
		}

		/// <summary>
		/// club_id is sent as a long, unlike ApiClubSearch's int.
		/// </summary>
		public ApiClubAllowinvite SetRequest(long club_id)
		{
			Set("club_id", club_id);
			return this;
		}

		/// <summary>
		/// The club is passed even when null, then the master flag is replaced only when present,
		/// the same as ApiClubLeave.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				NetRefClub.Replace(replace.club);
				Put(replace.club_master, NetRefClubMaster.Replace);
			}
		}
	}

	public class ApiClubRefuseinvite : ApiCore<ApiClubRefuseinvite.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoClub> club_invited_list;
		}

		/// <summary>
		/// The list is serialized as a JSON array under club_id, so one call can refuse several
		/// clubs. The remaining invited list replaces the held one.
		/// </summary>
		public ApiClubRefuseinvite SetRequest(List<long> club_id)
		{
			Set("club_id", club_id);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.club_invited_list, NetRefClubInvitedList.Replace);
			}
		}
	}

	public class ApiClubApproverequest : ApiCore<ApiClubApproverequest.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public int? approve_result_code;
			public NwoClub club_applying;
		}

		/// <summary>
		/// The club id is taken in the constructor instead of a SetRequest method.
		/// </summary>
		public ApiClubApproverequest(long club_id)
		{
			Set("club_id", club_id);
		}

		/// <summary>
		/// approve_result_code is skipped when absent, but club_applying is always passed, null
		/// included.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.approve_result_code, NetRefChat.ReplaceApproveResultCode);
				NetRefClubApplying.Replace(replace.club_applying);
			}
		}
	}

	public class ApiClubApproveresult : ApiCore<ApiClubApproveresult.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoClubMember> club_approve_list;
			public List<NwoClubMember> club_member_list;
		}

		/// <summary>
		/// is_approved is sent as a JSON boolean. The approve and member lists are both replaced
		/// from the reply.
		/// </summary>
		public ApiClubApproveresult SetRequest(long target_user_profile_id, bool is_approved)
		{
			Set("target_user_profile_id", target_user_profile_id);
			Set("is_approved", is_approved);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.club_approve_list, NetRefClubApproveList.Replace);
				Put(replace.club_member_list, NetRefClubMemberList.Replace);
			}
		}
	}

	public class ApiClubDonenotificationlist : ApiCore<ApiClubDonenotificationlist.Response>
	{
		public class Response
		{
		}

		/// <summary>
		/// The ids are sent as a JSON array. The Response is empty, so nothing is applied on
		/// success.
		/// </summary>
		public ApiClubDonenotificationlist(List<long> notification_id_list)
		{
			Set("notification_id_list", notification_id_list);
		}
	}

	public class ApiClubLeave : ApiCore<ApiClubLeave.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public NwoClub club;
			public bool? club_master;
		}

		/// <summary>
		/// ApiClubBreakup inherits this Response and Apply unchanged while posting to club/breakup.
		/// The club is passed even when null.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				NetRefClub.Replace(replace.club);
				Put(replace.club_master, NetRefClubMaster.Replace);
			}
		}
	}

	// Answers as ApiClubLeave does.
	public class ApiClubBreakup : ApiClubLeave
	{
	}

	// Answers as ApiClubApplying does.
	public class ApiClubCancelrequest : ApiClubApplying
	{
	}

	public class ApiClubExpulsion : ApiCore<ApiClubExpulsion.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoClubMember> club_member_list;
		}

		public ApiClubExpulsion SetRequest(long target_user_profile_id)
		{
			Set("target_user_profile_id", target_user_profile_id);
			return this;
		}

		/// <summary>
		/// Only the member list comes back; the expelled member's removal shows up through this
		/// replacement.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.club_member_list, NetRefClubMemberList.Replace);
			}
		}
	}

	public class ApiClubMemberlist : ApiCore<ApiClubMemberlist.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoClubMember> club_member_list;
		}

		/// <summary>
		/// Takes no request fields and replaces the whole member list when one is sent.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.club_member_list, NetRefClubMemberList.Replace);
			}
		}
	}

	public class ApiClubClublist : ApiCore<ApiClubSearch.Response>
	{
		/// <summary>
		/// The ids are serialized as a JSON array under club_id.
		/// </summary>
		public ApiClubClublist SetRequest(List<long> club_id)
		{
			Set("club_id", club_id);
			return this;
		}

		/// <summary>
		/// Reuses ApiClubSearch's replace handling, while the path is club/clublist from this
		/// class's own name.
		/// </summary>
		protected override void Apply()
		{
			ApiClubSearch.ApplyReplace(response.replace);
		}
	}

	public class ApiClubInvitedlist : ApiCore<ApiClubInvitedlist.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<long> invied_user_profile_id_list;
		}

		/// <summary>
		/// Takes no request fields; the invited id list is replaced whole.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.invied_user_profile_id_list, NetRefClubInviedUserProfileIdList.Replace);
			}
		}
	}

	public class ApiClubInviterlist : ApiCore<ApiClubInviterlist.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoClub> club_inviter_list;
		}

		/// <summary>
		/// The inviter list is replaced whole, or left alone when absent.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.club_inviter_list, NetRefClubInviterList.Replace);
			}
		}
	}

	public class ApiClubTransfermaster : ApiCore<ApiClubTransfermaster.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public NwoClub club;
			public bool? club_master;
			public List<NwoClubMember> club_member_list;
		}

		public ApiClubTransfermaster SetRequest(long target_user_profile_id)
		{
			Set("target_user_profile_id", target_user_profile_id);
			return this;
		}

		/// <summary>
		/// The club, master flag and member list arrive in one replace section. The club is applied
		/// first and is passed even when null.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				NetRefClub.Replace(replace.club);
				Put(replace.club_master, NetRefClubMaster.Replace);
				Put(replace.club_member_list, NetRefClubMemberList.Replace);
			}
		}
	}

	public class ApiClubBlock : ApiCore<ApiClubBlock.Response>
	{
		public class Response
		{
			public Insert insert;
		}

		public class Insert
		{
			public NwoFriend block_user;
		}

		public ApiClubBlock SetRequest(long user_profile_id)
		{
			Set("user_profile_id", user_profile_id);
			return this;
		}

		/// <summary>
		/// The blocked user arrives as one NwoFriend in the insert section.
		/// </summary>
		protected override void Apply()
		{
			var insert = response.insert;
			if (insert != null) {
				Put(insert.block_user, NetRefBlockUser.Insert);
			}
		}
	}

	public class ApiClubUnblock : ApiCore<ApiClubUnblock.Response>
	{
		public class Response
		{
			public Delete delete;
		}

		public class Delete
		{
			public long? user_profile_id;
		}

		public ApiClubUnblock SetRequest(long user_profile_id)
		{
			Set("user_profile_id", user_profile_id);
			return this;
		}

		/// <summary>
		/// user_profile_id is nullable, so the delete runs only when the reply sets it.
		/// </summary>
		protected override void Apply()
		{
			var delete = response.delete;
			if (delete != null) {
				Put(delete.user_profile_id, NetRefBlockUser.Delete);
			}
		}
	}
}
