/*
 * Handles a lost battle. If continuing is allowed, Enter shows the continue dialog and Execute
 * does nothing while GameStatus.CanContinue stays true. Otherwise the result is set to Lose. PvP
 * plays the finish fade-in and fade-out before ending; other modes go straight to End. End moves
 * PvP to Close and Raid to RaidResult.
 */
using Tiger.InGame.UI;
using Tiger.Common;
using brivovio;
using Sound;

namespace Tiger.InGame.State
{
	public class Failure : TBstate<BattleManager>
	{
        enum LocalState
        {
            WaitingDialog,
            PlayFadeIn,
            WaitingGameSetFadeIn,
            WaitingGameSetFadeOut,
            End
        }

        /// <summary>
        /// Enter always overwrites this initial value.
        /// </summary>
        private LocalState state = LocalState.WaitingGameSetFadeIn;

		public override void Enter(BattleManager entity)
		{
            // 操作時間の計測を終了する
            entity.Challange.EndRecordTime();

            // Enter also ends the operation timer before choosing between the continue dialog and
            // the loss path.
            if (GameStatus.CanContinue)
            {
                BattleFixUI.Instance.SystemUI.ShowContinueDialog();

                state = LocalState.WaitingDialog;
            }
            else
            {
                GameStatus.CurrentResult = Common.GameStatus.BattleResult.Lose;
                // Only PvP plays the game-set fade; other modes skip straight to End.
                state = GameStatus.IsPvP ? LocalState.PlayFadeIn : LocalState.End;
            }
		}

		public override void Execute(BattleManager entity, float delta_frame)
		{
            //-- すでにコンティニューならこの先の処理は行わない
            if (GameStatus.CanContinue)
            {
                // Checked every frame, so the state machine starts only once continuing is no
                // longer possible.
                return;
            }

            switch (state)
            {
                // WaitingDialog has no transition in this class.
                case LocalState.WaitingDialog:
                    // do nothing
                    break;
                // The fade starts on the first frame, so WaitingGameSetFadeIn then waits for it to
                // end.
                case LocalState.PlayFadeIn:
                    entity.Views.Wave.PlayFadeInFinish(1.2f);
                    state = LocalState.WaitingGameSetFadeIn;
                    break;
                case LocalState.WaitingGameSetFadeIn:
                    if (!entity.Views.Wave.IsPlayingFadeIn)
                    {
                        entity.Views.FadeOutWaveUI();
                        state = LocalState.WaitingGameSetFadeOut;
                    }
                    break;
                case LocalState.WaitingGameSetFadeOut:
                    if (entity.Views.Wave.IsFinishAnimation)
                    {
                        state = LocalState.End;
                    }
                    break;
                case LocalState.End:
                    if (Common.GameStatus.IsPvP)
                    {
                        entity.ChangeState(BattleStateID.Close);
                    }
                    else if (Common.GameStatus.IsRaid)
                    {
                        entity.ChangeState(BattleStateID.RaidResult);
                    }
                    else
                    {
                        // マルチはresultDirector内で失敗判定。ここには来ない。
                        // シングルの対象ステージで失敗した場合、ここに来る
                    }
                    // For modes other than PvP and Raid, End changes nothing, and the state is
                    // re-checked each frame.
                    break;
                default:
                    break;
            }
        }

		public override void Exit(BattleManager entity)
		{
		}

		public override int GetStateType()
		{
			return (int)BattleStateID.Failure;
		}
	}
}
