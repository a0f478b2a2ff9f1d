/*
 * Two passenger-bonus conditions apply a tank-and-card comparer to a team: the leader condition
 * matches when the tank and the leader compare equal, the member condition when every passenger
 * seat holds a matching card.
 */
using Tiger.OutGame;

namespace Tiger.InGame.PassengerBonus
{
	public class LeaderCondition : IPassengerCondition
	{
		public bool IsMatch( Team team, ITankAndCardCompareable comparer )
		{
			if ( team == null || comparer == null ) {
				return false;
			}

			return comparer.AreEqual( team.tank, team.Leader );
		}
	}
	
	public class MemberCondition : IPassengerCondition
	{
		public bool IsMatch( Team team, ITankAndCardCompareable comparer )
		{
			if ( team == null || comparer == null ) {
				return false;
			}

			Tank tank = team.tank;
			if ( tank == null ) {
				return false;
			}

			Card[] cardList = team.card;
			if ( cardList == null ) {
				return false;
			}

			int seat = team.tank.seat;
			if ( 1 >= seat ) {
				return false;
			}

			// Seats 1 to seat - 1 are checked, so the card array needs at least seat entries; one
			// empty or unmatched seat fails the whole team.
			for ( int i = 1; i < seat; i++ ) {
				if ( cardList[i] == null ) {
					return false;
				}

				if ( !comparer.AreEqual( team.tank, cardList[i] ) ) {
					return false;
				}
			}
			return true;
		}
	}
}
