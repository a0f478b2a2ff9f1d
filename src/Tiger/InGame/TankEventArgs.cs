/*
 * Provides the argument index a tank event uses, chosen by an argument type number: 0 always gives
 * 0, 1 gives the stage index and 2 gives the action category index. TankEventArgs owns one object
 * of each kind. Its chained setters seek the stage or category before events read the index
 * through GetIndex.
 */
using System.Collections.Generic;
using DBaccessor;
using Tiger.InGame.DataAccessor;

namespace Tiger.InGame
{
    public class TankEventVoidArgIndex : ITankEventArgIndex
    {

        public TankEventVoidArgIndex()
        {

        }

        public int Get()
        {
            // Always 0, the same value GetIndex falls back to for unknown types.
            return 0;
        }
    }

    public class TankEventStageArgIndex : ITankEventArgIndex
    {
        private ITankEventStageCategory dataAccessor;

        private int soughtIndex;

        public TankEventStageArgIndex(ITankEventStageCategory stageCategory)
        {
            this.dataAccessor = stageCategory;
        }

        public void Seek(uint waveParamUid)
        {
        }

        public int Get()
        {
            return this.soughtIndex;
        }

    }

    public class TankEventActionCategoryArgIndex : ITankEventArgIndex
    {
        private ITankEventActionCategory dataAccessor;

        private int soughtIndex;

        public TankEventActionCategoryArgIndex(ITankEventActionCategory actionCategory)
        {
            this.dataAccessor = actionCategory;
        }

        public void SeekFromActionParamUid(uint actionParamUid)
        {
            // Converts the uid through the action category accessor, then stores the result just
            // as a direct Seek would.
            var categoryUid = dataAccessor.GetCategoryIndex(actionParamUid);
            Seek(categoryUid);
        }

        public void Seek(int actionCategoryIndex)
        {
            // Stored as given; no range check is made here.
            this.soughtIndex = actionCategoryIndex;
        }

        public int Get()
        {
            return this.soughtIndex;
        }
    }

    /// <summary>
    /// タンクイベントのアーギュメントリスト
    /// </summary>
    public class TankEventArgs : ITankEventArgList
    {
        /// <summary>
        /// Supplies the two category accessors that are passed on to the stage and action argument
        /// objects.
        /// </summary>
        public struct Desc
        {
            public ITankEventActionCategory actionCategoryAccessor;
            public ITankEventStageCategory stageCategoryAccessor;
        }

        private Dictionary<uint, ITankEventArgIndex> argsDictionary;

        private TankEventStageArgIndex stageArg;

        private TankEventActionCategoryArgIndex categoryArg;

        public TankEventArgs(Desc desc)
        {
            // Keys 0, 1 and 2 are the argument type numbers GetIndex receives, and the capacity of
            // 3 matches these three entries.
            argsDictionary = new Dictionary<uint, ITankEventArgIndex>(3);
            var voidArg = new TankEventVoidArgIndex();
            stageArg = new TankEventStageArgIndex(desc.stageCategoryAccessor);
            categoryArg = new TankEventActionCategoryArgIndex(desc.actionCategoryAccessor);

            argsDictionary.Add(0, voidArg);
            argsDictionary.Add(1, stageArg);
            argsDictionary.Add(2, categoryArg);
        }

        /// <summary>
        /// ウェーブIDを指定
        /// </summary>
        public TankEventArgs SetWave(uint waveParamUid)
        {
            this.stageArg.Seek(waveParamUid);
            // Returns this so that SetWave, SetAction and SetActionCategory can be chained.
            return this;
        }

        /// <summary>
        /// アクションを指定
        /// </summary>
        public TankEventArgs SetAction(uint actionParamUid)
        {
            // SetAction and SetActionCategory both write the same categoryArg, so whichever runs
            // later wins.
            this.categoryArg.SeekFromActionParamUid(actionParamUid);
            return this;
        }

        /// <summary>
        /// アクションIDを指定
        /// </summary>
        public TankEventArgs SetActionCategory(int actionCategoryIndex)
        {
            this.categoryArg.Seek(actionCategoryIndex);
            return this;
        }

        /// <summary>
        /// 引数定義していないイベントが登録された場合でも、強制的にゼロを返す
        /// </summary>
        /// <param name="argTypeDef"></param>
        /// <returns></returns>
        public int GetIndex(uint argTypeDef)
        {
            ITankEventArgIndex value;
            // Example: argTypeDef 2 after SetActionCategory(5) returns 5, while argTypeDef 3 or
            // any other unknown key returns 0.
            if (argsDictionary.TryGetValue(argTypeDef, out value))
            {
                return value.Get();
            }

            // 引数定義したイベント以外が送られてきている
            // (例)　Stage1004イベントに、WaveUIDを指定している
            // 不正値読み込みを防ぐためにゼロ
            return 0;
        }
    }
}
