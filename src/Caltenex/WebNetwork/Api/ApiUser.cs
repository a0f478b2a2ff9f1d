/*
 * Covers the account calls, from registering the time and creating the user through prelogin and
 * login to later profile edits. Each class stores its request fields with Set, either in a
 * constructor or in a chainable SetRequest. Its Apply reads the inherited response, checks each
 * section for null and passes values to NetRef handlers, mostly through Put. Create hands the
 * token key, profile id and uuid to NetRefUser together, prelogin stores the session key, and
 * login spreads its profile fields over many handlers before flagging the player as logged in.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiUserRegistertime : ApiCore<ApiUserRegistertime.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			/// <summary>
			/// Non-nullable, so it holds 0 unless the reply sets it, and that 0 would still be
			/// passed to ReplaceUsertimesynchronization.
			/// </summary>
			public long server_time;
		}

		/// <summary>
		/// Takes its only parameter in the constructor, so there is no SetRequest to call after
		/// new.
		/// </summary>
		public ApiUserRegistertime(string uuid)
		{
			Set("uuid", uuid);
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				NetRefUser.ReplaceUsertimesynchronization(replace.server_time);
			}
		}
	}

	public class ApiUserCreate : ApiCore<ApiUserCreate.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public string token_key;
			public long user_profile_id;
			public string uuid;
			public string user_name;
		}

		/// <summary>
		/// The eight strings are set in parameter order, each under a key that matches its name.
		/// </summary>
		public ApiUserCreate SetRequest(string uuid, string user_name, string device_id, string ad_id, string country_code, string currency_code, string device_model, string device_info)
		{
			Set("uuid", uuid);
			Set("user_name", user_name);
			Set("device_id", device_id);
			Set("ad_id", ad_id);
			Set("country_code", country_code);
			Set("currency_code", currency_code);
			Set("device_model", device_model);
			Set("device_info", device_info);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				// The three values go in one direct call rather than through Put, so they reach
				// ReplaceTokenKey together exactly as the reply holds them.
				NetRefUser.ReplaceTokenKey(replace.token_key, replace.user_profile_id, replace.uuid);
				Put(replace.user_name, NetRefUser.ReplaceUserName);
			}
		}
	}

	public class ApiUserPrelogin : ApiCore<ApiUserPrelogin.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public string session_key;
		}

		public ApiUserPrelogin SetRequest(string uuid, string device_info)
		{
			Set("uuid", uuid);
			Set("device_info", device_info);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				// Called directly, so a replace section with no session_key passes null to
				// ReplaceSessionKey.
				NetRefUser.ReplaceSessionKey(replace.session_key);
			}
		}
	}

	/// <summary>
	/// The player's profile and session state; a successful login marks the player as logged in.
	/// </summary>
	public class ApiUserLogin : ApiCore<ApiUserLogin.Response>
	{
		public class Response
		{
			public Replace replace;
			/// <summary>
			/// Read separately from replace and after it; only loginbonus_list lives here.
			/// </summary>
			public Respace respace;
		}

		public class Replace
		{
			public string user_name;
			public long? user_profile_id;
			public int? level;
			public int? exp;
			public string comment;
			public int? max_card_available;
			public int? max_tank_available;
			public int? user_birthday;
			public int? stamina;
			public long? last_update_at;
			public uint? degree_id;
			public int? friend_coin;
			public NwoCashpoint cash_point;
			public NwoConfiguration configuration;
			public NwoChatinfo chat_info;
			public NwoChatuserinfo chat_user_info;
			public List<uint> service_maintenance;
		}

		public class Respace
		{
			public List<NwoLoginbonus> loginbonus_list;
		}

		/// <summary>
		/// The four values are stored at construction under their own names, so the object is ready
		/// to send once built, with no chainable setter.
		/// </summary>
		public ApiUserLogin(string device_id, string ad_id, string country_code, string currency_code)
		{
			Set("device_id", device_id);
			Set("ad_id", ad_id);
			Set("country_code", country_code);
			Set("currency_code", currency_code);
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.user_name, NetRefUser.ReplaceUserName);
				Put(replace.user_profile_id, NetRefUser.ReplaceUserProfileId);
				Put(replace.level, NetRefPlayerStatus.Level);
				Put(replace.exp, NetRefPlayerStatus.Exp);
				Put(replace.comment, NetRefPlayerStatus.Comment);
				Put(replace.max_card_available, NetRefPlayerStatus.CardMaxAvailable);
				Put(replace.max_tank_available, NetRefPlayerStatus.TankMaxAvailable);
				Put(replace.user_birthday, NetRefPlayerStatus.UserBirthday);
				// Stamina and its timestamp are applied as a pair, and only when stamina is
				// present. A missing last_update_at becomes 0, so stamina 40 with no timestamp
				// calls Replace(40, 0).
				if (replace.stamina != null) {
					NetRefStamina.Replace(replace.stamina.Value, replace.last_update_at.GetValueOrDefault());
				}
				// The degree id goes to RespaceNowDegree, the same handler ApiUserSetdegree uses.
				Put(replace.degree_id, NetRefDegreeList.RespaceNowDegree);
				Put(replace.friend_coin, NetRefSupport.ReplaceFriendCoin);
				Put(replace.cash_point, NetRefCashPoint.UpdateCashPoint);
				Put(replace.configuration, NetRefConfiguration.ReplaceConfiguration);
				Put(replace.chat_info, NetRefChat.ReplaceChatInfo);
				Put(replace.chat_user_info, NetRefChat.ReplaceChatUserInfo);
				Put(replace.service_maintenance, NetRefServiceMaintenance.Replace);
			}
			var respace = response.respace;
			if (respace != null) {
				Put(respace.loginbonus_list, NetRefLoginBonus.Respace);
			}
			// Runs after both sections and outside their null checks, so any reply that reaches
			// Apply marks the player logged in, even one with neither section.
			Tiger.OutGame.PlayerStatus.current.isLogined = true;
		}
	}

	public class ApiUserInformation : ApiCore<ApiUserInformation.Response>
	{
		public class Response
		{
			public Replace replace;
			public Respace respace;
		}

		public class Replace
		{
			public List<NwoItem> item_list;
			public List<NwoDeck> deck_list;
			public long? fav_card_id;
			public List<NwoTalkinfo> talk_info_list;
		}

		public class Respace
		{
			public List<NwoCard> card_list;
			public List<NwoTank> tank_list;
			public List<NwoCharacter> character_list;
			public List<NwoTeam> team_list;
			public List<uint> degree_list;
			public List<NwoAlbum> album_list;
			public List<NwoCostumeInfo> costume_list;
		}

		protected override void Apply()
		{
			// Respace lists are put first and replace values second. The card, tank, character,
			// team, degree, album and costume handlers therefore run before items, decks, the
			// favourite card and talk info.
			var respace = response.respace;
			if (respace != null) {
				Put(respace.card_list, NetRefCardList.Respace);
				Put(respace.tank_list, NetRefTankList.Respace);
				Put(respace.character_list, NetRefCharacterList.Respace);
				Put(respace.team_list, NetRefTeamList.Respace);
				Put(respace.degree_list, NetRefDegreeList.Respace);
				Put(respace.album_list, NetRefAlbumList.Respace);
				Put(respace.costume_list, NetRefCostume.Respace);
			}
			var replace = response.replace;
			if (replace != null) {
				Put(replace.item_list, NetRefItemList.Replace);
				Put(replace.deck_list, NetRefDeckList.Replace);
				Put(replace.fav_card_id, NetRefPlayerStatus.FavoriteCard);
				Put(replace.talk_info_list, NetRefTalkList.Replace);
			}
		}
	}

	public class ApiUserSetname : ApiCore<ApiUserSetname.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public string user_name;
		}

		public ApiUserSetname SetRequest(string user_name)
		{
			Set("user_name", user_name);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.user_name, NetRefUser.ReplaceUserName);
			}
		}
	}

	public class ApiUserSetcomment : ApiCore<ApiUserSetcomment.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public string comment;
		}

		public ApiUserSetcomment SetRequest(string comment)
		{
			Set("comment", comment);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.comment, NetRefPlayerStatus.Comment);
			}
		}
	}

	public class ApiUserChangefavcard : ApiCore<ApiUserChangefavcard.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public long? fav_card_id;
		}

		/// <summary>
		/// The id is sent as a plain long. The reply's nullable fav_card_id goes through the same
		/// FavoriteCard handler that ApiUserInformation uses.
		/// </summary>
		public ApiUserChangefavcard SetRequest(long fav_card_id)
		{
			Set("fav_card_id", fav_card_id);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.fav_card_id, NetRefPlayerStatus.FavoriteCard);
			}
		}
	}

	public class ApiUserRecoverstamina : ApiCore<ApiUserRecoverstamina.Response>
	{
		/// <summary>
		/// With no explicit values, Ticket is 0 and CashPoint is 1. SetRequest takes an int, so
		/// callers pass the cast; for example, (int)ConsumeType.CashPoint sends 1.
		/// </summary>
		public enum ConsumeType
		{
			Ticket,
			CashPoint,
		}

		public class Response
		{
			public Replace replace;
			public Update update;
		}

		public class Replace
		{
			public int? stamina;
			public long? last_update_at;
		}

		public class Update
		{
			public List<NwoItem> item_list;
			public NwoCashpoint cash_point;
		}

		public ApiUserRecoverstamina SetRequest(int consume_type)
		{
			Set("consume_type", consume_type);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				// Same pairing as login: only a present stamina triggers Replace, and a null
				// last_update_at is read as 0.
				if (replace.stamina != null) {
					NetRefStamina.Replace(replace.stamina.Value, replace.last_update_at.GetValueOrDefault());
				}
			}
			var update = response.update;
			// Items and cash point come in the update section, are applied after stamina, and go
			// to the Update handlers rather than Replace.
			if (update != null) {
				Put(update.item_list, NetRefItemList.Update);
				Put(update.cash_point, NetRefCashPoint.UpdateCashPoint);
			}
		}
	}

	public class ApiUserSetdegree : ApiCore<ApiUserSetdegree.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public uint? degree_id;
		}

		/// <summary>
		/// The degree id is set in the constructor, and the reply's degree is then applied through
		/// RespaceNowDegree.
		/// </summary>
		public ApiUserSetdegree(uint degree_id)
		{
			Set("degree_id", degree_id);
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.degree_id, NetRefDegreeList.RespaceNowDegree);
			}
		}
	}

	public class ApiUserRegisterbirthday : ApiCore<ApiUserRegisterbirthday.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public int? user_birthday;
		}

		/// <summary>
		/// The birthday is sent as the int it was given; no range check happens here.
		/// </summary>
		public ApiUserRegisterbirthday(int user_birthday)
		{
			Set("user_birthday", user_birthday);
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.user_birthday, NetRefPlayerStatus.UserBirthday);
			}
		}
	}
}
