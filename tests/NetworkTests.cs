/*
 * Tests ApiControl's request coroutines against a local HTTP listener. A background thread answers
 * each request with the next queued reply, or an empty body when none is queued, and records the
 * path, the body and the X-Retrans-Key header. The test thread queues replies before starting a
 * coroutine, then drives the engine loop until a callback or onError listener fires. Both threads
 * share the reply queue and the records, which are written under a lock on the queue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Caltenex.WebNetwork;
using Tiger.Common;
using Tiger.OutGame;
using UnityEngine;
using Xunit;

// ApiControl's coroutines against a listener on 127.0.0.1 that answers each request with the
// next reply of a list and records what it was sent.
public class NetworkTests : GameTest
{
	/// <summary>
	/// Answers the requests on its own thread until Dispose closes it.
	/// </summary>
	readonly HttpListener listener = new HttpListener();
	readonly Queue<string> replies = new Queue<string>();
	/// <summary>
	/// One entry per request: the path, a space, then the request body.
	/// </summary>
	readonly List<string> paths = new List<string>();
	/// <summary>
	/// Holds null for a request sent without the header.
	/// </summary>
	readonly List<string> retransKeys = new List<string>();
	ApiControl api;

	public NetworkTests()
	{
		int port = GameServer.Server.FreePort();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		// Runs as a background thread, so a blocked GetContext does not keep the process alive.
		new Thread(Serve) { IsBackground = true }.Start();

		// The part of the start that the requests need, in ManagerStarter's order.
		var global = new GameObject("GlobalObject");
		global.AddComponent<DBaccessor.DB>();
		global.AddComponent<Data>();
		global.AddComponent<GameControl>();
		api = global.AddComponent<ApiControl>();
		EngineLoop.RunFrame();
		Data.Instance.network_data.url = "http://127.0.0.1:" + port;
		Data.Instance.local_save.uuid = "uuid-1";
		Data.Instance.local_save.token_key = "token";
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			// Closing the listener makes a waiting GetContext throw, and either exception ends the
			// loop.
			try { context = listener.GetContext(); } catch (HttpListenerException) { return; } catch (ObjectDisposedException) { return; }
			string reply;
			lock (replies)
			{
				paths.Add(context.Request.Url.AbsolutePath + " " + new StreamReader(context.Request.InputStream).ReadToEnd());
				retransKeys.Add(context.Request.Headers["X-Retrans-Key"]);
				// A request beyond the queued replies gets an empty body.
				reply = replies.Count > 0 ? replies.Dequeue() : "";
			}
			byte[] body = Encoding.UTF8.GetBytes(reply);
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}
	}

	public override void Dispose()
	{
		// Closing the listener stops the Serve thread through the exceptions caught around
		// GetContext.
		listener.Close();
		base.Dispose();
	}

	void Reply(string json)
	{
		lock (replies) replies.Enqueue(json);
	}

	[Fact]
	public void PreloginAppliesTheSessionKeyBeforeTheCallback()
	{
		Reply("{\"result\":0,\"response\":{\"replace\":{\"session_key\":\"session\"}}}");
		string seen = null;
		api.StartCoroutine(ApiControl.Prelogin(res => seen = Data.Instance.network_data.auth_key));

		// RunUntil returns false if the condition is still unmet when its limit of 2000 runs out.
		Assert.True(EngineLoop.RunUntil(() => seen != null, 2000));
		Assert.Equal("/user/prelogin {\"uuid\":\"uuid-1\",\"device_info\":\"" + SystemInfo.operatingSystem + "\"}", paths[0]);
		// RIPEMD-160 of "token:session".
		Assert.Equal(Utility.GetAuthKey("session", "token"), seen);
		// RIPEMD-160 gives 20 bytes, which are 40 characters when written as hex.
		Assert.Equal(40, seen.Length);
	}

	[Fact]
	public void AResultOutsideOkCodeGoesToOnErrorAndIsNotApplied()
	{
		Reply("{\"result\":9002,\"error_message\":\"maintenance\",\"response\":{\"replace\":{\"session_key\":\"session\"}}}");
		ApiCore failed = null;
		bool completed = false;
		api.onError.AddListener(res => failed = res);
		api.StartCoroutine(ApiControl.Prelogin(res => completed = true));

		Assert.True(EngineLoop.RunUntil(() => failed != null, 2000));
		Assert.Equal(9002, failed.Result);
		Assert.Equal("maintenance", failed.ErrorMessage);
		Assert.False(completed);
		Assert.Null(Data.Instance.network_data.auth_key);
	}

	[Fact]
	public void ABrokenReplyAsksForARetryThatResendsTheSameRequest()
	{
		Reply("not json");
		Reply("{\"result\":0,\"response\":{\"replace\":{\"session_key\":\"session\"}}}");
		bool completed = false;
		ApiCore failed = null;
		api.onError.AddListener(res => failed = res);
		api.StartCoroutine(ApiControl.Prelogin(res => completed = true));

		Assert.True(EngineLoop.RunUntil(() => failed != null, 2000));
		Assert.Equal(5, failed.ControlCode);
		// Shows that nothing completes on its own before the retry is asked for.
		EngineLoop.RunFrames(10);
		Assert.False(completed);
		// What the retry dialog's OK does.
		ApiControl.OnPostError(failed);

		Assert.True(EngineLoop.RunUntil(() => completed, 2000));
		// The retry gets the second reply, which succeeds. It carries the same retransmission key
		// as the first request.
		Assert.Equal(2, retransKeys.Count);
		Assert.Equal(retransKeys[0], retransKeys[1]);
	}
}
