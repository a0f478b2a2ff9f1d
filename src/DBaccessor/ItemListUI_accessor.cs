/*
 * Loads ITEMLISTUI records from a byte array and serves them by record number, which is their
 * position in load order; no uid map is built. attach reads GetSize() records, starting at
 * GetTableDataOffset(), each GetTableSize() bytes after the previous one.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace DBaccessor
{
[System.Serializable]
public class ItemListUI_accessor : AccessorBase<ITEMLISTUI>
{

	public ItemListUI_accessor():base(){}

    public ItemListUI_accessor(byte[] tableheader):base()
        {
            attach(tableheader);
        }

    /// <summary>
    /// Returns the negative header status unchanged, or 0 once every record has been read.
    /// </summary>
    public override int attach(byte[] tableheader)
    {
        int base_offset = -1;
        base_offset = _attach_header(tableheader, "ItemListUI_accessor", 0);
        if(base_offset < 0){
            return base_offset;
        }

        using (MemoryStream tabledata = new MemoryStream(tableheader))
        {
            int position = GetTableDataOffset();
            int table_size = GetTableSize();
            _table = new List<ITEMLISTUI>();
            for (int index = 0; index < GetSize(); index++)
            {
                ITEMLISTUI item = new ITEMLISTUI();
                tabledata.Seek(position, SeekOrigin.Begin);
                item.AttachData(tabledata, this);
                _table.Add(item);
                position += table_size;
            }
        }

        return 0;
    }

	/// <summary>
	/// An out-of-range record number is caught and answered with a zeroed record; GetData and
	/// get_name throw instead.
	/// </summary>
	public ITEMLISTUI this[int recordno] {
		get{
			try {
			return _table [recordno];
			} catch (Exception e) {
				Console.WriteLine (e); 
				return new ITEMLISTUI();
			}
		}
	}
	public ITEMLISTUI GetData(int index){
		return _table [index];
	}
    public uint get_name(int recordno){
        return _table [recordno].name;
    }	
}
}
