/*
 * Fires once when the number of survivors on the owner's team falls to or below a count clamped to
 * 0..5. For example, with a count of 2, three survivors are refused and two or fewer fire.
 */
using brivovio;

/*
 * 몇 명의 팀원이 남았는지에 대한 상황 Trigger
 */
namespace Tiger.InGame
{
	public class TeamLeftTrigger : PassiveTrigger
	{
		private TeamInfo info;		// 팀 정보 (생존자 정보를 확인하기 위해 필요함)
		private int borderLeftCount;

		public TeamLeftTrigger() { }

		public void Initialize( Actor owner, uint actionParamUid, ISendPassiveAction sender, int borderLeftCount, TeamInfo info ) 
		{

			Initialize( owner, actionParamUid, sender );

			int minCount = 0;
			int maxCount = 5;

			this.borderLeftCount = TBMath.Clamp(borderLeftCount, minCount, maxCount);			

			this.info = info;
		}

		public override bool CanTrigger()
		{
			if ( false == base.CanTrigger() )
				return false;

			// The team is read through owner.JoinTeam on every check, so the owner must still be
			// set, meaning Cleanup has not run.
			if ( borderLeftCount < info.GetSuvivorNum( owner.JoinTeam.teamId ) )
				return false;

            return true;
		}

		public override void Cleanup()
		{
			info = null;
			borderLeftCount = 0;
			base.Cleanup();
		}
	}
}
