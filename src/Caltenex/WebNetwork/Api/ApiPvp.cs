/*
 * Client side of the PvP calls: league info, rankings, rival matching, pre-battle versus info, the
 * battle result and ticket refills. Each class builds its request with Set, and Apply routes the
 * fields of the reply's update or replace section to per-value stores. Several calls share stores.
 * pvp_ticket_num is written by info, vsinfo and fillticket, and user_league by info and finish, so
 * whichever reply is applied last decides what those stores hold.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiPvpInfo : ApiCore<ApiPvpInfo.Response>
	{
		public class Response
		{
			public Update update;
		}

		public class Update
		{
			public uint? info_uid;
			public int? pvp_ticket_num;
			public long? league_start_time;
			public long? league_end_time;
			public int? league_entry_count;
			public int? next_win_bonus_point;
			public NwoUserleague user_league;
			public NwoPvpRankResult rank_result;
		}

		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.info_uid, NetRefPvpInfoUid.Update);
				Put(update.pvp_ticket_num, NetRefPvpTicketNum.Update);
				Put(update.league_start_time, NetRefPvpLeagueStartTime.Update);
				Put(update.league_end_time, NetRefPvpLeagueEndTime.Update);
				Put(update.league_entry_count, NetRefPvpLeagueEntryCount.Update);
				Put(update.next_win_bonus_point, NetRefPvpNextWinBonusPoint.Update);
				Put(update.user_league, NetRefPvpUserLeague.Update);
				Put(update.rank_result, NetRefPvpRankResult.Update);
			}
		}
	}

	public class ApiPvpRanking : ApiCore<ApiPvpRanking.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoLeaguerank> top_ranking;
			public List<NwoLeaguerank> user_ranking;
			public long? update_time;
		}

		/// <summary>
		/// Sends one timestamp. The reply carries its own update_time, which Apply stores through
		/// NetRefPvpUpdateTime.
		/// </summary>
		public ApiPvpRanking SetRequest(long last_update_time)
		{
			Set("last_update_time", last_update_time);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.top_ranking, NetRefPvpTopRanking.Replace);
				Put(replace.user_ranking, NetRefPvpUserRanking.Replace);
				Put(replace.update_time, NetRefPvpUpdateTime.Update);
			}
		}
	}

	/// <summary>
	/// Takes no request parameters; the reply's rival decks replace the stored list of opponents.
	/// </summary>
	public class ApiPvpMatchinglist : ApiCore<ApiPvpMatchinglist.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoFriendDeck> rival_deck_list;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.rival_deck_list, NetRefPvpVsUserList.Replace);
			}
		}
	}

	public class ApiPvpVsinfo : ApiCore<ApiPvpVsinfo.Response>
	{
		public class Response
		{
			public Replace replace;
			public Update update;
		}

		public class Replace
		{
			public NwoFriendDeck vs_user_info;
			public uint vs_user_fav_card_uid;
		}

		public class Update
		{
			public int? pvp_ticket_num;
		}

		/// <summary>
		/// Both ids are set in the constructor, not through a chained SetRequest.
		/// </summary>
		public ApiPvpVsinfo(long vs_user_profile_id, int deck_id)
		{
			Set("vs_user_profile_id", vs_user_profile_id);
			Set("deck_id", deck_id);
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.vs_user_info, NetRefPvpVsUserInfo.Replace);
				// vs_user_fav_card_uid is a plain uint, not nullable, so whenever replace is
				// present it is passed straight to its store instead of through Put.
				NetRefPvpVsUserFavCardUid.Replace(replace.vs_user_fav_card_uid);
			}
			// The versus-info reply also returns the ticket count, and this writes it to the same
			// store that ApiPvpInfo uses.
			var update = response.update;
			if (update != null) {
				Put(update.pvp_ticket_num, NetRefPvpTicketNum.Update);
			}
		}
	}

	public class ApiPvpFinish : ApiCore<ApiPvpFinish.Response>
	{
		public class Response
		{
			public Update update;
		}

		public class Update
		{
			public int? add_point;
			public NwoUserleague user_league;
		}

		/// <summary>
		/// battle_result is sent as an int; the reply gives the points added and the new league
		/// state.
		/// </summary>
		public ApiPvpFinish SetRequest(int battle_result)
		{
			Set("battle_result", battle_result);
			return this;
		}

		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.add_point, NetRefPvpAddPoint.Update);
				Put(update.user_league, NetRefPvpUserLeague.Update);
			}
		}
	}

	public class ApiPvpFillticket : ApiCore<ApiPvpFillticket.Response>
	{
		public class Response
		{
			public Update update;
		}

		public class Update
		{
			public int? pvp_ticket_num;
			public List<NwoItem> item_list;
			public NwoCashpoint cash_point;
		}

		/// <summary>
		/// consume_type is sent as an int; the reply can update items and cash points along with
		/// the ticket count.
		/// </summary>
		public ApiPvpFillticket SetRequest(int consume_type)
		{
			Set("consume_type", consume_type);
			return this;
		}

		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.pvp_ticket_num, NetRefPvpTicketNum.Update);
				Put(update.item_list, NetRefItemList.Update);
				Put(update.cash_point, NetRefCashPoint.UpdateCashPoint);
			}
		}
	}
}
