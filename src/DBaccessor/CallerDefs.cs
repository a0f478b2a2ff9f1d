namespace DBaccessor
{
	/// <summary>
	/// Table constants under the names the screens use them by.
	/// </summary>
	public struct ItemInfo
	{
		public enum Def : uint
		{
			Coin = ITEMINFO.GameCoin,
			Stamina = ITEMINFO.StaminaRecovery,
			PvPTicket = ITEMINFO.PvpTicketRecovery,
		}
	}

	public struct ItemGroup
	{
		// The gasha screens test this group where another copy of the same test writes 2.
		public const uint PAID = ITEMGROUP.CashPoint;

		/// <summary>
		/// ItemTypeDef uids of the item kinds the present list files under "Others". No table
		/// constant names them; the numbers are placeholders that match no ItemTypeDef uid.
		/// </summary>
		public enum ITEMTYPE : uint
		{
			MolleTrolle = 9101,
			SoundEffect = 9102,
			EmblemSlot = 9103,
			CostumeSlot = 9104,
			TankConstructionToken = 9105,
		}

		public enum PRESENTCATEGORY : uint
		{
			Card = global::DBaccessor.PRESENTCATEGORY.Card,
			Costume = global::DBaccessor.PRESENTCATEGORY.Clothes,
			Tank = global::DBaccessor.PRESENTCATEGORY.Tank,
			Money = global::DBaccessor.PRESENTCATEGORY.Coin,
			Enhancing = global::DBaccessor.PRESENTCATEGORY.Buildup,
			Others = global::DBaccessor.PRESENTCATEGORY.Other,
		}
	}

	/// <summary>
	/// Reward groups are item groups (Reward builds its item group from a reward's group).
	/// </summary>
	public enum RewardGroup : uint
	{
		ITEM = ITEMGROUP.Item,
		MONEY = ITEMGROUP.CashPoint,
	}

	public enum REWARD_GROUP : uint
	{
		Item = ITEMGROUP.Item,
		Gear = ITEMGROUP.Tank,
	}

	public partial struct ITEMGROUP
	{
		/// <summary>
		/// GOLD, MATERIAL, EXP and REGAME have no table constant; their numbers follow the last one.
		/// </summary>
		public struct Defs
		{
			public const uint UNKNOWN = NONE;
			public const uint ITEM = Item;
			public const uint GOLD = CashPoint;
			public const uint CARD = Card;
			public const uint TANK = Tank;
			public const uint CHAR_EPISODE = Scenario;
			public const uint CHAR_COSTUME_HAIR = Clothes_Hair;
			public const uint CHAR_COSTUME_BODY = Clothes_Body;
			public const uint MATERIAL = 11;
			public const uint EXP = 12;
			public const uint REGAME = 13;
		}
	}

	/// <summary>
	/// Reward values of the EXP group (messages 9763 and 9764 name them). The numbers are not known.
	/// </summary>
	public struct EXPINFO
	{
		public struct Defs
		{
			public const uint EXP = 1;
			public const uint POPULAR = 2;
		}
	}

	public struct COMMON_KEY_ID
	{
		public const uint MaxLv = COMMONKEYVALUE.CHARACTER_RANK_MAX;
	}

	public enum CommonKeyValueID : uint
	{
		CostumeMaskDenominatorHair = COMMONKEYVALUE.COSTUME_TYPE_HAIR,
	}

	public struct CommonKeyValueDB
	{
		public enum KeyId : uint
		{
			ChatStringNumLimit = COMMONKEYVALUE.CHAT_COMMENT_LENGTH_MAX,
			// The join type of a room entered from a club chat invitation.
			PresentTime = COMMONKEYVALUE.MULTI_STAGE_JOIN_TYPE_CLUBINVITE,
		}
	}

	public enum GashaLimitType : uint
	{
		None = GASHALIMITTYPE.NONE,
	}

	/// <summary>
	/// GashaLimitType.text_type: 0 for a message with an argument, 1 for one without.
	/// </summary>
	public enum GashaLimitTextType : uint
	{
		Normal = 0,
	}

	public struct MissionClearType
	{
		public enum TryButtonTypeEn : uint
		{
			INACTIVE = MISSIONTRYBUTTONTYPE.NONE,
			STORY = MISSIONTRYBUTTONTYPE.SCENARIO,
			MULTO = MISSIONTRYBUTTONTYPE.EVENT,
			ENEMYLIST = MISSIONTRYBUTTONTYPE.STAGEDETAIL,
			FREEMATCH = MISSIONTRYBUTTONTYPE.MULTITOP,
		}
	}

	public enum NWO_HOME_BANNER_EVENT_TYPE
	{
		GASHA = HOMEBANNERTYPE.Gasha,
		STORY_STAGE = HOMEBANNERTYPE.Scenario,
		HARD_STAGE = HOMEBANNERTYPE.Event,
		MULTI_STAGE = HOMEBANNERTYPE.Multi,
		PVP = HOMEBANNERTYPE.PVP,
		CHARA_TRA = HOMEBANNERTYPE.CashPointShop,
		CHARA_TICKET = HOMEBANNERTYPE.NormalShop,
	}

	/// <summary>
	/// Battle modes a home banner selects. The hard banner opens the event chapter (mode slot 1).
	/// </summary>
	public enum BATTLE_MODE : uint
	{
		MAIN = BATTLEMODEDEF.CHAPTER_TYPE_STORY,
		HARD = BATTLEMODEDEF.CHAPTER_TYPE_EVENT,
	}

	public struct SettingdData
	{
		public struct Defs
		{
			public enum modes
			{
				MULTI_PLAY = BATTLEMODEDEF.BATTLE_TYPE_MULTI,
			}
		}
	}

	public struct TalkDef
	{
		public struct TalkSDCharaInOut
		{
			// One past the last in/out state a talk line can give.
			public const Tiger.OutGame.TalkSDChara.InOut MAX = Tiger.OutGame.TalkSDChara.InOut.Out_Top + 1;
		}
	}

	/// <summary>
	/// Message ids the member detail screen shows, as the member select screens use them. The
	/// level, level title and next-level ids are given nowhere; 0 gives an empty text.
	/// </summary>
	public struct MESSAGE_ID
	{
		public enum OutGame : uint
		{
			MEMBER_DETAIL_LV = 0,
			MEMBER_DETAIL_LV_TITLE = 0,
			MEMBER_DETAIL_NEXT_INFO = 0,
			MEMBER_DETAIL_NEXT_UNIT = 0,
			MEMBER_DETAIL_LV_UNIT = 671,
			MEMBER_DETAIL_NOT_HAVE = 674,
			MEMBER_DETAIL_TEAM_CONNECT = 669,
			MEMBER_DETAIL_TEAM_UNIT = 670,
		}
	}
}
