// Stands in for the server-side room plug-in "CoopRoomPlugin": the lobby commands on event 122
// (answered on 123, senderId = the actor the data is about) and the lockstep relay of battle
// commands on 124 (frames on 125). Player profiles live on the game server, which answers through
// PlayerLookup; without it the profile fields go out blank. A room ends a little after its battle,
// letting its players go.
using System.Collections.Generic;

internal class CoopRoomPlugin
{
	const byte LobbyIn = 122, LobbyOut = 123, RpcIn = 124, RpcOut = 125;
	const int DeckMax = 5;
	// LobbyPlayer.PlayerState values
	const int StateLobby = 2, StateReadyBattle = 3, StateBattleNormal = 4, StateBattleAuto = 5;
	// Seconds from the battle's end to the room's: the players' end of battle show is over by then.
	const float EndDelay = 3f;

	class Seat
	{
		public int DeckId, TeamId, State = StateLobby;
		public bool Ready, Auto;
		public object[] Profile;
		public readonly HashSet<int> Signals = new HashSet<int>();
	}

	// The game server's account of a player, by the auth key, deck and team of its user check: name,
	// level, icon, tank JSON, six card JSONs ("null" for an empty seat), leader costume JSON, profile
	// id, club. Set by the game server the room was made on; null leaves the player blank.
	public static System.Func<string, int, int, object[]> PlayerLookup;

	readonly PhotonRoom room;
	readonly int[] deck = new int[DeckMax];
	readonly Dictionary<int, Seat> seats = new Dictionary<int, Seat>();
	int hostActor;
	long eventId, stageId;
	string comment = "";
	int recruit;
	bool limit, fast, battle;

	// relay
	long serial, turn = 1;
	float endAt = float.MaxValue;
	readonly List<object> buffered = new List<object>();

	internal CoopRoomPlugin(PhotonRoom room)
	{
		this.room = room;
	}

	// True when the event was for the plug-in.
	internal bool OnRaiseEvent(int actor, byte code, object content)
	{
		var data = content as Dictionary<byte, object>;
		if (code == LobbyIn && data != null)
		{
			Lobby(actor, data);
			return true;
		}
		if (code == RpcIn && data != null)
		{
			Relay(actor, (int)data[0], data.ContainsKey(2) ? (object[])data[2] : new object[0]);
			return true;
		}
		return false;
	}

	void Lobby(int actor, Dictionary<byte, object> data)
	{
		switch ((int)data[0])
		{
			case 100:
				hostActor = actor;
				eventId = System.Convert.ToInt64(data[3]);
				stageId = System.Convert.ToInt64(data[4]);
				Send(actor, actor, new Dictionary<byte, object> { { 0, 1030 }, { 1, room.Name } });
				break;
			case 300:
				if (hostActor == 0)
				{
					Kick(actor, 5012);
					break;
				}
				Send(actor, actor, new Dictionary<byte, object> { { 0, 1040 }, { 2, eventId }, { 3, stageId } });
				break;
			case 200:
				UserCheck(actor, (int)data[3], (int)data[4], data[1] as string);
				break;
			case 400:
				Seat seat;
				if (!seats.TryGetValue(actor, out seat) || battle)
				{
					break;
				}
				seat.Ready = (bool)data[1];
				seat.Auto = (bool)data[2];
				seat.State = seat.Ready ? StateReadyBattle : StateLobby;
				SendAll(actor, new Dictionary<byte, object> { { 0, 1050 }, { 1, seat.Ready }, { 2, seat.State }, { 3, seat.Auto } });
				StartIfReady();
				break;
			case 500:
				int target = (int)data[1];
				if (actor == hostActor && target != actor && seats.ContainsKey(target))
				{
					Kick(target, 5016);
				}
				break;
			case 600:
				int ok = actor == hostActor ? 1 : 0;
				if (ok == 1)
				{
					comment = (string)data[3];
					recruit = (int)data[4];
					limit = (bool)data[5];
				}
				SendAll(actor, new Dictionary<byte, object> { { 0, 1070 }, { 1, ok }, { 2, comment }, { 3, recruit }, { 4, limit } });
				break;
			case 700:
				int done = actor == hostActor ? 1 : 0;
				if (done == 1)
				{
					fast = (bool)data[3];
				}
				SendAll(actor, new Dictionary<byte, object> { { 0, 1080 }, { 1, done }, { 2, fast } });
				break;
		}
	}

	void UserCheck(int actor, int deckId, int teamId, string auth)
	{
		if (!seats.ContainsKey(actor))
		{
			int slot = System.Array.IndexOf(deck, 0);
			if (slot < 0 || battle)
			{
				Kick(actor, 20);
				return;
			}
			deck[slot] = actor;
			seats.Add(actor, new Seat());
		}
		seats[actor].DeckId = deckId;
		seats[actor].TeamId = teamId;
		seats[actor].Profile = PlayerLookup == null ? null : PlayerLookup(auth, deckId, teamId);
		foreach (int other in seats.Keys)
		{
			if (other != actor)
			{
				Send(actor, other, PlayerData(other, 1020));
				Send(other, actor, PlayerData(actor, 1020));
			}
		}
		Send(actor, actor, PlayerData(actor, 1010));
	}

	Dictionary<byte, object> PlayerData(int actor, int command)
	{
		Seat seat = seats[actor];
		var cards = new string[6];
		for (int i = 0; i < cards.Length; i++)
		{
			cards[i] = "null";
		}
		var data = new Dictionary<byte, object> {
			{ 0, command }, { 1, System.Array.IndexOf(deck, actor) }, { 2, "" }, { 3, 0 }, { 4, 0 },
			{ 5, "{}" }, { 6, cards }, { 7, "{}" }, { 8, seat.State }, { 9, actor == hostActor },
			{ 10, 0L }, { 11, 0L }, { 12, deck }, { 13, seat.Ready } };
		if (seat.Profile != null)
		{
			for (int i = 0; i < 6; i++)
			{
				data[(byte)(i + 2)] = seat.Profile[i];
			}
			data[10] = seat.Profile[6];
			data[11] = seat.Profile[7];
		}
		if (command == 1010)
		{
			data.Add(14, fast);
		}
		return data;
	}

	void StartIfReady()
	{
		foreach (Seat seat in seats.Values)
		{
			if (!seat.Ready)
			{
				return;
			}
		}
		battle = true;
		var states = new int[DeckMax];
		for (int i = 0; i < DeckMax; i++)
		{
			Seat seat;
			if (seats.TryGetValue(deck[i], out seat))
			{
				seat.State = seat.Auto ? StateBattleAuto : StateBattleNormal;
				states[i] = seat.State;
			}
		}
		long seed = new System.Random().Next();
		SendAll(0, new Dictionary<byte, object> { { 0, 2100 }, { 1, seed }, { 2, deck }, { 3, states } });
	}

	void Kick(int actor, int reason)
	{
		PhotonClient client = room.Find(actor);
		if (client == null)
		{
			return;
		}
		Send(actor, actor, new Dictionary<byte, object> { { 0, 3020 }, { 1, reason }, { 2, "" } });
		room.Drop(client);
	}

	internal void OnLeave(int actor)
	{
		if (seats.Remove(actor))
		{
			deck[System.Array.IndexOf(deck, actor)] = 0;
			SendAll(0, new Dictionary<byte, object> { { 0, 3010 }, { 1, actor }, { 2, deck } });
		}
		if (actor == hostActor)
		{
			hostActor = 0;
			foreach (PhotonClient other in room.Actors.ToArray())
			{
				Kick(other.ActorId, 5013);
			}
		}
	}

	// On the server's clock: once its battle is over, the room ends and drops its players.
	internal void Tick()
	{
		if (UnityEngine.Time.unscaledTime < endAt)
		{
			return;
		}
		endAt = float.MaxValue;
		seats.Clear();
		hostActor = 0;
		foreach (PhotonClient client in room.Actors.ToArray())
		{
			room.Drop(client);
		}
	}

	// Battle commands: the turn signals wait for every seated player, the rest are either sent at
	// once or held for the next turn end.
	void Relay(int actor, int code, object[] args)
	{
		Seat seat;
		if (!seats.TryGetValue(actor, out seat))
		{
			return;
		}
		switch (code)
		{
			case 1016:
				if (All(actor, code))
				{
					Release(new object[] { new object[] { 8, -1, new object[] { turn } } });
				}
				break;
			case 1002:
			case 1001:
			case 1003:
				if ((long)args[0] == turn && All(actor, code))
				{
					var frame = new List<object> { new object[] { code == 1002 ? 4 : code == 1001 ? 3 : 5, -1, new object[] { turn } } };
					if (code == 1001)
					{
						frame.AddRange(buffered);
						buffered.Clear();
					}
					Release(frame.ToArray());
					if (code == 1001)
					{
						turn++;
					}
					if (code == 1003)
					{
						endAt = UnityEngine.Time.unscaledTime + EndDelay;
					}
				}
				break;
			case 1010:
				seat.State = (bool)args[0] ? StateBattleAuto : StateBattleNormal;
				Release(new object[] { new object[] { code, actor, new object[] { seat.State } } });
				break;
			case 1004:
			case 1008:
			case 1009:
			case 1011:
			case 1012:
			case 1015:
				Release(new object[] { new object[] { code, actor, args } });
				break;
			default:
				buffered.Add(new object[] { code, actor, args });
				break;
		}
	}

	bool All(int actor, int signal)
	{
		seats[actor].Signals.Add(signal);
		foreach (Seat seat in seats.Values)
		{
			if (!seat.Signals.Contains(signal))
			{
				return false;
			}
		}
		foreach (Seat seat in seats.Values)
		{
			seat.Signals.Remove(signal);
		}
		return true;
	}

	void Release(object[] commands)
	{
		serial++;
		var frame = new object[] { serial, turn, commands };
		foreach (PhotonClient client in room.Actors)
		{
			room.SendEvent(client, RpcOut, frame, 0);
		}
	}

	void Send(int target, int about, Dictionary<byte, object> data)
	{
		PhotonClient client = room.Find(target);
		if (client != null)
		{
			room.SendEvent(client, LobbyOut, data, about);
		}
	}

	void SendAll(int about, Dictionary<byte, object> data)
	{
		foreach (PhotonClient client in room.Actors)
		{
			room.SendEvent(client, LobbyOut, data, about);
		}
	}
}
