using UnityEngine;
using UnityEngine.Events;

namespace Tiger.InGame.UI
{
    /// <summary>
    /// System Button Invokeイベントに引き渡されるコールバック
    /// </summary>
    public class OnSystemButtonEvent : UnityEvent<bool>
    {

    }
}
