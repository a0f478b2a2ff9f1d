/*
 * Message text control codes and text format enums. MsgCode groups its integer constants by range:
 * 0x01 to 0x04 pair color and size with their end markers, 0x10 and 0x11 are arguments, 0x20 to
 * 0x27 player, guild, cash point, coin and stamina values, 0x30 to 0x34 quest, episode and stage
 * fields. Encode and Endian are byte-backed.
 */
namespace Message {
public struct MsgCode
{
	public const int color				= 0x00000001;// \c
	public const int color_end			= 0x00000002;// \C
	public const int size				= 0x00000003;// \s
	public const int size_end			= 0x00000004;// \S
	public const int arg				= 0x00000010;// \a
	public const int arg_c				= 0x00000011;// \A
	public const int player_name		= 0x00000020;
	public const int guild_name			= 0x00000021;
	public const int cash_point			= 0x00000022;
	public const int free_cash_point	= 0x00000023;
	public const int paid_cash_point	= 0x00000024;
	public const int coin				= 0x00000025;
	public const int tank_coin			= 0x00000026;
	public const int stamina			= 0x00000027;
	public const int quest_name			= 0x00000030;
	public const int episode_num		= 0x00000031;
	public const int episode_name		= 0x00000032;
	public const int stage_num			= 0x00000033;
	public const int stage_name			= 0x00000034;
}
public enum Encode : byte
{
	UTF16,
	UTF8,
	SJIS
}
public enum Endian : byte
{
	LITTLE,
	BIG
}
}
