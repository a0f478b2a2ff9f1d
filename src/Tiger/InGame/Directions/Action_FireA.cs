/*
 * Plays a normal shot by wrapping an AnimationDriven tank animation: Shoot_D when isAnother is
 * set, Shoot_C otherwise, passed the commander's rarity. Finish, update, length and actor all come
 * from that wrapped animation.
 */
namespace Tiger.InGame.Directions
{
    using Tiger.Common;

    /// <summary>対戦での通常発射.</summary>
    public class Action_FireA : IBattleDirection
    {
        private AnimationDriven shoot = null;
        private TankView tankView = null;

        /// <summary>コンストラクタ.</summary>
        public Action_FireA(Actor actor, bool isAnother)
        {
            this.shoot = new AnimationDriven(actor, (isAnother) ? TankAnimationID.Shoot_D : TankAnimationID.Shoot_C, null, actor.CommanderRarity);
            this.tankView = BattleManager.Instance.Views.GetTankView(actor);
        }

        /// <summary>演出が終了したか判断する.</summary>
        public bool IsFinish()
        {
            return this.shoot.IsFinish();
        }

        /// <summary>演出の初期化時に1度だけ実行する.</summary>
        public void Play()
        {
            // A common effect starts on the tank view just before the shot animation plays.
            this.tankView.PlayCommonEffect(23);
            this.shoot.Play();
        }

        /// <summary>演出の更新.</summary>
        public void Update(float elapsedSecond)
        {
            this.shoot.Update(elapsedSecond);
        }

        /// <summary>演出全体の時間を返す.</summary>
        public float GetDirectionLength()
        {
            return this.shoot.GetDirectionLength();
        }

        /// <summary>演出に関係しているActorクラスを返す.</summary>
        public Actor GetActor()
        {
            return this.shoot.GetActor();
        }

        /// <summary>演出の開始タイミングを返す.</summary>
        public BattleDirectionTyming GetTyming()
        {
            // Unlike most camera and skill directions, this one starts with OnLastInActor timing.
            return BattleDirectionTyming.OnLastInActor;
        }
    }
}
