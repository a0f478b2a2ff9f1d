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

	public interface ISkillControl : IVisible, IPausable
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
		int GetIndex(uint argTypeDef);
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
		void Set(TankAnimationFloat target, float value);
		void Set(TankAnimationBool target, bool value);
		float GetLength(TankAnimationID id);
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
		void Cleanup();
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
		TeamIndex GetTeam();
		uint GetCommanderUid();
		uint GetCommanderCardUid();
		int GetCommanderRarity();
		BattleParameter CreateParameter();
		AdditionalActionData CreateAdditionalData();
		BattleAttribute GetAttribute();
		int GetWeight();
		bool IsHideHp();
		Additional.ActiveSkillController CreateSkillController();
		Additional.ActionGaugeController CreateExtraController();
		Additional.IAdditionalGaugeUpdate CreateGaugeUpdater(Additional.ActiveSkillController skillController, Additional.ActionGaugeController extraController);
		PassiveSkillController CreatePassiveSkills(Actor owner);
		TargetDecision CreateTargetDecision();
		HateList CreateHateList(Actor controlTo);
		ITurnBegin CreateTurnBeginLogic();
		BattleBot CreateBot(Actor controlTo);
	}

	public interface ICoreParameter
	{
		uint Lv { get; set; }
		int MaxHP { get; set; }
		int HP { get; set; }
		TBFixedDecimal HPRate { get; }
		int Attack { get; set; }
		int Defense { get; set; }
		int Reload { get; set; }
		int Recast { get; set; }
		int Critical { get; set; }
		int Block { get; set; }
		int[] ResistBadStatus { get; set; }
		TBFixedDecimal[] ResistAttributes { get; set; }
		TBFixedDecimal GetResist(uint attributeUid);
		void Clear();
	}

	public interface IPotentialParameter
	{
		int AttackAdd { get; set; }
		int DefenseAdd { get; set; }
		int ReloadAdd { get; set; }
		int AccuracyAdd { get; set; }
		int EvasionAdd { get; set; }
		TBFixedDecimal AttackRateAdd { get; set; }
		TBFixedDecimal DefenseRateAdd { get; set; }
		TBFixedDecimal ReloadRateAdd { get; set; }
		int CriticalRateAdd { get; set; }
		int BlockRateAdd { get; set; }
		TBFixedDecimal[] VsAttributeDamageRateAdd { get; set; }
		TBFixedDecimal[] VsAttributeDamageRateSub { get; set; }
		int[] ResistBadStatusRateAdd { get; set; }
		TBFixedDecimal GetVsAttributeDamageRateAdd(uint attributeUid);
		TBFixedDecimal GetVsAttributeDamageRateSub(uint attributeUid);
		void Clear();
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
		bool AddPassive(Actor actor, uint actionUid);
	}

	public interface IModeExit
	{
		void OnKpi();
		void OnGame();
		void OnRetire();
		bool NeedsResultStaging(bool isRetire);
		void Dispose();
	}

	public interface IOptionProperty
	{
	}

	// A dialog whose contents a caller supplies.
	public interface ICustomIngameDialogConfiguration
	{
		string GetTitle();
		string GetMessage();
		IngameDialogControl.ButtonDispType GetButtonType();
		void OnShowBefore(IngameDialogControl control);
		void OnShowAfter(IngameDialogControl control);
	}

	public interface IResourceSelector
	{
		uint GetCrewCharacterInfoUid(uint indexInTeam);
		uint GetCrewCharacterHair(uint indexInTeam);
		uint GetCrewCharacterBody(uint indexInTeam);
		bool TrySetTargetTankResource(uint indexInTeam, TankResourceLoader loader);
		bool TrySetTargetUIResource(uint indexInTeam, UIResourceLoader loader);
		bool TrySetLoadTargetAnimatorResource(uint indexInTeam, CharacterCrewResourceLoader loader);
		bool TrySetUIData(uint indexInTeam, ref BattleFixUI.PlayerUISettings settings);
	}

	public interface IOutGameDataConverter
	{
		int GetMemberCount();
		IResourceSelector CreateResourceSelector();
		BattleUserSetting CreateUserSetting(uint indexInTeam, TeamID teamId);
		Actor ConvertToActor(uint indexInTeam, TeamID teamId, IBattleUserSetting userSetting);
	}

	public interface IMountableCharacter
	{
		UnityEngine.Transform Head { get; }
		MountLocator GetLocatorType();
		void Mount(UnityEngine.Transform locator);
		void SetVisible(bool isVisible);
		TankAnimator CreateAnimationController();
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
		IExtraCutsceneCaption SetCaption(string caption);
		IExtraCutsceneCaption SetLevel(string level);
		IExtraCutsceneCaption SetFlavor(string flavor);
		void Play();
		void Stop();
	}

	public interface IProvideButtonBlock
	{
		void ChangeTyming(ButtonBlockTyming tyming = ButtonBlockTyming.Disable);
	}

	public interface IOptionControls
	{
		void DeactivateAll();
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
