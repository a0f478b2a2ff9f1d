/*
 * Fires once when the round counter has reached the configured round. For example, with round 3,
 * rounds 1 and 2 are refused, and round 3 or any later round fires if it has not already fired.
 */
using brivovio;

/*
 * 특정 라운드에 전투 시작시 특수효과 동작
 */
namespace Tiger.InGame
{
	public class BeginRoundTrigger : PassiveTrigger
	{
		protected RoundCounter _counter;
		protected uint _roundCount;

		public BeginRoundTrigger() { }

		public void Initialize( Actor owner, uint actionParamUid, ISendPassiveAction sender, uint roundCount, RoundCounter counter ) 
		{
			Initialize( owner, actionParamUid, sender );

			_counter = counter;
			_roundCount = roundCount;
		}

		public override bool CanTrigger()
		{
			if ( false == base.CanTrigger() )
				return false;

			if ( _counter.CurrentRound < _roundCount )
				return false;

            return true;
		}

		public override void Cleanup()
		{
			_counter = null;
			_roundCount = 0;
			base.Cleanup();
		}
	}
}
