/*
 * 패시브 스킬의 특수효과에 대한 생성 객체
 */
namespace Tiger.InGame
{
	/// <summary>
	/// Maps a passive skill row's trigger type to a configured trigger.
	/// </summary>
	public class PassiveTriggerFactory
	{
		/// <summary>
		/// One shared nil trigger is handed out for every non-firing case; it is never cleaned up
		/// per owner.
		/// </summary>
		private static IPassiveTrigger nilTrigger = new NilPassiveTrigger();
		private ISendPassiveAction sender;

		public PassiveTriggerFactory() {}

		public void Initialize( ISendPassiveAction sender )
		{
			this.sender = sender;
		}

		public IPassiveTrigger Create( Actor actor, uint actionParamUid, uint passiveParamUid )
		{
			// A zero uid of either kind means the passive does not apply.
			if( 0 == actionParamUid || 0 == passiveParamUid )
                return nilTrigger;

			// ActionParam, PassiveParam이 사용 될 수 있는 경우
			// 1. 캐릭터의 idle (actionParam)
			// 2. side skill (actionParam)
			// 3. 캐릭터의 버프 (passiveParam)
			DBaccessor.BATTLEPASSIVESKILL passive = DBaccessor.DB.Instance.BattlePassiveSkill[passiveParamUid];
			switch ( passive.trigger )
			{
				case 1:		// 특정 웨이브가 시작 될 때 (wave 1)
				{
					BeginWaveTrigger temp = new BeginWaveTrigger();
					// Compares with index 1 exactly, against whatever index StandbyWave passes.
					IBeginWaveCondition condition = new WaveEquality( 1 );
					temp.Initialize( actor, actionParamUid, sender, condition );
					return temp;
				}
				case 2:		// 특정 웨이브가 시작 될 때 (wave n)
				{
					BeginWaveTrigger temp = new BeginWaveTrigger();

					// arg0: 아군의 wave 인덱스, 서버와 동일함 0:1웨이브, 1:2웨이브, 2:3웨이브...
					int waveCount = passive.args[0];

					IBeginWaveCondition condition = null;
				
					// arg1: 1:이상, 2:일치, 그 외:발동 안 함
					switch ( passive.args[1] )
					{
						case 2:
							condition = new WaveEquality( waveCount );
							break;
						case 1:
							condition = new WaveGreaterEquality( waveCount );
							break;
						default:
							condition = new UnmatchWaveCondition();
							break;
					}

					temp.Initialize( actor, actionParamUid, sender, condition );
					return temp;
				}
				// args[0] is a health percentage and is clamped to 0..100 in the trigger.
				case 3:		// 특정 체력 비율보다 낮아졌을 때
				{
					HpBorderTrigger temp = new HpBorderTrigger();

					// arg0: 체력 비율
					temp.Initialize( actor, actionParamUid, sender, passive.args[0] );
					return temp;
				}
				// args[0] is clamped to 0..5 in the trigger; it fires when survivors are at or
				// below it.
				case 4:		// 남은 팀원 수가 기준 이하일 때
				{
					TeamLeftTrigger temp = new TeamLeftTrigger();

					// arg0: 팀 상황 0:팀 전멸, 1:팀 중 한명이 죽음, 2:팀 중 2명이 죽음, ...
					temp.Initialize( actor, actionParamUid, sender, passive.args[0], BattleManager.Instance.Info.Team );
					return temp;
				}
				case 5:		// 특정 상태 이상에 걸렸을 때
				{
                    uint[] args = null;
                    // A zero first argument passes null, so any bad status fires; otherwise every
                    // argument becomes a group uid and zeros are skipped.
                    if ( 0 != ( ulong ) passive.args[0] )
                    {
                        args = new uint[passive.args.Length];
                        for (int i = 0; i < args.Length; ++i)
                            args[i] = ( uint ) passive.args[i];
                    }

                    StatusEffectTrigger temp = new StatusEffectTrigger();
					temp.Initialize( actor, actionParamUid, sender, args );
					return temp;
				}
                case 6:     // 특정 라운드 시작시
                {
					// 0을 보내면 기본값 1을 보낸다
					if(0 >= passive.args[0])
						passive.args[0] = 1;

					BeginRoundTrigger temp = new BeginRoundTrigger();

					temp.Initialize( actor, actionParamUid, sender, (uint)passive.args[0], BattleManager.Instance.RoundCounter );
					return temp;
                }
			}
            // Unknown trigger types yield the nil trigger.
            return nilTrigger;
		}

		public void Cleanup()
		{
			sender = null;
		}
	}
}
