namespace Tiger.InGame
{
	// One step of the battle's presentation, queued by BattleDirector.
	public interface IBattleDirection
	{
		void Play();
		void Update(float elapsedSecond);
		bool IsFinish();
		float GetDirectionLength();
		Actor GetActor();
		BattleDirectionTyming GetTyming();
	}
}
