/*
 * Battle direction that fades out the skill-invoke UI and reports itself finished as soon as Play
 * runs, so it takes no time.
 */
namespace Tiger.InGame;

public class Action_SkillEnd : IBattleDirection
{
	private Actor actor;

	private bool isFinish;

	public Action_SkillEnd(Actor actor)
	{
		this.actor = actor;
	}

	public void Play()
	{
		BattleManager.Instance.Views.FixUI.SkillInvoke.PlayFadeOut();
		// Set right after starting the fade, so callers do not wait for the fade to end.
		isFinish = true;
	}

	public void Update(float elapsedSecond)
	{
	}

	public Actor GetActor()
	{
		return actor;
	}

	public float GetDirectionLength()
	{
		return 0f;
	}

	public BattleDirectionTyming GetTyming()
	{
		return BattleDirectionTyming.OnLastOfAll;
	}

	public bool IsFinish()
	{
		return isFinish;
	}
}
