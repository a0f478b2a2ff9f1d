namespace Tiger.InGame
{
	/// <summary>
	/// The members of each team by slot. Slots below MaxSortieTeamMemberCount are on the field;
	/// the slot after them holds the reserve. A member's JoinTeam.teamIndex is its current slot and
	/// its uniqueId the slot it was set in.
	/// </summary>
	public class TeamInfo
	{
		private Actor[][] slots = new Actor[TeamIDExtensions.TeamNum][];
		private Actor[][] firstSlots = new Actor[TeamIDExtensions.TeamNum][];
		private bool[][] downed = new bool[TeamIDExtensions.TeamNum][];
		private bool[] reserveSortied = new bool[TeamIDExtensions.TeamNum];

		public TeamInfo()
		{
			Clear();
		}

		public void Clear()
		{
			for (int i = 0; i < TeamIDExtensions.TeamNum; i++)
			{
				Clear((TeamID)i);
			}
		}

		public void Clear(TeamID id)
		{
			SetMember(id, new Actor[0]);
		}

		public void SetMember(TeamID id, Actor[] members)
		{
			slots[(int)id] = (Actor[])members.Clone();
			firstSlots[(int)id] = (Actor[])members.Clone();
			downed[(int)id] = new bool[members.Length];
			reserveSortied[(int)id] = false;
		}

		// Every slot, reserve included.
		public Actor[] GetAllMembers(TeamID id)
		{
			return slots[(int)id];
		}

		// The slots on the field.
		public Actor[] GetMembers(TeamID id)
		{
			Actor[] all = slots[(int)id];
			var members = new Actor[GetMemberNum(id)];
			System.Array.Copy(all, members, members.Length);
			return members;
		}

		public uint GetMemberNum(TeamID id)
		{
			return (uint)System.Math.Min(slots[(int)id].Length, BattleDefinitions.MaxSortieTeamMemberCount);
		}

		public Actor GetMember(TeamID id, uint index)
		{
			Actor[] all = slots[(int)id];
			return index < all.Length ? all[index] : null;
		}

		public Actor GetReserve(TeamID id)
		{
			return GetMember(id, (uint)BattleDefinitions.MaxSortieTeamMemberCount);
		}

		public bool ExistsReserve(TeamID id)
		{
			return firstSlots[(int)id].Length > BattleDefinitions.MaxSortieTeamMemberCount
				&& null != firstSlots[(int)id][BattleDefinitions.MaxSortieTeamMemberCount];
		}

		public bool IsDoneOfReserveSortie(TeamID id)
		{
			return reserveSortied[(int)id];
		}

		public bool IsAvailableReserve(TeamID id)
		{
			Actor reserve = GetReserve(id);
			return !reserveSortied[(int)id] && null != reserve && reserve.IsAlive;
		}

		public Actor FindMemberFromTeamUniqueId(TeamID id, int uniqueId)
		{
			foreach (Actor actor in slots[(int)id])
			{
				if (null != actor && actor.JoinTeam.uniqueId == uniqueId)
				{
					return actor;
				}
			}
			return null;
		}

		public bool IsAlive(TeamID id, uint index)
		{
			Actor actor = GetMember(id, index);
			return null != actor && actor.IsAlive;
		}

		public uint GetSuvivorNum(TeamID id)
		{
			uint count = 0;
			for (uint i = 0, num = GetMemberNum(id); i < num; i++)
			{
				if (IsAlive(id, i))
				{
					++count;
				}
			}
			return count;
		}

		// Lost when no member on the field is alive.
		public bool IsLose(TeamID id)
		{
			return 0 == GetSuvivorNum(id);
		}

		// The wave is decided once either side has lost.
		public bool IsDecisionEnd()
		{
			for (int i = 0; i < TeamIDExtensions.TeamNum; i++)
			{
				if (IsLose((TeamID)i))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsAliveSomeoneOnBack(TeamID id)
		{
			for (uint i = 0, num = GetMemberNum(id); i < num; i++)
			{
				Actor actor = GetMember(id, i);
				if (null != actor && actor.IsAlive && actor.IsBack())
				{
					return true;
				}
			}
			return false;
		}

		// A knocked-out member keeps its slot until it is respawned or the reserve takes it.
		public void TakeDown(TeamID id, uint index)
		{
			if (index < downed[(int)id].Length)
			{
				downed[(int)id][index] = true;
			}
		}

		public bool IsDown(TeamID id, uint index)
		{
			return index < downed[(int)id].Length && downed[(int)id][index];
		}

		public void Respawn(TeamID id, uint index, int hpAmount)
		{
			Actor actor = GetMember(id, index);
			if (null != actor)
			{
				actor.Spawn(false, hpAmount);
				downed[(int)id][index] = false;
			}
		}

		// The reserve takes a downed member's slot once, and the downed member goes to the
		// reserve slot.
		public Actor SwapReserve(TeamID id, uint index)
		{
			Actor[] all = slots[(int)id];
			uint reserveIndex = (uint)BattleDefinitions.MaxSortieTeamMemberCount;
			Actor reserve = GetReserve(id);
			if (!IsAvailableReserve(id) || index >= reserveIndex || !IsDown(id, index))
			{
				return null;
			}
			reserveSortied[(int)id] = true;
			downed[(int)id][index] = false;
			downed[(int)id][reserveIndex] = true;
			Actor leaving = all[index];
			all[index] = reserve;
			all[reserveIndex] = leaving;
			reserve.JoinTeam = new TeamIndex(id, (int)index) { uniqueId = reserve.JoinTeam.uniqueId };
			if (null != leaving)
			{
				leaving.JoinTeam = new TeamIndex(id, (int)reserveIndex) { uniqueId = leaving.JoinTeam.uniqueId };
			}
			return reserve;
		}

		// Every member back in the slot it was set in, alive and full; the reserve waits again.
		public void ResetToFirst(TeamID id)
		{
			Actor[] first = firstSlots[(int)id];
			slots[(int)id] = (Actor[])first.Clone();
			downed[(int)id] = new bool[first.Length];
			reserveSortied[(int)id] = false;
			for (int i = 0; i < first.Length; i++)
			{
				Actor actor = first[i];
				if (null == actor)
				{
					continue;
				}
				actor.JoinTeam = new TeamIndex(id, i) { uniqueId = actor.JoinTeam.uniqueId };
				actor.Spawn(BattleDefinitions.IsReserveMember((uint)i));
			}
		}
	}
}
