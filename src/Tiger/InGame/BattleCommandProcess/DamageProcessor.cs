/*
 * Resolves one target of a damaging battle command. IsProcessable rolls hit, evasion, critical,
 * block, killer and affinity into flags on the unit, and ProcessorTemplate.Process calls OnProcess
 * only when the unit hit and was not evaded. OnProcess gets the damage from the virtual
 * CalculateDamage and applies it to the target. It then shifts hate between the two actors,
 * reports knockouts to the team info and feeds the challenge statistics. CalculateDamage keeps the
 * raw figure in SubValue0, which PenetrateDamageProcessor later reads through RelationUnit as its
 * base.
 */
using Tiger.InGame.Tutorial;

namespace Tiger.InGame.BattleCommandProcess
{
    /// <summary>
    /// バトルコマンド「ダメージ」の処理をするクラス
    /// </summary>
    public class DamageProcessor : IntProcessor
    {
        /// <summary>
        /// インスタンスの生成
        /// </summary>
        /// <param name="isProcessPercent">% 数値での演算を行うか</param>
        public DamageProcessor(bool isProcessPercent = false) : base( isProcessPercent ) { }


        /// <summary>
        /// 対象が演算処理対象になりえるかを判定する.
        /// </summary>
        /// <param name="unit">対象</param>
        /// <returns>true であれば処理対象とする</returns>
        protected override bool IsProcessable(ref BattleCommandUnit unit)
        {
            // Every flag is set even on a miss, so the unit always carries a full result.
            // CalculateDamage later hands this same unit to BattleCalculator, so the flags have to
            // be written here, before OnProcess runs.
            BattleCommand command = unit.RootCommand;

            Actor from = command.RootAction.From;
            Actor to = unit.To;

            DBaccessor.BATTLEACTIONPARAM_MAIN mainParam = command.GetMainParam();

            /// ヒット・ミス判定
            unit.IsLosing = !BattleCalculator.IsHit(from, mainParam.addAccuracy);
            /// 回避判定
            unit.IsAvoid = BattleCalculator.IsAvoid(to, mainParam.subTargetEvasion);
            /// クリティカル判定
            unit.IsCritical = BattleCalculator.IsCritical(from, to, mainParam.addCritical);
            /// 防御判定
            unit.IsBlock = BattleCalculator.IsBlock(to, mainParam.subTargetBlock);
            /// キラー判定
            unit.IsApplyKiller = BattleCalculator.IsApplyKiller(to, mainParam.killer, mainParam.killability);
            /// 相性判定
            unit.Chemistry = BattleCalculator.GetChemistry(from, to, mainParam.attribute);

            // Only a hit that was not evaded is processed; critical, block, killer and affinity
            // never cancel damage. Example: IsLosing false with IsAvoid true gives false, so
            // Process stores 0 and skips OnProcess.
            return (false == unit.IsLosing) && (false == unit.IsAvoid);
        }

        /// <summary>
        /// ダメージ処理
        /// </summary>
        protected override int OnProcess(BattleCommandUnit command)
        {
            // The tutorial option can be absent, so the null check comes first. The immunity
            // covers only targets on the own team.
            TutorialService tutorial = BattleManager.Instance.ToolBox.TutorialOption;

            bool IsCanntKillByTutorialOption = (null != tutorial) &&
                tutorial.IsImmuneOnDyingForOwn &&
                (TeamID.Own == command.To.JoinTeam.teamId);

            // Read before the damage is applied, so OnDead below marks only a change from standing
            // to knocked out, never a target that was already down.
            bool hasKnockedOut = command.To.IsKnockOut;

            // With immunity on, CalculateDamage already keeps the value below the target's HP, and
            // ApplyDamage receives the same flag.
            int damage = CalculateDamage(command, IsCanntKillByTutorialOption);
            int getOverDamage = 0;

            // ApplyDamage reports an extra amount through the ref argument, and that amount is
            // kept on the unit as OverDamage.
            command.To.ApplyDamage(
                damage,
                ref getOverDamage,
                IsCanntKillByTutorialOption);

            command.OverDamage = getOverDamage;

            // Hate is based on the final damage, which already includes the guarantee and the
            // tutorial cap.
            ApplyHate(command, damage);

            // TakeDown runs whenever the target is down after the hit, including a target that was
            // already down before it.
            if ( command.To.IsKnockOut ) {
                BattleManager.Instance.Info.Team.TakeDown(command.To.JoinTeam.teamId, (uint)command.To.JoinTeam.teamIndex);

                if (true != hasKnockedOut) {
                    command.OnDead = true;
                }
            }


            // Must come after the OnDead assignment, because the breakdown count reads that flag.
            MightApplyToChallenge(command, damage);

            return damage;
        }


        /// <summary>
        /// Both percent references are 0. The damage stored on the unit comes from OnProcess, not
        /// from these methods.
        /// </summary>
        protected override int GetReferenceBaseValue(BattleCommandUnit command)
        {
            return 0;
        }

        protected override int GetReferenceSpecParameter(BattleCommandUnit command)
        {
            return 0;
        }


        /// <summary>
        /// [debug] ダメージ計算の内訳出力.
        /// </summary>
        private void DamageLog(Actor from,
                               Actor to,
                               float baseDamage,
                               float baseDamageRate,
                               float criticalRate,
                               float attributeRate,
                               float comboRate,
                               int damage)
        {
            // Placeholders 2 to 6 appear twice so that the breakdown ends in a product line, e.g.
            // 100.0 * 1.0 * 1.5 * 1.0 * 1.0 = 150. Each actor is shown as its team id followed by
            // its team index in brackets.
            string text = "[Damage] {0} -> {1}\nBaseDamage: {2:f1}\nBaseDamageRate: {3:f1}\nCriticalRate: {4:f1}\nAttributeRate: {5:f1}\nComboRate: {6:f1}\n{2:f1} * {3:f1} * {4:f1} * {5:f1} * {6:f1} = {7}";

            string log = string.Format(text,
                                   string.Format("{0}[{1}]", from.JoinTeam.teamId.ToString(), from.JoinTeam.teamIndex),
                                   string.Format("{0}[{1}]", to.JoinTeam.teamId.ToString(), to.JoinTeam.teamIndex),
                                   baseDamage,
                                   baseDamageRate,
                                   criticalRate,
                                   attributeRate,
                                   comboRate,
                                   damage);
        }

        /// <summary>
        /// Virtual so that PenetrateDamageProcessor can replace the base-damage step while keeping
        /// the rest. The order matters: raw value first, then the guarantee, then the tutorial cap.
        /// </summary>
        protected virtual int CalculateDamage( BattleCommandUnit unit, bool isCantKill = false)
        {
            BattleManager battle = BattleManager.Instance;

            int damage = 0;

            BattleCommand command = unit.RootCommand;
            Actor from = command.RootAction.From;
            Actor to = unit.To;

            DBaccessor.BATTLEACTIONPARAM_MAIN mainParam = command.GetMainParam();

            // Repeats the gate from IsProcessable. For a missed or evaded unit the damage stays 0
            // and SubValue0 is not written.
            if (!unit.IsLosing && !unit.IsAvoid)
            {
                // The size of the attacker's team is passed to the base-damage calculation,
                // together with 0 as the fourth argument.
                uint assignNum = battle.Info.Team.GetMemberNum(from.JoinTeam.teamId);
                
                brivovio.TBFixedDecimal baseDamage = BattleCalculator.CalculateBaseDamage(from, to, unit, 0, (int)assignNum);

                // The multiplier One leaves the final step unscaled. PenetrateDamageProcessor
                // passes its own percent rate in this position instead.
                damage = BattleCalculator.CalculateFinalDamage(from, to, baseDamage, unit, brivovio.TBFixedDecimal.One).GetInt();

                // Keeps the calculated damage from before the guarantee and the cap. A penetrating
                // command reads this value through RelationUnit.SubValue0 as its base.
                unit.SubValue0 = damage;
            }
            
            // Whether the guarantee applies depends only on the damage value. When it applies, the
            // guaranteed amount replaces the damage entirely.
            if (BattleCalculator.IsApplyGuarantee(damage))
            {
                damage = BattleCalculator.CalculateGuaranteedDamage();
            }

            // Keeps the damage strictly below the target's HP. With HP 50, damage 80 becomes 49,
            // damage 50 becomes 49 and damage 30 stays 30.
            if (isCantKill)
            {
                damage = (unit.To.CurrentSpec.Core.HP > damage) ? damage : (to.CurrentSpec.Core.HP - 1);
            }

            return damage;
        }


        /// <summary>
        /// [as-6322]ダメージを与えたことで変化するヘイトを補正する
        /// </summary>
        private void ApplyHate(BattleCommandUnit unit, int damage)
        {
            BattleCommand command = unit.RootCommand;
            Actor from = command.RootAction.From;
            Actor to = unit.To;

            // The amount depends on the receiver and the damage. Example: an amount of 10 raises
            // the target's hate toward the attacker by 10 and lowers the attacker's hate toward
            // the target by 10.
            int addingHate = BattleCalculator.CalculateAddHateByDamage(to, damage);
            to.ApplyHate(from, addingHate);
            from.ApplyHate(to, -addingHate);
        }


        /// <summary>
        /// [挑戦情報]撃破数&合計ダメージ&もらったダメージ反映
        /// </summary>
        private void MightApplyToChallenge(BattleCommandUnit unit, int damage)
        {
            ChallengeCount challenge = BattleManager.Instance.Challange;

            // When the attacker is on the own team, the damage is offered as a possible new
            // maximum.
            if (TeamID.Own == unit.RootCommand.RootAction.From.JoinTeam.teamId)
            {
                challenge.MightRecordMaxDamage(damage);
            }

            // When the target is on the own team, the damage taken is added up, and a knockout
            // caused by this hit adds to the breakdown count.
            if (TeamID.Own == unit.To.JoinTeam.teamId)
            {
                challenge.AddDamageTaken(damage);

                if (unit.OnDead)
                {
                    challenge.CountBreakDown();
                }
            }
        }
    }
}
