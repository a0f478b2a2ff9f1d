/*
 * Loads ITEMINFO records from a byte array and offers two ways in. One is by uid, through the
 * indexer, HasUIDRecord and the get_ methods, all of which go through _uidtable. The other is by
 * position in load order, through GetData and Length. attach fills _table and _uidtable in one
 * pass, so the index stored for a uid is the same one GetData takes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
namespace DBaccessor
{
[System.Serializable]
public class ItemInfo_accessor : AccessorBase<ITEMINFO>
{
	Dictionary<uint,int> _uidtable;

	public ItemInfo_accessor():base(){}

    public ItemInfo_accessor(byte[] tableheader):base()
        {
            attach(tableheader);
        }

    public override int attach(byte[] tableheader)
    {
        int base_offset = -1;
        // A negative header status is passed straight back, and the tables are left as they were.
        base_offset = _attach_header(tableheader, "ItemInfo_accessor", 0);
        if(base_offset < 0){
            return base_offset;
        }

        using (MemoryStream tabledata = new MemoryStream(tableheader))
        {
            int position = GetTableDataOffset();
            int table_size = GetTableSize();
            _table = new List<ITEMINFO>();
            _uidtable = new Dictionary<uint,int>();
            for (int index = 0; index < GetSize(); index++)
            {
                ITEMINFO item = new ITEMINFO();
                tabledata.Seek(position, SeekOrigin.Begin);
                item.AttachData(tabledata, this);
                _table.Add(item);
            // A duplicate uid makes this Add throw ArgumentException, which leaves attach with a
            // partly filled _table and map.
            _uidtable.Add(item.uid, index);
                position += table_size;
            }
        }

        return 0;
    }
    public IEnumerator<uint> GetEnumerator()
    {
        foreach (var pair in _uidtable)
        {
            yield return pair.Key;
        }
    }

	public ITEMINFO this[uint uid] {
		get{
			// An unknown uid is caught, written to the console and answered with a zeroed
			// ITEMINFO.
			try {
			return _table [_uidtable [uid]];
			} catch (Exception e) {
				Console.WriteLine (e); 
				return new ITEMINFO();
			}
		}
	}

    public bool HasUIDRecord(uint uid)
    {
        return _uidtable.ContainsKey(uid);
    }
    public uint get_uid(uint uid){
        return _table [_uidtable [uid]].uid;
    }
    public uint get_name(uint uid){
        return _table [_uidtable [uid]].name;
    }
    public uint get_icon(uint uid){
        return _table [_uidtable [uid]].icon;
    }
    public uint get_mini_icon(uint uid){
        return _table [_uidtable [uid]].mini_icon;
    }
    public ushort get_type(uint uid){
        return _table [_uidtable [uid]].type;
    }
    public uint get_attribute(uint uid){
        return _table [_uidtable [uid]].attribute;
    }
    public uint get_value(uint uid){
        return _table [_uidtable [uid]].value;
    }
    public ushort get_price(uint uid){
        return _table [_uidtable [uid]].price;
    }
    public uint get_max(uint uid){
        return _table [_uidtable [uid]].max;
    }
    public uint get_detail_text(uint uid){
        return _table [_uidtable [uid]].detail_text;
    }
    public byte get_navi_type(uint uid){
        return _table [_uidtable [uid]].navi_type;
    }
    public uint get_navi_stage(uint uid){
        return _table [_uidtable [uid]].navi_stage;
    }
    public uint get_navi_not_have_stage_text(uint uid){
        return _table [_uidtable [uid]].navi_not_have_stage_text;
    }
	/// <summary>
	/// There is no catch here: an index outside 0 to Length minus 1 throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public ITEMINFO GetData(int index){
		return _table [index];
	}

	/// <summary>
	/// Counts the records in _table, which attach replaces on each run that passes the header
	/// check.
	/// </summary>
	public int Length {
		get{ return _table.Count; }
	}	
}
}
