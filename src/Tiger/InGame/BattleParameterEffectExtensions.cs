/*
 * Gives BattleParameterEffect turn-count queries and applies or removes its buff/debuff on an
 * actor's potential parameters. A negative turn count means it never runs out, and zero means it
 * has worn off. Apply and disapply share one routine that adds either arg0 or its negation, so
 * removal subtracts what applying added.
 */
using DBaccessor;

namespace Tiger.InGame
{
	public static class BattleParameterEffectExtensions
	{
		public static bool IsSkipIterateTurn( this BattleParameterEffect self ) { return self.skipIterateTurn; }
		public static bool IsInfinity( this BattleParameterEffect self )
		{
			return ( 0 > self.leftTurnCount );
		}
		public static bool IsWearOff( this BattleParameterEffect self )
		{
			return ( 0 == self.leftTurnCount );
		}

		public static void ApplyTo( this BattleParameterEffect self, Actor actor )
		{
			BuffApplyTo( self, actor );
		}

		public static void DisapplyTo( this BattleParameterEffect self, Actor actor )
		{
			BuffApplyTo( self, actor, true );
		}

		/// <summary>
		/// Looks up the action def and skips anything that is not a buff or debuff. When the def's
		/// group maps to a valid bad-status resist index, it adds the raw value to that slot and
		/// stops. Otherwise it picks a stat by group. Attack, defense, reload and the per-attribute
		/// damage rates take the value through GetConvertedRate, while critical and block take it
		/// raw.
		/// </summary>
		private static bool BuffApplyTo( BattleParameterEffect self, Actor actor, bool isInverse = false )
		{
			DBaccessor.BattleActionDef_accessor table = DBaccessor.DB.Instance.BattleActionDef;
			DBaccessor.BATTLEACTIONDEF entry = table[self.actionDefUid];
			if ( false == entry.IsBuffDebuff() )
				return false;

			int value = entry.arg0;
			if ( isInverse )
				value *= -1;

			// A negative index or one past the array length falls through to the stat groups
			// below.
			int index = table.get_resistBadStatusIndex( entry.group );
			if ( 0 <= index && index < actor.CurrentSpec.Potential.ResistBadStatusRateAdd.Length )
			{
				actor.CurrentSpec.Potential.ResistBadStatusRateAdd[index] += value;
				return true;
			}

			switch ( entry.group )
			{
				case 1010:	actor.CurrentSpec.Potential.AttackRateAdd += BattleCalculator.GetConvertedRate( value ); break;		
				case 1110:	actor.CurrentSpec.Potential.DefenseRateAdd += BattleCalculator.GetConvertedRate( value ); break;
				case 1210:	actor.CurrentSpec.Potential.ReloadRateAdd += BattleCalculator.GetConvertedRate( value ); break;
				case 1310:	actor.CurrentSpec.Potential.CriticalRateAdd += value; break;
				case 1410:	actor.CurrentSpec.Potential.BlockRateAdd += value; break;

				// Attribute slots 1 to 5 are touched; slot 0 is never written here.
				case 1510:	actor.CurrentSpec.Potential.VsAttributeDamageRateSub[1] += BattleCalculator.GetConvertedRate( value ); break;
				case 1610:	actor.CurrentSpec.Potential.VsAttributeDamageRateSub[2] += BattleCalculator.GetConvertedRate( value ); break;
				case 1710:	actor.CurrentSpec.Potential.VsAttributeDamageRateSub[3] += BattleCalculator.GetConvertedRate( value ); break;
				case 1810:	actor.CurrentSpec.Potential.VsAttributeDamageRateSub[4] += BattleCalculator.GetConvertedRate( value ); break;
				case 1910:	actor.CurrentSpec.Potential.VsAttributeDamageRateSub[5] += BattleCalculator.GetConvertedRate( value ); break;

				case 2010:	actor.CurrentSpec.Potential.VsAttributeDamageRateAdd[1] += BattleCalculator.GetConvertedRate( value ); break;
				case 2110:	actor.CurrentSpec.Potential.VsAttributeDamageRateAdd[2] += BattleCalculator.GetConvertedRate( value ); break;
				case 2210:	actor.CurrentSpec.Potential.VsAttributeDamageRateAdd[3] += BattleCalculator.GetConvertedRate( value ); break;
				case 2310:	actor.CurrentSpec.Potential.VsAttributeDamageRateAdd[4] += BattleCalculator.GetConvertedRate( value ); break;
				case 2410:	actor.CurrentSpec.Potential.VsAttributeDamageRateAdd[5] += BattleCalculator.GetConvertedRate( value ); break;

				// An unlisted group changes nothing and returns false. ApplyTo and DisapplyTo
				// ignore the result.
				default: return false;
			}
			
			return true;
		}
	}
}
