/*
 * Runs the title's login steps against the in-process server and checks that the client's state
 * matches the server's record of the same user. One test also covers a stamina recovery the server
 * refuses. Each test boots the game with its scenes held and runs two frames, then drives the
 * coroutines to their end with Run.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using AssetBundles;
using Caltenex.WebNetwork;
using DBaccessor;
using Tiger.Common;
using Tiger.OutGame;
using UnityEngine;
using Xunit;

// The start's requests through ApiControl, against the game-server stand-in started in-process.
public class ServerTests : ServerGameTest
{
	public ServerTests()
	{
		Boot();
		EngineLoop.RunFrames(2);
	}

	/// <summary>
	/// Wraps the group load in an IEnumerator, which is the form Run needs to drive it on
	/// ApiControl.
	/// </summary>
	static IEnumerator Group(MESSAGEGROUP.Defs group)
	{
		yield return Message.MessageManager.Instance.LoadGroup(group);
	}

	[Fact]
	public void LoginSequenceFillsThePlayerFromTheServersState()
	{
		Assert.True(Run(LogIn()));
		Assert.True(Run(ApiControl.HomeInformation(true)));
		Assert.True(Run(Group(MESSAGEGROUP.Defs.CharacterName)));

		// The server's record is looked up by the uuid the client saved, so both sides describe
		// the same user.
		var user = server.Users.Find(Data.Instance.local_save.uuid);
		Assert.Equal(user.token_key, Data.Instance.local_save.token_key);
		Assert.True(DB.Instance.IsDownloaded());
		Assert.True(DB.Instance.CardInfo.HasUIDRecord(user.cards[0].card_id));
		// Every table the server serves attached.
		foreach (string file in Directory.GetFiles(GameServer.MasterData.Folder, "*.txt"))
		{
			// The table name is the file name up to its first dot: "A.b.txt" gives "A". It must be
			// a public field of DB, or the next line throws.
			string table = Path.GetFileNameWithoutExtension(file).Split('.')[0];
			object accessor = typeof(DB).GetField(table).GetValue(DB.Instance);
			Assert.True((bool)accessor.GetType().GetMethod("IsAttach").Invoke(accessor, null), table);
		}
		var player = PlayerStatus.current;
		Assert.True(player.isLogined);
		Assert.Equal("Tester", player.playerName.Value);
		Assert.Equal(user.level, player.playerLevel.Value);
		Assert.Equal(user.cards.Count, player.cardList.Count);
		Assert.Equal(user.tanks.Count, player.tankList.Count);
		Assert.Equal(user.cards[0].id, player.currentDeck.team[0].card[0].id);
		Assert.Equal(user.tanks[0].id, player.currentDeck.team[0].tank.id);
		Assert.Equal(user.cash_point.free_cash_point, player.freeCashPoint);
		Assert.NotEmpty(Data.Instance.player.homeBannerList);
		// The message files come in the bundle the server built.
		Assert.NotEmpty(Message.MessageManager.Instance.GetMessage(DB.Instance.CharacterInfo.get_name(user.characters[0].character_id)));
	}

	// A stamina recovery with no ticket left is refused: the error path gets its codes, and
	// neither the player nor the server's record changes.
	[Fact]
	public void RecoveryWithoutATicketIsRefused()
	{
		Assert.True(Run(LogIn()));
		// After this first recovery the count is 0, so the next recovery finds no ticket.
		Assert.True(Run(ApiControl.UserStaminaRecover(ApiUserRecoverstamina.ConsumeType.Ticket)));
		Assert.Equal(0, PlayerStatus.current.staminaRecoveryCount);
		ApiCore failed = null;
		bool completed = false;
		// The listener is added only after the first call, so it captures only the refused
		// response.
		ApiControl.current.onError.AddListener(res => failed = res);

		Assert.True(Run(ApiControl.UserStaminaRecover(ApiUserRecoverstamina.ConsumeType.Ticket, res => completed = true)));
		// On a refused request the completion callback is not invoked.
		Assert.False(completed);
		Assert.Equal(GameServer.User.Short, failed.Result);
		Assert.Equal(0, failed.ControlCode);
		var user = server.Users.Find(Data.Instance.local_save.uuid);
		Assert.Equal(0, user.Count(GameServer.User.Item, ITEMINFO.StaminaRecovery));
	}
}
