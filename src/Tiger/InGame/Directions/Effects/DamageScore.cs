/*
 * Battle effect that shows a damage-level display: when the core phase starts, TurnUp closes any
 * display still fading out. It then places the animator group, switches on the child object for
 * playOnLevel, fades it in and plays a sound effect. At fade end, and once at startup, TurnDown
 * fades the group out and closes everything once the fade-out completes.
 */
using System;
using Tiger.OutGame;
using UniRx;
using UnityEngine;

namespace Tiger.InGame.Directions.Effects
{
    public class DamageScore : DirectionEffect
    {
        
        [SerializeField]
        private RectTransform defaultTrans;
        /// <summary>
        /// One-shot switch: when set, the next TurnUp uses defaultTrans's position instead of
        /// position, then resets it to false.
        /// </summary>
        public bool useDefault;

        #region インスペクタ項目

        /// <summary>
        /// 表示する被害レベル
        /// </summary>
        [Tooltip("表示する被害レベル")]
        public Level playOnLevel = Level.None;
        /// <summary>
        /// 表示座標
        /// </summary>
        [Tooltip("表示座標")]
        public Vector3 position = Vector3.zero;
        
        /// <summary>
        /// UIアニメのグループコンポーネント
        /// </summary>
        [SerializeField, Tooltip("UIアニメのグループコンポーネント")]
        private CompositeAnimatorGroup animator = null;
        
        /// <summary>
        /// Indexed by (int)Level. Level.None (-1) is never used as an index, so with the members
        /// shown only index 0 is reached.
        /// </summary>
        [SerializeField,Tooltip("撃破,中破,大破,...の順にスイッチして表示する親オブジェクトをセットしてください.")]
        GameObject[] childrenOrderByScore = new GameObject[3];

        #endregion

        /// <summary>
        /// Holds the pending fade-out subscription; it is non-null only while a fade-out started by
        /// TurnDown has not completed.
        /// </summary>
        private IDisposable streamCloseUI;

        #region 被害レベル
        public enum Level
        {
            None = -1,
            Small,	//中破.
        }
        #endregion


        /// <summary> 初期化 </summary>
        protected override void OnStart()
        {
            if ( null == animator )
            {
            }
        }

        /// <summary>演出を始める前の状態にします. </summary>
        protected override void TurnDown()
        {
            streamCloseUI = animator.FadeOut().onComplete.Subscribe( _ =>
            {
                CloseUI();
            } ).AddTo( this );
        }

        /// <summary>演出を始める時の状態にします.</summary>
        protected override void TurnUp()
        {
            // A fade-out still pending is cut short: CloseUI hides the display and disposes the
            // subscription, so the old fade-out cannot hide the new display when it completes.
            if ( null != streamCloseUI ) CloseUI();


            animator.transform.position = ( useDefault ) ? defaultTrans.position : position;
            useDefault = false;

            OpenUI( playOnLevel );
            animator.FadeIn( false );

            Sound.SoundManager.PlaySE( DBaccessor.SOUNDSE.Defs.SE_0014 );
            
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="progress">演出の進行度(0~1)</param>
        protected override void OnUpdate ( float progress ) { }


        #region 各UIのオープン/クローズ

        private void OpenUI ( Level level )
        {
            animator.gameObject.SetActive( true );
            // Level.None shows only the group object, with no child switched on.
            if ( Level.None == level )
            {
                return;
            }
            if ( null != childrenOrderByScore[(int) level] )
                childrenOrderByScore[(int) level].SetActive( true );
        }

        private void CloseUI()
        {
            // Hides every child whatever level was shown, so switching levels never leaves an old
            // child visible.
            for ( int index = 0; index < childrenOrderByScore.Length; ++index )
            {
                if ( null == childrenOrderByScore[index] ) continue;
                childrenOrderByScore[index].SetActive( false );
            }

            animator.gameObject.SetActive( false );

            if ( null != streamCloseUI )
            {
                // Disposed and set to null so the next TurnUp sees no pending fade-out.
                streamCloseUI.Dispose();
                streamCloseUI = null;
            }
        }

        #endregion

    }
}
