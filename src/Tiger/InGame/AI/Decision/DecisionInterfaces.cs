/*
 * AI decision hooks: conditions with or without an actor, and a post-decision Plan callback.
 */
namespace Tiger.InGame.AI.Decision
{
	public interface IUniqueCondition
	{
		bool IsMatch();
	}

	public interface IActorCondition
	{
		bool IsMatch(Actor actor);
	}

	public interface IPostDecisionProcess
	{
		void OnPostDecision(Plan onProcessed);
	}
}
