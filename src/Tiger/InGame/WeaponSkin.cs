/*
 * Holds the serialized asset references that make up one weapon skin: a base skin UID plus asset
 * filenames for the prefab, the UI, the effects, the reload animation and the character adjustment
 * data. Unity fills the private fields from serialized data. The public properties only read them,
 * so runtime code cannot reassign a skin's assets through this class.
 */
using System;
using UnityEngine;
using dbAssets;

namespace Tiger.InGame
{
    //===============================================
    // 武器スキンクラス
    //===============================================
    [Serializable]
    public class WeaponSkin
    {
        //===============================================
        // 変数
        //===============================================
        [SerializeField, Tooltip( "ベーススキンUID" )]
        private uint m_BaseUID = 0;
        /// <summary>
        /// Every asset field defaults to null, so a property returns null for any slot that was
        /// never assigned in the serialized data, and callers loading an asset have to allow for
        /// that.
        /// </summary>
        [SerializeField, Tooltip("スキンプレハブ")]
        private kmAssetFilename m_SkinPrefab = null;

        [SerializeField, Tooltip("メインUIアセット")]
        private kmAssetFilename m_MainUI = null;
        [SerializeField, Tooltip("使用者側UIアセット")]
        private kmAssetFilename m_PlayerUI = null;

        [SerializeField, Tooltip("ファイアエフェクト")]
        private kmAssetFilename m_FireEffect = null;
        [SerializeField, Tooltip("MUZZLEエフェクト")]
        private kmAssetFilename m_MuzzleEffect = null;
        [SerializeField, Tooltip( "リロードエフェクト" )]
        private kmAssetFilename m_ReloadEffect = null;
        [SerializeField, Tooltip( "リロードアニメーションのファイル" )]
        private kmAssetFilename m_ReloadAnim = null;
        [SerializeField, Tooltip("キャラクタの調整用データ")]
        private kmAssetFilename m_AdjustData = null;

        //===============================================
        // プロパティ
        //===============================================
        public uint baseUID
        {
            // Returns 0 when no base skin UID was serialized.
            get
            {
                return m_BaseUID;
            }
        }

        public kmAssetFilename skinPrefab
        {
            get
            {
                return m_SkinPrefab;
            }
        }

        public kmAssetFilename mainUI
        {
            get
            {
                return m_MainUI;
            }
        }

        public kmAssetFilename playerUI
        {
            get
            {
                return m_PlayerUI;
            }
        }

        public kmAssetFilename fireEffect
        {
            get
            {
                return m_FireEffect;
            }
        }

        public kmAssetFilename muzzleEffect
        {
            get
            {
                return m_MuzzleEffect;
            }
        }

        public kmAssetFilename reloadEffect
        {
            get
            {
                return m_ReloadEffect;
            }
        }

        public kmAssetFilename reloadAnim
        {
            get
            {
                return m_ReloadAnim;
            }
        }

        public kmAssetFilename adjustData
        {
            get
            {
                return m_AdjustData;
            }
        }
    }
}
