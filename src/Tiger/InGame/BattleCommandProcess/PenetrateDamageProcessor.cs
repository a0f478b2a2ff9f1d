/*
 * Resolves a penetrating damage command that always connects: it has no hit, evasion or killer
 * rolls, only critical, block and affinity. OnProcess is inherited from DamageProcessor, so the
 * tutorial cap, hate, knockout and challenge handling all stay the same. The damage starts from
 * the SubValue0 of the related unit and is scaled by the effect's arg0 read as a percent.
 */
namespace Tiger.InGame.BattleCommandProcess
{
    /// <summary>
    /// バトルコマンド「貫通ダメージ」の処理をするクラス
    /// </summary>
    public class PenetrateDamageProcessor : DamageProcessor
    {
        /// <summary>
        /// インスタンスの生成
        /// </summary>
        /// <param name="isProcessPercent">% 数値での演算を行うか</param>
        public PenetrateDamageProcessor(bool isProcessPercent = false) : base(isProcessPercent) { }


        /// <summary>
        /// 対象が演算処理対象になりえるかを判定する.
        /// </summary>
        /// <param name="unit">対象</param>
        /// <returns>true であれば処理対象とする</returns>
        protected override bool IsProcessable(ref BattleCommandUnit unit)
        {
            BattleCommand command = unit.RootCommand;

            Actor from = command.RootAction.From;
            Actor to = unit.To;

            DBaccessor.BATTLEACTIONPARAM_MAIN mainParam = command.GetMainParam();

            /// ヒット・ミス判定
            unit.IsLosing = false;
            /// 回避判定
            unit.IsAvoid = false;
            /// クリティカル判定
            unit.IsCritical = BattleCalculator.IsCritical(from, to, mainParam.addCritical);
            /// 防御判定
            unit.IsBlock = BattleCalculator.IsBlock(to, mainParam.subTargetBlock);
            /// キラー判定
            unit.IsApplyKiller = false;
            /// 相性判定
            unit.Chemistry = BattleCalculator.GetChemistry(from, to, mainParam.attribute);

            // Always true, so every unit of this command reaches OnProcess.
            return true;
        }

        protected override int CalculateDamage(BattleCommandUnit unit, bool isCantKill = false)
        {
            BattleManager battle = BattleManager.Instance;

            BattleCommand command = unit.RootCommand;
            DBaccessor.BATTLEACTIONPARAM_EFFECTS sub = command.GetSubParam();

            int damage = 0;

            Actor from = command.RootAction.From;
            Actor to = unit.To;

            DBaccessor.BATTLEACTIONPARAM_MAIN mainParam = command.GetMainParam();

            if (!unit.IsLosing && !unit.IsAvoid)
            {
                uint assignNum = battle.Info.Team.GetMemberNum(from.JoinTeam.teamId);

                // The base is the raw damage that the related damage unit stored in SubValue0. If
                // that unit missed or was evaded, it did not write SubValue0.
                int baseDamage = command.RelationUnit.SubValue0;

                // arg0 is read as a percent. Example: arg0 50 gives a rate of 0.5, which is passed
                // as the final multiplier together with a base such as SubValue0 200.
                brivovio.TBFixedDecimal rate = new brivovio.TBFixedDecimal(sub.arg0) / new brivovio.TBFixedDecimal(100);
                damage = BattleCalculator.CalculateFinalDamage(from, to, (brivovio.TBFixedDecimal)baseDamage, unit, rate).GetInt();
            }


            // Applies the same guarantee and cap as DamageProcessor. This unit's own SubValue0 is
            // left unwritten.
            if (BattleCalculator.IsApplyGuarantee(damage))
            {
                damage = BattleCalculator.CalculateGuaranteedDamage();
            }

            if (isCantKill)
            {
                damage = (unit.To.CurrentSpec.Core.HP > damage) ? damage : (to.CurrentSpec.Core.HP - 1);
            }

            return damage;
        }
    }
}
