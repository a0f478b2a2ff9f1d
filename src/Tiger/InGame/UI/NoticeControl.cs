/*
 * Shows short text notices through a fixed set of popup controls, each wrapped in a
 * NoticeBehaviour state machine. Start builds one behaviour per non-null popup and force-closes
 * it. Play picks an idle behaviour, or recycles a busy one in turn, and starts it with
 * showingSecond as its stay time. Update advances only behaviours whose popup reports running,
 * moving each from Open through Stay to Close as the popup's fade animations finish.
 */
using System.Collections.Generic;
using UnityEngine;
using Tiger.OutGame;

namespace Tiger.InGame.UI
{
    /// <summary>
    /// 画面上にポップアップ通知表示.
    /// </summary>
    public class NoticeControl : MonoBehaviour
    {
        [SerializeField]
        [Tooltip( "ポップアップUI.表示する順番に並べてセットする想定." )]
        private NoticePopupControl[] popups;

        [SerializeField]
        [Tooltip( "ポップアップが表示されてから消えるまでの時間[s]" )]
        private float showingSecond = 3;

        /// <summary>
        /// Order follows the popups array with null entries skipped, so an index here may not match
        /// the popup's array index.
        /// </summary>
        private List<NoticeBehaviour> behaviours = new List<NoticeBehaviour>();
        /// <summary>
        /// Next behaviour to recycle when all are busy; it cycles through 0 to Count - 1.
        /// </summary>
        private int referenceIndex = 0;

        private void Start()
        {
            CreateBehaviours();
        }

        void Update()
        {
            float elapsedSec = Time.deltaTime;

            for( int i = 0; i < behaviours.Count; i++ )
            {
                if( behaviours[ i ].IsPlaying )
                {
                    behaviours[ i ].Update( elapsedSec );
                }
            }
        }

        public void Play( string message )
        {
            // Null comes back only when no behaviour exists, and the message is then dropped.
            var behaviour = GetActivatedBehaviour();
            if( null == behaviour )
            {
                return;
            }
            behaviour.Play( showingSecond, message );
        }

        private void CreateBehaviours()
        {
            if( null == popups )
            {
                return;
            }
            for( int i = 0; i < popups.Length; i++ )
            {
                if( null == popups[ i ] )
                {
                    continue;
                }
                NoticeBehaviour behaviour = new NoticeBehaviour( popups[ i ] );
                // Forcing Disable at creation deactivates each popup's animation object and marks
                // it closed, so every popup starts idle.
                behaviour.SeekToEnd();
                behaviours.Add( behaviour );
            }
        }

        private NoticeBehaviour GetActivatedBehaviour()
        {
            if( 0 >= behaviours.Count )
            {
                return null;
            }
            NoticeBehaviour behaviour = null;
            for( int i = 0; i < behaviours.Count; i++ )
            {
                // The first behaviour whose popup is not running is reused, so idle popups are
                // filled in array order.
                if( !behaviours[ i ].IsPlaying )
                {
                    behaviour = behaviours[ i ];
                }
                if( null != behaviour )
                {
                    return behaviour;
                }
            }
            // Every popup is busy: the one at referenceIndex is cut off and reused. With three
            // popups, successive overflow calls take 0, 1, 2, then 0 again.
            behaviour = behaviours[ referenceIndex ];
            behaviour.SeekToEnd();
            referenceIndex = ( referenceIndex + 1 ) % behaviours.Count;
            return behaviour;
        }

        // -------------------------------------------------------

        /// <summary>
        /// 表示動作制御.
        /// </summary>
        private class NoticeBehaviour
        {
            /// <summary>
            /// 内部ポップアップ制御部.
            /// </summary>
            private NoticePopupControl control;
            private State currentState = State.Disable;
            private float staySecond = 3;
            private float leftSecond = 0;
            private string message;

            private enum State
            {
                Disable,        // 無効状態.
                Open,           // 開く演出状態.
                Stay,           // 表示中.
                Close,          // 閉じる演出状態.
            }

            public NoticeBehaviour( NoticePopupControl control )
            {
                this.control = control;
            }

            public bool IsPlaying
            {
                get
                {
                    // Reads the popup's state, not currentState, so a behaviour counts as playing
                    // while its popup is fading in, open or fading out.
                    return control.IsRunning;
                }
            }

            public void Play( float staySecond, string message )
            {
                this.staySecond = staySecond;
                this.message = message;
                ChangeState( State.Open );
            }

            public void SeekToEnd()
            {
                ChangeState( State.Disable );
            }

            public void Update( float elapsedSecond )
            {
                switch( currentState )
                {
                    case State.Disable:
                        break;
                    case State.Open:
                        // Waits for the fade-in to finish before the stay countdown begins, so
                        // showingSecond counts from full opening.
                        if( control.IsOpen )
                        {
                            ChangeState( State.Stay );
                        }
                        break;
                    case State.Stay:
                        leftSecond -= elapsedSecond;
                        if( 0 > leftSecond )
                        {
                            leftSecond = 0;
                            ChangeState( State.Close );
                        }
                        break;
                    case State.Close:
                        if( control.IsClose )
                        {
                            ChangeState( State.Disable );
                        }
                        break;
                    default:
                        currentState = State.Disable;
                        break;
                }
            }

            private void ChangeState( State nextTo )
            {
                switch( nextTo )
                {
                    case State.Disable:
                        // ForceClose deactivates the animation object at once without playing a
                        // fade-out.
                        control.ForceClose();
                        break;
                    case State.Open:
                        control.Open( message );
                        break;
                    case State.Stay:
                        // Reset on entering Stay, so each display gets the full stay time passed
                        // to Play.
                        leftSecond = staySecond;
                        break;
                    case State.Close:
                        control.Close();
                        break;
                    default:
                        break;
                }
                currentState = nextTo;
            }
        }
    }
}
