// Stand-in for the game server's club/* actions: clubs kept in their master's record, members, join
// requests and the clubs' invitations in each user's record, notifications of approval or refusal to
// the one who asked, of an invitation to the one invited and of the club's hand-over to its new master.
using System.Collections.Generic;
using System.Linq;
using Caltenex.WebNetwork;

namespace GameServer
{
	public partial class User
	{
		public NwoClub own_club;
		public long club_id;
		public long club_applying;
		public long club_approve_time;
		public List<long> club_invitations = new List<long>();
		public List<NwoClubnotification> club_notifications = new List<NwoClubnotification>();
	}

	public static class ClubApi
	{
		// NwoClubnotification types the game reads
		const uint Invited = 2, Approved = 5, Denied = 6, MadeMaster = 7;
		// ClubApprovalType: 1 asks the master
		const uint ByApproval = 1;

		// The stand-in records no login time; the last stamina count is the latest activity it keeps.
		internal static NwoFriend FriendOf(User user)
		{
			return new NwoFriend { friend_id = user.user_profile_id, player_name = user.user_name ?? "", player_rank = user.level, degree_id = user.degree_id, last_login = user.last_update_at };
		}

		// A team of the user's deck as others see it: its six cards (null for an empty seat) and its tank.
		internal static NwoFriendTeamData TeamOf(User user, NwoTeam team)
		{
			return new NwoFriendTeamData {
				team_card_list = team.members.Select(id => user.cards.FirstOrDefault(c => c.id == id)).ToList(),
				team_tank = user.tanks.FirstOrDefault(t => t.id == team.tank_id) };
		}

		internal static NwoFriendTeam FriendTeamOf(User user)
		{
			NwoFriendTeamData team = TeamOf(user, user.decks.OrderBy(d => d.deck_id).First().team_list[0]);
			return new NwoFriendTeam { friend_info = FriendOf(user), team_card_list = team.team_card_list, team_tank = team.team_tank };
		}

		static User MasterOf(Call call, long clubId)
		{
			return clubId == 0 ? null : call.Server.Users.All().FirstOrDefault(u => u.own_club != null && u.own_club.club_id == clubId);
		}

		static List<User> Members(Call call, long clubId)
		{
			return call.Server.Users.All().Where(u => u.club_id == clubId).ToList();
		}

		static NwoClub Club(Call call, User master)
		{
			NwoClub club = master.own_club;
			club.member_count = Members(call, club.club_id).Count;
			club.friend_info = FriendOf(master);
			return club;
		}

		static NwoClub ClubOf(Call call, long clubId)
		{
			User master = MasterOf(call, clubId);
			return master == null ? null : Club(call, master);
		}

		// The clubs of those ids that stand, in their order.
		static List<NwoClub> ClubsOf(Call call, IEnumerable<long> clubIds)
		{
			return clubIds.Select(id => ClubOf(call, id)).Where(c => c != null).ToList();
		}

		// The user is a member of the club from now on, with no request pending.
		static void Join(User user, long clubId)
		{
			user.club_id = clubId;
			user.club_applying = 0;
			user.club_approve_time = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		static List<NwoClubMember> MemberList(Call call, long clubId, System.Func<User, bool> which)
		{
			return call.Server.Users.All().Where(which).Select(u => new NwoClubMember {
				friend_team = FriendTeamOf(u),
				approve_time = u.club_approve_time }).ToList();
		}

		static void Notify(User user, long clubId, uint type)
		{
			user.club_notifications.Add(new NwoClubnotification { id = user.NextId(), club_id = clubId, notification_type = type });
		}

		// The club channel of the chat service that a member talks in.
		public static string ChannelOf(User user)
		{
			return user.club_id == 0 ? string.Empty : "club-" + user.club_id;
		}

		[Route("club/register")]
		static void Register(Call call)
		{
			User user = call.User;
			if (user.club_id != 0) throw new Refused((int)ApiClubRegister.RESULT_CODE.ERROR_ALREADY_IN_CLUB_MYSELF);
			string name = call.Get<string>("name");
			if (string.IsNullOrEmpty(name)) throw new Refused((int)ApiClubRegister.RESULT_CODE.ERROR_NG_WORD_CLUB);
			long id = call.Server.Users.All().Select(u => u.own_club?.club_id ?? 0).DefaultIfEmpty(0).Max() + 1;
			user.own_club = new NwoClub {
				club_id = id, name = name, mark_id = call.Get<uint>("mark_id"), introduction = call.Get<string>("introduction") ?? "",
				policy_type = call.Get<uint>("policy"), approval_type = call.Get<uint>("auth") };
			Join(user, id);
			call.Put("insert", "club", Club(call, user));
			call.Put("replace", "club_master", true);
		}

		[Route("club/search")]
		static void Search(Call call)
		{
			long id = call.Get<long>("club_id");
			string name = call.Get<string>("name");
			call.Put("replace", "club_list", call.Server.Users.All().Where(u => u.own_club != null
				&& (id == 0 || u.own_club.club_id == id) && (string.IsNullOrEmpty(name) || u.own_club.name.Contains(name)))
				.Select(u => Club(call, u)).ToList());
		}

		[Route("club/clublist")]
		static void Clublist(Call call)
		{
			List<long> ids = call.Get<List<long>>("club_id") ?? new List<long>();
			call.Put("replace", "club_list", ClubsOf(call, ids));
		}

		[Route("club/edit")]
		static void Edit(Call call)
		{
			NwoClub club = call.User.own_club ?? throw new Refused(1);
			club.mark_id = call.Get<uint>("mark_id");
			club.introduction = call.Get<string>("introduction") ?? "";
			club.policy_type = call.Get<uint>("policy");
			club.approval_type = call.Get<uint>("auth");
			call.Put("update", "club", Club(call, call.User));
		}

		[Route("club/info")]
		static void Info(Call call)
		{
			long id = call.User.club_id;
			call.Put("replace", "club", ClubOf(call, id));
			call.Put("replace", "club_master", call.User.own_club != null);
			call.Put("replace", "club_member_list", MemberList(call, id, u => id != 0 && u.club_id == id));
			call.Put("replace", "restricting_to_registe_club", false);
			call.Put("update", "club_point", 0);
		}

		[Route("club/memberlist")]
		static void Memberlist(Call call)
		{
			long id = call.User.club_id;
			call.Put("replace", "club_member_list", MemberList(call, id, u => id != 0 && u.club_id == id));
		}

		[Route("club/approvelist")]
		static void Approvelist(Call call)
		{
			long id = call.User.own_club?.club_id ?? 0;
			call.Put("replace", "club_approve_list", MemberList(call, id, u => id != 0 && u.club_applying == id));
			call.Put("replace", "club_member_list", MemberList(call, id, u => id != 0 && u.club_id == id));
		}

		[Route("club/applying")]
		static void Applying(Call call)
		{
			call.Put("replace", "club_applying", ClubOf(call, call.User.club_applying));
		}

		[Route("club/cancelrequest")]
		static void Cancelrequest(Call call)
		{
			call.User.club_applying = 0;
			call.Put("replace", "club_applying", null);
		}

		[Route("club/notificationlist")]
		static void Notificationlist(Call call)
		{
			call.Put("replace", "club_notification_list", call.User.club_notifications);
		}

		[Route("club/donenotificationlist")]
		static void Donenotificationlist(Call call)
		{
			List<long> ids = call.Get<List<long>>("notification_id_list") ?? new List<long>();
			call.User.club_notifications.RemoveAll(n => ids.Contains(n.id));
		}

		// A request to a club that asks its master waits for club/approveresult; else it joins at once.
		[Route("club/approverequest")]
		static void Approverequest(Call call)
		{
			User user = call.User;
			long id = call.Get<long>("club_id");
			User master = MasterOf(call, id) ?? throw new Refused(1);
			if (user.own_club != null) throw new Refused((int)ApiClubRegister.RESULT_CODE.ERROR_ALREADY_IN_CLUB_MYSELF);
			if (master.own_club.approval_type == ByApproval)
			{
				user.club_applying = id;
			}
			else
			{
				Join(user, id);
			}
			call.Put("replace", "approve_result_code", 0);
			call.Put("replace", "club_applying", user.club_applying == 0 ? null : Club(call, master));
		}

		[Route("club/approveresult")]
		static void Approveresult(Call call)
		{
			long id = call.User.own_club?.club_id ?? throw new Refused(1);
			User target = call.Server.Users.FindByProfileId(call.Get<long>("target_user_profile_id"));
			if (target == null || target.club_applying != id) throw new Refused(1);
			target.club_applying = 0;
			if (call.Get<bool>("is_approved"))
			{
				target.club_id = id;
				target.club_approve_time = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				Notify(target, id, Approved);
			}
			else
			{
				Notify(target, id, Denied);
			}
			call.Server.Users.Save(target);
			Approvelist(call);
		}

		[Route("club/leave")]
		static void Leave(Call call)
		{
			if (call.User.club_id == 0 || call.User.own_club != null) throw new Refused(1);
			call.User.club_id = 0;
			call.Put("replace", "club", null);
			call.Put("replace", "club_master", false);
		}

		[Route("club/breakup")]
		static void Breakup(Call call)
		{
			long id = call.User.own_club?.club_id ?? throw new Refused(1);
			foreach (User member in Members(call, id))
			{
				member.club_id = 0;
				call.Server.Users.Save(member);
			}
			foreach (User asking in call.Server.Users.All().Where(u => u.club_applying == id).ToList())
			{
				asking.club_applying = 0;
				call.Server.Users.Save(asking);
			}
			call.User.own_club = null;
			call.Put("replace", "club", null);
			call.Put("replace", "club_master", false);
		}

		[Route("club/expulsion")]
		static void Expulsion(Call call)
		{
			long id = call.User.own_club?.club_id ?? throw new Refused(1);
			User target = call.Server.Users.FindByProfileId(call.Get<long>("target_user_profile_id"));
			if (target == null || target.club_id != id || target == call.User) throw new Refused(1);
			target.club_id = 0;
			call.Server.Users.Save(target);
			call.Put("replace", "club_member_list", MemberList(call, id, u => u.club_id == id));
		}

		// The clubs that have invited the user.
		[Route("club/inviterlist")]
		static void Inviterlist(Call call)
		{
			call.Put("replace", "club_inviter_list", ClubsOf(call, call.User.club_invitations));
		}

		// The players the user's club has invited.
		[Route("club/invitedlist")]
		static void Invitedlist(Call call)
		{
			call.Put("replace", "invied_user_profile_id_list", InvitedBy(call, call.User.own_club?.club_id ?? 0));
		}

		static List<long> InvitedBy(Call call, long clubId)
		{
			return call.Server.Users.All().Where(u => clubId != 0 && u.club_invitations.Contains(clubId)).Select(u => u.user_profile_id).ToList();
		}

		// The club's invitation leaves the user, with the notification that told of it.
		static void Uninvite(User user, long clubId)
		{
			user.club_invitations.Remove(clubId);
			user.club_notifications.RemoveAll(n => n.club_id == clubId && n.notification_type == Invited);
		}

		// The master invites a player who is not in the club and not invited yet.
		[Route("club/invitation")]
		static void Invitation(Call call)
		{
			long id = call.User.own_club?.club_id ?? throw new Refused(1);
			User target = call.Server.Users.FindByProfileId(call.Get<long>("target_user_profile_id"));
			if (target == null || target.club_id == id || target.club_invitations.Contains(id)) throw new Refused(1);
			target.club_invitations.Add(id);
			Notify(target, id, Invited);
			call.Server.Users.Save(target);
			call.Put("replace", "invite_result_code", 0);
			call.Put("replace", "invied_user_profile_id_list", InvitedBy(call, id));
		}

		[Route("club/cancelinvite")]
		static void Cancelinvite(Call call)
		{
			long id = call.User.own_club?.club_id ?? throw new Refused(1);
			User target = call.Server.Users.FindByProfileId(call.Get<long>("target_user_profile_id"));
			if (target == null || !target.club_invitations.Contains(id)) throw new Refused(1);
			Uninvite(target, id);
			call.Server.Users.Save(target);
			call.Put("replace", "invied_user_profile_id_list", InvitedBy(call, id));
		}

		// The invited user joins the club that invited it, leaving the club it was in; a master stays
		// with its own.
		[Route("club/allowinvite")]
		static void Allowinvite(Call call)
		{
			User user = call.User;
			long id = call.Get<long>("club_id");
			User master = user.club_invitations.Contains(id) ? MasterOf(call, id) : null;
			if (master == null) throw new Refused(1);
			if (user.own_club != null) throw new Refused((int)ApiClubRegister.RESULT_CODE.ERROR_ALREADY_IN_CLUB_MYSELF);
			Uninvite(user, id);
			Join(user, id);
			call.Put("replace", "club", Club(call, master));
			call.Put("replace", "club_master", false);
		}

		// The invitations of the clubs named are turned down; the ones left are answered.
		[Route("club/refuseinvite")]
		static void Refuseinvite(Call call)
		{
			User user = call.User;
			List<long> ids = call.Get<List<long>>("club_id") ?? new List<long>();
			if (ids.Count == 0 || ids.Any(id => !user.club_invitations.Contains(id))) throw new Refused(1);
			foreach (long id in ids) Uninvite(user, id);
			call.Put("replace", "club_invited_list", ClubsOf(call, user.club_invitations));
		}

		// The master hands the club to one of its members, who is told so; the old master stays a member.
		[Route("club/transfermaster")]
		static void Transfermaster(Call call)
		{
			User user = call.User;
			long id = user.own_club?.club_id ?? throw new Refused(1);
			User target = call.Server.Users.FindByProfileId(call.Get<long>("target_user_profile_id"));
			if (target == null || target.club_id != id || target == user) throw new Refused(1);
			target.own_club = user.own_club;
			user.own_club = null;
			Notify(target, id, MadeMaster);
			call.Server.Users.Save(target);
			call.Put("replace", "club", Club(call, target));
			call.Put("replace", "club_master", false);
			call.Put("replace", "club_member_list", MemberList(call, id, u => u.club_id == id));
		}
	}
}
