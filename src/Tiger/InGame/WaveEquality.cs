namespace Tiger.InGame
{
	// 몬스터 웨이브 진행 상황이 특정 웨이브일 경우 만족
	public class WaveEquality : IBeginWaveCondition
	{
		protected int _triggerWaveCount;

		public WaveEquality( int triggerWaveCount )
		{
			_triggerWaveCount = triggerWaveCount;
		}

		public virtual bool IsMatch( int waveCount )
		{
			return waveCount == _triggerWaveCount;
		}
	}

	// 몬스터 웨이브 진행 상황이 특정 웨이브 이상이면 만족
	public class WaveGreaterEquality : WaveEquality
	{
		public WaveGreaterEquality( int triggerWaveCount ) : base( triggerWaveCount ) {}
		public override bool IsMatch( int waveCount )
		{
			// 기존 조건을 만족하는 경우
			if ( base.IsMatch( waveCount ) )
				return true;

			// 몬스터 웨이브 진행 상황이 특정 웨이브보다 큰 경우 조건 만족
			return waveCount > _triggerWaveCount;
		}
	}
}
