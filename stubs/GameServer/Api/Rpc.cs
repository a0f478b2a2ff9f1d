// Stand-in for the game server's rpc/* actions: the multiplayer rooms the game lists, makes and joins
// before it meets the others on the Photon server, whose address is a setting.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Caltenex.WebNetwork;

namespace GameServer
{
	public static class RpcApi
	{

		sealed class Room
		{
			internal string name;
			internal uint event_id, stage_id;
			internal int deck_id, team_id;
			internal string host;
			internal readonly List<string> members = new List<string>();
			internal readonly HashSet<string> finished = new HashSet<string>();
			internal bool started;
		}

		// A server's rooms live as long as it does.
		static readonly ConditionalWeakTable<Server, Dictionary<string, Room>> rooms = new ConditionalWeakTable<Server, Dictionary<string, Room>>();

		static Dictionary<string, Room> Rooms(Call call) { return rooms.GetOrCreateValue(call.Server); }

		static NwoRoom Listed(Call call, Room room)
		{
			User host = call.Server.Users.Find(room.host);
			// The row shows the leader card of the deck and team the host made the room with.
			NwoCard leader = TeamOf(host, room.deck_id, room.team_id).team_card_list[0];
			return new NwoRoom { event_id = room.event_id, stage_id = room.stage_id, room_name = room.name, host_name = host.user_name ?? "",
				leader_card_uid = leader.card_id, leader_card_level = leader.level, leader_card_luck_level = leader.luck_level };
		}

		// The team of a user's deck and team (the first ones for an unknown id).
		internal static NwoFriendTeamData TeamOf(User user, int deckId, int teamId)
		{
			NwoDeck deck = user.decks.FirstOrDefault(d => d.deck_id == deckId) ?? user.decks.First();
			return ClubApi.TeamOf(user, deck.team_list.FirstOrDefault(t => t.team_id == teamId) ?? deck.team_list[0]);
		}

		// A player in a room as the room plug-in shows it to the others: the team of the deck and team
		// it checked in with.
		static object[] Player(Server server, string auth, int deckId, int teamId)
		{
			User user = server.Users.All().FirstOrDefault(u => u.session_key != null && Utility.GetAuthKey(u.session_key, u.token_key) == auth);
			if (user == null) return null;
			NwoFriendTeamData data = TeamOf(user, deckId, teamId);
			return new object[] { user.user_name ?? "", user.level, (int)(data.team_card_list[0]?.card_id ?? 0),
				UnityEngine.JsonUtility.ToJson(data.team_tank ?? new NwoTank()),
				data.team_card_list.Select(c => c == null ? "null" : UnityEngine.JsonUtility.ToJson(c)).ToArray(),
				"{}", user.user_profile_id, user.club_id };
		}

		// A member's deck and team (ids) are the ones its room battle plays, as stage/start keeps the deck.
		static void Answer(Call call, Room room, int deck, int team)
		{
			Server server = call.Server;
			call.User.playing_deck = deck;
			call.User.playing_team = team;
			CoopRoomPlugin.PlayerLookup = (auth, deckId, teamId) => Player(server, auth, deckId, teamId);
			if (!room.members.Contains(call.User.uuid)) room.members.Add(call.User.uuid);
			call.Put("respace", "address", server.PhotonAddress);
			call.Put("respace", "roomname", room.name);
		}

		// Without a name a room is made with a fresh one, the deck and team sent as their places in the
		// user's decks and that deck's teams; with a name the room of that name is joined with their ids.
		[Route("rpc/multiinfo")]
		static void Multiinfo(Call call)
		{
			string name = call.Get<string>("room_name");
			Dictionary<string, Room> all = Rooms(call);
			if (string.IsNullOrEmpty(name))
			{
				var random = new Random();
				do name = random.Next(100000, 1000000).ToString(); while (all.ContainsKey(name));
				NwoDeck deck = call.User.decks[call.Get<int>("deck_id")];
				var room = new Room { name = name, event_id = call.Get<uint>("event_id"), stage_id = call.Get<uint>("stage_id"),
					deck_id = deck.deck_id, team_id = deck.team_list[call.Get<int>("team_id")].team_id, host = call.User.uuid };
				all.Add(name, room);
				Answer(call, room, room.deck_id, room.team_id);
				return;
			}
			if (!all.TryGetValue(name, out Room found) || found.started) throw new Refused(1, 0, "no such room");
			Answer(call, found, call.Get<int>("deck_id"), call.Get<int>("team_id"));
		}

		// The stage of an open room of that name (0: none).
		internal static uint StageOf(Call call, string name)
		{
			return Rooms(call).TryGetValue(name, out Room room) && !room.started ? room.stage_id : 0;
		}

		[Route("rpc/randommatch")]
		static void Randommatch(Call call)
		{
			uint ev = call.Get<uint>("event_id"), stage = call.Get<uint>("stage_id");
			Room room = Rooms(call).Values.FirstOrDefault(r => !r.started && r.host != call.User.uuid && r.event_id == ev && r.stage_id == stage);
			if (room == null) throw new Refused(1, 0, "no room to match");
			Answer(call, room, call.Get<int>("deck_id"), call.Get<int>("team_id"));
		}

		// The open rooms (of that name, if one is given): all of them, by event, those whose host is in
		// the user's club, and those whose host the user follows.
		[Route("rpc/search")]
		static void Search(Call call)
		{
			string name = call.Get<string>("room_name");
			User user = call.User;
			var open = Rooms(call).Values.Where(r => !r.started && (string.IsNullOrEmpty(name) || r.name == name))
				.Select(r => (room: Listed(call, r), host: call.Server.Users.Find(r.host))).ToList();
			call.Put("respace", "room_list", open.Select(r => r.room).ToList());
			call.Put("respace", "event_room_list", open.GroupBy(r => r.room.event_id).ToDictionary(g => g.Key.ToString(),
				g => new NwoMultieventsearch { room_list = g.Select(r => r.room).ToList() }));
			call.Put("respace", "club_room_list", open.Where(r => user.club_id != 0 && r.host?.club_id == user.club_id).Select(r => r.room).ToList());
			call.Put("respace", "follow_room_list", open.Where(r => r.host != null && user.follows.Contains(r.host.user_profile_id)).Select(r => r.room).ToList());
		}

		// The multiplayer events held now (Data/EventMulti.txt), each with its stages (EventMultiInfo)
		// as the user has played them.
		[Route("rpc/stagelist")]
		static void Stagelist(Call call)
		{
			call.Put("replace", "multi_event_list", HomeApi.Running("EventMulti").Select(held => (held, info: MasterData.Row("EventMultiInfo", uint.Parse(held["uid"]))))
				.Where(e => e.info != null).Select(e => new NwoMultievent {
				multi_event_id = uint.Parse(e.held["uid"]), end_date = uint.Parse(e.held["end"]),
				stage_list = StageApi.Cells(e.info, "stage").Where(s => s != 0).Select(s => StageApi.State(call.User, s)).ToList() }).ToList());
		}

		static Room MemberRoom(Call call)
		{
			Rooms(call).TryGetValue(call.Get<string>("room_name") ?? "", out Room room);
			if (room == null || !room.members.Contains(call.User.uuid)) throw new Refused(1, 0, "not in the room");
			return room;
		}

		[Route("rpc/stagestart")]
		static void Stagestart(Call call)
		{
			Room room = MemberRoom(call);
			if (room.stage_id != call.Get<uint>("stage_id")) throw new Refused(1, 0, "another stage");
			StageApi.Pay(call, StageApi.Row("StageInfo", room.stage_id));
			room.started = true;
			StageApi.Begin(call, room.stage_id);
		}

		// Each player's finish settles the room's stage for that player as a solo finish does; the room
		// goes when all have finished. The others are the new acquaintances.
		[Route("rpc/stagefinish")]
		static void Stagefinish(Call call)
		{
			Room room = MemberRoom(call);
			StageApi.Finish(call);
			room.finished.Add(call.User.uuid);
			call.Put("insert", "member_list", room.members.Where(m => m != call.User.uuid).Select(m => call.Server.Users.Find(m))
				.Where(u => u != null).Select(ClubApi.FriendOf).ToList());
			if (room.members.All(room.finished.Contains)) Rooms(call).Remove(room.name);
		}
	}
}
