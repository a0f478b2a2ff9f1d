/*
 * Pairs one actor with a decision strategy and asks it to act, skipping knocked-out actors and a
 * null strategy.
 */
namespace Tiger.InGame
{
	public class BattleBot
	{
		private IBotDecision decider;
		private Actor actor;

		public BattleBot( Actor controlTo, IBotDecision decision )
		{
			actor = controlTo;
			decider = decision;
		}

		public bool TryDecide()
		{
			if ( actor.IsKnockOut ) {
				return false;
			}

			if ( decider == null ) {
				return false;
			}

			return decider.TryDecide( actor );
		}
	}
}
