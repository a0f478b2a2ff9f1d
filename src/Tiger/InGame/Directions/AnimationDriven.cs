/*
 * Plays one tank animation on an actor's view. The length and finish state are read from that
 * view, and there is no per-frame work. A Nil animation counts as finished at once. An invalid
 * view counts as finished, with a length of 0.
 */
namespace Tiger.InGame.Directions
{
    public class AnimationDriven : IBattleDirection
    {
        /// <summary>戦車アニメーションを行うので、その前に処理を行うためのデリゲート.</summary>
        public delegate void OnPlayEvent();

        private Actor actor;
        private OnPlayEvent onPlay;
        private TankView actorView;
        private TankAnimationID animationID = TankAnimationID.Nil;
        private int rarity;
        
        /// <summary>コンストラクタ.</summary>
        public AnimationDriven(Actor actor, TankAnimationID animationID, OnPlayEvent onPlay = null, int rarity = 0)
        {
            this.actor = actor;
            this.onPlay = onPlay;
            this.actorView = BattleManager.Instance.Views.GetTankView(actor);
            this.animationID = animationID;
            this.rarity = rarity;
        }

        /// <summary>演出が終了したか判断する.</summary>
        public bool IsFinish()
        {
            // Nil is checked before the view, so a Nil direction finishes even when the view is
            // valid.
            if (this.animationID == TankAnimationID.Nil)
            {
                return true;
            }
            return (this.actorView.IsValid()) ? this.actorView.IsFinishAnimation() : true;
        }

        /// <summary>演出の初期化時に1度だけ実行する.</summary>
        public void Play()
        {
            if (actorView.IsValid())
            {
                // The animation starts at time 0 with the stored rarity.
                this.actorView.PlayAnimation(this.animationID, rarity, 0f);
            }
            // The callback runs after the animation request, and it runs even when the view is
            // invalid and nothing played.
            if (null != this.onPlay)
            {
                onPlay();
            }
        }

        /// <summary>演出の更新.</summary>
        public void Update(float elapsedSecond)
        {
        }

        /// <summary>演出全体の時間を返す.</summary>
        public float GetDirectionLength()
        {
            return this.actorView.IsValid() ? this.actorView.AnimatorParameter.GetLength(this.animationID) : 0f;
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
    }
}
