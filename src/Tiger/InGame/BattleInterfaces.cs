/*
 * Contracts the battle plugs its parts through: actor data and construction, bots and target
 * choice, passive triggers and reactions, command processing, effect lists, resource selection and
 * dialogs. IOutGameDataConverter gives the member count and a resource selector whose methods take
 * an index in team. It also makes a user setting per index and team, and through ConvertToActor an
 * Actor from an index, a team and an IBattleUserSetting. IActorBuiler repeats IActorDataSource's
 * getters and adds factories; CreateGaugeUpdater takes the skill and extra controllers that
 * CreateSkillController and CreateExtraController return, so those are made first.
 */
using System.Collections.Generic;
using brivovio;
using Tiger.InGame.UI;
using Tiger.InGame.Directions;

namespace Tiger.InGame
{
	public interface ISelectableActor
	{
		uint Select(List<Actor> targets);
	}

	public interface IBattleCommandProcessor
	{
		/// <summary>
		/// The result is a unit of the same type, so one processor's output can be fed to another.
		/// </summary>
		BattleCommandUnit Process(BattleCommandUnit unit);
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
		/// <summary>
		/// IGaugeActionInvoker.TryReady receives this query along with the actor it readies.
		/// </summary>
		bool IsDeserveAction(Actor actor, uint actionUid);
	}

	public interface ITurnBegin
	{
		void OnTurnBegin(Actor actor);
	}

	public interface ISkillOrderServiceEvent
	{
		/// <summary>
		/// Hands over the SkillOrderService; the three turn-end calls are named for sending,
		/// processing the command and finishing.
		/// </summary>
		void SetService(SkillOrderService service);
		void OnSendTurnEnd();
		void OnProcessTurnEndCommand();
		void OnFinishTurnEnd();
	}

	public interface IBotDecision
	{
		bool TryDecide(Actor actor);
	}

	public interface IPassiveTrigger
	{
		/// <summary>
		/// Takes a wave count, as IBeginWaveCondition.IsMatch does.
		/// </summary>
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
		/// <summary>
		/// Gives the team as a TeamIndex, while IOutGameDataConverter works in TeamID.
		/// </summary>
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
		/// <summary>
		/// This method, CreateHateList and CreateBot take an actor, so that actor must already
		/// exist.
		/// </summary>
		PassiveSkillController CreatePassiveSkills(Actor owner);
		TargetDecision CreateTargetDecision();
		HateList CreateHateList(Actor controlTo);
		ITurnBegin CreateTurnBeginLogic();
		BattleBot CreateBot(Actor controlTo);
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
		/// <summary>
		/// Called with no argument, isSaveValueInstances is false.
		/// </summary>
		void Clear(bool isSaveValueInstances = false);
	}

	public interface IActionInterrupt
	{
		bool AddPassive(Actor actor, uint actionUid);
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
		/// <summary>
		/// Both hooks receive the dialog control, one before it shows and one after.
		/// </summary>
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
		/// <summary>
		/// Writes into the caller's PlayerUISettings through ref.
		/// </summary>
		bool TrySetUIData(uint indexInTeam, ref BattleFixUI.PlayerUISettings settings);
	}

	public interface IOutGameDataConverter
	{
		int GetMemberCount();
		IResourceSelector CreateResourceSelector();
		BattleUserSetting CreateUserSetting(uint indexInTeam, TeamID teamId);
		Actor ConvertToActor(uint indexInTeam, TeamID teamId, IBattleUserSetting userSetting);
	}
}
