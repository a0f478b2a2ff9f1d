/*
 * Defines a school record of four UInt32 values, a name and three resource ids, decoded in field
 * order from a stream positioned at the record's start.
 */
using System;
using UnityEngine;
using System.IO;

namespace DBaccessor {
//=============================================================================
// ■SchoolDef_accessorクラス用データ構造体 .
//=============================================================================
[Serializable]
public struct SCHOOLDEF {
	/// 学校名
	[SerializeField][Tooltip("学校名")] 
	private uint _name;
	
	/// 校章（学校アイコン）リソース
	[SerializeField][Tooltip("校章（学校アイコン）リソース")] 
	private uint _iconResId;
	
	/// メンバー選択画面での選択時校章（学校アイコン）リソース
	[SerializeField][Tooltip("メンバー選択画面での選択時校章（学校アイコン）リソース")] 
	private uint _selectIconResId;
	
	/// メンバー選択・詳細用の背景
	[SerializeField][Tooltip("メンバー選択・詳細用の背景")] 
	private uint _backgroundResId;
	
    /// <summary>
    /// The name is a numeric id, not text; it is returned exactly as read.
    /// </summary>
    public uint name { get { return _name; } private set { _name = value; } }

    public uint iconResId { get { return _iconResId; } private set { _iconResId = value; } }

    public uint selectIconResId { get { return _selectIconResId; } private set { _selectIconResId = value; } }

    public uint backgroundResId { get { return _backgroundResId; } private set { _backgroundResId = value; } }

    public const int RECORD_SIZE = 0;
        
	/// <summary>
	/// Reads 16 bytes as four little-endian UInt32 values in declaration order; the caller must
	/// seek to the record's start first.
	/// </summary>
	public void AttachData(Stream stream, AccessorBase<SCHOOLDEF> accessor) {

		BinaryReader bin = new BinaryReader(stream);
        _name = bin.ReadUInt32();
        _iconResId = bin.ReadUInt32();
        _selectIconResId = bin.ReadUInt32();
        _backgroundResId = bin.ReadUInt32();
	}
}
}  // namespace DBaccessor
