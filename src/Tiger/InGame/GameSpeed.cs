/*
 * A single shared instance holds the battle speed mode and turns it into Unity's global
 * Time.timeScale. Unselected always means 1, Default means the configurable default scale and Fast
 * means the configurable fast scale; these start at 1 and 2. ApplyTimeScale stores the mode and
 * writes the scale together. Suspend writes real time without touching the mode, so Resume can
 * restore it. The setters return the instance for chaining, as in
 * Instance.Startup().SetFastTimeScale(3).
 */
using UnityEngine;

namespace Tiger.InGame {
    /// <summary>
    /// ゲーム内の速度をまとめてコントロールする
    /// </summary>
    public class GameSpeed {
        /// <summary>
        /// 速度モード
        /// </summary>
        public enum Mode {
            /// <summary>
            /// Startup and Cleanup use this as the reset mode. It maps to real time whatever the
            /// configured scales are.
            /// </summary>
            Unselected,
            Default,
            Fast,
        }

        private const float RealTimeScale = 1.0f;

        private static readonly GameSpeed instance = new GameSpeed();

        /// <summary>
        /// 初期化時に反映したがる速度値
        /// </summary>
        private float defaultTimeScale = RealTimeScale;

        /// <summary>
        /// 倍速時に反映したい速度値
        /// </summary>
        private float fastTimeScale = RealTimeScale * 2.0f;

        public static GameSpeed Instance {
            get {
                return instance;
            }
        }

        /// <summary>
        /// 操作者が選択している速度モード
        /// </summary>
        private Mode Speed {
            set; get;
        }

        /// <summary>
        /// 倍速再生を行っているか
        /// </summary>
        public bool IsFast {
            get {
                return (Mode.Fast == Speed);
            }
        }

        /// <summary>
        /// 現在のバトル内速度値
        /// </summary>
        public float TimeScale {
            // This reads the global value, so during Suspend it gives 1 even in Fast mode.
            // GetCurrentTargetTimeScale gives the mode's scale instead.
            get {
                return Time.timeScale;
            }
        }

        /// <summary>
        /// 初期化する
        /// </summary>
        /// <returns>自分のインスタンス</returns>
        public GameSpeed Startup() {
            ApplyTimeScale(to: Mode.Unselected);

            return this;    // メソッドチャーン用
        }

        /// <summary>
        /// デフォルト設定となる時間精度変更値を指定する
        /// </summary>
        /// <param name="timeScale">デフォルトスピードの速度値</param>
        /// <returns>自分のインスタンス</returns>
        public GameSpeed SetDefaultTimeScale(float timeScale) {
            this.defaultTimeScale = timeScale;
            // The value is reapplied only when Default is the active mode. In another mode the new
            // value is just stored until the next switch to Default.
            if (Mode.Default == this.Speed) {
                this.ApplyTimeScale(to: this.Speed);
            }

            return this;    // メソッドチャーン用
        }

        /// <summary>
        /// 倍速設定となる時間精度変更値を指定する
        /// </summary>
        /// <param name="timeScale">倍速スピードの速度値</param>
        /// <returns>自分のインスタンス</returns>
        public GameSpeed SetFastTimeScale(float timeScale) {
            this.fastTimeScale = timeScale;
            // Same rule as the default setter: the new value takes effect at once only while Fast
            // is active.
            if (Mode.Fast == this.Speed) {
                this.ApplyTimeScale(to: this.Speed);
            }

            return this;    // メソッドチャーン用
        }

        /// <summary>
        /// 速度を初期値にする
        /// </summary>
        public void Cleanup() {
            ApplyTimeScale(to: Mode.Unselected);
        }

        /// <summary>
        /// 倍速で処理を進めさせるかを設定する
        /// </summary>
        /// <param name="isFast">倍速で時間を進める</param>
        public void SetEnableFast(bool isFast) {
            Mode to = ( isFast ? Mode.Fast : Mode.Default );
            ApplyTimeScale( to: to );
        }

        /// <summary>
        /// 一時的に速度を無効化し、<see cref="Resume"/>メソッドを呼び出す
        /// まで処理を無効化する
        /// </summary>
        public void Suspend() {
            // Speed is left unchanged, which is what lets Resume reapply the mode chosen before.
            Time.timeScale = RealTimeScale;
        }

        /// <summary>
        /// 処理を再度動作させる
        /// </summary>
        public void Resume() {
            ApplyTimeScale( Speed );
        }

        public float GetCurrentTargetTimeScale() {
            return GetTimeScale(Speed);
        }

        /// <summary>
        /// 戦場内でのDeltaTime値
        /// DeltaTime値にTimeScaleを乗算した値（拡大倍率をかけた値)
        /// </summary>
        public float GetLocalScaledDeltaTime() {
            // Multiplies unscaled time by the mode's scale, so the chosen rate holds even while
            // suspended. For example, Fast at 2 with a 0.016 s frame gives 0.032.
            return Time.unscaledDeltaTime * GetTimeScale(Speed);
        }

        /// <summary>
        /// 速度設定を変更し、適した速度を反映させる
        /// </summary>
        /// <param name="to">変更先速度</param>
        private void ApplyTimeScale(Mode to) {
            Speed = to;
            Time.timeScale = GetTimeScale(to);
        }

        /// <summary>
        /// 速度設定に合う値を取る
        /// </summary>
        /// <param name="mode">変更先速度</param>
        /// <returns>速度値</returns>
        private float GetTimeScale(Mode mode) {
            float scale = RealTimeScale;

            switch (mode) {
            case Mode.Unselected:
                scale = RealTimeScale;
                break;
            case Mode.Default:
                scale = this.defaultTimeScale;
                break;
            case Mode.Fast:
                scale = this.fastTimeScale;
                break;
            // Values outside the enum fall back to real time.
            default:
                scale = RealTimeScale;
                break;
            }

            return scale;
        }
    }
}
