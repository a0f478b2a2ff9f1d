/*
 * Resolves a status-clearing command: a roll against the command's success rate decides the hit,
 * and the target then tries to remove effects, a refusal counting as a miss. The history mark is
 * set for every outcome.
 */
using System.Collections.Generic;

namespace Tiger.InGame.BattleCommandProcess
{
    /// <summary>
    /// ClearStatusEffect用のコマンド情報処理機構
    /// </summary>
    public class ClearStatusEffectProcessor : IBattleCommandProcessor
    {
        /// <summary>
        /// ステータス効果消去計算
        /// </summary>
        /// <param name="unit"> 対象コマンド </param>
		/// <retrun> 処理結果 </retrun>
        public BattleCommandUnit Process(BattleCommandUnit unit)
        {
            BattleCommand cmd = unit.RootCommand;
            var param = cmd.GetSubParam();
            unit.IsHit = RandomValueGenerator.Instance.IsWin((int)param.successRate);

            if (unit.IsHit)
            {
                if (!unit.To.TryRemoveStatusEffect(cmd, TemporaryRemovedActionDefUidList))
                {
                    // 適用失敗の場合は状態異常不成功扱い
                    unit.IsHit = false;
                }
            }

            // 履歴に登録(状態異常解除系は0で記録する)
            BattleManager.Instance.ToolBox.StatusEffectHistory.MarkOnCommandEnd(unit.To, unit.RootCommand.ActionDefUid);

            return unit;
        }


        // TryRemoveStatusEffect時の作業用バッファ。
		// 状態異常が対象の状態異常を取得するのに使う
        static List<uint> TemporaryRemovedActionDefUidList = new List<uint>();
    }
}
