using Message;

namespace DBaccessor.CSVTable
{
	/// <summary>
	/// Tag codes that follow 0xFF in a message text; the same numbers as Message.MsgCode.
	/// </summary>
	public struct MESSAGETEXTCODE
	{
		public enum Defs : ushort
		{
			COLOR = MsgCode.color,
			COLOR_RETURN = MsgCode.color_end,
			SIZE = MsgCode.size,
			SIZE_RETURN = MsgCode.size_end,
			PARAM = MsgCode.arg,
			PARAM_THOUSAND_SEP = MsgCode.arg_c,
			PLAYER_NICKNAME = MsgCode.player_name,
			PLAYER_GUILD = MsgCode.guild_name,
			CASH_TOTAL = MsgCode.cash_point,
			CASH_FREE = MsgCode.free_cash_point,
			CASH_PAID = MsgCode.paid_cash_point,
			COIN = MsgCode.coin,
			POISON_GRASS = MsgCode.tank_coin,
			YRUPEE = MsgCode.stamina,
		}
	}

	public struct CharacterSetting
	{
		public const byte NullCode = 0;
		public const string TxtEndSize = "</size>";
		public const string TxtEndColor = "</color>";
	}

	/// <summary>
	/// CommonKeyValue uids under the names the chat uses.
	/// </summary>
	public struct COMMON_KEY
	{
		public struct Defs
		{
			public const uint MAX_INPUT_MES = COMMONKEYVALUE.CHAT_COMMENT_LENGTH_MAX;
			public const uint MLT_QUEST_LIMIT = COMMONKEYVALUE.REQUIRED_USER_RANK_UNLOCK_MODE_MULTI;
		}
	}
}
