/*
 * Keeps one shared provider that passes a button-blocking timing to a list of button handles.
 * Callers register the list with SetHandles, and ChangeTyming then records the timing and forwards
 * it to each non-null handle's BlockSwitch. A call made before any list is set only records the
 * timing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tiger.InGame.UI
{
    /// <summary>操作ボタンを操作不能になる条件・状況.タイミング</summary>
    public class ButtonBlockProvider : IProvideButtonBlock
    {
        /// <summary>全てのタイミングでボタンをブロックしない</summary>
        public const ButtonBlockTyming Disable = ButtonBlockTyming.Disable;

        /// <summary>全てのタイミングでボタンをブロックする指定</summary>
        public const ButtonBlockTyming All = ButtonBlockTyming.OnOutOfWave | ButtonBlockTyming.OnHitStop;

        #region Properties

        /// <summary>インスタンス</summary>
        public static ButtonBlockProvider Instance
        {
            get
            {
                // Created on first access, so every caller shares the same instance.
                if (instance == null)
                {
                    instance = new ButtonBlockProvider();
                }
                return instance;
            }
        }

        #endregion Properties

        /// <summary>
        /// Holds the caller's own list rather than a copy, so handles added to it later are reached
        /// by the next ChangeTyming.
        /// </summary>
        private List<ButtonAdapterHandle> handles;
        private ButtonBlockTyming lastChangeSetting;
        private static ButtonBlockProvider instance = null;

        #region Constructors

        /// <summary>
        /// Private, so instances come only from Instance.
        /// </summary>
        private ButtonBlockProvider()
        {
            //none
        }

        #endregion Constructors

        /// <summary>ブロック対象となるハンドルの指定</summary>
        public void SetHandles(List<ButtonAdapterHandle> list)
        {
            handles = list;
        }

        /// <summary>ボタンを操作不能になるタイミングの変更</summary>
        public void ChangeTyming(ButtonBlockTyming tyming = ButtonBlockTyming.Disable)
        {
            lastChangeSetting = tyming;
            if (null == handles)
            {
                return;
            }

            ButtonAdapterHandle current = null;
            // Handles added after this loop keep their old setting until ChangeTyming runs again.
            for (int i = 0; i < handles.Count; i++)
            {
                current = handles[i];
                if (null == current)
                {
                    continue;
                }
                current.BlockSwitch(tyming);
            }
        }
    }
}
