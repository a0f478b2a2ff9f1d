/*
 * Sets the player's club from a server object; Insert and Update both delegate to Replace. A null
 * object or a club_id of 0 means no club: club becomes null, clubId 0 and the guild icon 0, and
 * the guild name is set to a message looked up by id.
 */
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefClub
	{
		public static void Insert(NwoClub nwoClub)
		{
			Replace(nwoClub);
		}

		public static void Update(NwoClub nwoClub)
		{
			Replace(nwoClub);
		}

		public static void Replace(NwoClub nwoClub)
		{
			if (nwoClub != null && nwoClub.club_id != 0)
			{
				Tiger.OutGame.Club club = new Tiger.OutGame.Club(nwoClub);
				PlayerStatus.current.club.club = club;
				PlayerStatus.current.club.clubId = club.id;
				PlayerStatus.current.guildName.Value = club.name;
				PlayerStatus.current.guildIcon.Value = club.mark_icon;
			}
			else
			{
				PlayerStatus.current.club.club = null;
				PlayerStatus.current.club.clubId = 0L;
				PlayerStatus.current.guildName.Value = MessageBuilder.GetMessage(9871u);
				PlayerStatus.current.guildIcon.Value = 0u;
			}
		}
	}
}
