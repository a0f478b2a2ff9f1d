/*
 * Static battle formulas: hit, evasion, critical, block and killer rolls, damage, recovery, burn,
 * regeneration and hate amounts, computed from actor stats, action records and keyed constants in
 * DB. Damage is built in two stages. CalculateBaseDamage combines attack, defense and their
 * scales, then CalculateFinalDamage multiplies that result by the penetration,
 * attribute-plus-killer, critical/block and random scales. The chance checks and random spreads
 * all draw from RandomValueGenerator.Instance, and the tuning numbers come from the CommonKeyValue
 * table.
 */
namespace Tiger.InGame
{
	using brivovio;

	using DBaccessor;

	public static class BattleCalculator
	{
		/// <summary>
		/// Percent as a fixed decimal. Burn and regeneration divide table percentages by it, so 10
		/// becomes 0.1 of MaxHP.
		/// </summary>
		public static readonly TBFixedDecimal FixedPercent = new TBFixedDecimal(Percent);

		public const int Percent = 100;

		//倍率
		public static TBFixedDecimal GetConvertedRate(int amount)
		{
			var rate = GetConstFixedDecimal(20000);
			return rate * amount;
		}

		// 指定した%の値を求める
		public static int PercentToValue(int percent, int baseValue)
		{
			// Ceil rounds toward positive infinity, so 15% of 101 (15.15) becomes 16. Widening to
			// long before the clamp keeps a result beyond int range from wrapping.
			var val = (long)UnityEngine.Mathf.Ceil(0.01f * percent * baseValue);
			return (int)System.Math.Min(System.Math.Max(val, int.MinValue), int.MaxValue);
		}

		// Intへの丸め込み
		public static int Clamp(float val)
		{
			var value = (long)UnityEngine.Mathf.Ceil(val);
			return (int)System.Math.Min(System.Math.Max(value, int.MinValue), int.MaxValue);
		}

		// 指定した範囲内に丸め込む
		public static int Clamp(int val, int min, int max)
		{
			// The lower bound is applied last, so if min exceeds max the result is min.
			return System.Math.Max(System.Math.Min(val, max), min);
		}

		// 指定した範囲内に丸め込む
		public static float Clamp(float val, float min, float max)
		{
			return System.Math.Max(System.Math.Min(val, max), min);
		}

		public static int Min(int a,int b)
		{
			return System.Math.Min(a,b);
		}

		public static int Max(int a,int b)
		{
			return System.Math.Max(a,b);
		}

		/// <summary>
		/// 命中判定
		/// </summary>
		/// <param name="from"></param>
		/// <param name="addAccuracy">技ごとの補正</param>
		/// <returns>true が命中</returns>
		public static bool IsHit(Actor from, int addAccuracy)
		{
			// A sick attacker loses that state's table argument from the hit value. The base rate,
			// AccuracyAdd and the skill's addAccuracy are then summed and rolled once.
			var correct = from.IsSick(213) ? -DB.Instance.BattleActionDef.arg0(213) : 0;    //“混乱システム補正
			var rate = GetConstInt(20006);                                               //命中の最低保証確率
			var isHit = RandomValueGenerator.Instance.IsWin(correct + rate + from.CurrentSpec.Potential.AccuracyAdd + addAccuracy);

			return isHit;
		}

		/// <summary>
		/// 回避判定
		/// </summary>
		/// <param name="to"></param>
		/// <param name="subEvasion">技ごとの補正</param>
		/// <returns>true が回避</returns>
		public static bool IsAvoid(Actor to, int subEvasion)
		{
			// Evasion has no base constant. With no sick bonus, no EvasionAdd and no subEvasion,
			// the value rolled is 0.
			var correct = to.IsSick(208) ? DB.Instance.BattleActionDef.arg0(208) : 0;    //“混乱システム補正
			var isAvoid = RandomValueGenerator.Instance.IsWin(correct + to.CurrentSpec.Potential.EvasionAdd - subEvasion);

			return isAvoid;
		}

		/// <summary>
		/// 致命判定
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <param name="addCritical">技ごとの補正</param>
		/// <returns>true が致命</returns>
		public static bool IsCritical(Actor from, Actor to, int addCritical)
		{
			// The core Critical is scaled by one plus CriticalRateAdd before TBCustomPower.Get,
			// e.g. 0.2 × (1 + 0.5) = 0.3.
			var crit = (TBFixedDecimal.One + from.CurrentSpec.Potential.CriticalRateAdd) * from.CurrentSpec.Core.Critical; // 0.0∞f criticalRateAdd < -1 でありえない
			crit = TBCustomPower.Get(crit);
			// ×100 and GetInt give whole percent, then the skill bonus is added: 0.3 gives 30,
			// plus 5 gives 35.
			var percent = (crit * Percent).GetInt() + addCritical;                  // 0%≦crit≦100+補正%
			var isWin = RandomValueGenerator.Instance.IsWin(percent);   // 致命判定

			return isWin;
		}

		/// <summary>
		/// 打ち消し判定
		/// </summary>
		/// <param name="to"></param>
		/// <param name="subBlock">技ごとの補正</param>
		/// <returns>true が打ち消し</returns>
		public static bool IsBlock(Actor to, int subBlock)
		{
			var block = (TBFixedDecimal.One + to.CurrentSpec.Potential.BlockRateAdd) * to.CurrentSpec.Core.Block;   // 0.0∞≧block  blockRateAdd < -1 でありえない

			block = TBCustomPower.Get(block);

			// The skill lowers the chance: block 0.25 with subBlock 10 rolls 25 - 10 = 15.
			var percent = (block * Percent).GetInt() - subBlock;                  // -100−補正%≦-block
			var isWin = RandomValueGenerator.Instance.IsWin(percent);   // 打ち消し判定

			return isWin;
		}

		/// <summary>
		/// キラー発動判定
		/// </summary>
		/// <param name="to"></param>
		/// <param name="killWeightTarget">技ごとのカテゴリー指定</param>
		/// <param name="killability">技ごとの発動確率</param>
		/// <returns>true がキラー発動</returns>
		public static bool IsApplyKiller(Actor to, int killWeightTarget, int killability)
		{
			// On a Weight mismatch the method returns before any roll is made.
			if (to.Weight != killWeightTarget)
			{
				return false;
			}

			var isWin = RandomValueGenerator.Instance.IsWin(killability);  // 発動しないならここで返す＝カテゴリが違うので次の攻撃に回ったときにキラー発動できる

			return isWin;
		}

		/// <summary>
		/// 相性の読出しのみ
		/// </summary>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <returns></returns>
		public static int GetChemistry(Actor from, Actor to, int overrideAttributeType)
		{
			var fromAttribute = overrideAttributeType < 0 ? from.Attribute.TypeUid : (uint)overrideAttributeType;
			var mul = GetWeeknessAddRate(fromAttribute, to.Attribute.TypeUid);

			var result = 0;
			// Only the sign of the weakness rate is kept: positive gives 1, negative gives -1 and
			// exactly zero gives 0.
			if (float.Epsilon <= mul)
			{
				result = 1;
			}
			else if (-float.Epsilon >= mul)
			{
				result = -1;
			}

			return result;
		}

		// リキャスト終了までのフレーム数
		public static int CalculateRecast(Actor actor)
		{
			return CalculateRecast(actor.CurrentSpec.Core);
		}

		// リキャスト終了までのフレーム数
		public static int CalculateRecast(ICoreParameter core)
		{
			var constant = GetConstInt(20005);
			// Nothing clamps this, so a Reload above the constant gives a negative frame count.
			var result = constant - core.Reload;

			return result;
		}

		//バッドステータス成功率の計算
		public static int CalculateBadStatusSuccessRate(Actor actor, BattleCommandUnit command, int successRate)
		{
			var action = DB.Instance.BattleActionDef;
			var actionType = command.RootCommand.ActionDefUid;

			// Actions without a bad-status effect, and resist indices outside the core array,
			// leave the rate unchanged.
			if (!action.IsBadStatusEffect(actionType))
			{
				return successRate;
			}

			var resistRateIdx = action.resistBadStatusIndex(actionType);

			if (0 > resistRateIdx || resistRateIdx >= actor.CurrentSpec.Core.ResistBadStatus.Length)
			{
				return successRate;
			}

			var resistRate   = actor.CurrentSpec.Core.ResistBadStatus[resistRateIdx];
			var Potential    = actor.CurrentSpec.Potential.ResistBadStatusRateAdd[resistRateIdx];
			var resultRegist = resistRate + Potential;

			// Integer division with a zero floor: rate 80 with resist 30 + 10 gives 80 × 60 / 100
			// = 48. A resist of 100 or more gives 0.
			resultRegist = (successRate * TBMath.Max(Percent - resultRegist, 0)) / Percent;

			return resultRegist;
		}

		// State にアクセスしてもよい
		public static TBFixedDecimal CalculateBaseDamage(Actor from, Actor to, BattleCommandUnit command, int distance, int remainingMemberNum)
		{
			var @record = command.RootCommand.GetMainParam();

			var attack          = CalculateAttack(from, @record);                                                          // 小数部はあるけど基本的に整数値とする
			var isIgnoreDefence = to.IsSick(212) || from.IsSick(206);                                  // 反転封じ または 防御無視
			var defense         = isIgnoreDefence ? TBFixedDecimal.Zero : CalculateDefense(to);                // 小数部はあるけど基本的に整数値とする
			var attackScale     = CalculateAttackScale(from, @record, distance, remainingMemberNum);
			var defenseScale    = CalculateDefenseScale(to, @record);
			var addConstant     = new TBFixedDecimal(@record.baseAddFixed);                                                // dmg = base * scale + constant

			// With attack 500, defense 200, defenseScale 0.75, attackScale 1.2 and constant 10,
			// the result is (500 - 150) × 1.2 + 10 = 430.
			var baseDamage = ((attack - defense * defenseScale) * attackScale) + addConstant;

			return baseDamage;
		}

		public static TBFixedDecimal CalculateFinalDamage(Actor from, Actor to, TBFixedDecimal baseDamage, BattleCommandUnit command, TBFixedDecimal penetrateScale)
		{
			var @record = command.RootCommand.GetMainParam();

			var attributeScale  = CalculateDamageScaleByAttribute(from, to, @record.attribute);
			var killerScale     = CalculateDamageScaleByKiller(to, command.IsApplyKiller);
			var effectiveness   = CalculateDamageScaleByEffectivity(from, to, command.IsCritical, command.IsBlock);
			var random          = CalculateDamageScaleByRandom(GetConstFixedDecimal(20015), new TBFixedDecimal(@record.addRandomWidth, true));

			// Attribute and killer scales are added, not multiplied, so 1.5 and 0.5 make a factor
			// of 2.0.
			baseDamage *= penetrateScale * (attributeScale + killerScale) * effectiveness * random;

			return baseDamage;
		}

		public static int CalculateGuaranteedDamage()
		{
			return RandomValueGenerator.Instance.Range(
				GetConstInt(20013),
				GetConstInt(20014));
		}

		public static bool IsApplyGuarantee(int damage)
		{
			// This checks against the same upper bound that CalculateGuaranteedDamage draws up to,
			// so any damage at or below it qualifies.
			return GetConstInt(20014) >= damage;
		}

		public static TBFixedDecimal CalculateAttack(Actor from, BATTLEACTIONPARAM_MAIN record)
		{
			var constantA = from.CurrentSpec.Core.Attack + from.CurrentSpec.Potential.AttackAdd;
			var constantR = TBFixedDecimal.One + from.CurrentSpec.Potential.AttackRateAdd;
			var constantG = GetConstFixedDecimal(20007);

			// (Attack + AttackAdd) × (1 + AttackRateAdd) × the keyed constant: 120 at rate 0.1
			// with a constant of 1 gives 132.
			return constantR * constantG * constantA;
		}

		public static TBFixedDecimal CalculateDefense(Actor to)
		{
			var constantA = to.CurrentSpec.Core.Defense + to.CurrentSpec.Potential.DefenseAdd;
			var constantR = TBFixedDecimal.One + to.CurrentSpec.Potential.DefenseRateAdd;
			var constantG = GetConstFixedDecimal(20008);

			return constantR * constantG * constantA;
		}

		public static TBFixedDecimal CalculateReload(Actor to)
		{
			return (TBFixedDecimal)(to.CurrentSpec.Core.Reload + to.CurrentSpec.Potential.ReloadAdd);
		}

		public static TBFixedDecimal CalculateAttackScale(Actor from, BATTLEACTIONPARAM_MAIN record, int distance, int remainingMemberNum)
		{
			var addMember = TBFixedDecimal.Zero;
			// Clamping to 1..5 and subtracting one yields 0..4, so a case always matches. Three
			// remaining picks the third correction, and zero or negative counts are treated as 1.
			remainingMemberNum = TBMath.Clamp(remainingMemberNum, 1, BattleDefinitions.MaxSortieTeamMemberCount) - 1; // 残り人数を調整

			switch (remainingMemberNum) // 残り人数による倍率補正
			{
			case 0:
				addMember = new TBFixedDecimal(record.correctionByRemainingMember1, true);
				break;

			case 1:
				addMember = new TBFixedDecimal(record.correctionByRemainingMember2, true);
				break;

			case 2:
				addMember = new TBFixedDecimal(record.correctionByRemainingMember3, true);
				break;

			case 3:
				addMember = new TBFixedDecimal(record.correctionByRemainingMember4, true);
				break;

			case 4:
				addMember = new TBFixedDecimal(record.correctionByRemainingMember5, true);
				break;

			default:
				break;
			}

			// The zero floor stops a large negative correction from making the scale negative.
			return TBMath.Max(TBFixedDecimal.Zero, new TBFixedDecimal(record.baseScale, true) + addMember);
		}

		public static TBFixedDecimal CalculateDefenseScale(Actor to, BATTLEACTIONPARAM_MAIN record)
		{
			// A reduction of 0.25 leaves 0.75 of defense. A reduction of 1 or more removes defense
			// entirely.
			return TBMath.Max(TBFixedDecimal.Zero, TBFixedDecimal.One - new TBFixedDecimal(record.subTargetDefenseScale, true));
		}

		public static TBFixedDecimal CalculateDamageScaleByKiller(Actor to, bool isApply)
		{
			var scaleUid = (uint)(isApply ? 20011 : 20012);
			return GetConstFixedDecimal(scaleUid);
		}

		public static TBFixedDecimal CalculateDamageScaleByAttribute(Actor from, Actor to, int overrideAttributeType)
		{
			var fromAttribute = overrideAttributeType < 0 ? from.Attribute.TypeUid : (uint)overrideAttributeType;
			var toAttribute = to.Attribute.TypeUid;

			var baseScale = TBFixedDecimal.One + new TBFixedDecimal(GetWeeknessAddRate(fromAttribute, toAttribute));

			// Target reductions are keyed by the attacking attribute, while the attacker's bonus
			// is keyed by the target's attribute. Base 1.5, reductions 0.2 + 0.1 and a bonus of
			// 0.3 give 1.5.
			var addScale = -(to.CurrentSpec.Potential.GetVsAttributeDamageRateSub(fromAttribute) + to.CurrentSpec.Core.GetResist(fromAttribute))
						   + from.CurrentSpec.Potential.GetVsAttributeDamageRateAdd(toAttribute);

			return TBMath.Max(TBFixedDecimal.Zero, baseScale + addScale);
		}

		public static TBFixedDecimal CalculateDamageScaleByEffectivity(Actor from, Actor to, bool isCritical, bool isBlock)
		{
			var fromState = from.CurrentSpec;
			var toState = to.CurrentSpec;

			var effectivityScale = TBFixedDecimal.One;

			// Critical and block cancel out: both or neither keep 1.
			if (isCritical != isBlock)
			{
				var uid = (uint)(isCritical ? 20009 : 20010);
				effectivityScale = GetConstFixedDecimal(uid);
			}

			return effectivityScale;
		}

		public static TBFixedDecimal CalculateDamageScaleByRandom(TBFixedDecimal baseWidth, TBFixedDecimal correctionWidth)
		{
			var width = baseWidth + correctionWidth;

			// A negative width, or a zero width through the final return, gives 1 with no random
			// draw.
			if (TBFixedDecimal.Zero > width)
			{
				return TBFixedDecimal.One;
			}
			else if (TBFixedDecimal.Zero < width)
			{
				var baseScale = TBFixedDecimal.One;                 // 小数点以下は破棄しない
				var baseValue = new TBFixedDecimal(baseWidth);      // コピー
				var addValue  = new TBFixedDecimal(correctionWidth);// コピー
				var rndWidth  = baseValue + addValue;

				// Width 0.05 gives a scale between 0.95 and 1.05.
				var fluctuate = RandomValueGenerator.Instance.Range(-rndWidth, rndWidth);
				var randScale = baseScale + fluctuate;

				return randScale;
			}

			return TBFixedDecimal.One;
		}

		public static int CalculateRecovery(Actor from, BATTLEACTIONPARAM_MAIN record, int distance, int remainingMemberNum)
		{
			var attackScale = CalculateAttackScale(from, record, distance, remainingMemberNum);

			return CalculateRecovery(from, attackScale, record.baseAddFixed);
		}

		public static int CalculateRecoveryOnRevive(Actor from, BATTLEACTIONPARAM_EFFECTS record)
		{
			var scale = GetConvertedRate(record.arg0);

			return CalculateRecovery(from, scale, record.arg1);
		}

		public static int CalculateRecovery(Actor from, TBFixedDecimal scale, int addFixedAmount)
		{
			var baseValue = from.CurrentSpec.Core.MaxHP;
			var scaleValue = (scale * baseValue);

			var heal = scaleValue.GetInt() + addFixedAmount;

			// Truncates to a multiple of ten toward zero, because the C# remainder keeps the sign:
			// 1234 becomes 1230 and -17 becomes -10.
			return heal - (heal % 10);
		}

		public static float GetWeeknessAddRate(uint fromAttributeUid, uint toAttributeUid)
		{
			return DB.Instance.AttributeType.weaknessAddRate(fromAttributeUid, (int)toAttributeUid);
		}

		public static int CalculateBurnDamage(Actor to)
		{
			var percent = (new TBFixedDecimal(DB.Instance.BattleActionDef.arg0(203)) / FixedPercent);
			var damage  = new TBFixedDecimal(to.CurrentSpec.Core.MaxHP) * percent;

			// When HP is not above the burn amount, HP - 1 is returned so that subtracting it
			// leaves 1 HP. 10% of MaxHP 1000 is 100, but an actor at 80 HP takes 79.
			return to.CurrentSpec.Core.HP > damage.GetInt() ? damage.GetInt() : to.CurrentSpec.Core.HP - 1;
		}

		public static int CalculateRegenerateAmount(Actor to)
		{
			var percent = (new TBFixedDecimal(DB.Instance.BattleActionDef.arg0(200)) / FixedPercent);
			return (new TBFixedDecimal(to.CurrentSpec.Core.MaxHP) * percent).GetInt();
		}

		public static int CalculateAddHateByDamage(Actor to, int damage)
		{
			// The fraction of MaxHP dealt is scaled by the keyed factor: 300 damage on 1200 MaxHP
			// is 0.25 times that factor.
			var hate = new TBFixedDecimal(damage) / new TBFixedDecimal(to.CurrentSpec.Core.MaxHP);
			hate *= GetConstFixedDecimal(20018);
			return hate.GetInt();
		}

		public static int CalculateAddHateByAction(BATTLEACTIONPARAM_MAIN record)
		{
			return record.addHateByHit;
		}

		public static bool IsPenetratable(int successfulRate)
		{
			var isPenetratable = RandomValueGenerator.Instance.IsWin(successfulRate);
			return isPenetratable;
		}

		public static bool IsIgnoreShortOnAction(int failurefulRate)
		{
			// The roll is inverted: winning on failurefulRate means the shortage is not ignored.
			var isImmunity = !RandomValueGenerator.Instance.IsWin(failurefulRate);
			return isImmunity;
		}

		// 固定小数を取得
		private static TBFixedDecimal GetConstFixedDecimal(uint uid)
		{
			return DB.Instance.CommonKeyValue.FixedValue(uid);
		}

		private static int GetConstInt(uint uid)
		{
			return DB.Instance.CommonKeyValue.IntValue(uid);
		}
	}
}
