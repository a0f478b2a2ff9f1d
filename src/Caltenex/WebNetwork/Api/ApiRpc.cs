/*
 * Calls for rooms shared by several players: listing events, searching rooms, getting or randomly
 * matching a room, then starting and finishing a stage in it. The stage start and finish replies
 * reuse the single-player types and apply routines from ApiStageStart and ApiStageFinish, so
 * changing those types changes what these calls read and store. The finish call adds a member list
 * on top, stored separately after the shared result.
 */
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
			/// <summary>
			/// Event rooms come as a dictionary keyed by string, unlike the three plain lists
			/// beside it.
			/// </summary>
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

		/// <summary>
		/// deck_id and team_id default to 0 when a caller leaves them out.
		/// </summary>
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

	// Answers with the room to join, as ApiRpcMultiinfo does.
	public class ApiRpcRandommatch : ApiCore<ApiRpcMultiinfo.Response>
	{
		/// <summary>
		/// Exposes the base Result as a plain int with no enum, so callers compare raw codes.
		/// </summary>
		public int ResultCode
		{
			get { return Result; }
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
			public ApiStageStart.Replace replace;
		}

		/// <summary>
		/// Besides the room fields, this sends the same device, ad, country and currency fields as
		/// ApiStageStart; join_type is an int.
		/// </summary>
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
			// Hands everything to ApiStageStart.ApplyReplace, which does nothing for a null
			// replace. Unlike ApiStageStart.Apply, this does not write chapter_id or battle_mode
			// to the shared network data.
			ApiStageStart.ApplyReplace(response.replace);
		}
	}

	public class ApiRpcStagefinish : ApiCore<ApiRpcStagefinish.Response>
	{
		public class Response
		{
			public ApiStageFinish.Replace replace;
			public Insert insert;
			public ApiStageFinish.Update update;
		}

		/// <summary>
		/// Deriving from ApiStageFinish.Insert lets response.insert be passed to ApplyResult as is,
		/// while adding member_list.
		/// </summary>
		public class Insert : ApiStageFinish.Insert
		{
			public List<NwoFriend> member_list;
		}

		/// <summary>
		/// Differs from ApiStageFinish by sending is_host, room_name and the bool is_alive instead
		/// of the count alive_num.
		/// </summary>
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
			ApiStageFinish.ApplyResult(response.replace, response.insert, response.update);
			// member_list is applied only after the shared result, and only when insert is
			// present.
			if (response.insert != null) {
				Put(response.insert.member_list, NetRefMultiResult.Insert);
			}
		}
	}
}
