/*
 * Base for a character's status window button. It holds the Actor, optional HP and extra-gauge
 * receivers, and a level field. SetActorData stores the actor, then Initialize shows its level and
 * calls the subclass's SetActiveButton. Damage, heal and gauge updates are passed to the receivers
 * when they exist. Most hooks are empty virtuals for subclasses to fill.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.InGame.UI
{
	/// <summary>
	/// UnityEvent that carries the Actor a button acts for, so callbacks can be bound in the
	/// inspector.
	/// </summary>
	public class OnButtonEvent : UnityEngine.Events.UnityEvent<Actor>
	{
	}

	/// <summary>
	/// キャラクターのウィンドウボタン基底クラス.
	/// </summary>
	public abstract class CharacterStatusBase : MonoBehaviour
	{
		protected enum AnimatorGroupType : int
		{
			Damage = 0
		}

		protected Actor _actor;

		/// <summary>
		/// This class never assigns the HP receiver; while it is null, IsAlive is false and HP
		/// updates are skipped.
		/// </summary>
		protected IReceivableHp _hpControl;

		protected IReceivableExtraGauge _extraGaugeControl;

		[Header("Base")]
		[SerializeField]
		protected LevelField _level;

		//--------------
		public bool HasActor
		{
			get { return(null == _actor) ? false : true; }
		}

		public bool IsAlive
		{
			get { return(null != _hpControl) ? !_hpControl.IsDead() : false; }
		}

		protected virtual void Start()
		{
		}

		public virtual void SetActorData(Actor data)
		{
			_actor = data;
			Initialize();
		}

		protected virtual void Initialize()
		{
			if(null != _level)
			{
				// With no actor the level shown is 0; otherwise the actor's Lv, cast to uint.
				var level = (uint)((null != _actor) ? _actor.CurrentSpec.Core.Lv : 0);

				_level.SetLevel(level);
			}

			this.SetActiveButton();
		}

		public virtual void Pause(bool isPause)
		{
			if(null != _level)
			{
				_level.SetPause(isPause);
			}
		}

		public void MightActive()
		{
			var hasActor = (null != _actor) ? true : false;

			this.gameObject.SetActive(hasActor);
		}

		public virtual void SetActiveStandbyImage(bool isActive, int slotNum, int no)
		{
		}

		public virtual void SetHardAttackGaugeRate(List<float> rateList, List<int> timeList)
		{
		}

		public virtual void ResetHardAttackGaugeRate()
		{
		}

		//====================================================

		public virtual void OnDamage(int hp, int maxHp)
		{
			// Liveness is read before the new HP is applied, so a killing hit still plays the
			// damage animation and writes its HP, while hits on a character already dead change
			// nothing.
			var isAlive = false;
			if(null != _hpControl)
			{
				isAlive = !_hpControl.IsDead();
			}
			if(isAlive)
			{
				this.PlayDamagedAnimation();

				if(null != _hpControl)
				{
					_hpControl.ApplyHp(hp, maxHp);
				}
			}

			// A result of 0 or less refreshes the button state even when the character was already
			// dead.
			if(0 >= hp)
			{
				this.SetActiveButton();
			}
		}

		public virtual void OnHeal(int hp, int maxHp)
		{
			if(null != _hpControl)
			{
				_hpControl.ApplyHp(hp, maxHp);
			}
		}

		public virtual void SetExtraGaugeRate(float rate)
		{
			if(null != _extraGaugeControl)
			{
				_extraGaugeControl.Apply(rate);
			}
		}

		protected virtual void PlayDamagedAnimation()
		{
		}

		public virtual void AddStatusEffect(uint actionUid)
		{
		}

		public virtual void RemoveStatusEffect(uint actionUid)
		{
		}

		public virtual void ClearStatusEffect()
		{
		}

		protected abstract void SetActiveButton();

		protected bool IsExtaraGaugeFull()
		{
			// True only when the actor has an extra gauge and it is full; _actor is dereferenced,
			// so an actor must have been set.
			if(!_actor.HasExtra || !_actor.Extra.IsFull)
			{
				return false;
			}
			return true;
		}
	}
}
