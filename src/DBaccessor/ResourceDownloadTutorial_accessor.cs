/*
 * Loads a plain list of asset bundle names for the download tutorial, with no uid and no
 * dictionary. attach checks the header, then reads one string reference per record at a fixed
 * stride. Lookups take the record's position in load order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace DBaccessor {
//=============================================================================
// ■ResourceDownloadTutorial_accessorクラス用データ構造体 .
//=============================================================================
[Serializable]
public struct RESOURCEDOWNLOADTUTORIAL {
	/// アセットバンドル名
	[SerializeField][Tooltip("アセットバンドル名")] 
	private string _bundleName;
	
    public string bundleName { get { return _bundleName; } private set { _bundleName = value; } }

    public const int RECORD_SIZE = 0;
        
	public void AttachData(Stream stream, AccessorBase<RESOURCEDOWNLOADTUTORIAL> accessor) {

		BinaryReader bin = new BinaryReader(stream);
        // The only field in the record: an Int32 handed to the accessor's GetStringUTF8, which
        // resolves the bundle name.
        _bundleName = accessor.GetStringUTF8(bin.ReadInt32());
	}
}

//=============================================================================
// ■ResourceDownloadTutorial_accessorクラス
//=============================================================================
[Serializable]
public class ResourceDownloadTutorial_accessor : AccessorBase<RESOURCEDOWNLOADTUTORIAL> {
	public ResourceDownloadTutorial_accessor() : base() {
	}
	                        
	public ResourceDownloadTutorial_accessor(Byte[] tableheader) {
        attach(tableheader);
    }

	/// <summary>
	/// A negative header result is returned without building _table.
	/// </summary>
	public override Int32 attach(Byte[] tableheader) {

		Int32 result = _attach_header(tableheader, "ResourceDownloadTutorial_accessor", 0);
		if(result < 0) { return result; }

        using(MemoryStream stream = new MemoryStream(tableheader)) {
			Int32 current = GetTableDataOffset();
			Int32 size = GetTableSize();

            this._table = new List<RESOURCEDOWNLOADTUTORIAL>();

            for(uint i = 0; i < GetSize(); i++) {
                RESOURCEDOWNLOADTUTORIAL record = new RESOURCEDOWNLOADTUTORIAL();
                // Seeking per record means the stride, not the four bytes actually read, sets
                // where the next record starts.
                stream.Seek(current, SeekOrigin.Begin);
                record.AttachData(stream, this);
                this._table.Add(record);
                

				current += size;
            }
        }
		return 0;
	}

    public RESOURCEDOWNLOADTUTORIAL this[Int32 recordno] {
		get {
			try {
				// An out-of-range position is logged and turns into a default record with a null
				// bundleName.
				return this._table[recordno];
			}
			catch(Exception ex) {
				Console.WriteLine(ex);
				return default(RESOURCEDOWNLOADTUTORIAL);
			}
        }
    }

	/// <summary>
	/// Unlike the indexer, this throws ArgumentOutOfRangeException when recordno is outside 0 to
	/// Count minus one.
	/// </summary>
	public String get_bundleName(Int32 recordno) {
		return this._table[recordno].bundleName;
	}
	

}

}  // namespace DBaccessor
