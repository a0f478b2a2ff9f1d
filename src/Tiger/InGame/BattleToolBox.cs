/*
 * Holds per-battle helper services. Initialize builds the condition factory from the current
 * BattleManager's team, plus a fresh status-effect history, while the tutorial service is assigned
 * from outside; Dispose tears all three down.
 */
using Caltenex.WebNetwork;
using Tiger.InGame.AI;
using Tiger.InGame.AI.Decision;
using Tiger.InGame.Tutorial;
using UnityEngine;

namespace Tiger.InGame
{
    public class BattleToolBox
    {
        public UniqueConditionFactory DecisionConditionFactory { get; private set; }
        public StatusEffectHistory StatusEffectHistory { get; private set; }

        public TutorialService TutorialOption { get; set; }

        #region Original

        public BattleToolBox()
        {
        }

        public void Initialize()
        {
            // BattleManager.Instance and its Info.Team must already exist; until this runs, both
            // properties stay null.
            var manager = BattleManager.Instance;
            var team = manager.Info.Team;
            DecisionConditionFactory = new UniqueConditionFactory(team);
            StatusEffectHistory = new StatusEffectHistory();
        }

        public void Dispose()
        {
            // Destroys the tutorial's whole GameObject, not just the component. Each step of
            // Dispose is guarded by a null check, so calling it twice does nothing more.
            if (null != TutorialOption)
            {
                Object.Destroy(TutorialOption.gameObject);
                TutorialOption = null;
            }

            TutorialOption = null;

            if (StatusEffectHistory != null)
            {
                StatusEffectHistory.Clear();
                StatusEffectHistory = null;
            }
            
            if (DecisionConditionFactory != null)
            {
                DecisionConditionFactory = null;
            }
        }

        #endregion Original
    }
}
