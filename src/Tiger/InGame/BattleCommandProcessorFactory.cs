/*
 * Maps each battle action definition uid to the processor that resolves its commands, chosen by
 * the processor type BattleActionDef stores for that uid. The constructor builds one instance per
 * processor type and shares it among every uid of that type, filling the table once. Process looks
 * up the ActionDefUid of the unit's root command and hands the unit to that processor, or returns
 * it unchanged when the entry is null.
 */
using System.Collections.Generic;

namespace Tiger.InGame
{
    /// <summary>
    /// 戦闘コマンドプロセッサ管理クラス
    /// </summary>
    public class BattleCommandProcessorFactory
    {
        //アビリティ、スキルからアクションDefとプロセッサを紐付ける辞書
        private Dictionary<uint, IBattleCommandProcessor> processors;
        
		/// <summary>
        /// 生成関数
        /// </summary>
        public BattleCommandProcessorFactory(uint[] battleActionDefUids)
        {
            // プロセッサインスタンスの重複生成を避けるために先に作成しておく
            BattleCommandProcess.DamageProcessor        damageProcessor         = new BattleCommandProcess.DamageProcessor(false);
            BattleCommandProcess.RecoveryProcessor      recoveryProcessor       = new BattleCommandProcess.RecoveryProcessor(false);
            BattleCommandProcess.AssistProcessor        assistProcessor         = new BattleCommandProcess.AssistProcessor();
            // One status-effect processor serves three process types below.
            BattleCommandProcess.StatusEffectProcessor  statusEffectProcessor   = new BattleCommandProcess.StatusEffectProcessor();
            BattleCommandProcess.BadStatusEffectProcessor badStatusEffectProcessor = new BattleCommandProcess.BadStatusEffectProcessor();
            BattleCommandProcess.BurnProcessor          burnProcessor           = new BattleCommandProcess.BurnProcessor();
            BattleCommandProcess.RegenerateProcessor regenerateProcessor = new BattleCommandProcess.RegenerateProcessor();
            BattleCommandProcess.PenetrateDamageProcessor               penetrateDamageProcessor    = new BattleCommandProcess.PenetrateDamageProcessor(false);
            BattleCommandProcess.HateProcessor hateProcessor = new BattleCommandProcess.HateProcessor();
            BattleCommandProcess.ClearStatusEffectProcessor clearStatusEffectProcessor = new BattleCommandProcess.ClearStatusEffectProcessor();
            BattleCommandProcess.ReviveProcessor reviveProcessor = new BattleCommandProcess.ReviveProcessor();
            BattleCommandProcess.ChargeProcessor        chargeProcessor         = new BattleCommandProcess.ChargeProcessor();

            // アビリティ、スキルにあったプロセッサを辞書に詰めておく
            processors = new Dictionary<uint, IBattleCommandProcessor>();
            IBattleCommandProcessor processorObj = null;

            DBaccessor.BattleActionDef_accessor battleActionDB = DBaccessor.DB.Instance.BattleActionDef;
            for (int i = 0; i < battleActionDefUids.Length; ++i)
            {
                // The processor type read from BattleActionDef, not the action uid, selects the
                // case.
                uint uid = battleActionDB.get_processor(battleActionDefUids[i]);
                switch (uid)
                {
                    case DBDefinitions.BattleProcessType.DAMAGE:
                        processorObj = damageProcessor;
                        break;
                    case DBDefinitions.BattleProcessType.RECOVERY:
                        processorObj = recoveryProcessor;
                        break;
                    case DBDefinitions.BattleProcessType.ASSIST:
                        processorObj = assistProcessor;
                        break;
                    case DBDefinitions.BattleProcessType.POSITIVE_STATUS_EFFECT:
                    case DBDefinitions.BattleProcessType.DEBUFF_STATUS_EFFECT:
                    case DBDefinitions.BattleProcessType.MEGBORI:
                        processorObj = statusEffectProcessor;
                        break;
                    case DBDefinitions.BattleProcessType.BAD_STATUS_EFFECT:
                        processorObj = badStatusEffectProcessor;
                        break;
                    case DBDefinitions.BattleProcessType.BURN:
                        processorObj = burnProcessor;
                        break;
                    case DBDefinitions.BattleProcessType.PENETRATE_DAMAGE:
                        processorObj = penetrateDamageProcessor;
                        break;
                    // NOTHING registers a null entry, so Process returns these units as they came.
                    case DBDefinitions.BattleProcessType.NOTHING:
                        processorObj = null;
                        break;
                    case DBDefinitions.BattleProcessType.HATE_CONTROL:
                        processorObj = hateProcessor;
                        break;
                    case DBDefinitions.BattleProcessType.CLEAR_STATUS_EFFECT:
                        processorObj = clearStatusEffectProcessor;
                        break;
                    case DBDefinitions.BattleProcessType.REVIVE:
                        processorObj = reviveProcessor;
                        break;
                    case DBDefinitions.BattleProcessType.REGENERATE:
                        processorObj = regenerateProcessor;
                        break;
                    case DBDefinitions.BattleProcessType.CHARGE:
                        processorObj = chargeProcessor;
                        break;
                    default:
                        // An unknown type registers null, except that uid 0 gets no entry at all.
                        if (battleActionDefUids[i] == 0)
                        {
                            continue;
                        }
                        processorObj = null;
                        break;
                }
                // Dictionary.Add throws if the same uid appears twice in battleActionDefUids.
                processors.Add(battleActionDefUids[i], processorObj);
            }
        }

        /// <summary>
        /// コマンドに対応するプロセッサで処理する
        /// </summary>
        /// <param name="unit"> 対象コマンド</param>
		/// <retrun> 処理結果 </retrun>
        public BattleCommandUnit Process(BattleCommandUnit unit)
        {
            uint uid = unit.RootCommand.ActionDefUid;
            IBattleCommandProcessor proc;
            // The indexer throws KeyNotFoundException for a uid not given to the constructor or
            // skipped as 0 above.
            proc = processors[uid];
            return proc == null ? unit : proc.Process(unit);
        }
    }
}
