/*
 * 패시브 skill에 필요한 인스턴스 쌍을 들고 있음
 */
namespace Tiger.InGame
{
	/// <summary>
	/// The queue, the sender writing into it, and the trigger factory are wired together in the
	/// constructor. Initialize must run before CreateTrigger or MightInterrupts, since it allocates
	/// the queue and gives the factory its sender.
	/// </summary>
	public class PassiveProvider
	{
		private PassiveSkillQueue queue;
		private SendPassiveAction sender;
		private PassiveTriggerFactory triggerFactory;

		public PassiveProvider()
		{
			queue = new PassiveSkillQueue();
			sender = new SendPassiveAction( queue );
			triggerFactory = new PassiveTriggerFactory();
		}

        public void Initialize()
		{
			queue.Initialize();
			triggerFactory.Initialize( sender );
		}

		public void Clear()
		{
			queue.Clear();
		}

		public IPassiveTrigger CreateTrigger( Actor owner, uint actionParamUid, uint passiveParamUid )
		{
			return triggerFactory.Create( owner, actionParamUid, passiveParamUid );
		}

		public bool MightInterrupts( IActionInterrupt interruptTo )
		{
			return queue.MightInterrupts( interruptTo );
		}

		/// <summary>
		/// After this the queue's storage is gone, so Initialize must run again before reuse.
		/// </summary>
		public void Cleanup()
		{
			triggerFactory.Cleanup();
			queue.Cleanup();
		}
	}
}
