/*
 * Holds plain serializable records that carry game-server values: album and card entries,
 * bookmarks, campaigns, cash point balances and shop entries, chapters, characters, chat settings
 * and club records. The classes have no behaviour, and only their public fields are read and
 * written. Some records nest others: shop categories hold shop entries, chapters hold normal and
 * hard stage lists, and clubs hold a friend record. String fields start as string.Empty, while
 * list and nested-record fields start as null until something assigns them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoAlbum
	{
		public uint card_id;

		public bool isNew;
	}

	[Serializable]
	public class NwoBookmark
	{
		public uint uid;

		/// <summary>
		/// Starts as empty text rather than null, so a record that never had this field set still
		/// reads as "" and needs no null check.
		/// </summary>
		public string title = string.Empty;

		public string url = string.Empty;
	}

	[Serializable]
	public class NwoCampaign
	{
		public uint type_id;

		public uint message_id;

		public bool home_icon_on;

		public int end_date;

		public int adapt_type;
	}

	[Serializable]
	public class NwoCard
	{
		/// <summary>
		/// There are two identifiers of different widths. id is a signed 64-bit value and card_id
		/// is an unsigned 32-bit value, so code comparing cards must not mix them.
		/// </summary>
		public long id;

		public uint card_id;

		public int level;

		public int exp;

		public int luck_level;

		public int extra_attack_level;

		public int skill_1_level;

		public int skill_2_level;

		public int skill_3_level;

		public int skill_4_level;

		public int skill_5_level;

		public int limit_break_level;

		public bool is_lock;

		public bool is_new;
	}

	[Serializable]
	public class NwoCardflag
	{
		public long id;

		public bool isLock;

		public bool isNew;
	}

	[Serializable]
	public class NwoCashpoint
	{
		public int free_cash_point;

		public int paid_cash_point;
	}

	[Serializable]
	public class NwoCashpointshop
	{
		public uint banner_id;

		public int receivable_time;

		public bool is_enable;

		/// <summary>
		/// Neither list is created here, so both are null unless assigned, unlike the string fields
		/// below.
		/// </summary>
		public List<NwoContent> content_list;

		public List<NwoContent> loginbonus_list;

		public uint icon_id;

		public uint tab_id;

		public uint caption_id;

		public string product_name = string.Empty;

		public string product_id = string.Empty;
	}

	[Serializable]
	public class NwoCashpointshopcategory
	{
		public List<NwoCashpointshop> shop_list;

		public string category_name = string.Empty;
	}

	[Serializable]
	public class NwoChapter
	{
		public uint uid;

		/// <summary>
		/// Stages are kept in two separate lists, one for normal stages and one for hard stages;
		/// either may be null.
		/// </summary>
		public List<NwoStage> normal_stage_list;

		public List<NwoStage> hard_stage_list;
	}

	[Serializable]
	public class NwoCharacter
	{
		public uint character_id;

		public int rank;

		public int exp;

		public int tension;

		public int battle_cnt;

		public int survival;

		public int costume_hair_uid;

		public int costume_body_uid;

		public int last_touch_at;

		public bool is_new;

		public int touch_count;
	}

	[Serializable]
	public class NwoCharacterflag
	{
		public uint character_id;

		public bool is_new;
	}

	[Serializable]
	public class NwoChatinfo
	{
		public string evdevan_url = string.Empty;

		public string application_code = string.Empty;

		public string application_key = string.Empty;
	}

	[Serializable]
	public class NwoChatuserinfo
	{
		public string user_id = string.Empty;

		public string token = string.Empty;

		public string name = string.Empty;

		public string channel_id = string.Empty;

		public string channel_name = string.Empty;
	}

	[Serializable]
	public class NwoClub
	{
		public long club_id;

		public uint mark_id;

		public uint policy_type;

		public uint approval_type;

		public int member_count;

		/// <summary>
		/// The nested friend record is null unless assigned.
		/// </summary>
		public NwoFriend friend_info;

		public string name = string.Empty;

		public string introduction = string.Empty;
	}

	[Serializable]
	public class NwoClubMember
	{
		public NwoFriendTeam friend_team;

		public long approve_time;
	}

	[Serializable]
	public class NwoClubmemberprofile
	{
		public long user_id;

		public int rank;

		public uint fav_card_uid;

		public int fav_card_level;

		public int fav_card_luck_level;

		public int tank_id;

		/// <summary>
		/// This timestamp is a long here, while NwoCharacter.last_touch_at is an int, so the two
		/// are stored at different widths.
		/// </summary>
		public long last_login_at;

		public string user_name = string.Empty;

		public string comment = string.Empty;
	}
}
