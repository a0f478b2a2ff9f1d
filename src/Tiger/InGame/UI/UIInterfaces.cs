/*
 * Small interfaces through which battle code drives UI widgets: visibility and pause, gauges that
 * take HP or extra-gauge rates, skill and extra controls, option buttons, cut-in captions and
 * button blocking. ISkillControl, in Tiger.InGame, combines visibility and pause with standby,
 * sleep and progress calls.
 */
namespace Tiger.InGame.UI
{
	public interface IVisible
	{
		void SetVisible(bool isVisible);
		bool IsVisible();
	}

	public interface IPausable
	{
		void SetPause(bool isPause);
		bool IsPause();
	}

	public interface IStandbySpriteProvider
	{
		UnityEngine.Sprite GetOrderNumberSprite(uint number);
	}

	public interface ISkillIconSpriteProvider
	{
	}

	public interface IExtraControl : IVisible, IPausable
	{
		bool IsSleep();
	}

	public interface ISkillButtonEvent
	{
		void Dispose();
	}

	public interface IExtraCutsceneCaption
	{
		/// <summary>
		/// Each setter returns the caption, so the calls can be chained before Play.
		/// </summary>
		IExtraCutsceneCaption SetCaption(string caption);
		IExtraCutsceneCaption SetLevel(string level);
		IExtraCutsceneCaption SetFlavor(string flavor);
		void Play();
		void Stop();
	}

	public interface IProvideButtonBlock
	{
		/// <summary>
		/// With no argument, the timing is Disable.
		/// </summary>
		void ChangeTyming(ButtonBlockTyming tyming = ButtonBlockTyming.Disable);
	}

	public interface IOptionControls
	{
		void DeactivateAll();
		/// <summary>
		/// Each Activate call takes a listener for the option's changes and the value the option
		/// starts with.
		/// </summary>
		void ActivateAuto(UnityEngine.Events.UnityAction<bool> onChanged, bool firstValue, bool isMulti);
		void ActivateGameSpeed(UnityEngine.Events.UnityAction<bool> onChanged, bool firstValue);
		void ActivatePause(UnityEngine.Events.UnityAction<bool> onChanged, bool firstValue);
		void ActivateStampParette();
	}

	public interface IGauge
	{
	}

	public interface IReceivableHp
	{
		void ApplyHp(int hp, int maxHp);
		bool IsDead();
	}

	public interface IReceivableExtraGauge
	{
		void Apply(float rate);
		void SetSleep(bool isSleep);
	}
}

namespace Tiger.InGame
{
	public interface ISkillControl : UI.IVisible, UI.IPausable
	{
		void SetStandbySpriteProvider(UI.IStandbySpriteProvider provider);
		void SetIcon(UnityEngine.Sprite iconSprite);
		void SetOrderNumber(uint orderNumber);
		void SetSleep(bool isSleep);
		bool IsSleep();
		void Standby();
		void Unstandby();
		bool IsStandby();
		void SetBlindProgress(bool isBlind);
		bool IsBlindProgress();
		void ApplyProgress(float rate, int count);
	}
}
