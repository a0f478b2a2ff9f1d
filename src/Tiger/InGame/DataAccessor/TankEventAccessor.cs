/*
 * Adapts database accessors into the category lookups that tank event arguments use. The action
 * category turns an action parameter uid into an index through TankEventCategoryArgSelector. The
 * stage category answers a wave parameter uid with a category uid.
 */
using DBaccessor;

namespace Tiger.InGame.DataAccessor
{
    /// <summary>
    /// ゲーム進行依存イベントアクセサクラス
    /// </summary>
    public class TankEventActionCategory : ITankEventActionCategory
    {
        private BattleActionParam_accessor actionParam;

        public TankEventActionCategory(BattleActionParam_accessor actionParamAccessor)
        {
            this.actionParam = actionParamAccessor;
        }

        public int GetCategoryIndex(uint actionParamUid)
        {
            // The selector's result is cast to int so that TankEventActionCategoryArgIndex can
            // store it through Seek.
            return (int)TankEventCategoryArgSelector.SelectIndex(actionParamUid);
        }
    }

    public class TankEventStageCategory : ITankEventStageCategory
    {
        private BattleWaveParam_accessor waveParam;

        public TankEventStageCategory(BattleWaveParam_accessor waveParamAccessor)
        {
            this.waveParam = waveParamAccessor;
        }

        public uint GetCategoryUid(uint waveParamUid)
        {
            return uint.MaxValue;
        }
    }
}
