/*
 * Maintains the current player's degree list and selected degree id. Respace clears the list and
 * then runs Insert, which adds degrees or overwrites them by id.
 */
using System.Collections.Generic;
using Tiger.OutGame;

namespace Caltenex.WebNetwork.AutoReflection
{
	public class NetRefDegreeList
	{
		public static void Respace(List<uint> data)
		{
			PlayerStatus.current.degreeList.Clear();
			NetRefDegreeList.Insert(data);
		}
		public static void Insert(List<uint> data)
		{
			if (data.IsNullOrEmpty())
			{
				return;
			}
			int index = -1;
			for (int i = 0; i < data.Count; i++)
			{
				// Upsert by degreeId: an id already present is replaced in place and any other id
				// is appended; null slots in the list never match.
				index = PlayerStatus.current.degreeList.FindIndex((Degree d) => d?.degreeId == data[i]);
				if (index < 0)
				{
					PlayerStatus.current.degreeList.Add(new Degree(data[i], true));
				}
				else
				{
					PlayerStatus.current.degreeList[index] = new Degree(data[i], true);
				}
			}
		}
		public static void RespaceNowDegree(uint degree_id)
		{
			PlayerStatus.current.degreeId.Value = degree_id;
		}
	}
}
