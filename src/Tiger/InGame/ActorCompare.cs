/*
 * Sorts and filters battle actors. The comparer classes order actors by one current core stat, or
 * by commander rarity, and return 0 on ties. The equality classes each hold one criterion fixed at
 * construction and report whether a given actor meets it. Every equality check answers false for a
 * null actor instead of throwing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tiger.InGame
{
	/// <summary>
	/// Ascending comparers for sorting actors by stat. Compare reads y without a null check, so
	/// lists must not hold null actors.
	/// </summary>
	public class HpCompare : IComparer<Actor>
	{
		/// <summary>
		/// Actors with equal HP compare as 0, so an unstable sort such as List.Sort may leave them
		/// in any order.
		/// </summary>
		public int Compare(Actor x, Actor y)
		{
			return x.CurrentSpec.Core.HP.CompareTo(y.CurrentSpec.Core.HP);
		}
	}
	public class HpRateCompare : IComparer<Actor>
	{
		public int Compare(Actor x, Actor y)
		{
			// HP rate is compared as a float, so two rates very close together may compare as
			// equal.
			brivovio.TBFixedDecimal xRate = x.CurrentSpec.Core.HPRate;
			float xRateFloat = xRate.GetFloat();
			return xRateFloat.CompareTo(y.CurrentSpec.Core.HPRate.GetFloat());
		}
	}
	public class MaxHpCompare : IComparer<Actor>
	{
		public int Compare(Actor x, Actor y)
		{
			return x.CurrentSpec.Core.MaxHP.CompareTo(y.CurrentSpec.Core.MaxHP);
		}
	}
	public class AttackCompare : IComparer<Actor>
	{
		public int Compare(Actor x, Actor y)
		{
			return x.CurrentSpec.Core.Attack.CompareTo(y.CurrentSpec.Core.Attack);
		}
	}
	public class DefenseCompare : IComparer<Actor>
	{
		public int Compare(Actor x, Actor y)
		{
			return x.CurrentSpec.Core.Defense.CompareTo(y.CurrentSpec.Core.Defense);
		}
	}
	public class ReloadCompare : IComparer<Actor>
	{
		public int Compare(Actor x, Actor y)
		{
			return x.CurrentSpec.Core.Reload.CompareTo(y.CurrentSpec.Core.Reload);
		}
	}
	public class RarityCompare : IComparer<Actor>
	{
		public int Compare(Actor x, Actor y)
		{
			return x.CommanderRarity.CompareTo(y.CommanderRarity);
		}
	}

	public class PositionEquality : IEquatableActorParameter
	{
		private BattlePosition _position;

		public PositionEquality(BattlePosition position)
		{
			_position = position;
		}

		public bool EqualsParameter(Actor actor)
		{
			if (null == actor)
			{
				return false;
			}
			// Any position other than Front matches back-row actors.
			return (BattlePosition.Forward == _position ? actor.IsFront() : actor.IsBack());
		}
	}

	public class LifeEquality : IEquatableActorParameter
	{
		private bool _isAlive;

		public LifeEquality(bool isAlive)
		{
			_isAlive = isAlive;
		}

		public bool EqualsParameter(Actor actor)
		{
			if (null == actor)
			{
				return false;
			}
			// With false, this selects actors whose IsKnockOut flag is set. It reads that flag
			// directly rather than taking the negation of IsAlive.
			return (_isAlive ? actor.IsAlive : actor.IsKnockOut);
		}
	}

	public class SickStatusEffectEquality : IEquatableActorParameter
	{
		private uint _actionDefUid;

		public SickStatusEffectEquality(uint actionDefUid)
		{
			_actionDefUid = actionDefUid;
		}

		public bool EqualsParameter(Actor actor)
		{
			if (null == actor)
			{
				return false;
			}
			// Matches only while the actor is sick with the single action def uid given at
			// construction.
			return actor.IsSick(_actionDefUid);
		}
	}
}
