// Stand-in for the game's server: plain HTTP on 127.0.0.1 that answers the game's API by POST (Api.cs)
// and serves the files of its data folder (the master-data archive, the asset bundles) by GET.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
	public class Server : IDisposable
	{
		readonly HttpListener _listener = new HttpListener();
		readonly string _dataFolder;

		public int Port { get; }

		public readonly Users Users;

		// The version of the master data and bundles served (the folder under the data folder they are in).
		public string ResVersion { get; private set; }

		// The Photon master server the rooms are made on (rpc/multiinfo, rpc/randommatch answer it).
		public string PhotonAddress = Environment.GetEnvironmentVariable("PHOTON_SERVER_ADDRESS") ?? "localhost:5055";

		// The chat service login answers (chat_info.evdevan_url): the setting, else a chat path of this
		// server's own address, which the in-process chat stand-in takes as the service's name. An
		// empty one leaves the game's chat off.
		public string ChatUrl;

		// The chat application login answers (chat_info.application_code/application_key).
		public string ChatApplication = Environment.GetEnvironmentVariable("CHAT_APPLICATION") ?? "game";

		public string Url
		{
			get { return "http://127.0.0.1:" + Port + "/"; }
		}

		public Server(int port, string dataFolder)
		{
			Port = port;
			_dataFolder = Path.GetFullPath(dataFolder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
			_listener.Prefixes.Add(Url);
			ChatUrl = Environment.GetEnvironmentVariable("CHAT_SERVER_URL") ?? Url + "chat";
			Users = new Users(_dataFolder);
		}

		/// <summary>
		/// A port nothing listens on now.
		/// </summary>
		public static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public void Start()
		{
			ResVersion = MasterData.Build(_dataFolder);
			_listener.Start();
			new Thread(Listen) { IsBackground = true }.Start();
		}

		void Listen()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ =>
				{
					// An answer still being written when the server stops (or its data folder goes) is lost,
					// as a stopped server's would be.
					try
					{
						// One request a connection: a request sent on a kept-alive connection was seen to end
						// with no answer at all (the response ended prematurely).
						context.Response.KeepAlive = false;
						Answer(context);
					}
					catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException) { }
				});
			}
		}

		void Answer(HttpListenerContext context)
		{
			if (context.Request.HttpMethod == "POST")
			{
				Api.Answer(this, context);
				return;
			}
			using (HttpListenerResponse response = context.Response)
			{
				if (context.Request.HttpMethod != "GET")
				{
					response.StatusCode = 405;
					return;
				}
				string path = Path.GetFullPath(Path.Combine(_dataFolder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/'))));
				if (!path.StartsWith(_dataFolder, StringComparison.Ordinal) || !File.Exists(path))
				{
					response.StatusCode = 404;
					return;
				}
				byte[] data = File.ReadAllBytes(path);
				response.ContentType = "application/octet-stream";
				response.ContentLength64 = data.Length;
				response.OutputStream.Write(data, 0, data.Length);
			}
		}

		public void Dispose()
		{
			_listener.Close();
		}

		// dotnet run --project stubs/GameServer -- --port N --data DIR [--photon ADDRESS] [--chat URL]
		// (or GAME_SERVER_PORT, GAME_SERVER_DATA, PHOTON_SERVER_ADDRESS, CHAT_SERVER_URL)
		static int Main(string[] args)
		{
			string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8080";
			string data = Environment.GetEnvironmentVariable("GAME_SERVER_DATA") ?? "server-data";
			string photon = null, chat = null;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--port": port = args[i + 1]; break;
					case "--data": data = args[i + 1]; break;
					case "--photon": photon = args[i + 1]; break;
					case "--chat": chat = args[i + 1]; break;
					default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
				}
			}
			Directory.CreateDirectory(data);
			using (var server = new Server(int.Parse(port), data))
			{
				server.PhotonAddress = photon ?? server.PhotonAddress;
				server.ChatUrl = chat ?? server.ChatUrl;
				server.Start();
				Console.WriteLine("serving " + Path.GetFullPath(data) + " on " + server.Url);
				var stop = new ManualResetEventSlim();
				Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
				stop.Wait();
			}
			return 0;
		}
	}
}
