/*
 * Team helpers. GetRivalID returns the opposing TeamID, with Nil for Nil or any unlisted value.
 * ToInt casts to int. TeamNum is the number of TeamID names minus one.
 */
using System;

namespace Tiger.InGame
{
	public static class TeamIDExtensions
	{
		public static TeamID GetRivalID(this TeamID myself)
		{
			switch(myself)
			{
			case TeamID.Nil:
				{
					return TeamID.Nil;
				}
			case TeamID.Own:
				{
					return TeamID.Rival;
				}
			case TeamID.Rival:
				{
					return TeamID.Own;
				}

			default: return TeamID.Nil;
			}
		}

		public static int ToInt(this TeamID myself)
		{
			return (int)myself;
		}

		public static int TeamNum = Enum.GetNames(typeof(TeamID)).Length - 1;
	}

	/// <summary>
	/// Position of an actor as team plus slot index. IsSame compares only those two fields and
	/// ignores uniqueId. The constructor always sets uniqueId to -1.
	/// </summary>
	public struct TeamIndex
	{
		public TeamID teamId;
		public int teamIndex;
		public int uniqueId;

		/// <summary>
		/// Marks an actor in no team: Nil with index -1.
		/// </summary>
		public static TeamIndex Unjoin = new TeamIndex(TeamID.Nil, -1);

		public TeamIndex(TeamID id, int index)
		{
			teamId = id;
			teamIndex = index;
			uniqueId = -1;
		}
	}

	public static class TeamIndexExtensions
	{
		public static bool IsSame(this TeamIndex myself, TeamIndex other)
		{
			return (myself.teamId == other.teamId && myself.teamIndex == other.teamIndex);
		}
	}
}
