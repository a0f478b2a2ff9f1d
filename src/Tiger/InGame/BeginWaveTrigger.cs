/*
 * Fires on wave starts that match an IBeginWaveCondition. StandbyWave records the wave number and
 * re-arms the trigger for any positive wave, so it can fire again on later matching waves. A wave
 * of zero or less disarms it.
 */
using brivovio;

/*
 * 특정 웨이브 시작시 특수효과 동작
 */
namespace Tiger.InGame
{
	public class BeginWaveTrigger : PassiveTrigger
	{
		protected IBeginWaveCondition _waveCondition;
		protected int _overWaveCount;

		public BeginWaveTrigger() { }

		public void Initialize( Actor owner, uint actionParamUid, ISendPassiveAction sender, IBeginWaveCondition condition ) 
		{
			Initialize( owner, actionParamUid, sender );
			_waveCondition = condition;
		}

		public override void StandbyWave( int waveCount )
		{
			_overWaveCount = waveCount;
			if (0 >= waveCount)
				canTrigger = false;
			else
				canTrigger = true;
		}

		public override bool CanTrigger()
		{
			if ( false == base.CanTrigger() )
				return false;

			// A trigger with no condition never fires.
			if ( null == _waveCondition )
				return false;

			return _waveCondition.IsMatch( _overWaveCount );
		}

		public override void Cleanup()
		{
			_waveCondition = null;
			base.Cleanup();
		}
	}

	// 특수효과 발동조건 없음
	public class UnmatchWaveCondition : IBeginWaveCondition
	{
		public UnmatchWaveCondition() { }

		/// <summary>
		/// Returns false for every wave count, so a BeginWaveTrigger using it never sends its
		/// action.
		/// </summary>
		public bool IsMatch( int waveCount ) { return false; }
	}
}
