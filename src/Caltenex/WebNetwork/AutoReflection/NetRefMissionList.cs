/*
 * Replaces the current player's mission list with the converted missions and substitutes an empty
 * list for null input, so missionList is not left null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	internal class NetRefMissionList
	{
		public static void Replace(List<NwoMission> mission_list)
		{
			if (mission_list != null)
			{
				PlayerStatus.current.missionList = (from d in mission_list
													select d.Convert()).ToList<Mission>();
				return;
			}
			PlayerStatus.current.missionList = new List<Mission>();
		}
	}
}
