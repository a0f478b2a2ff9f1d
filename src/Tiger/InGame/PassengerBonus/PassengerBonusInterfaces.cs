/*
 * Passenger bonus checks on a team, with tank-to-card matching supplied by the caller.
 */
namespace Tiger.InGame.PassengerBonus
{
	public interface ITankAndCardCompareable
	{
		bool AreEqual(OutGame.Tank tank, OutGame.Card card);
	}

	public interface IPassengerCondition
	{
		bool IsMatch(OutGame.Team team, ITankAndCardCompareable comparer);
	}
}
