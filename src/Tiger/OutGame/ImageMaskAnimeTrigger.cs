/*
 * Animator state behaviour that, on entering or leaving its state as timing selects, plays the in
 * or out mask animation over setTime on every ImageMaskAnime with targetId.
 */
using UnityEngine ;

namespace Tiger.OutGame {
	public class ImageMaskAnimeTrigger : StateMachineBehaviour {
		public enum Play {In,Out};
		public enum Timing {Enter,Exit};
		public Play playState;
		public Timing timing;
		public int targetId;
		public float setTime = 1.0f;
		public override void OnStateEnter ( Animator animator, AnimatorStateInfo stateInfo, int layerIndex ) {
			if( timing == Timing.Enter ) PlayAnime();
		}
		public override void OnStateExit ( Animator animator , AnimatorStateInfo stateInfo , int layerIndex ) {
			if( timing == Timing.Exit ) PlayAnime();
		}
		void PlayAnime() {
			ImageMaskAnime.PlayMaskInAll( playState == Play.In , targetId , setTime );
		}
	}
}
