/*
 * Snapshots, at construction, the player's rank, experience and experience still needed for the
 * next rank, along with the selected stage's challenge-cleared flags and best-time string.
 */
using UnityEngine;
using UniRx;

namespace Tiger.OutGame
{
    public class ResultRecord
    {
        public ResultRecord()
        {
            PlayerRank = PlayerStatus.current.playerLevel.Value;
            PlayerExp = PlayerStatus.current.playerExp.Value;
            PlayerNextExp = PlayerStatus.current.currentNextExp.Value - PlayerExp;

            var stage = StageSelectRecord.current.Stage;
            // The flag array always has three slots; with no selected stage, all stay false and
            // BestBattleTimeString stays null.
            ChallengeState = new bool[3];
            if (stage != null)
            {
                for (int i = 0; i < stage.ChallengeCount; i++)
                {
                    ChallengeState[i] = stage.Challenges[i].IsCleared;
                }

                BestBattleTimeString = stage.BestTimeString;
            }
        }

        public int PlayerRank { get; private set; }
        public int PlayerExp { get; private set; }
        public int PlayerNextExp { get; private set; }
        public bool[] ChallengeState { get; private set; }
        public string BestBattleTimeString { get; private set; }
    }
}
