/*
 * Costume requests: changing a character's hair and body, and setting costume flags. Both calls
 * apply only the update section, to character or costume state respectively.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiCostumeChange : ApiCore<ApiCostumeChange.Response>
	{
		public class Response
		{
			public Respace respace;
			public Update update;
		}

		public class Respace
		{
			public int costume_body_uid;
			public int costume_hair_uid;
		}

		public class Update
		{
			public List<NwoCharacter> character_list;
		}

		/// <summary>
		/// The character, hair and body ids are sent as ints.
		/// </summary>
		public ApiCostumeChange SetRequest(int chara_uid, int hair_id, int body_id)
		{
			Set("chara_uid", chara_uid);
			Set("hair_id", hair_id);
			Set("body_id", body_id);
			return this;
		}

		/// <summary>
		/// Only update.character_list is applied. The respace body and hair uids are plain ints and
		/// remain on response after Apply.
		/// </summary>
		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.character_list, NetRefCharacterList.Update);
			}
		}
	}

	public class ApiCostumeSetstate : ApiCore<ApiCostumeSetstate.Response>
	{
		public class Response
		{
			public Update update;
		}

		public class Update
		{
			public List<NwoCostumeInfo> costume_list;
		}

		/// <summary>
		/// The array is serialized as a JSON array under costume_list.
		/// </summary>
		public ApiCostumeSetstate SetRequest(NwoCostumeflag[] costume_list)
		{
			Set("costume_list", costume_list);
			return this;
		}

		protected override void Apply()
		{
			var update = response.update;
			if (update != null) {
				Put(update.costume_list, NetRefCostume.Update);
			}
		}
	}
}
