using System.Collections.Generic;

namespace Tiger.InGame
{
	/// <summary>
	/// Reserve tanks asked to sortie. A request waits until the turn ends; Sortie then puts the
	/// reserve in the requested slot and brings its tank onto the field.
	/// </summary>
	public class SortieSchedule
	{
		private struct SortieRequest
		{
			public TeamID id;
			public int arriveToTeamIndex;
		}

		private List<SortieRequest> requests;

		public bool HasRequest
		{
			get { return null != requests && 0 < requests.Count; }
		}

		public void Initialize()
		{
			requests = new List<SortieRequest>();
		}

		public void Dispose()
		{
			requests = null;
		}

		public void ClearRequest()
		{
			requests.Clear();
		}

		// One request per team; a second one for the same team is refused.
		public bool Request(TeamID id, int arriveToTeamIndex)
		{
			if (requests.Exists(r => r.id == id))
			{
				return false;
			}
			requests.Add(new SortieRequest { id = id, arriveToTeamIndex = arriveToTeamIndex });
			return true;
		}

		public void Sortie(List<TankView> dstSortieViews)
		{
			BattleManager manager = BattleManager.Instance;
			TeamInfo team = manager.Info.Team;
			foreach (SortieRequest request in requests)
			{
				Actor leaving = team.GetMember(request.id, (uint)request.arriveToTeamIndex);
				Actor reserve = team.SwapReserve(request.id, (uint)request.arriveToTeamIndex);
				if (null == reserve)
				{
					continue;
				}
				reserve.Spawn(false);

				// The reserve's own panel takes the downed member's place.
				if (TeamID.Own == request.id && null != manager.Views.FixUI)
				{
					manager.Views.FixUI.Players.SwitchPosition(BattleDefinitions.MaxSortieTeamMemberCount, request.arriveToTeamIndex);
				}

				TankView view = manager.Views.SwitchAndReadySortieTank(leaving, reserve, manager.Info.Stage.CurrentWave.uid);
				if (null == view)
				{
					continue;
				}
				view.ResetGauge();
				view.PlayAnimation(TankAnimationID.FrameIn, reserve.CommanderRarity);
				dstSortieViews.Add(view);
			}
			requests.Clear();
		}
	}
}
