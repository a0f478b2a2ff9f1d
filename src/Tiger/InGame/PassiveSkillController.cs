/*
 * 패시브 스킬에 대한 트리거와 효과 참조를 맺어주는 객체
 */
namespace Tiger.InGame
{
	public class PassiveSkillController
	{
        private IPassiveTrigger[] triggers;

		/// <summary>
		/// Builds one trigger per setting in the same order through the provider, which hands back
		/// the do-nothing trigger for zero ids.
		/// </summary>
		public PassiveSkillController( Actor owner, PassiveSettings[] settings, PassiveProvider provider )
		{
            triggers = new IPassiveTrigger[settings.Length];
            for ( int i = 0; i < triggers.Length; ++i )
                triggers[i] = provider.CreateTrigger( owner, settings[i].actionParamUid, settings[i].passiveParamUid );
		}

		public void StandbyWave( int waveCount )
        {
            for ( int i = 0; i < triggers.Length; ++i )
                triggers[i].StandbyWave( waveCount );
        }

		/// <summary>
		/// Every trigger is asked, with no early exit, so all triggers that can fire send their
		/// actions in this one call. The result is true if at least one did.
		/// </summary>
		public bool MightTrigger()
		{
			int addInterruptCount = 0;
			for ( int i = 0; i < triggers.Length; ++i )
            {
                if ( triggers[i].MightTrigger() )
                    ++addInterruptCount;
            }

			return ( 0 < addInterruptCount );
		}

		public void Cleanup()
        {
            for ( int i = 0; i < triggers.Length; ++i )
                triggers[i].Cleanup();
        }

		public void ResetTrigger()
		{
			for ( int i = 0; i < triggers.Length; ++i )
				triggers[i].ResetTrigger();
		}
	}
}
