// Stand-in for the Jackpot messaging SDK (Jackpot.Messaging: MessagingService, SendMessageContext,
// Config, SessionKey, Talk, Channel, MessagingError, User, Stamp, Reaction) and the chat service
// behind it: an in-memory service holding an append-only list of talks per channel. Callbacks run
// at once, on the caller's thread.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jackpot.Messaging
{
	public static class Config
	{
		public static Jackpot.Version UseEvdevanVersion;
	}

	public sealed class SessionKey
	{
		public readonly string Value;

		public SessionKey(string value)
		{
			Value = value;
		}
	}

	public class Talk
	{
		public long Id;
		public string ChannelId;
		public string UserId;
		public string Body;
		public DateTime Created;
	}

	public class Channel
	{
		public string Id;
		public List<Talk> Talks = new List<Talk>();
	}

	public class User
	{
	}

	public class Stamp
	{
	}

	public class Reaction
	{
	}

	public class MessagingError
	{
		public readonly MessagingErrorKind Kind;

		public MessagingError(MessagingErrorKind kind)
		{
			Kind = kind;
		}

		public override string ToString()
		{
			return "MessagingError " + Kind;
		}
	}

	// The chat service: the channels of every application, the maintenance switch and the
	// connected clients, which it tells of each new talk.
	public static class MessagingServer
	{
		static readonly Dictionary<string, List<Talk>> channels = new Dictionary<string, List<Talk>>();
		static readonly List<MessagingService> clients = new List<MessagingService>();

		public static bool Maintenance;

		public static void Reset()
		{
			channels.Clear();
			clients.Clear();
			Maintenance = false;
			MessagingService.instance = null;
		}

		internal static void Connect(MessagingService client)
		{
			if (!clients.Contains(client)) clients.Add(client);
		}

		// Appends a talk, as a user of the application at url would send it.
		public static Talk Post(string url, string applicationCode, string channelId, string userId, string body)
		{
			return Post(url + "\n" + applicationCode, channelId, userId, body);
		}

		// Appends a talk (ids count up within its channel) and tells the channel's other subscribers.
		internal static Talk Post(string application, string channelId, string userId, string body)
		{
			var talks = GetChannel(application, channelId);
			var talk = new Talk { Id = talks.Count + 1, ChannelId = channelId, UserId = userId, Body = body, Created = DateTime.Now };
			talks.Add(talk);
			foreach (var client in clients.ToArray())
			{
				if (client.Application == application && client.UserId != userId && client.Channels.Contains(channelId))
				{
					client.Receive(talk);
				}
			}
			return talk;
		}

		internal static List<Talk> Load(string application, string channelId, int count)
		{
			var talks = GetChannel(application, channelId);
			return talks.Skip(Math.Max(0, talks.Count - count)).ToList();
		}

		static List<Talk> GetChannel(string application, string channelId)
		{
			List<Talk> talks;
			if (!channels.TryGetValue(application + "\n" + channelId, out talks))
			{
				talks = new List<Talk>();
				channels.Add(application + "\n" + channelId, talks);
			}
			return talks;
		}
	}

	public class MessagingService
	{
		internal static MessagingService instance;

		public static MessagingService Instance
		{
			get
			{
				if (instance == null) instance = new MessagingService();
				return instance;
			}
		}

		public event ReceiveTalksDelegate ReceiveTalksEvent;

		internal string Application { get; private set; }
		internal string UserId { get; private set; }

		// The channels this client reads or talks in; only their talks reach it.
		internal readonly HashSet<string> Channels = new HashSet<string>();

		public bool IsConnected
		{
			get { return Application != null; }
		}

		public void IsMaintenance(string url, string applicationCode, IsMaintenanceFinishedDelegate onFinished, ReceiveServerErrorDelegate onError)
		{
			if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(applicationCode))
			{
				onError(new MessagingError(MessagingErrorKind.InvalidRequestParameter));
				return;
			}
			onFinished(MessagingServer.Maintenance);
		}

		public void Initialize(string url, string applicationCode, string userId, SessionKey sessionKey, ConnectFinishedDelegate onConnected, ReceiveServerErrorDelegate onError)
		{
			if (MessagingServer.Maintenance)
			{
				onError(new MessagingError(MessagingErrorKind.Maintenance));
				return;
			}
			if (string.IsNullOrEmpty(userId) || sessionKey == null || string.IsNullOrEmpty(sessionKey.Value))
			{
				onError(new MessagingError(MessagingErrorKind.AuthenticationError));
				return;
			}
			Application = url + "\n" + applicationCode;
			UserId = userId;
			MessagingServer.Connect(this);
			onConnected();
		}

		internal void Receive(Talk talk)
		{
			if (ReceiveTalksEvent != null)
			{
				ReceiveTalksEvent(new List<Talk> { talk });
			}
		}
	}

	// One request to the service, sent by Execute.
	public class SendMessageContext : Jackpot.Context
	{
		readonly Action<MessagingService> send;
		readonly SendMessageFailedDelegate onFailed;

		SendMessageContext(Action<MessagingService> send, SendMessageFailedDelegate onFailed)
		{
			this.send = send;
			this.onFailed = onFailed;
		}

		public static SendMessageContext LoadTalks(string channelId, int count, LoadTalksDelegate onLoaded, SendMessageFailedDelegate onFailed)
		{
			return new SendMessageContext(service =>
			{
				service.Channels.Add(channelId);
				var channel = new Channel { Id = channelId, Talks = MessagingServer.Load(service.Application, channelId, count) };
				onLoaded(new List<Channel> { channel }, false);
			}, onFailed);
		}

		public static SendMessageContext Talk(string channelId, string body, TalkFinishedDelegate onSent, SendMessageFailedDelegate onFailed)
		{
			return new SendMessageContext(service =>
			{
				service.Channels.Add(channelId);
				onSent(MessagingServer.Post(service.Application, channelId, service.UserId, body));
			}, onFailed);
		}

		public void Execute()
		{
			var service = MessagingService.Instance;
			if (MessagingServer.Maintenance)
			{
				onFailed(new MessagingError(MessagingErrorKind.Maintenance));
			}
			else if (!service.IsConnected)
			{
				onFailed(new MessagingError(MessagingErrorKind.DisConnected));
			}
			else
			{
				send(service);
			}
		}
	}
}
