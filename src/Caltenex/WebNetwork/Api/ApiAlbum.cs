/*
 * Sends the card ids to update in the album, and when the reply carries a respace block, passes
 * its album list to NetRefAlbumList.Respace through Put.
 */
using System.Collections.Generic;
using Caltenex.WebNetwork.AutoReflection;

namespace Caltenex.WebNetwork
{
	public class ApiAlbumUpdate : ApiCore<ApiAlbumUpdate.Response>
	{
		public class Response
		{
			public Respace respace;
		}

		public class Respace
		{
			public List<NwoAlbum> album_list;
		}

		public ApiAlbumUpdate SetRequest(long[] update_card_ids)
		{
			Set("update_card_ids", update_card_ids);
			return this;
		}

		protected override void Apply()
		{
			var respace = response.respace;
			if (respace != null) {
				Put(respace.album_list, NetRefAlbumList.Respace);
			}
		}
	}
}
