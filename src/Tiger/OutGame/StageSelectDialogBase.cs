/*
 * Base for stage-select dialogs: it forwards the close events and OnNext to the assigned
 * DialogControl, so _dialog must be set in the inspector before any of them is used.
 */
namespace Tiger.OutGame
{
    using UnityEngine;
    using System;

    
    public class StageSelectDialogBase : MonoBehaviour
    {
        [SerializeField]
        protected DialogControl  _dialog   = null;


        #region Properties
        public DialogControl Dialog { get { return _dialog; } }
    
        public DialogControl.DialogControlEvent onClose { get { return _dialog.onClose; } }

        public DialogControl.DialogControlEvent onClosing { get { return _dialog.onClosing; } }
        #endregion


        #region Methods
        public void OnNext(Action action)
        {
            _dialog.OnNext(action);
        }
        #endregion
    }
}
