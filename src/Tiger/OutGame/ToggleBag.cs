/*
 * Keeps an integer index in step with a set of child Toggles. Init lazily collects the child
 * toggles and, only when a ToggleGroup sits on this object, links the two both ways: each toggle
 * change writes that toggle's position into index, and each index value turns the matching toggle
 * on. Every public method calls Init first, so they work even before Start has run.
 */
using UnityEngine;

using System;
using System.Linq;
using UI = UnityEngine.UI;
using UniRx;

namespace Tiger.OutGame
{
    /// <summary>
    /// 複数トグルの管理
    /// </summary>
    public class ToggleBag : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned before Init runs when a ToggleGroup is present, since Init subscribes
        /// to it.
        /// </summary>
        public IntReactiveProperty index = null;

        private UI.Toggle[] toggles = null;
        private UI.ToggleGroup toggleGroup = null;

        private void Init()
        {
            if (this.toggles == null)
            {
                this.toggles = this.GetComponentsInChildren<UI.Toggle>();
                this.toggleGroup = this.GetComponent<UI.ToggleGroup>();
                Debug.Log("ToggleBag: " + this.toggles.Length);

                if (this.toggles.Length == 0)
                {
                    Debug.LogWarning("トグルボタンが見つかりません: " + this);
                }

                if (this.toggleGroup != null)
                {

                    for (int i = 0; i < this.toggles.Length; i++)
                    {
                        UI.Toggle tgl = this.toggles[i];
                        // A fresh copy per iteration, because the loop variable is shared and each
                        // lambda would otherwise see its final value.
                        int idx = i;
                        tgl.onValueChanged.AddListener((bool isOn) => this.OnValueChanged(isOn, idx));
                    }


                    this.index.Subscribe(this.NotifyToggleOn);
                }
            }
        }

        private void Start()
        {
            this.Init();
        }

        private void OnValueChanged(bool isOn, int idx)
        {
            // Runs for both on and off changes, so index takes the position of whichever toggle
            // changed last.
            this.index.Value = idx;
        }

        private static Predicate<UI.Toggle> dgl;
        public void NextToggle( int idx )
        {
            this.Init();

            Debug.LogFormat("NextToggle: {0}, {1}, {2}", idx, idx + this.index.Value, this.toggles.Length);

            // idx arrives as an offset from the current index. Example with 3 toggles: index 2 and
            // offset +1 gives 3, which wraps to 0; index 0 and offset -1 gives -1, which wraps to
            // 2; any overshoot goes to the far end rather than wrapping by remainder.
            idx += this.index.Value;

            idx = idx < 0 ? toggles.Length - 1 : idx >= toggles.Length ? 0 : idx;

            idx = Mathf.Clamp(idx, 0, this.toggles.Length - 1);
            
            this.NotifyToggleOn(idx);
        }

        /// <summary>
        /// On状態になっているトグルの配列
        /// </summary>
        public UI.Toggle[] ActiveToggles()
        {
            this.Init();

            // Recomputed on every call from the current isOn values.
            return this.toggles.FindAll(a => a.isOn);
        }

        public UI.Toggle[] ChildrenToggles()
        {
            this.Init();

            return this.toggles;
        }

        /// <summary>
        /// 全てのトグルを一括操作する
        /// </summary>
        /// <param name="isOn"></param>
        public void SetAllToggles(bool isOn)
        {
            Debug.LogFormat("SetAllToggles: {0}, {1}, {2}", this, ChildrenToggles().Length, isOn);
            this.ChildrenToggles().ForEach(a => a.isOn = isOn);
        }

        public void SetAnyToggles(params string[] names)
        {
            this.Init();

            Debug.Log("SetAnyToggles: " + this);

            this.toggles.ForEach( t => 
            {
                // A toggle stays on only if its GameObject name is among names; an empty list
                // turns all of them off.
                t.isOn = names.Contains(t.name);

                Debug.LogFormat("{0}, {1}", t.name, t.isOn );
            });

        }

        /// <summary>
        /// トグルボタンを直接操作するためのヘルパー
        /// </summary>
        /// <param name="idx"></param>
        public void NotifyToggleOn(int idx)
        {
            this.Init();
            this.NotifyToggleOn(this.toggles[idx]);
        }

        public void NotifyToggleOn( UI.Toggle tgl )
        {
            // Only turns this toggle on; it never turns the others off itself.
            tgl.isOn = true;
        }

    }
}
