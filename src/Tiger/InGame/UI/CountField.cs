/*
 * Shows an integer count in the Text component on the same object, and hides it by disabling that
 * Text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.InGame.UI
{
    [RequireComponent(typeof(Text))]
    public class CountField : UIExtendBehaviour
    {
        protected Text _textField;

        /// <summary>
        /// The Text is only looked up here. Until Start has run, Apply and visibility changes do
        /// nothing.
        /// </summary>
        private void Start()
        {
            _textField = this.GetComponent<Text>();
        }

        public void Apply( int count )
        {
            if( null == this._textField )
            {
                return;
            }

            this._textField.text = count.ToString();
        }

        protected override void OnChangedVisible(bool isVisible)
        {
            if (null != _textField)
            {
                _textField.enabled = isVisible;
            }
        }

        protected override void OnChangedPause(bool isPause)
        {
        }
    }
}
