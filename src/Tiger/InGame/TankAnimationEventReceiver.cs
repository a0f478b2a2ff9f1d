/*
 * MonoBehaviour that animation events call by method name. It forwards an integer event id to a
 * multicast delegate and a command string to a single command handler. Subscribers add and remove
 * id handlers, while the command handler is assigned and replaces any earlier one.
 */
using UnityEngine;

namespace Tiger.InGame
{

    /// <summary>
    /// アニメーション内のイベント受信クラス。
    /// アニメーション内から直接このクラスを呼び出すため、
    /// publicのみで公開している関数に不具合がある場合はチェックすること
    /// </summary>
    public class TankAnimationEventReceiver : MonoBehaviour
    {
        /// <summary>
        /// 第1引数にアニメーションイベントidをもつイベント型
        /// </summary>
        private TankAnimationEvent onAnimationEvent;

        /// <summary>
        /// 第1引数にアニメーションイベントに記述されているコマンド型
        /// </summary>
        private TankAnimationEventCommand onAnimationEventCommand;


        public TankAnimationEventCommand OnAnimationEventCommand
        {
            // Write-only; plain assignment replaces the handler rather than combining it.
            set { onAnimationEventCommand = value; }
        }

        /// <summary>
        /// イベント追加
        /// </summary>
        public void AddOnAnimationEvent(TankAnimationEvent evt)
        {
            onAnimationEvent += evt;
        }

        /// <summary>
        /// イベント解除
        /// </summary>
        public void RemoveOnAnimationEvent(TankAnimationEvent evt)
        {
            onAnimationEvent -= evt;
        }

        /// <summary>
        /// すべてのイベント解除
        /// </summary>
        public void ClearOnAnimationEvent()
        {
            // Drops every id subscriber at once and leaves the command handler as it is.
            onAnimationEvent = null;
        }

        /// <summary>
        /// アニメーション内のイベントIDから呼び出す
        /// </summary>
        public void InvokeEvent(int id)
        {
            // With no subscribers, id events are dropped without any effect.
            if (null != onAnimationEvent)
            {
                onAnimationEvent(id);
            }
        }

        /// <summary>
        /// アニメーション内にあるコマンド情報から呼び出す
        /// </summary>
        public void InvokeCommand(string commandSyntax)
        {
            // The command handler must be assigned before an animation fires a command event; with
            // none set, this call throws NullReferenceException.
            onAnimationEventCommand(commandSyntax);
        }

    }
}
