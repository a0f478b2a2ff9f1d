/*
 * Serializable record of one club notification: id, club id, sender profile id and notification
 * type.
 */
using System;
namespace Caltenex.WebNetwork
{
	[Serializable]
	public class NwoClubnotification
	{

		public long id;
		public long club_id;
		public long from_user_profile_id;
		public uint notification_type;

	}
}
