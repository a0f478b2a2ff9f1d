// Stands in for the game server's album/* actions: the cards the user has seen.
using System.Linq;

namespace GameServer
{
	static class AlbumApi
	{
		// The cards named are no longer new in the album.
		[Route("album/update")]
		static void Update(Call call)
		{
			var ids = call.Get<long[]>("update_card_ids") ?? new long[0];
			foreach (var album in call.User.albums.Where(a => ids.Contains(a.card_id))) album.isNew = false;
			call.Put("respace", "album_list", call.User.albums);
		}
	}
}
