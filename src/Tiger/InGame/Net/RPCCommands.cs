using Tiger.Photon;

namespace Tiger.InGame
{
	// Commands the battle sends to the room.
	public enum RPCCommands
	{
		BattleEnd = RPCCommandCode.CLIENT_BATTLE_END,
		LoadEnd = RPCCommandCode.CLIENT_LOAD_END,
	}

	public enum RpcEvent
	{
		ExtraSkipAccept = RPCCommandCode.SET_HOST_SPSKIP,
	}
}
