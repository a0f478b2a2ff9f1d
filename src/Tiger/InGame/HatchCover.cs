/*
 * Opens and closes a set of parts by moving and rotating their transforms between a saved closed
 * pose and a configured open pose. Start records each part's current local position and rotation
 * as the closed pose and applies the current flag. After that, every part is reapplied whenever
 * the reactive flag changes. The flag starts true, so the parts move to the open pose at Start.
 */
using System;
using UniRx;
using UnityEngine;

namespace Tiger.InGame {
    /// <summary>
    /// ハッチの開閉をするクラス
    /// </summary>
    public class HatchCover : MonoBehaviour {
        /// <summary>
        /// 開閉に使うトランスフォームの群
        /// </summary>
        [SerializeField]
        private HatchCoverSettings[] covers = null;
        /// <summary>
        /// The flag is serialized, so it can be set in the Inspector, and Start applies whatever
        /// value it holds.
        /// </summary>
        [SerializeField]
        private BoolReactiveProperty isOpen = new BoolReactiveProperty(true);

        /// <summary>
        /// ハッチが開いているかのプロパティ
        /// </summary>
        public bool IsOpen {
            get { return this.isOpen.Value; }
        }

        /// <summary>
        /// ハッチが開くようにのプロパティ
        /// </summary>
        public bool Open {
            // Setting the same value again does nothing because of the distinct filter below. A
            // value set before Start is picked up when Start applies the covers.
            set { this.isOpen.Value = value; }
        }

        // Use this for initialization
        private void Start() {
            if (null != this.covers) {
                // The origins must be saved before the first apply; otherwise an open pose would
                // be recorded as the closed one.
                this.SaveOrigin();
                this.ApplyCovers();

                // 設定値の変更が行われた時に適用する
                this.isOpen
                    .DistinctUntilChanged() // 違う値を返すときだけ検知する
                    .Subscribe(_ => this.ApplyCovers())
                    .AddTo(this);
            }
        }

        /// <summary>
        /// トランスフォームの座標を保持しておく
        /// </summary>
        private void SaveOrigin() {
            for (int i=0; i<covers.Length; i++) {
                covers[i].originLocalPosition = covers[i].cover.localPosition;
                covers[i].originLocalRotation = covers[i].cover.localRotation.eulerAngles;
            }
        }

        /// <summary>
        /// 制御を反映させる
        /// </summary>
        private void ApplyCovers() {
            HatchCoverSettings setting = null;
            for (int i = 0; i < covers.Length; i++) {
                setting = covers[i];
                if (null == setting || null == setting.cover) {
                    continue;
                }

                if (this.IsOpen) {
                    // The open position is relative to the saved origin, but the open rotation is
                    // an absolute local Euler angle and is not added to the saved one.
                    setting.cover.localPosition = setting.originLocalPosition + setting.localOffset;
                    setting.cover.localRotation = Quaternion.Euler(setting.localRotation);
                }
                else {
                    setting.cover.localPosition = setting.originLocalPosition;
                    setting.cover.localRotation = Quaternion.Euler(setting.originLocalRotation);
                }
            }
        }
    }

    /// <summary>
    /// 戦車の各パーツに用意されているハッチ開閉の設定
    /// </summary>
    [Serializable]
    public class HatchCoverSettings {
        /// <summary>
        /// 開閉対象となるパーツ
        /// </summary>
        public Transform cover;

        /// <summary>
        /// Origin地点から加えるオフセット座標
        /// </summary>
        public Vector3 localOffset;

        /// <summary>
        /// 開ききったときの角度
        /// </summary>
        public Vector3 localRotation;

        /// <summary>
        /// 元の座標
        /// </summary>
        [HideInInspector]
        public Vector3 originLocalPosition;

        /// <summary>
        /// 元の角度
        /// </summary>
        [HideInInspector]
        public Vector3 originLocalRotation;
    }
}
