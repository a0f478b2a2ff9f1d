/*
 * Holds the battle's fixed screen UI behind a static Instance that Awake sets and OnDestroy
 * clears, so battle code reaches every panel through one object. Initialize must run first: it
 * stores the resource loader, prepares the action-message cache and each assigned sub-control, and
 * resets the extra-switch state. Each per-actor call finds the actor's panel by searching the
 * player panels, then the rival panels, then the raid panels, and does nothing when none matches.
 * The extra-attack toggle depends on an enable flag and a standby actor.
 * UpdateExtraSwitchInteraction combines that flag with the own members' readiness and turns the
 * toggle off whenever it can't be used.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Tiger.OutGame;

namespace Tiger.InGame.UI
{
	/// <summary>
	/// The battle's fixed screen UI: the player and rival status panels, the system buttons and
	/// dialogs, wave count, reinforcement, skill cut-ins and drops. The battle reaches each part
	/// through this one object.
	/// </summary>
	public class BattleFixUI : MonoBehaviour
	{
		public enum Mode
		{
			Single,
			Multi,
		}

		public struct PlayerUISettings
		{
			public uint faceIconUid;
			public Sprite attributeIcon;
			public uint level;
			public uint rarity;
			public uint rarityPlus;
			public string showName;
		}

		public struct RivalUISettings
		{
			public Sprite icon;
		}

		public class CommonUICallbacks
		{
			public UnityAction onRetireEvent;
			public UnityAction onForceFinish;
		}

		public class PlayerUICallbacks
		{
			public UnityAction<Actor> onExtraAttackEvent;
			public System.Action<Actor, uint, int> onHardAttackEvent;
		}

		/// <summary>
		/// The last BattleFixUI to run Awake; null once that object is destroyed.
		/// </summary>
		public static BattleFixUI Instance { get; private set; }

		[SerializeField] private SystemUIControl systemUI;
		[SerializeField] private PlayerTeamStatus players;
		[SerializeField] private RivalTeamStatus rivals;
		[SerializeField] private RaidControl raid;
		[SerializeField] private RaidBossDamaged raidDamaged;
		[SerializeField] private ReinforceController reinforce;
		[SerializeField] private SkillInvokeControl skillInvoke;
		[SerializeField] private DropUIControl dropUI;
		[SerializeField] private StampChatIngameControl chat;
		[SerializeField] private IconResourceSupplier iconSupplier;
		[SerializeField] private StageInfoControl stageInfo;
		[SerializeField] private Toggle extraSwitch;

		/// <summary>
		/// Created here but empty until Initialize gives it the message manager and the
		/// BattleActionParam table. GetSkillName and TryGetActionMessage read it.
		/// </summary>
		private ActionMessageCache actionMessages = new ActionMessageCache();
		/// <summary>
		/// The actor whose extra attack waits to run while the switch is disabled; null when none
		/// waits.
		/// </summary>
		private Actor extraStandbyActor;
		/// <summary>
		/// Starts true and returns to true on Initialize. UpdateExtraSwitchInteraction requires it
		/// before the toggle can be interactable.
		/// </summary>
		private bool isExtraSwitchEnabled = true;

		public FixUiResourceLoader fixUiResourceLoader { get; private set; }
		public bool CanPopupDisconnect { get; private set; }

		public SystemUIControl SystemUI { get { return systemUI; } }
		public PlayerTeamStatus Players { get { return players; } }
		public RaidControl Raid { get { return raid; } }
		public ReinforceController Reinforce { get { return reinforce; } }
		public SkillInvokeControl SkillInvoke { get { return skillInvoke; } }
		public DropUIControl DropUI { get { return dropUI; } }
		public StampChatIngameControl Chat { get { return chat; } }
		public IconResourceSupplier IconSupplier { get { return iconSupplier; } }

		private void Awake()
		{
			Instance = this;
			// The toggle is optional; without it, the switch methods return early or skip it.
			if (null != extraSwitch)
			{
				extraSwitch.onValueChanged.AddListener(OnExtraSwitchChanged);
			}
		}

		// The switch turns every own panel to its extra attack.
		private void OnExtraSwitchChanged(bool isOn)
		{
			if (null != players && null != players.Member)
			{
				players.SwitchPlayersIcon(isOn);
			}
		}

		private void OnDestroy()
		{
			// Only the registered object clears Instance, so a newer object that has already taken
			// it keeps it.
			if (this == Instance)
			{
				Instance = null;
			}
		}

		/// <summary>
		/// Each sub-control is optional and is skipped when it is not assigned. Calling this again
		/// puts the standby actor and the enable flag back to their starting values.
		/// </summary>
		public void Initialize(Mode mode, FixUiResourceLoader loader)
		{
			fixUiResourceLoader = loader;
			actionMessages.Initialize(Message.MessageManager.Instance, DBaccessor.DB.Instance.BattleActionParam);
			if (null != systemUI) { systemUI.Initialize(mode); }
			if (null != players) { players.Initialize(); }
			if (null != rivals) { rivals.Initialize(); }
			if (null != iconSupplier) { iconSupplier.Initialize(); }
			if (null != dropUI) { dropUI.Initialize(); }
			if (null != skillInvoke) { skillInvoke.Initialize(); }
			extraStandbyActor = null;
			isExtraSwitchEnabled = true;
		}

		/// <summary>
		/// The system UI serves as the option controls, so this returns null when systemUI is not
		/// assigned.
		/// </summary>
		public IOptionControls GetOptionControls()
		{
			return systemUI;
		}

		/// <summary>
		/// Listeners are added and never removed, so calling this twice makes each event fire its
		/// callback twice. callbacks itself must not be null, though either of its actions may be
		/// null.
		/// </summary>
		public void SetupCommonUI(CommonUICallbacks callbacks)
		{
			if (null == systemUI)
			{
				return;
			}
			if (null != callbacks.onRetireEvent) { systemUI.OnRetireEvent.AddListener(callbacks.onRetireEvent); }
			if (null != callbacks.onForceFinish) { systemUI.OnForceFinishEvent.AddListener(callbacks.onForceFinish); }
		}

		/// <summary>
		/// Attaches the actors first, then adds listeners to each player panel that exists
		/// afterwards. callbacks must not be null, but either of its actions may be null.
		/// </summary>
		public void SetupPlayerUI(Actor[] members, PlayerUICallbacks callbacks)
		{
			AttachPlayerActor(members);
			if (null == players || null == players.Member)
			{
				return;
			}
			foreach (PlayerStatus status in players.Member)
			{
				if (null != callbacks.onExtraAttackEvent)
				{
					status.OnExtraAttack.AddListener(callbacks.onExtraAttackEvent);
				}
				if (null != callbacks.onHardAttackEvent)
				{
					// The lambda captures this local, so it keeps the delegate held now even if
					// callbacks is changed later.
					var onHardAttack = callbacks.onHardAttackEvent;
					status.OnHardAttack.AddListener(actor => {
						// The first skill slot that can be used.
						for (int slot = 0; slot < actor.ActiveSkill.GetSlotNum; slot++)
						{
							// Example: with three slots where only slot 1 is executable,
							// onHardAttack gets slot 1's action uid and 1. When no slot is
							// executable, nothing is called.
							if (actor.ActiveSkill.IsExecutable(slot))
							{
								onHardAttack(actor, actor.ActiveSkill.GetActionUid(slot), slot);
								return;
							}
						}
					});
				}
			}
		}

		public void SetupRivalUI(Actor[] members)
		{
			if (null != rivals)
			{
				rivals.SetMemberData(members);
			}
		}

		/// <summary>
		/// Each rival panel decides its own activation. Does nothing until rival panels exist.
		/// </summary>
		public void MightActiveRivalIcon()
		{
			if (null == rivals || null == rivals.Member)
			{
				return;
			}
			foreach (RivalStatus status in rivals.Member)
			{
				status.MightActive();
			}
		}

		public void AttachPlayerActor(Actor[] actors)
		{
			if (null != players)
			{
				players.SetMemberData(actors);
			}
		}

		/// <summary>
		/// Does nothing for an actor without a player panel, such as a rival.
		/// </summary>
		public void AttachPlayerUIData(Actor actor, PlayerUISettings settings)
		{
			PlayerStatus status = FindPlayer(actor);
			if (null != status)
			{
				status.SetUIData(settings.faceIconUid, settings.attributeIcon, settings.level, settings.rarity, settings.rarityPlus, actor, settings.showName);
			}
		}

		public void SetMaxWave(int max)
		{
			if (null != stageInfo) { stageInfo.SetMaxWave(max); }
		}

		public void SetWave(int nextWave)
		{
			if (null != stageInfo) { stageInfo.SetWave(nextWave); }
		}

		public void SetCanPopupDisconnect(bool canPopup)
		{
			// Only stored here; other code reads it through CanPopupDisconnect.
			CanPopupDisconnect = canPopup;
		}

		/// <summary>
		/// Player panels take the flag as a group and rival panels one by one. Raid panels are not
		/// paused here.
		/// </summary>
		public void Pause(bool isPause)
		{
			if (null != players) { players.Pause(isPause); }
			if (null != rivals && null != rivals.Member)
			{
				foreach (RivalStatus status in rivals.Member)
				{
					status.Pause(isPause);
				}
			}
		}

		//------------------------------------------------------------
		// Panels by actor

		public void Damage(Actor actor, int hp, int maxHp)
		{
			// Like the other per-actor calls below, ignores a null actor and an actor without a
			// panel.
			CharacterStatusBase status = FindStatus(actor);
			if (null != status) { status.OnDamage(hp, maxHp); }
		}

		public void Heal(Actor actor, int hp, int maxHp)
		{
			CharacterStatusBase status = FindStatus(actor);
			if (null != status) { status.OnHeal(hp, maxHp); }
		}

		public void AddStatusEffect(Actor actor, uint actionDefUid)
		{
			CharacterStatusBase status = FindStatus(actor);
			if (null != status) { status.AddStatusEffect(actionDefUid); }
		}

		public void RemoveStatusEffect(Actor actor, uint actionDefUid)
		{
			CharacterStatusBase status = FindStatus(actor);
			if (null != status) { status.RemoveStatusEffect(actionDefUid); }
		}

		public void ClearStatusEffect(Actor actor)
		{
			CharacterStatusBase status = FindStatus(actor);
			if (null != status) { status.ClearStatusEffect(); }
		}

		public void SetActiveStandbyImage(Actor actor, bool isActive, int slotNum = 0, int no = -1)
		{
			CharacterStatusBase status = FindStatus(actor);
			if (null != status) { status.SetActiveStandbyImage(isActive, slotNum, no); }
		}

		// Skill gauges and the extra gauge follow the actor.
		public void MightApplyGauges(Actor actor)
		{
			// Returns before touching any gauge when the actor has no panel.
			// SetHardAttackGaugeRate repeats the lookup itself.
			CharacterStatusBase status = FindStatus(actor);
			if (null == status)
			{
				return;
			}
			SetHardAttackGaugeRate(actor);
			status.SetExtraGaugeRate(actor.GetExtraGaugeRate().GetFloat());
		}

		public void SetHardAttackGaugeRate(Actor actor)
		{
			CharacterStatusBase status = FindStatus(actor);
			if (null == status)
			{
				return;
			}
			// One rate and one remaining count per skill slot, in slot order, so index i of both
			// lists is slot i. Example: two slots with rates 0.5 and 1 and with 1 and 0 uses left
			// give rates [0.5, 1] and counts [1, 0].
			var rates = new List<float>();
			var counts = new List<int>();
			for (int slot = 0; slot < actor.ActiveSkill.GetSlotNum; slot++)
			{
				rates.Add(actor.ActiveSkill.GetRate(slot).GetFloat());
				counts.Add(actor.ActiveSkill.GetLeftCount(slot));
			}
			status.SetHardAttackGaugeRate(rates, counts);
		}

		public void SetBlindAdditionalActionGauges(Actor actor, bool isBlind = true)
		{
			// Only player panels are searched for these gauges, the auto mark and the name plate,
			// so calls for rivals are ignored.
			PlayerStatus status = FindPlayer(actor);
			if (null != status) { status.SetBlindAdditionalActionGauges(isBlind); }
		}

		public void SetAutoNotice(Actor actor, bool isVisible)
		{
			PlayerStatus status = FindPlayer(actor);
			if (null != status) { status.SetAutoNotice(isVisible); }
		}

		public void SetNamePlate(Actor actor, bool isVisible)
		{
			PlayerStatus status = FindPlayer(actor);
			if (null != status) { status.SetNamePlate(isVisible); }
		}

		//------------------------------------------------------------
		// Extra attack switch: turned on, the own panels show their extra attacks. While an
		// actor's extra attack waits to run the switch is disabled and that actor stands by.

		public Actor GetExtraStandbyActor()
		{
			return extraStandbyActor;
		}

		public void SetEnableExtraSwitch(bool isEnable, Actor actor = null)
		{
			// Disabling records the given actor as standing by, null included. Enabling clears the
			// standby actor only when no actor is given or the given one is the actor standing by.
			// Example: disabled for A, then enabled for B, leaves A standing by but the switch
			// enabled.
			isExtraSwitchEnabled = isEnable;
			if (!isEnable)
			{
				extraStandbyActor = actor;
			}
			else if (null == actor || actor == extraStandbyActor)
			{
				extraStandbyActor = null;
			}
			UpdateExtraSwitchInteraction();
		}

		public void ReleaseExtraSwitch()
		{
			if (null != extraSwitch)
			{
				// If the toggle was on, turning it off raises its change event, so
				// OnExtraSwitchChanged switches the panels back before interactability is
				// recomputed.
				extraSwitch.isOn = false;
			}
			UpdateExtraSwitchInteraction();
		}

		// The switch can be used while it is enabled and some own member's extra attack is ready.
		public void UpdateExtraSwitchInteraction()
		{
			if (null == extraSwitch)
			{
				return;
			}
			// Ready when at least one living member's extra attack is executable; the |= keeps a
			// true once one is found.
			bool isReady = false;
			if (null != players && null != players.MemberData)
			{
				foreach (Actor actor in players.MemberData)
				{
					isReady |= null != actor && actor.IsAlive && actor.IsExecutableExtraAction();
				}
			}
			extraSwitch.interactable = isExtraSwitchEnabled && isReady;
			// A toggle that can't be pressed is forced off, and its change event switches the
			// panels out of their extra attacks.
			if (!extraSwitch.interactable)
			{
				extraSwitch.isOn = false;
			}
		}

		//------------------------------------------------------------

		public void ItemDropEffect(Actor victim)
		{
			// Needs BattleManager.Instance and its Info to be set up, and victim must not be null.
			BattleInfo info = BattleManager.Instance.Info;
			// Each tank's drops are taken once; a key taken before gives none.
			List<DropInfo.DropItemType> items = info.Drop.TakeDown(victim.DropKey);
			// Only a non-empty drop list reaches the views.
			if (null == items || 0 >= items.Count)
			{
				return;
			}
			BattleManager.Instance.Views.AddDropItem(items, victim);
		}

		public void ApplyRaidTotalDamage(int totalDamage)
		{
			if (null != raidDamaged) { raidDamaged.ApplyBossTotalDamage(totalDamage); }
		}

		public string GetSkillName(uint actionUid)
		{
			// Relies on Get returning a message for actionUid; TryGetActionMessage is the checked
			// form.
			return actionMessages.Get(actionUid).name;
		}

		public bool TryGetActionMessage(uint actionUid, ref ActionMessage message)
		{
			// Uid 0 returns false without a lookup. Otherwise message is overwritten with Get's
			// result even when that result is null, and the return value says whether one was
			// found.
			if (0 == actionUid)
			{
				return false;
			}
			message = actionMessages.Get(actionUid);
			return null != message;
		}

		private PlayerStatus FindPlayer(Actor actor)
		{
			return null == players ? null : players.FindTarget(actor);
		}

		private CharacterStatusBase FindStatus(Actor actor)
		{
			if (null == actor)
			{
				return null;
			}
			// The search order is players, then rivals, then raid, so an actor found in more than
			// one set resolves to the first set.
			CharacterStatusBase status = FindPlayer(actor);
			if (null == status && null != rivals) { status = rivals.FindTarget(actor); }
			if (null == status && null != raid) { status = raid.FindTarget(actor); }
			return status;
		}
	}
}
