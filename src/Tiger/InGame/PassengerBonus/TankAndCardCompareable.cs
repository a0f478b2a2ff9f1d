/*
 * Comparers that decide whether a tank and a card share a trait: attribute type, role or team
 * type. Each returns false when either side is null. TeamEquality reads the card's own TeamType
 * rather than its info.
 */
namespace Tiger.InGame.PassengerBonus
{
	public class AttributeEquality : ITankAndCardCompareable
	{
		public bool AreEqual( OutGame.Tank tank, OutGame.Card card )
		{
			if ( tank == null || card == null ) {
				return false;
			}

			return tank.info.AttributeType == card.info.AttributeType;
		}
	}

	public class RoleEquality : ITankAndCardCompareable
	{
		public bool AreEqual( OutGame.Tank tank, OutGame.Card card )
		{
			if ( tank == null || card == null ) {
				return false;
			}

			return tank.info.Role == card.info.Role;
		}
	}

	public class TeamEquality : ITankAndCardCompareable
	{
		public bool AreEqual( OutGame.Tank tank, OutGame.Card card )
		{
			if ( tank == null || card == null ) {
				return false;
			}

			return tank.info.TeamType == card.TeamType;
		}
	}
}
