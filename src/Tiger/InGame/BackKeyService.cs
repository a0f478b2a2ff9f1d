/*
 * A single shared instance keeps a stack of back-key actions in an escalation event and hooks that
 * stack's Invoke into the header's back handling. Startup turns the header back key off, empties
 * the stack, registers Invoke and pushes Reconnect itself as the bottom action. Callers then push
 * and pop their own actions. Cleanup turns the back key on again, empties the stack and clears
 * every header subscription.
 */
using System;
using Tiger.Common;
using Tiger.OutGame;

namespace Tiger.InGame {
    /// <summary>
    /// バックキーの押下を管理するサービスクラス
    /// </summary>
    public class BackKeyService {
        /// <summary>
        /// 入力イベント エスカレーションに使う
        /// </summary>
        private EscalationEvent eventEscalator = new EscalationEvent();

        private static readonly BackKeyService instance = new BackKeyService();

        /// <summary>
        /// インスタンスプロパティを取得する
        /// </summary>
        public static BackKeyService Instance {
            get {
                return instance;
            }
        }

        public void Startup() {
            // Startup leaves the header back key disabled, and only Cleanup or an explicit
            // SetEnable(true) enables it again.
            this.SetEnable(false);      // disable
            ClearEvents();

            // デフォルトの挙動
            this.Reconnect();           // reconnect
            // The bottom action re-registers the handler, so a back press that falls through to it
            // removes Invoke and pushes it on the header again.
            this.PushEvent(this.Reconnect, DBaccessor.SOUNDSE.Defs.NONE);
        }

        public void Cleanup() {
            this.SetEnable(true);       // enable
            ClearEvents();
            HeaderControl.ClearState(); // ヘッダーの購読をすべて解除する
        }

        /// <summary>
        /// バックキーを有効化/無効化する
        /// </summary>
        /// <param name="isEnable">有効化するか否か<see langword="true"/>=有効化, <see langword="false"/>=無効化</param>
        public void SetEnable(bool isEnable) {
            HeaderControl.SetEnableOnBack(isEnable);
        }

        /// <summary>
        /// バックキー入力時に行うイベントを削除する
        /// </summary>
        public void ClearEvents() {
            this.eventEscalator.Clear();
        }

        /// <summary>
        /// バック入力時に行うイベントを積む
        /// ハンドラインスタンスを用いて発動条件を決めてください
        /// </summary>
        /// <param name="action"></param>
        /// <returns>イベント管理ハンドラ</returns>
        public EscalatableEventHandler PushEvent(Action action, DBaccessor.SOUNDSE.Defs onInvokeSe = DBaccessor.SOUNDSE.Defs.NONE) {
            // The returned handler is where callers decide when the action fires. The sound id
            // travels with the action into the escalator.
            return this.eventEscalator.Push(action, onInvokeSe);
        }

        /// <summary>
        /// イベントスタックを一つ消去する
        /// </summary>
        /// <returns>消去を行ったハンドラ</returns>
        public EscalatableEventHandler PopEvent() {
            return this.eventEscalator.Pop();
        }

        /// <summary>
        /// バックイベントの最後を再接続する
        /// </summary>
        public void Reconnect() {
            // Remove comes before push, so each call leaves the escalator's Invoke as the header's
            // latest pushed state.
            HeaderControl.RemoveState(this.eventEscalator.Invoke);
            HeaderControl.PushState(this.eventEscalator.Invoke);
        }
    }
}
