using System;
using System.Collections;
using System.IO;
using Caltenex.WebNetwork;
using Tiger.Common;
using Tiger.OutGame;
using UnityEngine;
using Xunit;

// The out-game jobs against the game-server stand-in, started in-process on a free port.
public class OutGameJobTests : GameTest
{
	readonly GameServer.Server server;
	readonly ApiControl api;

	public OutGameJobTests()
	{
		server = new GameServer.Server(GameServer.Server.FreePort(), Path.Combine(DataPath, "server"));
		server.Start();
		// The game's own start: the global services and the header scene.
		EngineLoop.Boot(typeof(GameControl).Assembly);
		EngineLoop.RunFrames(5);
		api = GameObject.Find("GlobalObject").GetComponent<ApiControl>();
		NetworkData.base_url = server.Url;
		Data.Instance.network_data.url = server.Url;
	}

	public override void Dispose()
	{
		server.Dispose();
		base.Dispose();
	}

	// Runs a request coroutine to its end.
	void Run(IEnumerator request)
	{
		bool done = false;
		api.StartCoroutine(Then(request, () => done = true));
		Assert.True(EngineLoop.RunUntil(() => done, 2000));
	}

	static IEnumerator Then(IEnumerator request, Action done)
	{
		yield return request;
		done();
	}

	// A new user registered and logged in as the title does it; returns the server's record.
	GameServer.User Login()
	{
		Run(ApiControl.UserCreate("tester"));
		Run(ApiControl.Prelogin());
		return server.Users.Find(Data.Instance.local_save.uuid);
	}

	// A draw the user cannot pay for is refused: nothing is spent or given, and the error reaches
	// the shared error handler (HeaderControl's dialog) and not the draw's completion.
	[Fact]
	public void ADrawWithTooLittleToPayIsRefused()
	{
		GameServer.User user = Login();
		int cards = user.cards.Count;
		user.cash_point.free_cash_point = 49;
		server.Users.Save(user);
		ApiCore failed = null;
		bool drawn = false;
		api.onError.AddListener(res => failed = res);
		var button = new NwoGashabutton { button_id = 1, cost_group = 2, cost_num = 50, button_num = 1 };

		Run(ApiControl.GashaPurchase(new Gasha.Button(null, button), res => drawn = true));

		Assert.False(drawn);
		Assert.Equal(GameServer.User.Short, failed.Result);
		Assert.Equal(49, server.Users.Find(user.uuid).cash_point.free_cash_point);
		Assert.Equal(cards, server.Users.Find(user.uuid).cards.Count);
	}
}
