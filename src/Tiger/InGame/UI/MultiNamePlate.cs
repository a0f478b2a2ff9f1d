/*
 * Shows a player name label that stays fully opaque for a set time and then fades out, driven
 * every frame by Update unless paused. ShowName or Hide calls Switch, which activates or
 * deactivates the text, copies isShowAlways into isStayOnShowing and enters Showing or Idol.
 * Showing counts down showingSecond, then Fading counts down fadeSecond while scaling the alpha of
 * both the text and its outline, ending in Idol. SetSelfAccent swaps the outline color only when
 * the flag changes.
 */
using UnityEngine;
using Tiger.OutGame;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
    public class MultiNamePlate : MonoBehaviour
    {
        [SerializeField, ColorUsage( false )]
        [Tooltip( "デフォルトのアウトラインカラー" )]
        private Color defaultOutlineColor = Color.black;
        [SerializeField, ColorUsage( false )]
        [Tooltip( "自分の名前のアウトラインカラー" )]
        private Color selfAccentOutlineColor = Color.red;
        [SerializeField]
        [Tooltip( "ユーザ名表示先" )]
        private UnityEngine.UI.Text userName;
        [SerializeField]
        [Tooltip( "ユーザ名アウトライン" )]
        private CircleOutline outline;
        [SerializeField]
        [Tooltip( "表示時間[s]" )]
        private float showingSecond = 1f;
        [SerializeField]
        [Tooltip( "フェード時間[s]" )]
        private float fadeSecond = 1f;
        [SerializeField]
        [Tooltip( "時間問わず常に表示するか" )]
        private bool isShowAlways = false;

        private bool isPause = false;
        private State currentState = State.Idol;
        private float leftSecond = 10f;
        /// <summary>
        /// Copied from isShowAlways on every Switch, so a change to isShowAlways takes effect at
        /// the next ShowName or Hide.
        /// </summary>
        private bool isStayOnShowing = false;
        private bool isSelfAccent = false;

        private enum Mode
        {
            Hide,
            Name,
        }
        enum State
        {
            Idol,
            Showing,
            Fading,
        }

        void Update()
        {
            if( isPause )
            {
                return;
            }
            UpdateShow( Time.deltaTime );
        }

        public void Pause( bool isPause )
        {
            this.isPause = isPause;
        }

        public void SetName( string name )
        {
            if( null == userName )
            {
                return;
            }
            userName.text = name;
        }

        public void Hide()
        {
            Switch( Mode.Hide );
        }

        public void SetSelfAccent( bool isSelfAccent )
        {
            // Runs only when the flag actually changes; the chosen color is written as is, alpha
            // included.
            if( this.isSelfAccent != isSelfAccent )
            {
                this.isSelfAccent = isSelfAccent;
                if( null != outline )
                {
                    outline.EffectColor = isSelfAccent ? selfAccentOutlineColor : defaultOutlineColor;
                }
            }
        }

        public void ShowName( bool isSelfAccent = false )
        {
            Switch( Mode.Name );
            SetSelfAccent( isSelfAccent );
        }

        public void ShowName( string name, bool isSelfAccent = false )
        {
            SetName( name );
            ShowName( isSelfAccent );
        }

        private void Switch( Mode mode )
        {
            if( null != userName )
            {
                // Hide only deactivates the text and enters Idol; alpha is left as is until the
                // next entry into Showing resets it to 1.
                userName.gameObject.SetActive( Mode.Name == mode );
            }
            State next = Mode.Hide == mode ? State.Idol : State.Showing;
            isStayOnShowing = isShowAlways;
            ChangeState( next );
        }

        private void ApplyAlpha( float rate )
        {
            if( null != userName )
            {
                Color color = userName.color;
                color.a = rate;
                userName.color = color;
            }
            if( null != outline )
            {
                Color color = outline.EffectColor;
                color.a = rate;
                outline.EffectColor = color;
            }
        }

        private void ChangeState( State nextState )
        {
            currentState = nextState;
            switch( currentState )
            {
                case State.Idol:
                    break;
                case State.Showing: // 固定値分表示.
                    leftSecond = showingSecond;
                    ApplyAlpha( 1f );
                    break;
                case State.Fading:  // フェード時間分.
                    leftSecond = fadeSecond;
                    // Fading starts from full opacity, so the fade always runs from alpha 1 down
                    // to 0 whatever the alpha was before.
                    ApplyAlpha( 1f );
                    break;
                default:
                    break;
            }
        }

        private void UpdateShow( float elapsedSecond )
        {
            switch( currentState )
            {
                case State.Idol:
                    break;
                case State.Showing:
                    if( isStayOnShowing )
                    {
                        // With isShowAlways set, the countdown is skipped and the plate stays
                        // opaque until Hide or another Switch.
                        break;
                    }
                    leftSecond -= elapsedSecond;
                    // The switch happens only once the time goes below zero; e.g. showingSecond 1
                    // at 0.3 s per frame gives 0.7, 0.4, 0.1, then -0.2, so Fading starts on the
                    // fourth frame.
                    if( 0f > leftSecond )
                    {
                        leftSecond = 0f;
                        ChangeState( State.Fading );
                    }
                    break;
                case State.Fading:
                    leftSecond -= elapsedSecond;
                    if( 0f > leftSecond )
                    {
                        leftSecond = 0f;
                    }
                    // Lerp(1, 0, 1 - left/fade) reduces to left/fade; with fadeSecond 1 and 0.25 s
                    // left the alpha is 0.25, reaching exactly 0 on the frame that clamps the
                    // time.
                    float rate = Mathf.Lerp( 1f, 0f, ( 1f - ( leftSecond / fadeSecond ) ) );
                    ApplyAlpha( rate );
                    if( 0f >= leftSecond )
                    {
                        ChangeState( State.Idol );
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
