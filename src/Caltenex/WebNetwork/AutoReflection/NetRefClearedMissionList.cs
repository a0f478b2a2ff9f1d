/*
 * Adds converted server missions to PlayerStatus.current.clearedMissionList, sorts the list with
 * the element type's default ordering and logs the new count as a warning. Respace and Replace run
 * the same steps, and neither clears the list first, so existing entries stay. A null list changes
 * nothing, while an empty one still runs the sort and the log.
 */
using System.Collections.Generic;
using System.Linq;
using Tiger.OutGame;
using UnityEngine;

namespace Caltenex.WebNetwork.AutoReflection
{
	internal class NetRefClearedMissionList
	{
		public static void Respace(List<NwoMission> data)
		{
			if (data != null)
			{
				PlayerStatus.current.clearedMissionList.AddRange((from nwo in data
					select NetConvert.Convert(nwo)).ToList());
				PlayerStatus.current.clearedMissionList.Sort();
				Debug.LogWarning("clearedMissionList: " + PlayerStatus.current.clearedMissionList.Count);
			}
		}

		public static void Replace(List<NwoMission> data)
		{
			if (data != null)
			{
				PlayerStatus.current.clearedMissionList.AddRange((from nwo in data
					select NetConvert.Convert(nwo)).ToList());
				PlayerStatus.current.clearedMissionList.Sort();
				Debug.LogWarning("clearedMissionList: " + PlayerStatus.current.clearedMissionList.Count);
			}
		}
	}
}
