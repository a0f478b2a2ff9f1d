using System.Collections.Generic;
using brivovio;
using Tiger.InGame.UI;
using Tiger.InGame.Directions;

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

	public interface ISelectableActor
	{
		uint Select(List<Actor> targets);
	}

	public interface IBattleCommandProcessor
	{
		BattleCommandUnit Process(BattleCommandUnit unit);
	}

	public interface ISkillControl
	{
		void SetStandbySpriteProvider(IStandbySpriteProvider provider);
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

	public interface IActorDataSource
	{
		uint GetCommanderUid();
		uint GetCommanderCardUid();
		int GetCommanderRarity();
		BattleParameter CreateParameter();
		AdditionalActionData CreateAdditionalData();
		BattleAttribute GetAttribute();
		int GetWeight();
		bool IsHideHp();
	}

	public interface ISendPassiveAction
	{
		void Send(Actor actor, uint actionParamUid);
	}

	public interface IBattleUserSetting
	{
		bool IsMine();
		bool IsAuto();
		bool IsAliveOwner();
		bool CanUseExtraOnAuto();
	}

	public interface IActionQuery
	{
		bool IsDeserveAction(Actor actor, uint actionUid);
	}

	public interface ITurnBegin
	{
		void OnTurnBegin(Actor actor);
	}

	public interface ISkillOrderServiceEvent
	{
		void SetService(SkillOrderService service);
		void OnSendTurnEnd();
		void OnProcessTurnEndCommand();
		void OnFinishTurnEnd();
	}

	public interface ITankEvent
	{
		void Execute(int id, int effectGrade);
	}

	public interface ITankEventArgList
	{
	}

	public interface ITankEventArgIndex
	{
		int Get();
	}

	public interface ITankEventStageCategory
	{
		uint GetCategoryUid(uint waveParamUid);
	}

	public interface ITankEventActionCategory
	{
		int GetCategoryIndex(uint actionParamUid);
	}

	public interface ITankEffectDataBaseAccessor
	{
		void Seek(uint tankInfoUid, int situationIndex, int gradeIndex);
		uint GetSoundUid();
		uint GetParticleUid();
	}

	public interface ITankAnimatorParameterAccessor
	{
	}

	public interface IBotDecision
	{
		bool TryDecide(Actor actor);
	}

	public interface IPassiveTrigger
	{
		void StandbyWave(int waveCount);
		bool CanTrigger();
		bool MightTrigger();
		void ResetTrigger();
	}

	public interface IBeginWaveCondition
	{
		bool IsMatch(int waveCount);
	}

	public interface IReceivePassiveReaction
	{
		int GetCount();
		DirectionUtility.ReactionUIDesc Pop();
		void Clear();
	}

	public interface IActorBuiler
	{
	}

	public interface ICoreParameter
	{
	}

	public interface IPotentialParameter
	{
	}

	public interface IBattleParameter
	{
		ICoreParameter Core { get; }
		IPotentialParameter Potential { get; }
	}

	public interface IEquatableActorParameter
	{
		bool EqualsParameter(Actor actor);
	}

	public interface IGaugeActionInvoker
	{
		bool TryReady(Actor readTo, IActionQuery query);
	}

	public interface IFindableEffectList
	{
		bool Add(uint actionDefUid);
		bool Remove(uint actionDefUid);
		bool Exist(uint actionDefUid);
		List<uint> FindList(uint actionDefUid);
		void Clear(bool isSaveValueInstances = false);
	}

	public interface IActionInterrupt
	{
	}

	public interface IModeExit
	{
		void OnKpi();
		void OnGame();
		void OnRetire();
	}

	public interface IOptionProperty
	{
	}

	public interface IResourceSelector
	{
	}

	public interface IOutGameDataConverter
	{
	}

	public interface IMountableCharacter
	{
	}
}

namespace Tiger.InGame.Additional
{
	public interface IAdditionalGaugeUpdate
	{
		bool IsEnable();
		void SetEnable(bool isEnable);
		void Update(float elapsedSecond);
	}
}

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

namespace Tiger.InGame.Conditions
{
	public interface ICondition
	{
		bool IsMatch();
		void Dispose();
	}
}

namespace Tiger.InGame.DataAccessor
{
	public interface IFixedDataBase
	{
		IStageData Stage { get; }
		IRaidProperty Raid { get; }
	}

	public interface IStageData
	{
		uint GetStageInfoUid();
		uint GetBattleStageParamUid();
	}

	public interface IRaidProperty
	{
		long RaidUid { get; }
		uint BossRivalUid { get; }
		uint BossBaseUid { get; }
		uint BossLevel { get; }
		string BossName { get; }
		int BossMaxHp { get; }
		int BossLeftHp { get; }
		uint LimitRound { get; }
	}
}

namespace Tiger.InGame.PassengerBonus
{
	public interface ITankAndCardCompareable
	{
		bool AreEqual(OutGame.Tank tank, OutGame.Card card);
	}

	public interface IPassengerCondition
	{
		bool IsMatch(OutGame.Team team, ITankAndCardCompareable comparer);
	}
}

namespace Tiger.InGame.Tutorial
{
	public interface IEventCommand
	{
		void Execute(EventCommandArgs args);
		void Dispose();
	}
}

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
	}

	public interface ISkillIconSpriteProvider
	{
	}

	public interface IExtraControl
	{
	}

	public interface ISkillButtonEvent
	{
		void Dispose();
	}

	public interface IExtraCutsceneCaption
	{
	}

	public interface IProvideButtonBlock
	{
		void ChangeTyming(ButtonBlockTyming tyming = ButtonBlockTyming.Disable);
	}

	public interface IOptionControls
	{
	}

	public interface IGauge
	{
	}

	public interface ICustomIngameDialogConfiguration
	{
	}

	public interface IReceivableHp
	{
	}

	public interface IReceivableExtraGauge
	{
	}
}
