// Stands in for Photon PUN classic's PhotonNetwork: one client that connects to the in-process
// Photon server (PhotonServer.cs), runs its requests on the engine's frames and calls the PUN
// callbacks by name on SendMonoMessageTargets.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

// Tests connect a second player straight to the in-process server.
[assembly: InternalsVisibleTo("Tests")]

public static class PhotonNetwork
{
	public delegate void EventCallback(byte eventCode, object content, int senderId);

	public static EventCallback OnEventCall;

	public static HashSet<GameObject> SendMonoMessageTargets;

	public static ServerSettings PhotonServerSettings = new ServerSettings();

	public static AuthenticationValues AuthValues { get; set; }

	public static bool autoCleanUpPlayerObjects { get; set; }

	/// <summary>
	/// A plain flag in this stub; in PUN, turning it on also sets up an offline connection and
	/// calls OnConnectedToMaster.
	/// </summary>
	public static bool offlineMode { get; set; }

	static PhotonHandler handler;

	public static ClientState connectionStateDetailed
	{
		get { return PhotonClient.Local.State; }
	}

	public static ConnectionState connectionState
	{
		get
		{
			switch (PhotonClient.Local.State)
			{
				case ClientState.PeerCreated:
				case ClientState.Disconnected:
					return ConnectionState.Disconnected;
				case ClientState.ConnectingToMasterserver:
					return ConnectionState.Connecting;
				case ClientState.Disconnecting:
					return ConnectionState.Disconnecting;
			}
			return ConnectionState.Connected;
		}
	}

	public static bool connected
	{
		get { return offlineMode || connectionState == ConnectionState.Connected; }
	}

	public static bool connectedAndReady
	{
		get { return offlineMode || PhotonClient.Local.Ready; }
	}

	public static bool inRoom
	{
		get { return PhotonClient.Local.State == ClientState.Joined; }
	}

	// The address is the setting, else the PHOTON_SERVER_ADDRESS environment variable.
	public static bool ConnectUsingSettings(string gameVersion)
	{
		// gameVersion is not used here; in PUN it is sent with the connection so that only clients
		// of the same version meet.
		string address = PhotonServerSettings.ServerAddress;
		if (string.IsNullOrEmpty(address))
		{
			address = Environment.GetEnvironmentVariable("PHOTON_SERVER_ADDRESS");
		}
		StartHandler();
		return PhotonClient.Local.Connect(address, AuthValues);
	}

	// Leaving offline mode is a disconnect too.
	public static void Disconnect()
	{
		if (offlineMode)
		{
			offlineMode = false;
			StartHandler();
			PhotonClient.Local.Post(() => SendMonoMessage("OnDisconnectedFromPhoton", null));
			return;
		}
		PhotonClient.Local.Disconnect();
	}

	static void StartHandler()
	{
		if (handler == null)
		{
			var go = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(go);
			handler = go.AddComponent<PhotonHandler>();
		}
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		// typedLobby is not used here; in PUN it names the lobby the new room is listed in.
		return PhotonClient.Local.CreateRoom(roomName, roomOptions);
	}

	public static bool JoinRoom(string roomName)
	{
		return PhotonClient.Local.JoinRoom(roomName);
	}

	public static bool LeaveRoom()
	{
		return PhotonClient.Local.LeaveRoom();
	}

	// Safe from any thread: the server takes its lock and the receivers get it on their frames.
	public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
	{
		// sendReliable and options are ignored here; in PUN the options choose the receivers (by
		// default the other players in the room), caching and interest group.
		return PhotonClient.Local.RaiseEvent(eventCode, eventContent);
	}

	internal static void SendMonoMessage(string methodName, object value)
	{
		// With no targets set, this stub calls no one; PUN instead sends the callback to every
		// object that has a component of SendMonoMessageTargetType.
		if (SendMonoMessageTargets == null)
		{
			return;
		}
		foreach (GameObject go in new List<GameObject>(SendMonoMessageTargets))
		{
			if (go != null)
			{
				go.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	internal static void DispatchEvent(byte eventCode, object content, int senderId)
	{
		EventCallback call = OnEventCall;
		if (call != null)
		{
			call(eventCode, content, senderId);
		}
	}
}

// Runs the local client's incoming messages once a frame.
internal class PhotonHandler : MonoBehaviour
{
	void Update()
	{
		PhotonClient.Local.Service();
	}

	void OnDestroy()
	{
		PhotonClient.Local.Drop();
	}
}

// One connection to the in-process Photon server. Requests are answered through the inbox,
// which the owner empties on its own thread.
internal class PhotonClient
{
	internal static PhotonClient Local = new PhotonClient(PhotonNetwork.SendMonoMessage, PhotonNetwork.DispatchEvent);

	internal volatile ClientState State = ClientState.PeerCreated;
	internal PhotonRoom Room;
	internal int ActorId;
	string address;

	readonly Queue<Action> inbox = new Queue<Action>();
	readonly Action<string, object> callback;
	readonly PhotonNetwork.EventCallback onEvent;

	internal PhotonClient(Action<string, object> callback, PhotonNetwork.EventCallback onEvent)
	{
		this.callback = callback;
		this.onEvent = onEvent;
	}

	internal bool Ready
	{
		get { return State == ClientState.ConnectedToMaster || State == ClientState.JoinedLobby || State == ClientState.Joined; }
	}

	internal void Post(Action action)
	{
		lock (inbox)
		{
			inbox.Enqueue(action);
		}
	}

	internal void Service()
	{
		PhotonServer.Tick();
		while (true)
		{
			Action action;
			lock (inbox)
			{
				if (inbox.Count == 0)
				{
					return;
				}
				action = inbox.Dequeue();
			}
			action();
		}
	}

	internal void Callback(string name, object value)
	{
		callback(name, value);
	}

	internal void Event(byte code, object content, int senderId)
	{
		onEvent(code, content, senderId);
	}

	internal bool Connect(string serverAddress, AuthenticationValues auth)
	{
		if (State != ClientState.PeerCreated && State != ClientState.Disconnected)
		{
			return false;
		}
		State = ClientState.ConnectingToMasterserver;
		Post(() =>
		{
			if (!PhotonServer.Reachable(serverAddress))
			{
				State = ClientState.Disconnected;
				Callback("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				return;
			}
			address = serverAddress;
			Callback("OnConnectedToPhoton", null);
			string key;
			if (auth != null && auth.AuthType == CustomAuthenticationType.Custom &&
				(!auth.Parameters.TryGetValue("auth_key", out key) || string.IsNullOrEmpty(key)))
			{
				State = ClientState.Disconnected;
				Callback("OnCustomAuthenticationFailed", "no auth_key");
				Callback("OnDisconnectedFromPhoton", null);
				return;
			}
			State = ClientState.ConnectedToMaster;
			Callback("OnConnectedToMaster", null);
		});
		return true;
	}

	internal bool CreateRoom(string roomName, RoomOptions options)
	{
		if (!Ready || Room != null)
		{
			return false;
		}
		State = ClientState.Joining;
		Post(() =>
		{
			if (State != ClientState.Joining)
			{
				return;
			}
			if (!PhotonServer.CreateRoom(address, roomName, options ?? new RoomOptions(), this))
			{
				State = ClientState.ConnectedToMaster;
				Callback("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
				return;
			}
			State = ClientState.Joined;
			Callback("OnCreatedRoom", null);
			Callback("OnJoinedRoom", null);
		});
		return true;
	}

	internal bool JoinRoom(string roomName)
	{
		if (!Ready || Room != null)
		{
			return false;
		}
		State = ClientState.Joining;
		Post(() =>
		{
			if (State != ClientState.Joining)
			{
				return;
			}
			object[] error = PhotonServer.JoinRoom(address, roomName, this);
			if (error != null)
			{
				State = ClientState.ConnectedToMaster;
				Callback("OnPhotonJoinRoomFailed", error);
				return;
			}
			State = ClientState.Joined;
			Callback("OnJoinedRoom", null);
		});
		return true;
	}

	internal bool LeaveRoom()
	{
		if (State != ClientState.Joined)
		{
			return false;
		}
		State = ClientState.Leaving;
		Post(() =>
		{
			if (State != ClientState.Leaving)
			{
				return;
			}
			PhotonServer.Leave(this);
			State = ClientState.ConnectedToMaster;
			Callback("OnLeftRoom", null);
			Callback("OnConnectedToMaster", null);
		});
		return true;
	}

	internal void Disconnect()
	{
		if (State == ClientState.PeerCreated || State == ClientState.Disconnected || State == ClientState.Disconnecting)
		{
			return;
		}
		State = ClientState.Disconnecting;
		Post(() => Dropped());
	}

	// The server closed this connection (kick) or the client went away.
	internal void Dropped()
	{
		PhotonServer.Leave(this);
		State = ClientState.Disconnected;
		Callback("OnDisconnectedFromPhoton", null);
	}

	internal void Drop()
	{
		PhotonServer.Leave(this);
		lock (inbox)
		{
			inbox.Clear();
		}
		State = ClientState.PeerCreated;
	}

	internal bool RaiseEvent(byte eventCode, object eventContent)
	{
		return PhotonServer.RaiseEvent(this, eventCode, eventContent);
	}
}
