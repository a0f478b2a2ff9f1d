/*
 * Shows an HP recovery as a fixed one-second wait. The recovery character talk is requested in the
 * constructor, so it is queued when the direction is created rather than when Play runs.
 */
namespace Tiger.InGame.Directions
{
    /// <summary>HP回復演出.</summary>
    public class Action_Recovery : IBattleDirection
    {
        private Actor actor;
        private TimeWait wait;
        private TankView actorView;

        /// <summary>コンストラクタ.</summary>
        public Action_Recovery(Actor actor)
        {
            this.actor = actor;
            this.wait = new TimeWait(1f, null, BattleDirectionTyming.OnLastInActor);
            this.actorView = BattleManager.Instance.Views.GetTankView(actor);
            // This runs at construction, before Play, whenever a direction is built.
            this.RequestCharaTalk();
        }

        /// <summary>演出が終了したか判断する.</summary>
        public bool IsFinish()
        {
            return this.wait.IsFinish();
        }

        /// <summary>演出の初期化時に1度だけ実行する.</summary>
        public void Play()
        {
            this.wait.Play();
        }

        /// <summary>演出の更新.</summary>
        public void Update(float elapsedSecond)
        {
            this.wait.Update(elapsedSecond);
        }

        /// <summary>演出全体の時間を返す.</summary>
        public float GetDirectionLength()
        {
            return this.wait.GetDirectionLength();
        }

        /// <summary>演出に関係しているActorクラスを返す.</summary>
        public Actor GetActor()
        {
            return this.actor;
        }

        /// <summary>演出の開始タイミングを返す.</summary>
        public BattleDirectionTyming GetTyming()
        {
            return BattleDirectionTyming.OnLastInActor;
        }

        private void RequestCharaTalk()
        {
            // No talk is requested for a null actor or a rival actor.
            if ((this.actor == null) || (this.actor.JoinTeam.teamId == TeamID.Rival))
            {
                return;
            }

            BattleCharaTalkManager.Instance.RequestCharaTalk((int)BattleCharaTalkConstants.TRIGGERTYPE.BATTLE_CHARA_TALK_15_回復が始まったとき, this.actor);
        }
    }
}
