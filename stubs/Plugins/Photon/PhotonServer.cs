// Stands in for a self-hosted Photon server reached on this machine: rooms by name, actor
// numbers, event relay and the room plug-in named in RoomOptions.Plugins (CoopRoomPlugin.cs).
// It lives in this process; payloads are copied on the way as the wire would.
using System;
using System.Collections.Generic;
using System.Net;
using ExitGames.Client.Photon;

internal static class PhotonServer
{
	internal static readonly object Sync = new object();
	static readonly Dictionary<string, PhotonRoom> rooms = new Dictionary<string, PhotonRoom>();

	// Only this machine is served.
	internal static bool Reachable(string address)
	{
		if (string.IsNullOrEmpty(address))
		{
			return false;
		}
		string host = address;
		int colon = host.LastIndexOf(':');
		if (colon > 0 && host.IndexOf(':') == colon)
		{
			host = host.Substring(0, colon);
		}
		host = host.Trim('[', ']');
		IPAddress ip;
		if (IPAddress.TryParse(host, out ip))
		{
			return IPAddress.IsLoopback(ip);
		}
		return string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase);
	}

	internal static bool CreateRoom(string address, string name, RoomOptions options, PhotonClient client)
	{
		lock (Sync)
		{
			string key = address + "/" + name;
			if (rooms.ContainsKey(key))
			{
				return false;
			}
			var room = new PhotonRoom(key, name, options);
			rooms.Add(key, room);
			room.Join(client);
			return true;
		}
	}

	// Null when joined, else PUN's failure arguments (code, message).
	internal static object[] JoinRoom(string address, string name, PhotonClient client)
	{
		lock (Sync)
		{
			PhotonRoom room;
			if (!rooms.TryGetValue(address + "/" + name, out room))
			{
				return new object[] { (short)32758, "Game does not exist" };
			}
			// Only existence and MaxPlayers are checked here. A Photon server also refuses to join
			// a room that is not open.
			if (room.Options.MaxPlayers != 0 && room.Actors.Count >= room.Options.MaxPlayers)
			{
				return new object[] { (short)32765, "Game full" };
			}
			room.Join(client);
			return null;
		}
	}

	internal static void Leave(PhotonClient client)
	{
		lock (Sync)
		{
			PhotonRoom room = client.Room;
			if (room == null)
			{
				return;
			}
			room.Leave(client);
		}
	}

	internal static void Remove(PhotonRoom room)
	{
		rooms.Remove(room.Key);
	}

	// The rooms' timers run on this process's clock, the engine's, as the clients' frames pass.
	internal static void Tick()
	{
		lock (Sync)
		{
			foreach (PhotonRoom room in new List<PhotonRoom>(rooms.Values))
			{
				room.Tick();
			}
		}
	}

	internal static bool RaiseEvent(PhotonClient sender, byte code, object content)
	{
		lock (Sync)
		{
			PhotonRoom room = sender.Room;
			if (room == null)
			{
				return false;
			}
			room.RaiseEvent(sender, code, content);
			return true;
		}
	}

	// Copies a payload as serializing it would: containers anew, registered types through their
	// serializers, immutable values as they are.
	internal static object Transfer(object value)
	{
		if (value == null)
		{
			return null;
		}
		var dict = value as Dictionary<byte, object>;
		if (dict != null)
		{
			var copy = new Dictionary<byte, object>();
			foreach (var pair in dict)
			{
				copy.Add(pair.Key, Transfer(pair.Value));
			}
			return copy;
		}
		var objects = value as object[];
		if (objects != null && value.GetType() == typeof(object[]))
		{
			var copy = new object[objects.Length];
			for (int i = 0; i < objects.Length; i++)
			{
				copy[i] = Transfer(objects[i]);
			}
			return copy;
		}
		var array = value as Array;
		if (array != null)
		{
			return array.Clone();
		}
		object result;
		PhotonPeer.TryTransfer(value, out result);
		return result;
	}
}

internal class PhotonRoom
{
	internal readonly string Key;
	internal readonly string Name;
	internal readonly RoomOptions Options;
	internal readonly List<PhotonClient> Actors = new List<PhotonClient>();
	readonly CoopRoomPlugin plugin;
	int lastActorId;

	internal PhotonRoom(string key, string name, RoomOptions options)
	{
		Key = key;
		Name = name;
		Options = options;
		if (options.Plugins != null && Array.IndexOf(options.Plugins, "CoopRoomPlugin") >= 0)
		{
			plugin = new CoopRoomPlugin(this);
		}
	}

	internal void Join(PhotonClient client)
	{
		client.ActorId = ++lastActorId;
		client.Room = this;
		foreach (PhotonClient other in Actors)
		{
			var player = new PhotonPlayer(client.ActorId);
			other.Post(() => other.Callback("OnPhotonPlayerConnected", player));
		}
		Actors.Add(client);
	}

	internal void Leave(PhotonClient client)
	{
		if (!Actors.Remove(client))
		{
			return;
		}
		client.Room = null;
		foreach (PhotonClient other in Actors)
		{
			var player = new PhotonPlayer(client.ActorId);
			other.Post(() => other.Callback("OnPhotonPlayerDisconnected", player));
		}
		if (plugin != null)
		{
			plugin.OnLeave(client.ActorId);
		}
		if (Actors.Count == 0)
		{
			PhotonServer.Remove(this);
		}
	}

	internal void Tick()
	{
		if (plugin != null)
		{
			plugin.Tick();
		}
	}

	internal PhotonClient Find(int actorId)
	{
		return Actors.Find(a => a.ActorId == actorId);
	}

	internal void RaiseEvent(PhotonClient sender, byte code, object content)
	{
		if (plugin != null && plugin.OnRaiseEvent(sender.ActorId, code, PhotonServer.Transfer(content)))
		{
			return;
		}
		foreach (PhotonClient target in Actors.ToArray())
		{
			if (target != sender)
			{
				SendEvent(target, code, content, sender.ActorId);
			}
		}
	}

	internal void SendEvent(PhotonClient target, byte code, object content, int senderId)
	{
		object copy = PhotonServer.Transfer(content);
		target.Post(() => target.Event(code, copy, senderId));
	}

	// The server closes the connection of a player it drops.
	internal void Drop(PhotonClient target)
	{
		Leave(target);
		target.Post(() => target.Dropped());
	}
}
