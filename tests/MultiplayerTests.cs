/*
 * Tests drive a PhotonManager guest against a second PhotonClient that hosts a room with
 * CoopRoomPlugin, and they pump both through EngineLoop until a condition holds. The host sends
 * lobby commands as event 122 with numbered parameters. It records each event 123 it receives with
 * its sender, so tests can check what the plug-in forwarded. The guest's callbacks fill shared
 * lists of errors, joins and leaves, which the assertions read after each run. Dispose drops the
 * host client before the base cleanup.
 */
using System.Collections.Generic;
using Tiger.Common;
using Tiger.Photon;
using UnityEngine;
using Xunit;

public class MultiplayerTests : GameTest
{
	const string Address = "127.0.0.1:5055";

	// The other player of the room, connected straight to the Photon server stand-in.
	class OtherPlayer
	{
		public readonly PhotonClient Client;
		public readonly List<string> Callbacks = new List<string>();
		/// <summary>
		/// Each received event 123 is stored as a pair of sender actor number and content; element
		/// 0 of the content is the command number that Last matches on.
		/// </summary>
		public readonly List<KeyValuePair<int, Dictionary<byte, object>>> Lobby = new List<KeyValuePair<int, Dictionary<byte, object>>>();

		public OtherPlayer()
		{
			Client = new PhotonClient((name, value) => Callbacks.Add(name), (code, content, sender) =>
			{
				if (code == 123) Lobby.Add(new KeyValuePair<int, Dictionary<byte, object>>(sender, (Dictionary<byte, object>)content));
			});
		}

		public bool Run(System.Func<bool> condition)
		{
			// The client is serviced on every tick before the condition is checked, so callbacks
			// and events only arrive inside Run; it returns false once the limit of 300 is
			// reached.
			return EngineLoop.RunUntil(() => { Client.Service(); return condition(); }, 300);
		}

		public Dictionary<byte, object> Last(int command)
		{
			// With no match, FindLast returns a default pair whose Value is null, so callers treat
			// null as "not received yet".
			return Lobby.FindLast(e => (int)e.Value[0] == command).Value;
		}

		public void Command(params object[] values)
		{
			var data = new Dictionary<byte, object>();
			// Keys are positions, so Command(500, 2) sends {0: 500, 1: 2}, with the command number
			// first.
			for (int i = 0; i < values.Length; i++) data.Add((byte)i, values[i]);
			Client.RaiseEvent(122, data);
		}

		// Creates the room through the room plug-in and takes the first seat.
		public void Host(string room)
		{
			var auth = new AuthenticationValues { AuthType = CustomAuthenticationType.Custom };
			auth.AddAuthParameter("auth_key", "host-key");
			Client.Connect(Address, auth);
			Assert.True(Run(() => Callbacks.Contains("OnConnectedToMaster")));
			Client.CreateRoom(room, new RoomOptions { MaxPlayers = 10, Plugins = new[] { "CoopRoomPlugin" } });
			Assert.True(Run(() => Callbacks.Contains("OnCreatedRoom")));
			// Each command waits for its answer (1030, then 1010) before the next one is sent.
			Command(100, "host-key", room, 11L, 22L, Address);
			Assert.True(Run(() => Last(1030) != null));
			Command(200, "host-key", room, 1, 2, 11L);
			Assert.True(Run(() => Last(1010) != null));
		}
	}

	readonly OtherPlayer host = new OtherPlayer();
	readonly List<int> errors = new List<int>();
	readonly List<int> joined = new List<int>();
	readonly List<int> left = new List<int>();
	int roomJoins;

	PhotonManager Guest()
	{
		new GameObject("Data").AddComponent<Data>().network_data.auth_key = "guest-key";
		var manager = new GameObject("PhotonManager").AddComponent<PhotonManager>();
		// Callbacks are registered only after Initialized turns true, waiting at most 10.
		Assert.True(EngineLoop.RunUntil(() => manager.Initialized, 10));
		manager.SetErrorCallback(errors.Add);
		manager.SetRoomJoinSuccess(() => roomJoins++);
		manager.SetJoinPlayerCallBack((index, player) => joined.Add(index));
		manager.SetLeavePlayerCallBack((index, player) => left.Add(index));
		return manager;
	}

	public override void Dispose()
	{
		host.Client.Drop();
		base.Dispose();
	}

	// A guest joins through the lobby: connect, join, the plug-in's join and user checks, the
	// players of the room on both sides, and a ready that reaches the other player.
	[Fact]
	public void GuestJoinsARoomAndItsReadyReachesTheHost()
	{
		host.Host("room-a");
		var guest = Guest();

		guest.JoinRoom(Address, "room-a", 1, 22, 3, 4, 0);
		// The host loop runs until the guest's join callback has fired once and both players, host
		// and guest, are reported.
		Assert.True(host.Run(() => roomJoins == 1 && joined.Count == 2));

		Assert.True(PhotonNetwork.inRoom);
		Assert.Equal(2, LobbyData.Instance.MyActorIndex);
		Assert.Equal(22L, LobbyData.Instance.GetRoomData().stage_id);
		Assert.Equal(new[] { 1, 2, 0, 0, 0 }, LobbyData.Instance.DeckIndex);
		Assert.True(LobbyData.Instance.PlayerDataList()[1].IsHost);
		Assert.False(guest.IsHostConnect);
		// The key is the sender's actor number; 2 is the guest, matching MyActorIndex above.
		Assert.Equal(2, host.Lobby.FindLast(e => (int)e.Value[0] == 1020).Key);
		Assert.Equal(1, (int)host.Last(1020)[1]);

		guest.SetReady(true, true);
		Assert.True(host.Run(() => host.Last(1050) != null && LobbyData.Instance.PlayerDataList()[2].MatchReady));
		Assert.Equal(2, host.Lobby.FindLast(e => (int)e.Value[0] == 1050).Key);
		Assert.True((bool)host.Last(1050)[1]);
		Assert.Empty(errors);
	}

	// Every way out of a room the lobby did not ask for ends in the error callback with the
	// plug-in's reason, and the lobby leaves the room and disconnects.
	[Theory]
	[InlineData("no such room", 0)]
	[InlineData("kicked", 5016)]
	[InlineData("host left", 5013)]
	public void LobbyFailuresEndInTheErrorCallbackAndDisconnect(string how, int reason)
	{
		host.Host("room-b");
		var guest = Guest();

		// room-x was never created by the host.
		guest.JoinRoom(Address, how == "no such room" ? "room-x" : "room-b", 1, 22, 3, 4, 0);
		if (how == "kicked" || how == "host left")
		{
			Assert.True(host.Run(() => joined.Count == 2));
			if (how == "kicked") host.Command(500, 2);
			else host.Client.LeaveRoom();
		}

		Assert.True(host.Run(() => errors.Count > 0 && PhotonNetwork.connectionState == ConnectionState.Disconnected));
		// The extra frames let any further error arrive, which would make the single-entry check
		// below fail.
		EngineLoop.RunFrames(5);
		Assert.Equal(new[] { reason }, errors);
		Assert.False(PhotonNetwork.inRoom);
		// The departing host is reported at index 0.
		if (how == "host left") Assert.Equal(new[] { 0 }, left);
	}

	[Fact]
	public void ExitAfterAnOfflineBattleLeavesOfflineMode()
	{
		var me = Guest();
		Assert.True(me.OfflineMode);
		me.BattleStart();
		Assert.True(PhotonNetwork.offlineMode);
		// A nonzero index is set so that the reset to 0 by ExitRoom can be observed.
		LobbyData.Instance.MyActorIndex = 3;

		me.ExitRoom();
		Assert.True(EngineLoop.RunUntil(() => LobbyData.Instance.MyActorIndex == 0, 30));
		Assert.False(PhotonNetwork.offlineMode);
		Assert.Empty(errors);
	}
}
