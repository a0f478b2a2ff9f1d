/*
 * Computes a team's displayed battle parameters from its leader card, tank and passenger cards,
 * and also builds per-attribute damage scales and bad-status resistances. Each public stat getter
 * goes through CalcDisplayedParam. That method reads raw values with GetParamFromCard and
 * GetParamFromTank and weights them by the leader, tank and passenger rates from the common
 * key-value table. It then multiplies by the passenger bonus rate from PassengerBonusCalculator,
 * floors the result and clamps it to the range in ParameterRange. Rates and tank data come from
 * the DB singleton, so it must be loaded before any call.
 */
namespace Tiger.InGame {
	public static class CoreParameterCalculator
	{
		/// <summary> 対象チームのHPの計算結果を返します </summary>
		public static int GetTeamHp(Tiger.OutGame.Team team)
		{
			return CalcDisplayedParam(team, BattleParameterTarget.HP);
		}

		/// <summary> 対象チームの攻撃力の計算結果を返します </summary>
		public static int GetTeamAttack(Tiger.OutGame.Team team)
		{
			return CalcDisplayedParam(team, BattleParameterTarget.Attack);
		}

		/// <summary> 対象チームの防御力の計算結果を返します </summary>
		public static int GetTeamDefense(Tiger.OutGame.Team team)
		{
			return CalcDisplayedParam(team, BattleParameterTarget.Defense);
		}

		/// <summary> 対象チームのリロードの計算結果を返します </summary>
		public static int GetTeamReload(Tiger.OutGame.Team team)
		{
			return CalcDisplayedParam(team, BattleParameterTarget.Reload);
		}

		/// <summary> 対象チームのクリティカル確率の計算結果を返します </summary>
		public static int GetTeamCriticalRate(Tiger.OutGame.Team team)
		{
			return CalcDisplayedParam(team, BattleParameterTarget.Critical);
		}

		/// <summary> 対象チームのブロック確率の計算結果を返します </summary>
		public static int GetTeamBlockRate(Tiger.OutGame.Team team)
		{
			return CalcDisplayedParam(team, BattleParameterTarget.Block);
		}

		/// <summary> 対象チームの戦車の属性ごとの被ダメージ倍率を返します </summary>
		public static brivovio.TBFixedDecimal[] GetResistAttributes(Tiger.OutGame.Team team)
		{
			// The result always has six entries copied from the tank's
			// receiveDamageScaleByAttribute table, so that table must hold at least six; team and
			// team.tank must be non-null because the tank id is read without a check.
			brivovio.TBFixedDecimal[] values = new brivovio.TBFixedDecimal[6];
			var stats = DBaccessor.DB.Instance.TankInfo[team.tank.tank_id].receiveDamageScaleByAttribute;
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = new brivovio.TBFixedDecimal(stats[i]);
			}
			return values;
		}

		public static int[] GetResistBadStatusRates(Tiger.OutGame.Team team)
		{
			// A null or empty team yields all eleven entries as zero; otherwise each index sums
			// the leader's and the tank's resistance for that bad status, and a missing leader or
			// tank adds nothing.
			int[] rates = new int[11];
			if (team == null || team.IsEmpty())
			{
				return rates;
			}

			for (uint i = 0; i < rates.Length; i++)
			{
				if (team.Leader != null)
				{
					rates[i] = rates[i] + team.Leader.GetResistBadStatus(i);
				}
				
				if (team.tank != null)
				{
					rates[i] = rates[i] + team.tank.GetResistBadStatus(i);
				}
			}
			return rates;
		}

		/// <summary> リーダーの倍率を取得します。 </summary>
		public static brivovio.TBFixedDecimal GetLeaderRate()
		{
			// Each of the three rates is looked up in the common key-value table on every call;
			// the log lines call the getters again only for display.
			return new brivovio.TBFixedDecimal(DBaccessor.DB.Instance.CommonKeyValue.get_value_pfx(20001u), true);
		}

		/// <summary> 戦車の倍率を取得します。 </summary>
		public static brivovio.TBFixedDecimal GetTankRate()
		{
			return new brivovio.TBFixedDecimal(DBaccessor.DB.Instance.CommonKeyValue.get_value_pfx(20002u), true);
		}

		/// <summary> 同乗者の倍率を取得します。 </summary>
		public static brivovio.TBFixedDecimal GetPassengerRate()
		{
			return new brivovio.TBFixedDecimal(DBaccessor.DB.Instance.CommonKeyValue.get_value_pfx(20003u), true);
		}

		/// <summary>
		/// 対象チームの戦力（バトルパラメータ）の計算結果を返します。
		/// </summary>
		/// <returns>パラメータごとの範囲に収めた値。</returns>
		private static int CalcDisplayedParam( Tiger.OutGame.Team team, BattleParameterTarget param )
		{
			ShowLog("CalcParam: " + param.ToString());
			// Null or empty teams return 0 directly, before the range clamp at the end.
			if ( team == null || team.IsEmpty() ) {
				return 0;
			}

			brivovio.TBFixedDecimal sum = brivovio.TBFixedDecimal.Zero;

			brivovio.TBFixedDecimal leader = brivovio.TBFixedDecimal.Zero;
			brivovio.TBFixedDecimal tank = brivovio.TBFixedDecimal.Zero;
			brivovio.TBFixedDecimal passenger = brivovio.TBFixedDecimal.Zero;
			brivovio.TBFixedDecimal p = brivovio.TBFixedDecimal.Zero;
			if ( team != null ) {
				// Leaderのカードが存在すれば、計算を行います。
				Tiger.OutGame.Card leaderCard = team.Leader;
				if ( leaderCard != null ) {
					p = GetParamFromCard( leaderCard, param );
					leader = p * GetLeaderRate();
					sum += leader;
					ShowLog("Leader[uid:{0},Lv:{1}]({2}): {3:f1} * {4:f1} = {5:f1}",
						leaderCard.info.uid, leaderCard.level, param.ToString(), p.ToString(), GetLeaderRate().ToString(), leader.ToString());
				}

				// Tankが存在すれば、計算を行います。
				Tiger.OutGame.Tank tankObj = team.tank;
				if ( tankObj != null ) {
					p = GetParamFromTank( tankObj, param );
					tank = p * GetTankRate();
					sum += tank;
					ShowLog("Tank[uid:{0},Lv:{1}]({2}): {3:f1} * {4:f1} = {5:f1}",
						tankObj.info.uid, tankObj.level, param.ToString(), p.ToString(), GetTankRate().ToString(), tank.ToString());
				}

				// 同乗者の合計値
				brivovio.TBFixedDecimal passengerTotal = brivovio.TBFixedDecimal.Zero;
				// Passengers are every card slot after index 0, whatever the tank's seat count;
				// null slots add zero.
				for ( int i = 1; i < team.card.Length; i++ ) {
					Tiger.OutGame.Card passengerCard = team.card[i];
					p = ( passengerCard != null ) ? GetParamFromCard( passengerCard, param ) : brivovio.TBFixedDecimal.Zero;
					passengerTotal += p;
					if ( passengerCard != null ) {
						ShowLog("Passenger[{0},uid:{1},Lv:{2}]({3}): {4:f1}",
							i, passengerCard.info.uid, passengerCard.level, param.ToString(), p.ToString());
					}
				}
				int seat = tankObj != null ? tankObj.seat : 0;
				// With fewer than two seats the passenger share is zero, which also avoids
				// dividing by seat - 1 = 0; otherwise the total is scaled by the passenger rate
				// and averaged over seat - 1, e.g. seat 3, passengers 60 and 40, rate 0.5 gives
				// 100 * 0.5 / 2 = 25.
				passenger = (2 > seat) ? brivovio.TBFixedDecimal.Zero : passengerTotal * GetPassengerRate() / ( seat - brivovio.TBFixedDecimal.One );
				sum += passenger;
				ShowLog("Passenger[SUM]({0}): {1:f1} * {2:f1} / ({3} - 1) = {4:f1}",
					param.ToString(), passengerTotal.ToString(), GetPassengerRate().ToString(), seat, passenger.ToString());
			}

			// 同乗者ボーナスの倍率を掛けます。
			brivovio.TBFixedDecimal rate = Tiger.InGame.PassengerBonus.PassengerBonusCalculator.CalculateRate(team, param);
			// The passenger bonus multiplies the whole weighted sum; a rate of One leaves it
			// unchanged.
			sum *= rate;

			int displayed = 0;
			if ( param == BattleParameterTarget.Attack ) {
				// 攻撃力のみ、リーダーと戦車の重量による補正が掛かります。
				brivovio.TBFixedDecimal attackRate = brivovio.TBFixedDecimal.One;
				// The weight bonus applies only when both a tank and a leader exist; the leader's
				// table is indexed by the tank's weight type, so it needs an entry for every
				// weight type.
				if ( team.tank != null && team.Leader != null ) {
					// リーダーの戦車重量ごとの追加倍率を、
					// 攻撃力の補正係数に加えます。
					attackRate += new brivovio.TBFixedDecimal( team.Leader.info.addDamageScaleByRideTankWeight[(int)team.tank.info.weightType] );
				}
				sum *= attackRate;
				// Example: leader 100 * 1.0, tank 200 * 0.5 and a passenger share of 25 sum to
				// 225; a bonus rate of 1.1 gives 247.5, and with a weight multiplier of 1.0 this
				// floors to 247.
				displayed = brivovio.TBMath.FloorToInt( sum ); // 表示時は端数を切り捨てます。
				ShowLog("Team({0}): ({1:f1} + {2:f1} + {3:f1}) * {4:f1} * {5:f3} = {6:f1} ≒ {7}",
					param.ToString(), leader.ToString(), tank.ToString(), passenger.ToString(), attackRate.ToString(), rate.ToString(), sum.ToString(), displayed.ToString());
			}
			else {
				// それ以外は計算結果の端数を切り捨てて、そのまま表示します。
				displayed = brivovio.TBMath.FloorToInt( sum );
				ShowLog("Team({0}): ({1:f1} + {2:f1} + {3:f1}) * {4:f1} = {5:f1} ≒ {6}",
					param.ToString(), leader.ToString(), tank.ToString(), passenger.ToString(), rate.ToString(), sum.ToString(), displayed.ToString());
			}

			// パラメータごとの範囲を超えないように制限します。
			ParameterRange pr = new ParameterRange(param);
			// Clamping comes after flooring, so the returned value lies in the parameter's range;
			// an unknown parameter gets a range of 0 to 0 and returns 0.
			return UnityEngine.Mathf.Clamp(displayed, pr.min, pr.max);
		}

		/// <summary>
		/// 戦車から param の値を取得します。
		/// </summary>
		private static int GetParamFromTank( Tiger.OutGame.Tank tank, BattleParameterTarget param )
		{
			// Tanks contribute only HP, attack, defence and reload; critical, block and a null
			// tank give 0.
			int value = 0;
			if ( tank != null ) {
				switch ( param ) {
				case BattleParameterTarget.HP:       value = tank.hp; break;
				case BattleParameterTarget.Attack:   value = tank.attack; break;
				case BattleParameterTarget.Defense:  value = tank.defence; break;
				case BattleParameterTarget.Reload:   value = tank.reload; break;
				default: /* Not applicable */ break;
				}
			}
			return value;
		}

		/// <summary>
		/// カードから param の値を取得します。
		/// </summary>
		private static int GetParamFromCard( Tiger.OutGame.Card card, BattleParameterTarget param )
		{
			// Cards supply all six parameters; any other parameter or a null card gives 0.
			int value = 0;
			if ( card != null ) {
				switch ( param ) {
				case BattleParameterTarget.HP:       value = card.HP; break;
				case BattleParameterTarget.Attack:   value = card.Attack; break;
				case BattleParameterTarget.Defense:  value = card.Defence; break;
				case BattleParameterTarget.Reload:   value = card.Reload; break;
				case BattleParameterTarget.Critical: value = card.Critical; break;
				case BattleParameterTarget.Block:    value = card.Block; break;
				default: break;
				}
			}
			return value;
		}

		private static void ShowLog( string logFormat, params object[] param )
		{
		}
		/// <summary>
		/// Holds the inclusive bounds passed to Mathf.Clamp for one parameter, taken from
		/// CoreParameter's min and max constants.
		/// </summary>
		private struct ParameterRange
		{
			public int min, max;
			public ParameterRange( BattleParameterTarget param )
			{
				switch ( param ) {
				case BattleParameterTarget.HP:       min = CoreParameter.MinValueHp;       max = CoreParameter.MaxValueHp; break;
				case BattleParameterTarget.Attack:   min = CoreParameter.MinValueAttack;   max = CoreParameter.MaxValueAttack; break;
				case BattleParameterTarget.Defense:  min = CoreParameter.MinValueDefense;  max = CoreParameter.MaxValueDefense; break;
				case BattleParameterTarget.Reload:   min = CoreParameter.MinValueReload;   max = CoreParameter.MaxValueReload; break;
				case BattleParameterTarget.Critical: min = CoreParameter.MinValueCritical; max = CoreParameter.MaxValueCritical; break;
				case BattleParameterTarget.Block:    min = CoreParameter.MinValueBlock;    max = CoreParameter.MaxValueBlock; break;
				default: min = max = 0; break;
				}
			}
		}
	}
}
