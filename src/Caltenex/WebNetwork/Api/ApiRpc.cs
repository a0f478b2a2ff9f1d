using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiRpcStagelist : ApiCore<ApiRpcStagelist.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<NwoMultievent> multi_event_list;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.multi_event_list, NetRefMultiEvent.Replace);
			}
		}
	}

	public class ApiRpcSearch : ApiCore<ApiRpcSearch.Response>
	{
		public class Response
		{
			public Respace respace;
		}

		public class Respace
		{
			public List<NwoRoom> room_list;
			public List<NwoRoom> club_room_list;
			public List<NwoRoom> follow_room_list;
			public Dictionary<string, NwoMultieventsearch> event_room_list;
		}

		public ApiRpcSearch SetRequest(string room_name)
		{
			Set("room_name", room_name);
			return this;
		}

		protected override void Apply()
		{
			var respace = response.respace;
			if (respace != null) {
				Put(respace.room_list, NetRefRoomList.RespaceRoomList);
				Put(respace.club_room_list, NetRefRoomList.RespaceClubList);
				Put(respace.follow_room_list, NetRefRoomList.RespaceFollowList);
				Put(respace.event_room_list, NetRefRoomList.RespaceEventRoomList);
			}
		}
	}

	public class ApiRpcMultiinfo : ApiCore<ApiRpcMultiinfo.Response>
	{
		public class Response
		{
			public Respace respace;
		}

		public class Respace
		{
			public string address;
			public string roomname;
		}

		public ApiRpcMultiinfo SetRequest(string room_name, uint event_id, uint stage_id, int deck_id = 0, int team_id = 0)
		{
			Set("room_name", room_name);
			Set("event_id", event_id);
			Set("stage_id", stage_id);
			Set("deck_id", deck_id);
			Set("team_id", team_id);
			return this;
		}
	}

	public class ApiRpcRandommatch : ApiCore<ApiRpcRandommatch.Response>
	{
		public int ResultCode
		{
			get { return Result; }
		}

		public class Response
		{
			public Respace respace;
		}

		public class Respace
		{
			public string address;
			public string roomname;
		}

		public ApiRpcRandommatch SetRequest(uint event_id, uint stage_id, int deck_id, int team_id)
		{
			Set("event_id", event_id);
			Set("stage_id", stage_id);
			Set("deck_id", deck_id);
			Set("team_id", team_id);
			return this;
		}
	}

	public class ApiRpcStagestart : ApiCore<ApiRpcStagestart.Response>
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

		public ApiRpcStagestart SetRequest(uint stage_id, bool is_host, string room_name, string device_id, string ad_id, string country_code, string currency_code, int join_type)
		{
			Set("stage_id", stage_id);
			Set("is_host", is_host);
			Set("room_name", room_name);
			Set("device_id", device_id);
			Set("ad_id", ad_id);
			Set("country_code", country_code);
			Set("currency_code", currency_code);
			Set("join_type", join_type);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.stage_wave_list, NetRefStageStart.ReplaceWave);
				Put(replace.stage_rival_list, NetRefStageStart.ReplaceRival);
				Put(replace.stage_drop_list, NetRefStageStart.ReplaceDrop);
				Put(replace.continue_cost, NetRefStageStart.ReplaceContinueCost);
				if (replace.stamina != null) {
					NetRefStamina.Replace(replace.stamina.Value, replace.last_update_at.GetValueOrDefault());
				}
			}
		}
	}

	public class ApiRpcStagefinish : ApiCore<ApiRpcStagefinish.Response>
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
			public List<NwoFriend> member_list;
		}

		public class Update
		{
			public List<NwoCard> card_list;
			public List<NwoCharacter> character_list;
			public List<NwoItem> item_list;
		}

		public ApiRpcStagefinish(int battle_result, int[] challenge_list, int[] rival_list, bool is_host, string room_name, string device_id, string ad_id, string country_code, string currency_code, bool is_alive)
		{
			Set("battle_result", battle_result);
			Set("challenge_list", challenge_list);
			Set("rival_list", rival_list);
			Set("is_host", is_host);
			Set("room_name", room_name);
			Set("device_id", device_id);
			Set("ad_id", ad_id);
			Set("country_code", country_code);
			Set("currency_code", currency_code);
			Set("is_alive", is_alive);
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.level, NetRefPlayerStatus.Level);
				Put(replace.exp, NetRefPlayerStatus.Exp);
				NetRefStageList.ReplaceSingle(replace.stage_info);
				Put(replace.ordered_list, NetRefBattleReward.Ordered);
				Put(replace.first_clear_list, NetRefBattleReward.FirstClear);
				Put(replace.challenge_clear_list, NetRefBattleReward.ChallengeClear);
				Put(replace.luck_bonus_list, NetRefBattleReward.LuckBonus);
				Put(replace.event_result, NetRefEventResult.Replace);
			}
			var insert = response.insert;
			if (insert != null) {
				Put(insert.card_list, NetRefCardList.Insert);
				Put(insert.tank_list, NetRefTankList.Insert);
				Put(insert.character_list, NetRefCharacterList.Insert);
				Put(insert.member_list, NetRefMultiResult.Insert);
			}
			var update = response.update;
			if (update != null) {
				Put(update.card_list, NetRefCardList.Update);
				Put(update.character_list, NetRefCharacterList.Update);
				Put(update.item_list, NetRefItemList.Update);
			}
		}
	}
}
