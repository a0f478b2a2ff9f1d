/*
 * Wraps the tutorial calls. Requests that need parameters set them by key and return themselves,
 * and each Apply routes the reply's replace or insert section to NetRefTutorial or to the card and
 * character lists. Gashalist and Information both replace the tutorial gasha info, Gashadraw
 * replaces a single drawn card id, and Gashabind inserts cards and characters. Stagestart and
 * Stagefinish declare empty responses and override nothing, so their replies change no state here.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiTutorialGashalist : ApiCore<ApiTutorialGashalist.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public NwoGasha gasha_info;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.gasha_info, NetRefTutorial.ReplaceGashaInfo);
			}
		}
	}

	public class ApiTutorialGashadraw : ApiCore<ApiTutorialGashadraw.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			/// <summary>
			/// Nullable, so a reply with no id can be told apart from an id of 0.
			/// </summary>
			public uint? card_id;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.card_id, NetRefTutorial.ReplaceGashaDrawResult);
			}
		}
	}

	public class ApiTutorialGashabind : ApiCore<ApiTutorialGashabind.Response>
	{
		public class Response
		{
			public Insert insert;
		}

		public class Insert
		{
			public List<NwoCard> card_list;
			public List<NwoCharacter> character_list;
		}

		/// <summary>
		/// The card id is sent as a uint under card_id. The reply's insert section is then put
		/// through the Insert handlers of the card and character lists, not through Replace.
		/// </summary>
		public ApiTutorialGashabind SetRequest(uint card_id)
		{
			Set("card_id", card_id);
			return this;
		}

		protected override void Apply()
		{
			var insert = response.insert;
			if (insert != null) {
				Put(insert.card_list, NetRefCardList.Insert);
				Put(insert.character_list, NetRefCharacterList.Insert);
			}
		}
	}

	public class ApiTutorialInformation : ApiCore<ApiTutorialInformation.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public NwoGasha gasha_info;
			public List<NwoDeck> deck_list;
			public NwoStage stage_info;
			public List<NwoStagewave> stage_wave_list;
			public List<NwoStagerival> stage_rival_list;
			public List<NwoCard> card_list;
			public List<NwoTank> tank_list;
			public List<uint> function_list;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				Put(replace.gasha_info, NetRefTutorial.ReplaceGashaInfo);
				Put(replace.card_list, NetRefTutorial.ReplaceCardList);
				Put(replace.tank_list, NetRefTutorial.ReplaceTankList);
				Put(replace.deck_list, NetRefTutorial.ReplaceDeckList);
				Put(replace.stage_info, NetRefTutorial.ReplaceStageInfo);
				Put(replace.stage_wave_list, NetRefTutorial.ReplaceStageWaveList);
				Put(replace.stage_rival_list, NetRefTutorial.ReplaceStageRivalList);
				// The function list bypasses Put and goes straight to ReplaceFunctionList. That
				// call runs whenever replace is present, even if function_list itself is null.
				NetRefTutorial.ReplaceFunctionList(replace.function_list);
			}
		}
	}

	public class ApiTutorialStagestart : ApiCore<ApiTutorialStagestart.Response>
	{
		public class Response
		{
		}
	}

	public class ApiTutorialStagefinish : ApiCore<ApiTutorialStagefinish.Response>
	{
		public class Response
		{
		}
	}

	public class ApiTutorialSet : ApiCore<ApiTutorialSet.Response>
	{
		public class Response
		{
			public Replace replace;
		}

		public class Replace
		{
			public List<uint> function_list;
		}

		public ApiTutorialSet SetRequest(uint uid)
		{
			Set("uid", uid);
			return this;
		}

		protected override void Apply()
		{
			var replace = response.replace;
			if (replace != null) {
				// As in ApiTutorialInformation, this is a direct call, so a replace section with
				// no function_list still reaches ReplaceFunctionList.
				NetRefTutorial.ReplaceFunctionList(replace.function_list);
			}
		}
	}
}
