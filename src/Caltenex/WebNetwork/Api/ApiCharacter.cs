/*
 * Character interactions. Talking updates one talk record. Touching a character at a place updates
 * that character and may insert degree ids.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiCharacterTalk : ApiCore<ApiCharacterTalk.Response>
	{
		public class Response
		{
			public Update update;
		}

		public class Update
		{
			public NwoTalkinfo talk_info;
		}

		public ApiCharacterTalk SetRequest(uint talk_id)
		{
			Set("talk_id", talk_id);
			return this;
		}

		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				// UpdateSingle takes a single talk_info rather than a list. An absent talk_info
				// leaves talk state alone.
				Put(update.talk_info, NetRefTalkList.UpdateSingle);
			}
		}
	}

	public class ApiCharacterTouch : ApiCore<ApiCharacterTouch.Response>
	{
		public class Response
		{
			public Update update;
			public Insert insert;
		}

		public class Update
		{
			public NwoCharacter character;
		}

		public class Insert
		{
			public List<uint> degree_list;
		}

		/// <summary>
		/// Both ids are sent as unsigned numbers under chara_uid and place_id.
		/// </summary>
		public ApiCharacterTouch SetRequest(uint chara_uid, uint place_id)
		{
			Set("chara_uid", chara_uid);
			Set("place_id", place_id);
			return this;
		}

		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.character, NetRefCharacterList.UpdateSingle);
			}
			// The degree insert runs after the character update. An absent section or a null list
			// inserts nothing.
			var insert = response.insert;
			if (insert != null) {
				Put(insert.degree_list, NetRefDegreeList.Insert);
			}
		}
	}
}
