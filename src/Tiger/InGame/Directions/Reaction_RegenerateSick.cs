/*
 * Applies a regeneration heal in a single step. Play shows the action's common effect when the DB
 * returns a nonzero uid, applies the heal, and is finished at once. Update does nothing, and the
 * reported length is a fixed 0.5 seconds.
 */
namespace Tiger.InGame.Directions
{
	public class Reaction_RegenerateSick : IBattleDirection
	{
		private DirectionUtility.ReactionUIDesc reactionData;
		private bool isPlay;
		private Actor receiver;
		private TankView actorView;

		public Reaction_RegenerateSick(Actor receiver, DirectionUtility.ReactionUIDesc reactionDesc)
		{
			this.receiver = receiver;
			this.reactionData = reactionDesc;
			actorView = BattleManager.Instance.Views.GetTankView(receiver);
		}

		public bool IsFinish()
		{
			return this.isPlay;
		}

		public Actor GetActor()
		{
			return this.receiver;
		}

		public float GetDirectionLength()
		{
			return 0.5f;
		}

		public BattleDirectionTyming GetTyming()
		{
			return BattleDirectionTyming.OnLastInActor;
		}

		public void Play()
		{
			// The effect uid comes from the action def uid in the reaction data; 0 means no
			// particle.
			uint uid = DBaccessor.DB.Instance.BattleActionDef.get_commonEffect(reactionData.actionDefUid);
			if (0 < uid)
			{
				actorView.PlayCommonEffect(uid);
			}

			DirectionUtility.OnReceivedHeal(this.receiver, this.reactionData);
			this.isPlay = true;
		}

		public void Update(float elapsedSecond)
		{
		}
	}
}
