// Stands in for the small types of Photon PUN classic that the game's lobby code names.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public enum ClientState
{
	PeerCreated,
	ConnectingToMasterserver,
	ConnectedToMaster,
	JoinedLobby,
	Joining,
	Joined,
	Leaving,
	Disconnecting,
	Disconnected
}

public enum DisconnectCause
{
	Exception,
	ExceptionOnConnect
}

public enum CustomAuthenticationType : byte
{
	Custom
}

public class AuthenticationValues
{
	public CustomAuthenticationType AuthType { get; set; }

	internal readonly Dictionary<string, string> Parameters = new Dictionary<string, string>();

	public void AddAuthParameter(string key, string value)
	{
		// A repeated key replaces its earlier value in this stub, unlike PUN, which appends each
		// key and value pair to its query string.
		Parameters[key] = value;
	}
}

public class RoomOptions
{
	public byte MaxPlayers;
	public string[] Plugins;
	public int PlayerTtl;
	public int EmptyRoomTtl;
}

public class TypedLobby
{
}

public class RaiseEventOptions
{
	// Events go to the other players of the room.
	public static readonly RaiseEventOptions Default = new RaiseEventOptions();
}

public class PhotonPlayer
{
	public readonly int ID;

	internal PhotonPlayer(int id)
	{
		ID = id;
	}
}

public class PhotonStream
{
}

public class PhotonMessageInfo
{
}

public class ServerSettings
{
	public string ServerAddress;
}

public class SceneManagerHelper
{
	public static string ActiveSceneName
	{
		get { return SceneManager.GetActiveScene().name; }
	}
}
