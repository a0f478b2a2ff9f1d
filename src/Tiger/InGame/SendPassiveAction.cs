/*
 * 패시브 커맨드를 queue에 넣어줌
 */
namespace Tiger.InGame
{
	/// <summary>
	/// Passes each send to the queue's Enqueue and discards its accept or reject result.
	/// </summary>
	public class SendPassiveAction : ISendPassiveAction
	{
		private PassiveSkillQueue sendTo;

		public SendPassiveAction( PassiveSkillQueue sendTo )
		{
			this.sendTo = sendTo;
		}

		public void Send( Actor actor, uint actionParamUid )
		{
			sendTo.Enqueue( actor, actionParamUid );
		}
	}
}
