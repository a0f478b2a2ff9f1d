/*
 * Plays a heal reaction. The constructor requests the healed talk for a non-rival actor. Play
 * applies the heal through DirectionUtility and starts a 1-second wait, which drives IsFinish and
 * GetDirectionLength.
 */
namespace Tiger.InGame.Directions
{
	public class Reaction_Recovery : IBattleDirection
	{
		private DirectionUtility.ReactionUIDesc reactionData;
		private TimeWait wait;
		private Actor actor;

		public Reaction_Recovery(Actor actor, DirectionUtility.ReactionUIDesc reactionDesc)
		{
			this.actor = actor;
			this.reactionData = reactionDesc;
			wait = new TimeWait(1.0f, null, BattleDirectionTyming.OnLastInActor);
			RequestCharaTalk ();
		}

		public bool IsFinish()
		{
			return this.wait.IsFinish();
		}

		public void Play()
		{
			this.wait.Play();
			DirectionUtility.OnReceivedHeal(this.actor, this.reactionData);
		}

		public void Update(float elapsedSecond)
		{
			this.wait.Update(elapsedSecond);
		}

		public float GetDirectionLength()
		{
			return this.wait.GetDirectionLength();
		}

		public Actor GetActor()
		{
			return this.actor;
		}

		public BattleDirectionTyming GetTyming()
		{
			return BattleDirectionTyming.OnLastInActor;
		}

		private void RequestCharaTalk(){
			// A null actor or a rival skips the talk. The heal in Play still happens for both.
			if (this.actor == null || this.actor.JoinTeam.teamId == TeamID.Rival)
				return;
			
			BattleCharaTalkManager.Instance.RequestCharaTalk ((uint)CharaTalk.Situation.HealedBySkillOrStatuseffect, this.actor);
		}
	}
}
