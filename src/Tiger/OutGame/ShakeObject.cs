/*
 * Shakes a set of Transforms and RectTransforms using one of several serialized presets. PlayShake
 * copies a preset into working fields. FixedUpdate counts down the start delay, advances the shake
 * clock and shrinks the amplitude by the attenuation factor. Each LateUpdate starts a coroutine
 * that adds a sine-shaped offset to every target, waits until the end of the frame and writes back
 * the positions buffered just before the offset. Because of this, the offset appears only in the
 * rendered frame and never stays in the targets' positions. End either restarts the cycle (loop)
 * or clears swing, which stops new offsets.
 */
namespace Tiger.OutGame
{
    using System.Collections;

    using UnityEngine;

    /// <summary>
    ///<para>シェイク処理.</para>
    ///<para>対象を揺らす.</para>
    /// </summary>
    public class ShakeObject : MonoBehaviour
    {
        /// <summary>
        /// A serializable preset chosen by index in PlayShake. time 0 disables the time limit,
        /// because LateUpdate checks for time &gt; 0 before calling End.
        /// </summary>
        [System.Serializable]
        public class ShakeData
        {
            /// <summary>
            /// 処理停止までの時間.
            /// <para>0.0 の場合は処理が終了するまで</para>
            /// </summary>
            public float time;

            /// <summary>
            /// 往復一回にかかる時間.
            /// </summary>
            public float oneSwingTime;

            /// <summary>
            /// 対象が移動する最大座標.
            /// </summary>
            public Vector2 swingVec;

            /// <summary>
            /// 移動量の乗数.
            /// <para>0.0 ~ 1.0 の間で値を設定.</para>
            /// </summary>
            public float attenuated;

            /// <summary>
            /// ループ可能.
            /// </summary>
            public bool loop;
        }

        /// <summary>
        /// 対象オブジェクト.
        /// </summary>
        [SerializeField]
        private Transform[] targetObj = null;

        /// <summary>
        /// 対象UIオブジェクト.
        /// </summary>
        [SerializeField]
        private RectTransform[] targetUI = null;

        /// <summary>
        /// シェイクのデータ.
        /// </summary>
        [SerializeField]
        private ShakeData[] shakeData = null;

        /// <summary>
        /// 対象の座標バッファ.
        /// </summary>
        private Vector3[] objPosBuffArray;

        /// <summary>
        /// UI対象の座標バッファ.
        /// </summary>
        private Vector3[] uiPosBuffArray;

        /// <summary>
        /// coroutin.
        /// </summary>
        private Coroutine setPosCoroutine;

        /// <summary>
        /// 処理開始までの待機時間.
        /// </summary>
        private float wait;

        /// <summary>
        /// 処理開始までの経過時間.
        /// </summary>
        private float waitCount;

        /// <summary>
        /// 処理停止までの時間.
        /// </summary>
        private float time;

        /// <summary>
        /// 処理開始からの経過時間.
        /// </summary>
        private float timeCount;

        /// <summary>
        /// 往復一回にかかる時間.
        /// </summary>
        private float oneSwingTime;

        /// <summary>
        /// 往復一回で対象が移動する最大座標.
        /// </summary>
        private Vector2 swingVec;

        /// <summary>
        /// 往復一回で対象が移動する最大座標バッファ.
        /// </summary>
        private Vector2 swingVecBuff;

        /// <summary>
        /// 移動量の乗数バッファ.
        /// <para>0.0 ~ 1.0 の間で値を設定.</para>
        /// </summary>
        private float attenuated;

        /// <summary>
        /// ループ可能.
        /// </summary>
        public bool loop { get; protected set; }

        /// <summary>
        /// 処理中.
        /// </summary>
        public bool swing { get; protected set; }

        /// <summary>
        /// 処理停止.
        /// </summary>
        public bool onceEnd { get; protected set; }

        /// <summary>
        /// 揺れる.
        /// </summary>
        public void PlayShake(int id, float setWait)
        {
            // An out-of-range id or a missing preset array returns without touching the current
            // state, so any running shake continues.
            if (shakeData == null || id < 0 || shakeData.Length == 0 || shakeData.Length <= id) { return; }

            this.swing = true;
            this.onceEnd = false;
            this.waitCount = 0;
            this.timeCount = 0;
            this.wait = setWait;

            this.time = shakeData[id].time;
            this.oneSwingTime = shakeData[id].oneSwingTime;
            // swingVec keeps the preset amplitude for loop restarts, while swingVecBuff is the
            // copy that decays.
            this.swingVecBuff = this.swingVec = shakeData[id].swingVec;
            this.attenuated = shakeData[id].attenuated;
            this.loop = shakeData[id].loop;
        }

        /// <summary>
        /// 停止する.
        /// </summary>
        public void Stop()
        {
            // Clearing swing stops new offset coroutines. A coroutine already started this frame
            // still restores its targets at the end of the frame.
            this.swing = false;

            this.wait = 0;
            this.waitCount = 0;
            this.time = 0;
            this.timeCount = 0;
            this.oneSwingTime = 0;
            this.swingVecBuff = this.swingVec = Vector2.zero;
            this.attenuated = 0;
            this.loop = false;
        }

        /// <summary>
        /// 開始時の処理
        /// </summary>
        private void Start()
        {
            // Buffers are created only for non-empty target arrays. The Updata methods recreate
            // them if the array length changes later.
            if (this.targetObj != null && this.targetObj.Length > 0)
            {
                this.objPosBuffArray = new Vector3[this.targetObj.Length];
            }
            if (this.targetUI != null && this.targetUI.Length > 0)
            {
                this.uiPosBuffArray = new Vector3[this.targetUI.Length];
            }
        }

        /// <summary>
        /// UI更新時の処理を管理するメソッドです.
        /// </summary>
        private void LateUpdate()
        {
            if (this.swing)
            {
                // The start delay is counted in FixedUpdate. Until it has passed, no offset is
                // applied.
                if (this.wait > this.waitCount) { return; }
                // When the time limit is reached, End is called, and this frame's offset is still
                // applied afterwards, using counters that End may just have reset.
                if (this.time > 0 && this.time <= this.timeCount)
                {
                    this.End();
                }
                this.StartCoroutine(this.PosUpdate());
            }
        }

        /// <summary>
        /// 処理時間の調整用の更新処理.
        /// </summary>
        private void FixedUpdate()
        {
            if (this.swing)
            {
                if (this.wait > this.waitCount)
                {
                    // In FixedUpdate, Time.deltaTime holds the fixed timestep, so the delay and
                    // the shake clock advance per physics step, not per rendered frame.
                    this.waitCount += Time.deltaTime;
                    return;
                }

                this.timeCount += Time.deltaTime;
                // The decay is per fixed step. Example: swingVec (10, 0) with attenuated 0.9
                // becomes 9, 8.1, 7.29 and so on, until both components fall inside kEpsilon and
                // End runs. With attenuated 1 the amplitude never shrinks, so only time can end
                // the shake. With 0 it ends on the first step.
                this.swingVecBuff *= this.attenuated;

                if (this.IsNearZero(this.swingVecBuff.x) && this.IsNearZero(this.swingVecBuff.y))
                {
                    this.End();
                }
            }
        }

        /// <summary>
        /// 0に近いかどうか.
        /// </summary>
        /// <param name="len">値.</param>
        /// <returns>true:0に近い.</returns>
        private bool IsNearZero(float len)
        {
            // Vector2.kEpsilon is far below any visible offset, so the decay ends the shake soon
            // after the motion can no longer be seen.
            return (len < Vector2.kEpsilon) && (len > -Vector2.kEpsilon);
        }

        /// <summary>
        /// 揺れる処理.
        /// </summary>
        /// <returns>IEnumerator.</returns>
        private IEnumerator PosUpdate()
        {
            Vector3 swing = Vector3.zero;
            // The phase within one swing is a fraction from 0 to 1. Example: oneSwingTime 0.2 and
            // timeCount 0.25 give 0.05 / 0.2 = 0.25, so sin(π/2) = 1 and the full swingVecBuff is
            // applied. The offset is converted to a Vector3 with z = 0.
            float rate = (this.timeCount % this.oneSwingTime) / this.oneSwingTime;
            rate = rate < 1.0f ? rate : 1.0f;
            swing = this.swingVecBuff * Mathf.Sin(rate * (Mathf.PI * 2));

            this.UpdataObjPosBuffArray(swing);
            this.UpdataUIPosBuffArray(swing);

            // Waiting for the end of the frame lets rendering see the shifted positions before
            // they are restored.
            yield return new WaitForEndOfFrame();

            this.ResetObjPosBuffArray();
            this.ResetUIPosBuffArray();
        }

        /// <summary>
        /// 対象のスイング.
        /// </summary>
        /// <param name="swing">スイング量.</param>
        private void UpdataObjPosBuffArray(Vector3 swing)
        {
            if (this.targetObj != null && this.targetObj.Length > 0)
            {
                // The buffer is resized to follow the target array, so the index-by-index restore
                // stays aligned.
                if (this.objPosBuffArray == null || this.targetObj.Length != this.objPosBuffArray.Length)
                {
                    this.objPosBuffArray = new Vector3[this.targetObj.Length];
                }

                for (int i = 0; i < targetObj.Length; ++i)
                {
                    if (this.targetObj[i] == null) { continue; }
                    // The position is stored before the offset is added, and the restore writes
                    // this absolute value back. Any other movement of the target between now and
                    // the end of the frame is therefore overwritten.
                    this.objPosBuffArray[i] = this.targetObj[i].position;
                    this.targetObj[i].position += swing;
                }
            }
        }

        /// <summary>
        /// UIのスイング.
        /// </summary>
        /// <param name="swing">スイング量.</param>
        private void UpdataUIPosBuffArray(Vector3 swing)
        {
            if (this.targetUI != null && this.targetUI.Length > 0)
            {
                if (this.uiPosBuffArray == null || this.targetUI.Length != this.uiPosBuffArray.Length)
                {
                    this.uiPosBuffArray = new Vector3[this.targetUI.Length];
                }

                for (int i = 0; i < targetUI.Length; ++i)
                {
                    if (this.targetUI[i] == null) { continue; }
                    // RectTransforms are moved in world position as well, by the same offset as
                    // the plain Transforms.
                    this.uiPosBuffArray[i] = targetUI[i].position;
                    this.targetUI[i].position += swing;
                }
            }
        }

        /// <summary>
        /// 対象の座標を戻す.
        /// </summary>
        private void ResetObjPosBuffArray()
        {
            // If the buffer length does not match the target count, nothing is restored.
            if (this.targetObj == null || this.objPosBuffArray == null || this.targetObj.Length != this.objPosBuffArray.Length) { return; }
            for (int i = 0; i < targetObj.Length; ++i)
            {
                if (this.targetObj[i] != null)
                {
                    this.targetObj[i].position = this.objPosBuffArray[i];
                }
            }
        }

        /// <summary>
        /// UIの対象の座標を戻す.
        /// </summary>
        private void ResetUIPosBuffArray()
        {
            if (this.targetUI == null || this.uiPosBuffArray == null || this.targetUI.Length != this.uiPosBuffArray.Length) { return; }
            for (int i = 0; i < targetUI.Length; ++i)
            {
                if (this.targetUI[i] != null)
                {
                    this.targetUI[i].position = this.uiPosBuffArray[i];
                }
            }
        }

        /// <summary>
        /// 処理の終了.
        /// </summary>
        private void End()
        {
            // onceEnd is set in both branches, so it reports that at least one cycle has finished,
            // even while looping continues.
            this.onceEnd = true;
            if (loop)
            {
                // A loop restart also resets waitCount, so the start delay passed to PlayShake is
                // waited again before each cycle.
                this.waitCount = 0;
                this.timeCount = 0;
                this.swingVecBuff = this.swingVec;
            }
            else
            {
                this.swing = false;
            }
        }
    }
}
