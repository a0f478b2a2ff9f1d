/*
 * Fires once when the owner's HP rate is at or below a border set from a percentage clamped to
 * 0..100. For example, 30 becomes a border of 0.3, and an HPRate of 0.25 fires. Values above 100
 * act as 100.
 */
using brivovio;

/*
 * 체력 상태 특정 비율 아래가 되었을 때 특수효과 동작
 */
namespace Tiger.InGame
{
	public class HpBorderTrigger : PassiveTrigger
	{
		private TBFixedDecimal border; 	// 기준 퍼센트 

		public HpBorderTrigger() { }

		public void Initialize( Actor owner, uint actionParamUid, ISendPassiveAction sender, int borderHpRate ) 
		{
			Initialize( owner, actionParamUid, sender );

			int minRate = 0;
			int maxRate = 100;

			borderHpRate = TBMath.Clamp(borderHpRate, minRate, maxRate);

			border = new TBFixedDecimal( borderHpRate ) / new TBFixedDecimal( maxRate );
		}

		public override bool CanTrigger()
		{
			if ( false == base.CanTrigger() )
				return false;

			return border >= owner.CurrentSpec.Core.HPRate;
		}

		public override void Cleanup()
		{
			border = TBFixedDecimal.Zero;
			base.Cleanup();
		}
	}
}
