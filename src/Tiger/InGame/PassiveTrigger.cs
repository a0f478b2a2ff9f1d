/*
 * Shared base for one-shot passive triggers. Initialize arms the trigger. MightTrigger asks
 * CanTrigger, where subclasses add their own conditions after calling the base check. It then
 * sends the owner's action through the sender and disarms. ResetTrigger re-arms and Cleanup
 * disarms and drops references.
 */
using brivovio;

/*
 * 패시브 스킬 특수효과 공통 부분
 */
namespace Tiger.InGame
{
    public abstract class PassiveTrigger : IPassiveTrigger
	{
		protected ISendPassiveAction sender;

		// 패시브 트리거가 발동된 Actor
		protected Actor owner;
		protected uint actionParamUid;
		
		protected bool canTrigger;

        protected PassiveTrigger() { }

		protected void Initialize( Actor owner, uint actionParamUid, ISendPassiveAction sender )
		{
			this.sender = sender;
			this.owner = owner;
			this.actionParamUid = actionParamUid;

			canTrigger = true;
		}

		public virtual void StandbyWave( int waveCount ) {}

		public virtual bool MightTrigger()
		{
			if ( false == CanTrigger() )
				return false;

			// Disarming happens only after a successful send, so a refused CanTrigger leaves the
			// trigger armed for the next check.
			sender.Send( owner, actionParamUid );

			// 1회 트리거
			canTrigger = false;
			return true;
		}

		public virtual bool CanTrigger()
		{
			return canTrigger;
		}

		public virtual void Cleanup()
		{
			canTrigger = false;
			owner = null;
			sender = null;
			actionParamUid = 0;
		}

		public virtual void ResetTrigger()
		{
			canTrigger = true;
		}
	}
}
