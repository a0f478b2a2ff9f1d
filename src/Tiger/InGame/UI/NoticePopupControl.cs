/*
 * Drives one notice popup through Close, Playing and Open states, with Playing covering both fade
 * directions. Open and Close start a fade on the animation group and switch to Open or Close only
 * when its completion fires; ForceClose skips the fade and hides the group at once.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Tiger.OutGame;

namespace Tiger.InGame.UI
{
    public class NoticePopupControl : MonoBehaviour
    {
        [SerializeField]
        [Tooltip( "メッセージの表示先" )]
        private Text messageField;
        [SerializeField]
        [Tooltip( "UIアニメグループ" )]
        private CompositeAnimatorGroup animatorGroup;

        private State currentState = State.Close;

        private enum State
        {
            Close,
            Playing,
            Open,
        }

        public bool IsOpen { get { return State.Open == currentState; } }
        public bool IsClose { get { return State.Close == currentState; } }
        /// <summary>
        /// True for both Playing and Open, which NoticeControl treats as busy.
        /// </summary>
        public bool IsRunning { get { return State.Close != currentState; } }

        public void Open( string message )
        {
            if( null != animatorGroup )
            {
                animatorGroup.gameObject.SetActive( true );
                animatorGroup.FadeIn( false ).onComplete.Subscribe( _ =>
                {
                    OnOpen();
                } );
                // Set only when an animation group exists; without one the state stays Close, so
                // IsRunning stays false even though the text is set.
                currentState = State.Playing;
            }
            if( null == messageField )
            {
                return;
            }
            messageField.text = message;
        }

        public void Close()
        {
            if( null != animatorGroup )
            {
                animatorGroup.FadeOut().onComplete.Subscribe( _ =>
                {
                    OnClose();
                } );
                currentState = State.Playing;
            }
        }

        public void ForceClose()
        {
            currentState = State.Close;
            if( null != animatorGroup )
            {
                animatorGroup.gameObject.SetActive( false );
            }
        }

        private void OnOpen()
        {
            currentState = State.Open;
        }

        private void OnClose()
        {
            currentState = State.Close;
        }
    }
}
