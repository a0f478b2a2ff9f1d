/*
 * Returns the actor team's camera to its home position and then waits a fixed 1.3 seconds.
 * Throughout that wait it keeps the split direction centred.
 */
namespace Tiger.InGame.Directions
{
    using Common;

    /// <summary>発射後のカメラアニメーション演出.</summary>
    public class Action_PostCameraAnimation : IBattleDirection
    {
        private TeamIndex index;
        private Actor     actor;
        private CameraController camera;
        private TimeWait  time;

        /// <summary>コンストラクタ.</summary>
        public Action_PostCameraAnimation(Actor actor)
        {
            this.index  = actor.JoinTeam;
            this.actor  = actor;
            this.camera = BattleManager.Instance.Views.Cameras[this.index.teamId.ToInt()];
            this.time   = new TimeWait(1.3f, null, BattleDirectionTyming.OnLastInActor);
        }

        /// <summary>演出が終了したか判断する.</summary>
        public bool IsFinish()
        {
            return this.time.IsFinish();
        }

        /// <summary>演出の初期化時に1度だけ実行する.</summary>
        public void Play()
        {
            // With no camera for the team, neither the camera move nor the timer is started.
            if (null == this.camera) {
                return;
            }
            this.camera.ReturnToHome();
            this.time.Play();
        }

        /// <summary>演出の更新.</summary>
        public void Update(float elapsedSecond)
        {
            this.time.Update(elapsedSecond);
            // The split direction is forced to 0 every frame, overriding the ±1 set by pre-shot
            // camera moves or by the super attack's post-processing.
            BattleManager.Instance.Views.Split.Direction = 0f;
        }

        /// <summary>演出全体の時間を返す.</summary>
        public float GetDirectionLength()
        {
            return this.time.GetDirectionLength();
        }

        /// <summary>演出に関係しているActorクラスを返す.</summary>
        public Actor GetActor()
        {
            return this.actor;
        }

        /// <summary>演出の開始タイミングを返す.</summary>
        public BattleDirectionTyming GetTyming()
        {
            return BattleDirectionTyming.OnLastOfAll;
        }
    }
}
