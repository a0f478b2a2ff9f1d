/*
 * Loads GASHALIMITTYPE records from a byte array and indexes them by uid. Once the base class
 * accepts the header, attach seeks to each record in turn and has it read itself. It then appends
 * the record to _table and stores the record's list index under its uid in _uidtable. The indexer
 * and the get_ methods find records through that map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
namespace DBaccessor
{
[System.Serializable]
public class GashaLimitType_accessor : AccessorBase<GASHALIMITTYPE>
{
	Dictionary<uint,int> _uidtable;

	public GashaLimitType_accessor():base(){}

    /// <summary>
    /// The status code from attach is dropped here. To see a header failure, use the parameterless
    /// constructor and call attach directly.
    /// </summary>
    public GashaLimitType_accessor(byte[] tableheader):base()
        {
            attach(tableheader);
        }

    public override int attach(byte[] tableheader)
    {
        int base_offset = -1;
        base_offset = _attach_header(tableheader, "GashaLimitType_accessor", 0);
        if(base_offset < 0){
            return base_offset;
        }

        using (MemoryStream tabledata = new MemoryStream(tableheader))
        {
            int position = GetTableDataOffset();
            int table_size = GetTableSize();
            _table = new List<GASHALIMITTYPE>();
            _uidtable = new Dictionary<uint,int>();
            for (int index = 0; index < GetSize(); index++)
            {
                GASHALIMITTYPE item = new GASHALIMITTYPE();
                tabledata.Seek(position, SeekOrigin.Begin);
                item.AttachData(tabledata, this);
                _table.Add(item);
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

	/// <summary>
	/// Returns a zeroed record for an unknown uid after writing the exception to the console, where
	/// the get_ methods would throw KeyNotFoundException. HasUIDRecord tells an absent uid apart
	/// from a stored all-zero record.
	/// </summary>
	public GASHALIMITTYPE this[uint uid] {
		get{
			try {
			return _table [_uidtable [uid]];
			} catch (Exception e) {
				Console.WriteLine (e); 
				return new GASHALIMITTYPE();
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
    public uint get_message_id(uint uid){
        return _table [_uidtable [uid]].message_id;
    }
    public byte get_text_type(uint uid){
        return _table [_uidtable [uid]].text_type;
    }	
}
}
