/*
 * Tracks a player's progress through one battle stage. Setup looks up the stage record by uid,
 * makes its begin wave current, and walks the wave links to find the longest chain. TryNext then
 * advances along the current wave's nextTo links. The code reads two link slots per wave, where 0
 * means no link, and ApplyWave counts the filled ones to decide whether the wave is final. Setup
 * must run before TryNext, since it loads the stage and first wave that the other members read.
 */
using System;

namespace Tiger.InGame.Info
{
    /// <summary>
    /// ステージの情報
    /// 
    /// StageParam（ステージのパラメータ）
    /// ・読み込んだときに、すべてのWaveを調べて、最大数を保存する（ステージクリア条件の表記に利用できる）
    /// 
    /// WaveParam（Waveのパラメータ）
    /// ・現在のWaveと、そこから遷移可能なWaveの数だけを保持する
    /// 
    /// </summary>
    public class StageInfo
    {
        public static readonly uint MaxBindWaveCount = 7;

        DBaccessor.BATTLESTAGEPARAM stage = default;
        DBaccessor.BATTLEWAVEPARAM currentWave = default;
        /// <summary>
        /// Number of filled nextTo slots on the current wave, from 0 to 2; a value of 0 makes
        /// IsFinalWave true.
        /// </summary>
        uint nextWaveSelectableNum = 0;
        uint maxWaveCount = 0;
        /// <summary>
        /// Raised by every TryNext call, including one that fails at the final wave, so it counts
        /// advance attempts since Setup rather than waves actually entered.
        /// </summary>
        uint traverseWaveCount = 0;
        bool isRetire = false;

        /// <summary>
        /// ステージのパラメータ
        /// </summary>
        public DBaccessor.BATTLESTAGEPARAM Stage { get => stage; }

        /// <summary>
        /// 現在のウェーブの情報
        /// </summary>
        public DBaccessor.BATTLEWAVEPARAM CurrentWave { get => currentWave; }

        /// <summary>
        /// 現在のウェーブから遷移選択可能な数
        /// </summary>
        public uint NextWaveSelectableNum { get => nextWaveSelectableNum; }

        /// <summary>
        /// ステージ中のウェーブの最大数（開始ウェーブを含む数）
        /// </summary>
        public uint MaxWaveCount { get => maxWaveCount; }

        /// <summary>
        /// ゲーム開始直後からの経過ウェーブ数
        /// </summary>
        public uint TraverseWaveCount { get => traverseWaveCount; }

        /// <summary>
        /// 開始ウェーブか
        /// </summary>
        public bool IsFirstWave { get => 0 >= traverseWaveCount; }

        /// <summary>
        /// ステージの最終ウェーブ、もしくは先のウェーブを持たないか
        /// </summary>
        public bool IsFinalWave { get => 0 >= nextWaveSelectableNum; }

        /// <summary>
        /// 途中退出したかどうか
        /// </summary>
        public bool IsRetire { get => isRetire; }

        public void Setup(uint stageParamUid)
        {
            // Reset both so that reusing this object for a new stage starts at the first wave and
            // not retired.
            isRetire = false;
            traverseWaveCount = 0;
            stage = DBaccessor.DB.Instance.BattleStageParam[stageParamUid];

            // 開始ウェーブを適用
            ApplyWave(stage.beginWave);

            // ステージの最大ウェーブ数を取得
            maxWaveCount = GetMaxWaveCountRecursively(stage.beginWave, 0);
        }

        /// <summary>
        /// 次のウェーブへの遷移を試みる
        /// 既に最終ウェーブだったとき、ウェーブは更新されず、falseを返す。
        /// 
        /// 遷移先は、indexOfNextTo を選択可能な数で割った余りのindexのウェーブになる。
        /// </summary>
        public bool TryNext(uint indexOfNextTo = 0)
        {
            // ウェーブの時間経過を更新
            traverseWaveCount++;

            // このウェーブから先のウェーブが無い場合
            if (0 >= nextWaveSelectableNum)
            {
                return false;
            }

            // 選択可能な範囲に収めて遷移先のウェーブを決める
            uint firstWaveIndex = currentWave.nextTo[indexOfNextTo % nextWaveSelectableNum];

            // 遷移の対象とするウェーブを適用
            ApplyWave(firstWaveIndex);

            return true;
        }

        /// <summary>
        /// ステージからの途中退出
        /// </summary>
        public void Retire()
        {
            isRetire = true;
        }

        /// <summary>
        /// ウェーブの適用
        /// DBから引き当てたパラメータを読み込み、その内容を保持する
        /// </summary>
        /// <param name="validWaveTableIndex">遷移の対象とするウェーブのテーブルindex</param>
        void ApplyWave(uint validWaveTableIndex)
        {
            // Cleared first because the count is rebuilt from the new wave's links.
            nextWaveSelectableNum = 0;
            currentWave = DBaccessor.DB.Instance.BattleWaveParam[validWaveTableIndex];

            // 遷移可能なウェーブの数を計算
            for (int i = 0; i < 2; i++)
            {
                // 存在しない場合
                if (currentWave.nextTo[i] == 0) continue;

                // 遷移候補数を加算
                nextWaveSelectableNum++;
            }
        }

        /// <summary>
        /// 開始ウェーブから、Wave数を数えていく
        /// </summary>
        uint GetMaxWaveCountRecursively(uint waveUid, uint checkedWaveCount)
        {
            // ウェーブ紐づけの最終地点にきた時用
            if (waveUid == 0) return checkedWaveCount;

            // 結果保存用
            uint maxWaveCount = checkedWaveCount;

            // 紐づく次のウェーブをそれぞれ辿る
            for (int i = 0; i < 2; i++)
            {
                // Each call adds one for the wave itself, and reaching uid 0 returns the depth so
                // far. For example, if begin wave A links only to B and B links to nothing, the
                // path through B gives 2 and A's empty slot gives 1. The result is 2, the longest
                // chain including the begin wave.
                maxWaveCount = Math.Max(
                    maxWaveCount,
                    GetMaxWaveCountRecursively(DBaccessor.DB.Instance.BattleWaveParam.get_nextTo(waveUid, i), checkedWaveCount + 1)
                );
            }

            return maxWaveCount;
        }

    }
}
