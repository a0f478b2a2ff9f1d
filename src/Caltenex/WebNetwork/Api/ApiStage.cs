/*
 * Single-player stage calls: friend teams, start, finish, continue, skip and story talk. Start,
 * skip and talk keep chapter_id and battle_mode from the request in private fields. Their Apply
 * copies these to the shared network data before storing the reply. ApiStageStart.ApplyReplace and
 * ApiStageFinish.ApplyResult are static so that ApiRpcStagestart and ApiRpcStagefinish can reuse
 * them, and both skip any null section.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiStageFriendteamlist : ApiCore<ApiStageFriendteamlist.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoFriendTeam> friend_team_list;
		}

		/// <summary>
		/// Takes no parameters; the friend team list is replaced whole.
		/// </summary>
		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.friend_team_list, NetRefFriendTeamList.Replace);
			}
		}
	}

	public class ApiStageStart : ApiCore<ApiStageStart.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoStagewave> stage_wave_list;
			public List<NwoStagerival> stage_rival_list;
			public List<NwoStagedrop> stage_drop_list;
			public int? continue_cost;
			public int? stamina;
			public long? last_update_at;
		}

		/// <summary>
		/// Kept from SetRequest because Apply runs after the reply arrives and needs these values;
		/// they stay 0 if SetRequest was never called.
		/// </summary>
		private uint chapter_id;
		private uint battle_mode;

		public ApiStageStart SetRequest(uint stage_id, int deck_id, long friend_id, uint chapter_id, uint battle_mode, string device_id, string ad_id, string country_code, string currency_code, uint friend_team_total_power)
		{
			Set("stage_id", stage_id);
			Set("deck_id", deck_id);
			Set("friend_id", friend_id);
			Set("chapter_id", chapter_id);
			Set("battle_mode", battle_mode);
			Set("device_id", device_id);
			Set("ad_id", ad_id);
			Set("country_code", country_code);
			Set("currency_code", currency_code);
			Set("friend_team_total_power", friend_team_total_power);
			this.chapter_id = chapter_id;
			this.battle_mode = battle_mode;
			return this;
		}

		protected override void Apply()
		{
			// Written before the reply is applied, whether or not replace is present.
			Tiger.Common.Data.Instance.network_data.chapter_id = chapter_id;
			Tiger.Common.Data.Instance.network_data.battle_mode = battle_mode;
			ApplyReplace(response.replace);
		}

		// ApiRpcStagestart answers with the same stage data.
		internal static void ApplyReplace(Replace replace)
		{
			// A null replace does nothing, so callers can pass response.replace without checking
			// it.
			if (replace != null) {
				Put(replace.stage_wave_list, NetRefStageStart.ReplaceWave);
				Put(replace.stage_rival_list, NetRefStageStart.ReplaceRival);
				Put(replace.stage_drop_list, NetRefStageStart.ReplaceDrop);
				Put(replace.continue_cost, NetRefStageStart.ReplaceContinueCost);
				// Stamina and its timestamp are stored together; without last_update_at, the
				// stamina is still stored with 0.
				if (replace.stamina != null) {
					NetRefStamina.Replace(replace.stamina.Value, replace.last_update_at.GetValueOrDefault());
				}
			}
		}
	}

	public class ApiStageFinish : ApiCore<ApiStageFinish.Response>
	{
		public class Response
		{
			public Replace replace;
			public Insert insert;
			public Update update;
		}

		public class Replace
		{
			public int? level;
			public int? exp;
			public NwoStage stage_info;
			public List<NwoDropchest> ordered_list;
			public List<NwoContent> first_clear_list;
			public List<NwoContent> challenge_clear_list;
			public List<NwoDropchest> luck_bonus_list;
			public NwoEventresult event_result;
		}

		public class Insert
		{
			public List<NwoCard> card_list;
			public List<NwoTank> tank_list;
			public List<NwoCharacter> character_list;
		}

		public class Update
		{
			public List<NwoCard> card_list;
			public List<NwoCharacter> character_list;
			public List<NwoItem> item_list;
		}

		/// <summary>
		/// Set in the constructor rather than through SetRequest; alive_num is a uint count.
		/// </summary>
		public ApiStageFinish(int battle_result, int[] challenge_list, int[] rival_list, string device_id, string ad_id, string country_code, string currency_code, uint alive_num)
		{
			Set("battle_result", battle_result);
			Set("challenge_list", challenge_list);
			Set("rival_list", rival_list);
			Set("device_id", device_id);
			Set("ad_id", ad_id);
			Set("country_code", country_code);
			Set("currency_code", currency_code);
			Set("alive_num", alive_num);
		}

		protected override void Apply()
		{
			ApplyResult(response.replace, response.insert, response.update);
		}

		// ApiRpcStagefinish answers with the same result, and the members besides.
		internal static void ApplyResult(Replace replace, Insert insert, Update update)
		{
			// Level and exp are stored first, then the single stage entry is replaced, then the
			// four reward lists and the event result.
			if (replace != null) {
				Put(replace.level, NetRefPlayerStatus.Level);
				Put(replace.exp, NetRefPlayerStatus.Exp);
				// Called directly, not through Put, so it runs whenever replace is present, even
				// with a null stage_info.
				NetRefStageList.ReplaceSingle(replace.stage_info);
				Put(replace.ordered_list, NetRefBattleReward.Ordered);
				Put(replace.first_clear_list, NetRefBattleReward.FirstClear);
				Put(replace.challenge_clear_list, NetRefBattleReward.ChallengeClear);
				Put(replace.luck_bonus_list, NetRefBattleReward.LuckBonus);
				Put(replace.event_result, NetRefEventResult.Replace);
			}
			if (insert != null) {
				Put(insert.card_list, NetRefCardList.Insert);
				Put(insert.tank_list, NetRefTankList.Insert);
				Put(insert.character_list, NetRefCharacterList.Insert);
			}
			// The card and character stores get both Insert and Update calls, with inserts applied
			// first.
			if (update != null) {
				Put(update.card_list, NetRefCardList.Update);
				Put(update.character_list, NetRefCharacterList.Update);
				Put(update.item_list, NetRefItemList.Update);
			}
		}
	}

	/// <summary>
	/// Takes no request parameters; the reply only updates cash points and items.
	/// </summary>
	public class ApiStageContinue : ApiCore<ApiStageContinue.Response>
	{
		public class Response
		{
			public Update update;
		}

		public class Update
		{
			public NwoCashpoint cash_point;
			public List<NwoItem> item_list;
		}

		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.cash_point, NetRefCashPoint.UpdateCashPoint);
				Put(update.item_list, NetRefItemList.Update);
			}
		}
	}

	public class ApiStageSkip : ApiCore<ApiStageSkip.Response>
	{
		public class Response
		{
			public Replace replace;
			public Insert insert;
			public Update update;
		}

		public class Replace
		{
			public List<NwoContent> speedticket_drop_list;
			public NwoStage stage_info;
			public int? level;
			public int? exp;
			public int? stamina;
			public long? last_update_at;
		}

		public class Insert
		{
			public List<NwoCard> card_list;
		}

		public class Update
		{
			public List<NwoItem> item_list;
		}

		/// <summary>
		/// Kept like ApiStageStart's fields, so Apply can write them to the shared network data.
		/// </summary>
		private uint chapter_id;
		private uint battle_mode;

		public ApiStageSkip(uint stage_id, uint chapter_id, uint battle_mode)
		{
			Set("stage_id", stage_id);
			Set("chapter_id", chapter_id);
			Set("battle_mode", battle_mode);
			this.chapter_id = chapter_id;
			this.battle_mode = battle_mode;
		}

		protected override void Apply()
		{
			Tiger.Common.Data.Instance.network_data.chapter_id = chapter_id;
			Tiger.Common.Data.Instance.network_data.battle_mode = battle_mode;
			var replace = response.replace;
			if (replace != null) {
				// The order differs from ApplyResult: here the stage entry is replaced before
				// level and exp.
				NetRefStageList.ReplaceSingle(replace.stage_info);
				Put(replace.level, NetRefPlayerStatus.Level);
				Put(replace.exp, NetRefPlayerStatus.Exp);
				if (replace.stamina != null) {
					NetRefStamina.Replace(replace.stamina.Value, replace.last_update_at.GetValueOrDefault());
				}
			}
			var insert = response.insert;
			if (insert != null) {
				// Cards from a skip go to NetRefSpeedTicketResult.SetRewardCard rather than being
				// inserted into the card list.
				Put(insert.card_list, NetRefSpeedTicketResult.SetRewardCard);
			}
			var update = response.update;
			if (update != null) {
				Put(update.item_list, NetRefItemList.Update);
			}
		}
	}

	public class ApiStageTalk : ApiCore<ApiStageTalk.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public NwoStage stage_info;
		}

		/// <summary>
		/// Same pattern as start and skip: the values are kept here and written to the network data
		/// in Apply.
		/// </summary>
		private uint chapter_id;
		private uint battle_mode;

		public ApiStageTalk(uint stage_id, uint chapter_id, uint battle_mode)
		{
			Set("stage_id", stage_id);
			Set("chapter_id", chapter_id);
			Set("battle_mode", battle_mode);
			this.chapter_id = chapter_id;
			this.battle_mode = battle_mode;
		}

		protected override void Apply()
		{
			Tiger.Common.Data.Instance.network_data.chapter_id = chapter_id;
			Tiger.Common.Data.Instance.network_data.battle_mode = battle_mode;
			var replace = response.replace;
			if (replace != null) {
				// Only the stage entry changes; this reply has no level, stamina or reward fields.
				NetRefStageList.ReplaceSingle(replace.stage_info);
			}
		}
	}
}
