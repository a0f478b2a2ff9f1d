/*
 * Wraps a generic TBstateMachine for the battle. The constructor fills an array with one state
 * object per BattleStateID, indexed by the ID's integer value. Update forwards the frame time to
 * the inner machine. Change looks up the target state by ID, logs the transition and records the
 * new ID. StartupStates must have filled the array before any Change, and the constructor makes
 * sure it has.
 */
using brivovio;
using Tiger.InGame.Debug;
using Tiger.InGame.State;

namespace Tiger.InGame
{
    public static class BattleStateIDExtensions
    {
        public static int EnumToInt(this BattleStateID myself)
        {
            return (int)myself;
        }

        /// <summary>
        /// One less than the number of BattleStateID names. StartupStates sizes the states array
        /// with it, so Change accepts only IDs whose integer value is below this count.
        /// </summary>
        public static int StateNum = System.Enum.GetNames(typeof(BattleStateID)).Length - 1;
    }

    public class BattleStateMachine
    {
        private TBstateMachine<BattleManager> stateMachine;

        protected TBstate<BattleManager>[] states;

        public BattleStateID CurrentState { get; private set; }

        public BattleStateMachine(BattleManager managerInstance)
        {
            CurrentState = BattleStateID.Nil;
            stateMachine = new TBstateMachine<BattleManager>(managerInstance);
            StartupStates(managerInstance);
        }

        public void Update(float elapsedSecond)
        {
            stateMachine.Update(elapsedSecond);
        }

        public void Change(BattleStateID nextStateId)
        {
            BattleLogView.Log(string.Format("[MGR]<State> {0} -> {1}", CurrentState.ToString(), nextStateId.ToString()));
            stateMachine.ChangeState(states[nextStateId.EnumToInt()]);
            // CurrentState is assigned only after ChangeState returns, so any code run during that
            // call still reads the previous ID.
            CurrentState = nextStateId;
        }

        protected virtual void StartupStates(BattleManager managerInstance)
        {
            states = new TBstate<BattleManager>[BattleStateIDExtensions.StateNum];
            states[BattleStateID.Prepare.EnumToInt()] = new Prepare();
            states[BattleStateID.WaveBegin.EnumToInt()] = new WaveBegin();
            states[BattleStateID.WaveLoop.EnumToInt()] = new WaveLoop();
            states[BattleStateID.WaveEnd.EnumToInt()] = new WaveEnd();
            states[BattleStateID.RaidResult.EnumToInt()] = new RaidResult();
            states[BattleStateID.WaveClear.EnumToInt()] = new WaveClear();
            states[BattleStateID.Clear.EnumToInt()] = new Clear();
            states[BattleStateID.Failure.EnumToInt()] = new Failure();
            states[BattleStateID.Close.EnumToInt()] = new Close();
        }
    }
}
