/*
 * Replaces the player's card album with one Album per server entry; a null or empty list keeps the
 * old album.
 */
using System.Collections.Generic;
using System.Linq;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefAlbumList
	{
		public static void Respace(List<NwoAlbum> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			PlayerStatus.current.cardAlbum = (from a in data
				select new Album(a)).ToList();
		}
	}
}
