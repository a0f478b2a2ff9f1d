/*
 * Holds one item-navigation record: a uid and a button-label value, which AttachData reads as two
 * little-endian 32-bit unsigned integers, 8 bytes in all.
 */
using System;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
[System.Serializable]
public struct ITEMNAVI
{

    // 識別子
    [UnityEngine.SerializeField]/**/uint _uid;

    // ボタンのラベル名
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("ボタンラベル")]/**/uint _buttonLabel;
    /// <summary>
    /// Codes with their labels in the comments. AttachData stores whatever uid the data holds, even
    /// one that is not listed here.
    /// </summary>
    [NonSerialized]
    public const uint None = 0;	// 遷移先がない
    [NonSerialized]
    public const uint Shop = 10;	// ショップ
    [NonSerialized]
    public const uint SingleBattle = 20;	// シナリオ
    [NonSerialized]
    public const uint MultiBattle = 30;	// PvP
    [NonSerialized]
    public const uint RaidBattle = 40;	// 集める

    public const int RECORD_SIZE = 0;

	public uint uid {
		get { return _uid; }
		private set { _uid = value; }
	}
    public uint buttonLabel {
        get { return _buttonLabel; }
        private set { _buttonLabel = value; }
    }

    public void AttachData(Stream stream , AccessorBase<ITEMNAVI> accessor )
    {
        BinaryReader binaryReader = new BinaryReader(stream);

        // 識別子
        _uid = binaryReader.ReadUInt32();
        // ボタンのラベル名
        _buttonLabel = binaryReader.ReadUInt32();
    }
}
}
