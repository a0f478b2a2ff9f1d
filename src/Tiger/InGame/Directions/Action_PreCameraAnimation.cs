/*
 * Points the screen split toward the acting team and moves that team's camera to the actor's
 * default location. It then waits 0.8 seconds before reporting finished.
 */
namespace Tiger.InGame.Directions
{
    using Common;

    /// <summary>発射前のカメラアニメーション演出.</summary>
    public class Action_PreCameraAnimation : IBattleDirection
    {
        /// <summary>演出カウント.</summary>
        private const float CAMERA_TIME = 0.8f;

        private Actor             actor;
        private CameraController  camera;
        private TimeWait  time;
        /// <summary>
        /// Holds the split sign chosen in Play: -1 for the rival team, 1 for any other team.
        /// </summary>
        private float direction;

        /// <summary>演出の種類.</summary>
        enum Directional
        {
            Fire,
            Other,
        }

        /// <summary>コンストラクタ.</summary>
        public Action_PreCameraAnimation(Actor actor)
        {
            this.actor  = actor;
            this.camera = BattleManager.Instance.Views.Cameras[actor.JoinTeam.teamId.ToInt()];
            this.time   = new TimeWait(Action_PreCameraAnimation.CAMERA_TIME, null, BattleDirectionTyming.OnLastInActor);
        }

        /// <summary>演出が終了したか判断する.</summary>
        public bool IsFinish()
        {
            return this.time.IsFinish();
        }

        /// <summary>演出の初期化時に1度だけ実行する.</summary>
        public void Play()
        {
            if (null == this.camera) {
                return;
            }
            this.direction       = (this.actor.JoinTeam.teamId == TeamID.Rival) ? -1f : 1f;
            BattleManager.Instance.Views.Split.Direction = this.direction;
            // The camera target is the actor's own team slot, with the Default move type.
            this.camera.MoveToLocation(this.actor.JoinTeam.teamIndex, CameraController.LocationMove.Default);
            this.time.Play();
        }

        /// <summary>演出の更新.</summary>
        public void Update(float elapsedSecond)
        {
            this.time.Update(elapsedSecond);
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
