using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using DBaccessor;
using brivovio;

namespace DBaccessor
{

	[Serializable()]
	public struct COMMONKEYVALUE
{
    [SerializeField]
	[Tooltip("ユニークID")]
	private UInt32 _uid ;
	public UInt32 uid
	{
		get { return _uid; }
		private set { _uid = value; }
	}

	public const uint Nil = 0;
	public const uint CARD_AWAKE_CONSUME_COIN = 1000;
	public const uint CARD_AWAKE_BASEUP_VALUE = 1001;
	public const uint CARD_AWAKE_SELECTABLE_COUNT = 1002;
	public const uint CARD_AWAKE_SELECTABLE_RARITY_MIN = 1003;
	public const uint CARD_AWAKE_LEVEL_LIMIT = 1004;
	public const uint CARD_ENHANCE_EXP_BONUS = 2000;
	public const uint CARD_ENHANCE_RESULT = 2001;
	public const uint CARD_ENHANCE_GREATRESULT = 2002;
	public const uint CARD_ENHANCE_SUPERRESULT = 2003;
	public const uint CARD_ENHANCE_RESULT_GREAT_RATIO = 2004;
	public const uint CARD_ENHANCE_RESULT_SUPER_RATIO = 2005;
	public const uint CARD_ENHANCE_RESULTCODE_NORMAL = 2006;
	public const uint CARD_ENHANCE_RESULTCODE_GREAT = 2007;
	public const uint CARD_ENHANCE_RESULTCODE_SUPER = 2008;
	public const uint CARD_RARITY_LOCK_CARD_AUTOMATICALLY = 3000;
	public const uint CARD_MAX_AVAILABLE_INIT_VALUE = 4000;
	public const uint CARD_MAX_AVAILABLE_VALUE = 4001;
	public const uint USER_STAMINA_RECOV_TIME = 5000;
	public const uint USER_STAMINA_RECOV_VAL = 5001;
	public const uint USER_STAMINA_RECOV_TICKET_COST = 5002;
	public const uint USER_STAMINA_RECOV_CASH_POINT_COST = 5003;
	public const uint COSTUME_TYPE_HAIR = 6000;
	public const uint COSTUME_TYPE_BODY = 6001;
	public const uint PRESENT_RECEIPT_MAX = 7000;
	public const uint CHARACTER_RANK_MAX = 8000;
	public const uint CHARACTER_BATTLE_UP_GIRLPOWER = 8001;
	public const uint CHARACTER_TOUCH_UP_GIRLPOWER = 8002;
	public const uint TANK_HP_MAX = 9000;
	public const uint TANK_ATTACK_MAX = 9001;
	public const uint TANK_DEFENSE_MAX = 9002;
	public const uint TANK_RELOAD_SPEED_MAX = 9003;
	public const uint TANK_LEVEL_MAX = 9004;
	public const uint TANK_HP_DEF = 10000;
	public const uint TANK_ATTACK_DEF = 10001;
	public const uint TANK_DEFENSE_DEF = 10002;
	public const uint TANK_RELOAD_SPEED_DEF = 10003;
	public const uint TANK_MAX_AVAILABLE_INIT_VALUE = 11000;
	public const uint TANK_MAX_AVAILABLE_VALUE = 11001;
	public const uint STAGE_SPEED_TICKET_COST = 12000;
	public const uint STAGE_UNLOCK_TICKET_COST = 12001;
	public const uint STAGE_UNLOCK_TIME = 12002;
	public const uint STAGE_STATE_OPEN = 12003;
	public const uint STAGE_STATE_LOCKED = 12004;
	public const uint STAGE_STATE_UNSCHEDULED = 12005;
	public const uint STAGE_SPEED_RESULT_CARD_PRODUCTION_MIN_RARITY = 12006;
	public const uint STAGE_CONTINUE_COST = 12007;
	public const uint STAGE_DROP_NUM_LUCK_MAX = 12008;
	public const uint SHOP_PAYMENT_TYPE_GAME_MONEY = 13000;
	public const uint SHOP_PAYMENT_TYPE_CASH = 13001;
	public const uint MULTI_UPDATE_BUTTON_COOLTIME = 14000;
	public const uint MULTI_ROOM_RECRUIT_TYPE_FOLLOW = 14001;
	public const uint MULTI_ROOM_RECRUIT_TYPE_GUILD = 14002;
	public const uint MULTI_ROOM_RECRUIT_TYPE_BOTH = 14003;
	public const uint MULTI_ROOM_RECRUIT_TYPE_NONE = 14004;
	public const uint MULTI_ROOM_INFO_SUCCESS = 14005;
	public const uint MULTI_ROOM_INFO_UNKNOWN = 14006;
	public const uint MULTI_ROOM_INFO_NGWORD = 14007;
	public const uint MULTI_ROOM_INFO_LENGTH = 14008;
	public const uint MULTI_ROOM_INFO_BANWORD = 14009;
	public const uint MULTI_ROOM_NUMBER_MAX = 14010;
	public const uint MULTI_ROOM_COMMENT_LENGTH_MAX = 14011;
	public const uint MULTI_RESULT_LUCK_BONUS = 14012;
	public const uint MULTI_ROOM_POLICY_TYPE_ANYONE = 15000;
	public const uint MULTI_ROOM_POLICY_TYPE_CHILLIN = 15001;
	public const uint MULTI_ROOM_POLICY_TYPE_CLUMSY = 15002;
	public const uint MULTI_ROOM_POLICY_TYPE_HIGHLUCK = 15003;
	public const uint MULTI_RESULT_CATEGORY_HOST_BONUS = 16000;
	public const uint MULTI_RESULT_CATEGORY_LUCK_BONUS = 16001;
	public const uint GOOUT_SLOT_EXPAND = 17000;
	public const uint GOOUT_FORCE_CASH_NUM1 = 17001;
	public const uint GOOUT_FORCE_CASH_NUM2 = 17002;
	public const uint GOOUT_FORCE_CASH_NUM3 = 17003;
	public const uint GOOUT_FORCE_CASH_NUM4 = 17004;
	public const uint GOOUT_FORCE_CASH_NUM5 = 17005;
	public const uint GOOUT_ITEM_USE_BONUS = 17006;
	public const uint GOOUT_ITEM_USE_GIRLPOWER_BONUS = 17007;
	public const uint GOOUT_ITEM_USE_REWARD_BONUS = 17008;
	public const uint GOOUT_ITEM_USE_COIN_BONUS = 17009;
	public const uint MISSION_DEADLINE = 18000;
	public const uint SD_CHARA_RESET_BASE_TIME = 19000;
	public const uint SD_CHARA_RESET_INTERVAL = 19001;
	public const uint SD_CHARA_3DTALK_MAX_COUNT = 19002;
	public const uint SD_CHARA_3DTALK_INTERVAL = 19003;
	public const uint SD_CHARA_3DTALK_APPEARANCE_RATIO = 19004;
	public const uint SD_CHARA_TOUCH_LIMIT = 19005;
	public const uint SD_CHARA_TOUCH_DISPLAY_LIMIT = 19006;
	public const uint BATTLE_CALC_LOCAL_PERCENT_SCALE_UNIT = 20000;
	public const uint BATTLE_LEADER_RATE = 20001;
	public const uint BATTLE_TANK_RATE = 20002;
	public const uint BATTLE_PASSENGER_RATE = 20003;
	public const uint BATTLE_ACTIVE_SKILL_SLOT_MAX = 20004;
	public const uint BATTLE_BASE_RECAST = 20005;
	public const uint BATTLE_DEFAULT_HIT_RATE = 20006;
	public const uint BATTLE_BASE_ATTACK_FINAL_SCALE = 20007;
	public const uint BATTLE_BASE_DEFENSE_FINAL_SCALE = 20008;
	public const uint BATTLE_CRITICAL_DAMAGE_SCALE = 20009;
	public const uint BATTLE_BLOCK_DAMAGE_SCALE = 20010;
	public const uint BATTLE_KILLER_WIN_DAMAGE_SCALE = 20011;
	public const uint BATTLE_KILLER_LOSE_DAMAGE_SCALE = 20012;
	public const uint BATTLE_GUARANTEE_DAMAGE_MIN = 20013;
	public const uint BATTLE_GUARANTEE_DAMAGE_MAX = 20014;
	public const uint BATTLE_BASE_RANDOM_WIDTH = 20015;
	public const uint BATTLE_BOT_SUB_SKILL_GAUGE_RATE = 20016;
	public const uint BATTLE_HATE_INITIALIZE_AMOUNT = 20017;
	public const uint BATTLE_HATE_SCALE = 20018;
	public const uint BATTLE_EXTRA_GAUGE_COOL_SECOND = 20019;
	public const uint BATTLE_EXTRA_GAUGE_BONUS_SCALE_BY_DAMAGE = 20020;
	public const uint BATTLE_EXTRA_GAUGE_RIVAL_ADD_RATE_PER_TURN = 20021;
	public const uint BATTLE_TIME_UNMEASURABLE_BOUNDARY_VALUE = 20022;
	public const uint BATTLE_BASE_DAMAGE_FINAL_SCALE = 20023;
	public const uint BATTLE_AI_CHECK_BORDER_HP_ON_HEAL = 20024;
	public const uint BATTLE_USER_NPC_GAUGE_FORWARD_TIME_PER_TURN = 20025;
	public const uint BATTLE_PVP_INITIALIZE_HP_SCALE = 20026;
	public const uint BATTLE_PVP_RIVAL_GAUGE_FORWARD_TIME_PER_TURN = 20027;
	public const uint BATTLE_MULTI_AUTO_BUTTON_PREVENT_INTERVAL_SECOND = 20028;
	public const uint BATTLE_DEFAULT_TIME_SCALE = 20990;
	public const uint BATTLE_HIGHSPEED_TIME_SCALE = 20991;
	public const uint BATTLE_MULTI_DEFAULT_TIME_SCALE = 20992;
	public const uint BATTLE_MULTI_HIGHSPEED_TIME_SCALE = 20993;
	public const uint BATTLE_RESULT_WIN = 21000;
	public const uint BATTLE_RESULT_LOSE = 21001;
	public const uint BATTLE_RESULT_RETIRE = 21002;
	public const uint REQUIRED_USER_RANK_UNLOCK_TEAM2 = 22000;
	public const uint REQUIRED_USER_RANK_UNLOCK_TEAM3 = 22001;
	public const uint REQUIRED_USER_RANK_UNLOCK_TEAM4 = 22002;
	public const uint REQUIRED_USER_RANK_UNLOCK_MODE_GOOUT = 22003;
	public const uint REQUIRED_USER_RANK_UNLOCK_MODE_MULTI = 22004;
	public const uint REQUIRED_USER_RANK_UNLOCK_MODE_CLUB = 22005;
	public const uint REQUIRED_USER_RANK_UNLOCK_MODE_PVP = 22006;
	public const uint REQUIRED_USER_RANK_UNLOCK_MODE_CLUB_REGISTER = 22007;
	public const uint REQUIRED_USER_RANK_UNLOCK_RAID = 22008;
	public const uint PRESENT_DEADLINE_DAYS = 23000;
	public const uint PRESENT_HISTORY_MAX = 23001;
	public const uint PRESENT_HISTORY_VISIBLE_DAYS = 23002;
	public const uint PRESENT_ORDER_BY_GET_DATETIME = 23003;
	public const uint PRESENT_ORDER_BY_DEADLINE_DATETIME = 23004;
	public const uint PRESENT_CATEGORY_ITEM = 23005;
	public const uint PRESENT_CATEGORY_COIN = 23006;
	public const uint PRESENT_CATEGORY_ENHANCE = 23007;
	public const uint SKILL_LEVELUP_GREAT_SUCCESS = 24000;
	public const uint SKILL_LEVEL_MAX = 24001;
	public const uint EXTRA_ATTACK_LEVEL_MAX = 24002;
	public const uint SKILL_LEVEL_UP_RESULT_FAILURE = 24003;
	public const uint SKILL_LEVEL_UP_RESULT_SUCCESS = 24004;
	public const uint SKILL_LEVEL_UP_RESULT_GREAT = 24005;
	public const uint SKILL_LEVEL_UP_EFFECT_RATE = 24006;
	public const uint CASHPOINT_LIMIT_PAID = 25000;
	public const uint CASHPOINT_LIMIT_FREE = 25001;
	public const uint CASHPOINT_LIMIT_PAID_CONVERTED_JPY = 25002;
	public const uint CASHPOINT_LIMIT_SUM = 25003;
	public const uint HOME_BANNER_AUTOSCROLL_TIMESPAN = 26000;
	public const uint FRIENDLY_TROOPS_TYPE_FOLLOW_AND_GUILD = 27000;
	public const uint FRIENDLY_TROOPS_TYPE_GUILD = 27001;
	public const uint FRIENDLY_TROOPS_TYPE_FOLLOW = 27002;
	public const uint FRIENDLY_TROOPS_TYPE_RECOMMENDED = 27003;
	public const uint LOCAL_NOTIFICATION_THRESHOLD = 28000;
	public const uint DATELINE_TIME = 29000;
	public const uint COMEBACK_DATE = 29001;
	public const uint LOGINBONUS_PREMIUM_DATE = 30000;
	public const uint USER_NAME_LENGTH_MAX = 31000;
	public const uint USER_COMMENT_LENGTH_MAX = 31001;
	public const uint TEAM_NAME_LENGTH_MAX = 31002;
	public const uint CHAT_COMMENT_LENGTH_MAX = 31003;
	public const uint MULTIPLAY_INVITE_MESSAGE_TIME = 32000;
	public const uint COOPERATION_SERVICE_NONE = 33000;
	public const uint COOPERATION_SERVICE_FACEBOOK = 33001;
	public const uint COOPERATION_SERVICE_TWITTER = 33002;
	public const uint COOPERATION_SERVICE_ID = 33003;
	public const uint RAID_REWARD_DEADLINE = 34000;
	public const uint RAID_FAILINFO_DEADLINE = 34022;
	public const uint RAID_BOSS_DEADLINE = 34001;
	public const uint RAID_LIST_MAX = 34002;
	public const uint RAID_SUPPORTER_RANK_UPPER_OFFSET = 34003;
	public const uint RAID_SUPPORTER_RANK_LOWER_OFFSET = 34004;
	public const uint RAID_SUPPORTER_LOGIN_TIME_OFFSET = 34005;
	public const uint RAID_SUPPORTER_NUM_MAX = 34006;
	public const uint RAID_INVALID_DAMAGE_THRESHOLD = 34007;
	public const uint RAID_MEMBER_MAX = 34008;
	public const uint RAID_LP_MAX = 34009;
	public const uint RAID_LP_RECOVERY_INTERVAL = 34010;
	public const uint RAID_STATE_DISCOVER = 34011;
	public const uint RAID_STATE_SUPPORT_REQUEST = 34012;
	public const uint RAID_STATE_JOIN = 34013;
	public const uint RAID_STATE_DEFEAT = 34014;
	public const uint RAID_STATE_DEFEAT_SUPPORT = 34015;
	public const uint RAID_STATE_FAIL = 34106;
	public const uint RAID_SUPPORT_REQUEST_TYPE_FOLLOWER = 34016;
	public const uint RAID_SUPPORT_REQUEST_TYPE_CLUB = 34017;
	public const uint RAID_SUPPORT_REQUEST_TYPE_GENERAL = 34018;
	public const uint RAID_HOME_INFORMATION_NONE = 34019;
	public const uint RAID_HOME_INFORMATION_RAID_BOSS_EXISTS = 34020;
	public const uint RAID_HOME_INFORMATION_REWARD_EXISTS = 34021;
	public const uint RAID_FOLLOWER_SUPPORT_LIMIT = 34023;
	public const uint COOPERATION_UNLINKED = 35000;
	public const uint COOPERATION_LINKED = 35001;
	public const uint COOPERATION_LINKED_OTHER_USER = 35002;
	public const uint CHAPTER_STATE_OPEN = 36001;
	public const uint CHAPTER_STATE_UNSCHEDULED = 36002;
	public const uint CHAPTER_UNLOCK_TICKET_COST = 36003;
	public const uint CHAPTER_UNLOCK_TIME = 36004;
	public const uint USER_MAX_PERMITTABLE_AGE = 37001;
	public const uint PVP_WIN_BONUS_RATE = 38001;
	public const uint PVP_WIN_BONUS_RATE_MAX = 38002;
	public const uint PVP_TICKET_NUM_MAX = 38003;
	public const uint PVP_WIN_BONUS_RATE_VS_UP = 38004;
	public const uint PVP_WIN_BONUS_RATE_VS_DOWN = 38005;
	public const uint USER_PVPTICKET_ENABLE_RECOV_MIN = 38006;
	public const uint USER_PVPTICKET_RECOV_TICKET_COST = 38007;
	public const uint USER_PVPTICKET_RECOV_CASH_POINT_COST = 38008;
	public const uint USER_PVPTICKET_RECOV_USE_ITEM = 38009;
	public const uint USER_PVPTICKET_RECOV_USE_CASH_POINT = 38010;
	public const uint PVP_TICKET_SORTIE_COST = 38011;
	public const uint PVP_DAILY_TICKET_RECOVER_NUM = 38012;
	public const uint CLUB_SEARCH_COUNT_LIMIT = 39001;
	public const uint CLUB_MEMBER_COUNT_LIMIT = 39002;
	public const uint CLUB_APPROVE_REQUEST_OWN_LIMIT = 39003;
	public const uint CLUB_NAME_LENGTH_LIMIT = 39004;
	public const uint CLUB_INTRODUCTION_LENGTH_LIMIT = 39005;
	public const uint CLUB_REGISTER_COST_COIN = 39006;
	public const uint CLUB_INVITED_COUNT_LIMIT = 39007;
	public const uint CLUB_REGISTER_INTERVAL = 39008;
	public const uint CLUB_APPROVE_RESULT_CODE_APPROVED = 39100;
	public const uint CLUB_APPROVE_RESULT_CODE_LEAVED_AND_APPROVED = 39101;
	public const uint CLUB_APPROVE_RESULT_CODE_JOINED = 39102;
	public const uint CLUB_APPROVE_RESULT_CODE_LEAVED_AND_JOINED = 39103;
	public const uint CHAT_BLOCK_USER_MAX = 39200;
	public const uint TUTORIAL_STATE_BRFORE_NAME_DETERMINATION = 40000;
	public const uint TUTORIAL_STATE_BRFORE_GASHA_DRAW = 40001;
	public const uint TUTORIAL_STATE_AFTER_GASHA_DRAW = 40002;
	public const uint TUTORIAL_STATE_END = 40003;
	public const uint TUTORIAL_STATE_USER_INIT = 40004;
	public const uint CARD_SALE_MAX_COUNT = 41000;
	public const uint CARD_SALE_ALERT_RARITY_MIN = 41001;
	public const uint TANK_SALE_MAX_COUNT = 42000;
	public const uint TANK_SALE_ALERT_LEVEL_MIN = 42001;
	public const uint MULTI_STAGE_JOIN_TYPE_HOST = 15010;
	public const uint MULTI_STAGE_JOIN_TYPE_SEARCH_ID = 15011;
	public const uint MULTI_STAGE_JOIN_TYPE_SEARCH_ROOM = 15012;
	public const uint MULTI_STAGE_JOIN_TYPE_RANDOM = 15013;
	public const uint MULTI_STAGE_JOIN_TYPE_CLUBINVITE = 15014;
	public const uint SUPPORT_FRIEND_COIN = 43001;
    [SerializeField]
	[Tooltip("固定小数点(point of fixed.)")]
	private Int64 _value_pfx ;
	public Int64 value_pfx
	{
		get { return _value_pfx; }
		private set { _value_pfx = value; }
	}
    [SerializeField]
	private int _value_int ;
	public int value_int
	{
		get { return _value_int; }
		private set { _value_int = value; }
	}
    [SerializeField]
	private float _value_f ;
	public float value_f
	{
		get { return _value_f; }
		private set { _value_f = value; }
	}


	public const int RECORD_SIZE = 0 ;




	public void AttachData(Stream stream, AccessorBase<COMMONKEYVALUE> accessor)
	{
		BinaryReader reader = new BinaryReader(stream) ;
		_uid = reader.ReadUInt32() ;
		reader.ReadByte() ;
		reader.ReadByte() ;
		reader.ReadByte() ;
		reader.ReadByte() ;
		_value_pfx = reader.ReadInt64() ;
		_value_int = reader.ReadInt32() ;
		_value_f = reader.ReadSingle() ;
	}

}
}


namespace DBaccessor
{

[Serializable()]
public class CommonKeyValue_accessor : AccessorBase<COMMONKEYVALUE>
{
	/// <summary>
	/// Keys under the names the player status uses them by.
	/// </summary>
	public enum Def : uint
	{
		StaminaRecoverTicketCost = COMMONKEYVALUE.USER_STAMINA_RECOV_TICKET_COST,
		StaminaRecoverMoneyCost = COMMONKEYVALUE.USER_STAMINA_RECOV_CASH_POINT_COST,
		PvPTicketRevocable = COMMONKEYVALUE.USER_PVPTICKET_ENABLE_RECOV_MIN,
		PvPTicketRecoverTicketCost = COMMONKEYVALUE.USER_PVPTICKET_RECOV_TICKET_COST,
		PvPTicketRecoverMoneyCost = COMMONKEYVALUE.USER_PVPTICKET_RECOV_CASH_POINT_COST,
		TeamCount2LevelLimit = COMMONKEYVALUE.REQUIRED_USER_RANK_UNLOCK_TEAM2,
		TeamCount3LevelLimit = COMMONKEYVALUE.REQUIRED_USER_RANK_UNLOCK_TEAM3,
		TeamCount4LevelLimit = COMMONKEYVALUE.REQUIRED_USER_RANK_UNLOCK_TEAM4,
		MaxCardCount = COMMONKEYVALUE.CARD_MAX_AVAILABLE_INIT_VALUE,
		MaxTankCount = COMMONKEYVALUE.TANK_MAX_AVAILABLE_INIT_VALUE,
	}

	private Dictionary<uint, int> _uidtable ;

	public CommonKeyValue_accessor()
	{
	}

	public CommonKeyValue_accessor(byte[] tableheader)
	{
		attach(tableheader) ;
	}


	public override int attach(byte[] tableheader)
	{
		int check_format = _attach_header(tableheader, "CommonKeyValue_accessor", 0) ;
		if (check_format < 0)
		{
			return check_format ;
		}
		using (MemoryStream stream = new MemoryStream(tableheader))
		{
			// テーブルサイズ
			int offset = GetTableDataOffset() ;
			int size = GetTableSize() ;
			_table = new List<COMMONKEYVALUE>() ;
			_uidtable = new Dictionary<uint, int>() ;

			for (int i = 0; i < GetSize(); i++)
			{
				COMMONKEYVALUE entity = new COMMONKEYVALUE() ;
				stream.Seek(offset, SeekOrigin.Begin) ;
				entity.AttachData(stream, this) ;
				_table.Add(entity) ;
				_uidtable.Add(entity.uid, i) ;
				offset = offset + size ;
			}
		}
		return 0 ;
	}

	public IEnumerator<uint> GetEnumerator()
	{
		  foreach (var pair in _uidtable)
		  {
		     yield return pair.Key;
		  }

	}

	public COMMONKEYVALUE this[uint uid]
	{
		get
		{
			try
			{
				return _table[_uidtable[uid]] ;
			}catch(Exception e)
			{
#if UNITY_EDITOR
				UnityEngine.Debug.Log("DBの項目が存在しない :uid:"+uid+" class:CommonKeyValue"+(UInt32)uid) ;
#endif
				Console.WriteLine(e) ;
				return new COMMONKEYVALUE() ;
			}

		}
	}
	public bool HasUIDRecord(uint uid)
	{
		return _uidtable.ContainsKey(uid);
	}
	/**  Uid　ユニークID*/
	public UInt32 get_uid(uint uid)
	{
		return _table[_uidtable[uid]].uid ;
	}
	/**  value_int　int版*/
	public Int32 get_value_int(uint uid)
	{
		return _table[_uidtable[uid]].value_int ;
	}
	/**  value_f　float版*/
	public float get_value_f(uint uid)
	{
		return _table[_uidtable[uid]].value_f ;
	}

    /// <summary>
    /// DBデータを固定小数点数型で返します。
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
	public long get_value_pfx(uint uid)
	{
		return _table[_uidtable[uid]].value_pfx ;
	}

    /// <summary>
    /// DBデータをint型で返します。
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public int IntValue(uint uid)
    {
        return this[uid].value_int;
    }

    /// <summary>
    /// DBデータをfloat型で返します。
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public float FloatValue(uint uid)
    {
        return this[uid].value_f;
    }

    /// <summary>
    /// DBデータを固定小数点型で返します。
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public TBFixedDecimal FixedValue(uint uid)
    {
        return new TBFixedDecimal(this[uid].value_pfx, true);
    }
}
}
