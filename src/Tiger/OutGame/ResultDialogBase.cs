/*
 * Forwards OnNext and Show to a serialized DialogControl, doing nothing when none is assigned;
 * subclasses may override Show.
 */
using UnityEngine;

namespace Tiger.OutGame
{
    public class ResultDialogBase : MonoBehaviour
    {
        [SerializeField]
        protected DialogControl _dialog;

        public void OnNext(System.Action onNext)
        {
            if( _dialog != null )
            {
                _dialog.OnNext(onNext);
            }
        }

        public virtual void Show()
        {
            if (_dialog != null)
            {
                _dialog.Show();
            }
        }
    }
}
