using Tiger.InGame.UI;
using Sound;
using brivovio;
using DBaccessor;
using UnityEngine;

namespace Tiger.InGame.State {
    public class Clear : TBstate<BattleManager>
    {
        private LocalState state;

        /// <summary>
        /// Enter marks the battle as won, stops BGM, plays a sound effect, starts a 1.2 second
        /// finish fade-in and stops the operation timer.
        /// </summary>
        public override void Enter(BattleManager entity)
        {
            // #12240 リザルトへの遷移前にディスコネクトのポップアップが出ると、
            // バックキーでゲーム終了しようとしてなぜかマルチのホーム画面に戻る事故あり。
            // 動作確認してもフリーズが再現しなかったので理由は不明、、、とりあえず抑止しておく。
            entity.Views.FixUI.SetCanPopupDisconnect(false);

            Common.GameStatus.CurrentResult = Common.GameStatus.BattleResult.Win;
            state = LocalState.WaitingGameSetFadeIn;
            SoundManager.StopBGM();
            SoundManager.PlaySE(SOUNDSE.Defs.SE_0001);
            entity.Views.Wave.PlayFadeInFinish(1.2f);

            // 操作時間の計測を終了する
            entity.Challange.EndRecordTime();
        }

        public override void Execute(BattleManager entity, float delta_frame)
        {
            // Steps: wait for the fade-in to end, fade out the wave UI, wait for that animation,
            // then move on to the next battle state.
            switch (state)
            {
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
                        // While either talk manager is still playing, the state is held and the
                        // check repeats on the next frame.
                        if (BattleCharaTalkManager.Instance.IsPalying() || BattleRivalTalkManager.Instance.IsPlaying())
                        {
                            break;
                        }
                        // Counts AfterClear exactly once, because the state leaves
                        // WaitingGameSetFadeOut right after.
                        entity.Progress.Add(BattleProgress.AfterClear);
                        state = LocalState.Finish;
                    }
                    break;
                case LocalState.Finish:
                    // When a tutorial option has control, the state change is postponed frame by
                    // frame until it releases control.
                    if (null != BattleManager.Instance.ToolBox.TutorialOption && BattleManager.Instance.ToolBox.TutorialOption.HasControl)
                    {
                        break;
                    }
                    // Raid battles go to RaidResult, and every other mode goes to WaveEnd.
                    if (Common.GameStatus.IsRaid)
                    {
                        entity.ChangeState(BattleStateID.RaidResult);
                    }
                    else
					{
                    	entity.ChangeState(BattleStateID.WaveEnd);
					}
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
            return (int) BattleStateID.Clear;
        }

        enum LocalState
        {
            WaitingGameSetFadeIn,
            WaitingGameSetFadeOut,
            Finish
        }
    }
}
