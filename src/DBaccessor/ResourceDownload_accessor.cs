/*
 * Reads a list of asset bundle names, one string reference per fixed-stride record, after checking
 * the table header. Records are kept in load order and looked up by that position, since the
 * records carry no uid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace DBaccessor {
//=============================================================================
// ■ResourceDownload_accessorクラス用データ構造体 .
//=============================================================================
[Serializable]
public struct RESOURCEDOWNLOAD {
	/// アセットバンドル名
	[SerializeField][Tooltip("アセットバンドル名")] 
	private string _bundleName;
	
    public string bundleName { get { return _bundleName; } private set { _bundleName = value; } }

    public const int RECORD_SIZE = 0;
        
	public void AttachData(Stream stream, AccessorBase<RESOURCEDOWNLOAD> accessor) {

		BinaryReader bin = new BinaryReader(stream);
        // Four bytes are read as an Int32 and resolved to the name by the base class's
        // GetStringUTF8.
        _bundleName = accessor.GetStringUTF8(bin.ReadInt32());
	}
}

//=============================================================================
// ■ResourceDownload_accessorクラス
//=============================================================================
[Serializable]
public class ResourceDownload_accessor : AccessorBase<RESOURCEDOWNLOAD> {
	public ResourceDownload_accessor() : base() {
	}
	                        
	public ResourceDownload_accessor(Byte[] tableheader) {
        attach(tableheader);
    }

	/// <summary>
	/// Returns the negative header code unchanged. Otherwise it rebuilds _table from scratch, so
	/// calling attach again replaces the earlier contents.
	/// </summary>
	public override Int32 attach(Byte[] tableheader) {

		Int32 result = _attach_header(tableheader, "ResourceDownload_accessor", 0);
		if(result < 0) { return result; }

        using(MemoryStream stream = new MemoryStream(tableheader)) {
			Int32 current = GetTableDataOffset();
			Int32 size = GetTableSize();

            this._table = new List<RESOURCEDOWNLOAD>();

            for(uint i = 0; i < GetSize(); i++) {
                RESOURCEDOWNLOAD record = new RESOURCEDOWNLOAD();
                stream.Seek(current, SeekOrigin.Begin);
                record.AttachData(stream, this);
                this._table.Add(record);
                

				// Advancing by the table's stride, rather than by bytes read, keeps each record on
				// its boundary.
				current += size;
            }
        }
		return 0;
	}

    public RESOURCEDOWNLOAD this[Int32 recordno] {
		get {
			try {
				// Any exception, such as a negative or too-large recordno, is printed and a
				// default record with a null name is returned.
				return this._table[recordno];
			}
			catch(Exception ex) {
				Console.WriteLine(ex);
				return default(RESOURCEDOWNLOAD);
			}
        }
    }

	/// <summary>
	/// Throws ArgumentOutOfRangeException for a bad recordno instead of returning a default.
	/// </summary>
	public String get_bundleName(Int32 recordno) {
		return this._table[recordno].bundleName;
	}
	

}

}  // namespace DBaccessor
