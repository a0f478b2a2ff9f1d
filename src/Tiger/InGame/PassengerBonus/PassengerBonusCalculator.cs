/*
 * Builds the passenger bonus multiplier used by the team power calculation. Three bonus records,
 * each tied to a comparer for attribute, role or team type, are checked against the leader and
 * member conditions.
 */
using brivovio;
using DBaccessor;

namespace Tiger.InGame.PassengerBonus
{
	/// <summary> 戦力計算で使う同乗者ボーナスの倍率を計算します。 </summary>
	public static class PassengerBonusCalculator
	{
		private struct ConditionRecordUidPair
		{
			public uint passengerBonusUid;
			public ITankAndCardCompareable condition;

			public ConditionRecordUidPair( uint passengerBonusUid, ITankAndCardCompareable condition )
			{
				this.passengerBonusUid = passengerBonusUid;
				this.condition = condition;
			}
		}

		/// <summary>
		/// The first value in each pair is the uid of the BattlePassengerBonus record read for that
		/// comparer.
		/// </summary>
		private readonly static ConditionRecordUidPair[] pairs =
		{
			new ConditionRecordUidPair( 1, new AttributeEquality() ),
			new ConditionRecordUidPair( 2, new RoleEquality() ),
			new ConditionRecordUidPair( 3, new TeamEquality() ),
		};

		/// <summary>
		/// The position in this array selects the entry of addBonusRates, so index 0 is the leader
		/// bonus and index 1 the member bonus; reordering it swaps which rate is applied.
		/// </summary>
		private readonly static IPassengerCondition[] checkTargets =
		{
			new LeaderCondition(),
			new MemberCondition(),
		};

		public static TBFixedDecimal CalculateRate( Tiger.OutGame.Team team, BattleParameterTarget parameterTarget )
		{
            // Starts at One and adds each matched bonus; e.g. a leader matching by attribute with
            // an attack bonus of 0.1 and members matching by role with 0.05 gives 1.15 for attack.
            TBFixedDecimal rates = TBFixedDecimal.One;
            
			foreach ( var pair in pairs ) {
				BATTLEPASSENGERBONUS record = DB.Instance.BattlePassengerBonus[pair.passengerBonusUid];
				for ( int i = 0; i < checkTargets.Length; i++ ) {
					if ( !checkTargets[i].IsMatch( team, pair.condition ) ) {
						continue;
					}

					TBFixedDecimal currentRate = GetTargetValue( record.addBonusRates[i], parameterTarget );
					rates += currentRate;
				}
			}

			return rates;
		}

		private static TBFixedDecimal GetTargetValue( BATTLEPASSENGERBONUS_ADDBONUSRATES rates, BattleParameterTarget targetParameter )
		{
			switch ( targetParameter ) {
			case BattleParameterTarget.HP:       return new TBFixedDecimal( rates.hp, true );
			case BattleParameterTarget.Attack:   return new TBFixedDecimal( rates.attack, true );
			case BattleParameterTarget.Defense:  return new TBFixedDecimal( rates.defense, true );
			case BattleParameterTarget.Reload:   return new TBFixedDecimal( rates.reload, true );
			// Critical and block never receive a passenger bonus.
			case BattleParameterTarget.Critical: return TBFixedDecimal.Zero;
			case BattleParameterTarget.Block:    return TBFixedDecimal.Zero;
			default: break;
			}

			return TBFixedDecimal.Zero;
		}
	}
}
