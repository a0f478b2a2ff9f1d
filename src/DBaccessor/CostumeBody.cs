using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using DBaccessor;

namespace DBaccessor
{

	[Serializable()]
	public struct COSTUMEBODY
{
    [SerializeField]
	private UInt32 _uid ;
	/// <summary>
	/// ユニークID
	/// </summary>
	public UInt32 uid
	{
		get { return _uid; }
		private set { _uid = value; }
	}

    [SerializeField]
	private UInt32 _charaUid ;
	/// <summary>
	/// キャラクターユニークID
	/// </summary>
	public UInt32 charaUid
	{
		get { return _charaUid; }
		private set { _charaUid = value; }
	}

    [SerializeField]
	private UInt32 _sortId ;
	/// <summary>
	/// 表示上のソート値
	/// </summary>
	public UInt32 sortId
	{
		get { return _sortId; }
		private set { _sortId = value; }
	}

    [SerializeField]
	private UInt32 _bodyResource ;
	/// <summary>
	/// 体のSDリソース
	/// </summary>
	public UInt32 bodyResource
	{
		get { return _bodyResource; }
		private set { _bodyResource = value; }
	}

    [SerializeField]
	private UInt32 _battleBodyResource ;
	/// <summary>
	/// 戦闘用体
	/// </summary>
	public UInt32 battleBodyResource
	{
		get { return _battleBodyResource; }
		private set { _battleBodyResource = value; }
	}

    [SerializeField]
	private UInt32 _skinResource ;
	/// <summary>
	/// スキンリソースID
	/// </summary>
	public UInt32 skinResource
	{
		get { return _skinResource; }
		private set { _skinResource = value; }
	}

    [SerializeField]
	private UInt32 _name ;
	/// <summary>
	/// 名称ID
	/// </summary>
	public UInt32 name
	{
		get { return _name; }
		private set { _name = value; }
	}

    [SerializeField]
	private UInt32 _iconResource ;
	/// <summary>
	/// 衣装アイコンのリソース
	/// </summary>
	public UInt32 iconResource
	{
		get { return _iconResource; }
		private set { _iconResource = value; }
	}

    [SerializeField]
	private UInt32 _headResource ;
	/// <summary>
	/// 頭のSDリソース
	/// </summary>
	public UInt32 headResource
	{
		get { return _headResource; }
		private set { _headResource = value; }
	}

    [SerializeField]
	private UInt32 _battleHeadResource ;
	/// <summary>
	/// 戦闘用頭
	/// </summary>
	public UInt32 battleHeadResource
	{
		get { return _battleHeadResource; }
		private set { _battleHeadResource = value; }
	}

    [SerializeField]
	private UInt32 _CostumeChangeAction ;
	/// <summary>
	/// 着せ替え時の演出
	/// </summary>
	public UInt32 CostumeChangeAction
	{
		get { return _CostumeChangeAction; }
		private set { _CostumeChangeAction = value; }
	}

    [SerializeField]
	private UInt16 _battleBodySize ;
	/// <summary>
	/// 体の描画時のサイズ（倍率）
	/// </summary>
	public UInt16 battleBodySize
	{
		get { return _battleBodySize; }
		private set { _battleBodySize = value; }
	}

    [SerializeField]
	private byte _hideBodyObject ;
	/// <summary>
	/// 体オブジェクトの非表示フラグ
	/// </summary>
	public byte hideBodyObject
	{
		get { return _hideBodyObject; }
		private set { _hideBodyObject = value; }
	}

    [SerializeField]
	private byte _hideHeadObject ;
	/// <summary>
	/// 頭オブジェクトの非表示フラグ
	/// </summary>
	public byte hideHeadObject
	{
		get { return _hideHeadObject; }
		private set { _hideHeadObject = value; }
	}


	public const int RECORD_SIZE = 0 ;




	public void AttachData(Stream stream, AccessorBase<COSTUMEBODY> accessor)
	{
		BinaryReader reader = new BinaryReader(stream) ;
		_uid = reader.ReadUInt32() ;
		_charaUid = reader.ReadUInt32() ;
		_sortId = reader.ReadUInt32() ;
		_bodyResource = reader.ReadUInt32() ;
		_battleBodyResource = reader.ReadUInt32() ;
		_skinResource = reader.ReadUInt32() ;
		_name = reader.ReadUInt32() ;
		_iconResource = reader.ReadUInt32() ;
		_headResource = reader.ReadUInt32() ;
		_battleHeadResource = reader.ReadUInt32() ;
		_CostumeChangeAction = reader.ReadUInt32() ;
		_battleBodySize = reader.ReadUInt16() ;
		_hideBodyObject = reader.ReadByte() ;
		_hideHeadObject = reader.ReadByte() ;
	}

}
}


namespace DBaccessor
{

[Serializable()]
public class CostumeBody_accessor : AccessorBase<COSTUMEBODY>
{
	private Dictionary<uint, int> _uidtable ;

	public CostumeBody_accessor()
	{
	}

	public CostumeBody_accessor(byte[] tableheader)
	{
		attach(tableheader) ;
	}


	public override int attach(byte[] tableheader)
	{
		int check_format = _attach_header(tableheader, "CostumeBody_accessor", 0) ;
		if (check_format < 0)
		{
			return check_format ;
		}
		using (MemoryStream stream = new MemoryStream(tableheader))
		{
			// テーブルサイズ
			int offset = GetTableDataOffset() ;
			int size = GetTableSize() ;
			_table = new List<COSTUMEBODY>() ;
			_uidtable = new Dictionary<uint, int>() ;

			for (int i = 0; i < GetSize(); i++)
			{
				COSTUMEBODY entity = new COSTUMEBODY() ;
				stream.Seek(offset, SeekOrigin.Begin) ;
				entity.AttachData(stream, this) ;
				_table.Add(entity) ;
				_uidtable.Add(entity.uid, i) ;
				offset = offset + size ;
			}
		}
		return 0 ;
	}

	public IEnumerator<uint> GetEnumerator()
	{
		  foreach (var pair in _uidtable)
		  {
		     yield return pair.Key;
		  }

	}

	public COSTUMEBODY this[uint uid]
	{
		get
		{
			try
			{
				return _table[_uidtable[uid]] ;
			}catch(Exception e)
			{
#if UNITY_EDITOR
				UnityEngine.Debug.Log("DBの項目が存在しない :uid:"+uid+" class:CostumeBody"+(UInt32)uid) ;
#endif
				Console.WriteLine(e) ;
				return new COSTUMEBODY() ;
			}

		}
	}
	public bool HasUIDRecord(uint uid)
	{
		return _uidtable.ContainsKey(uid);
	}
	/**  CharaUid　キャラクターユニークID*/
	public UInt32 get_charaUid(uint uid)
	{
		return _table[_uidtable[uid]].charaUid ;
	}
	/**  SortId　表示上のソート値*/
	public UInt32 get_sortId(uint uid)
	{
		return _table[_uidtable[uid]].sortId ;
	}
	/**  Uid　ユニークID*/
	public UInt32 get_uid(uint uid)
	{
		return _table[_uidtable[uid]].uid ;
	}
	/**  BodyResource　体のSDリソース*/
	public UInt32 get_bodyResource(uint uid)
	{
		return _table[_uidtable[uid]].bodyResource ;
	}
	/**  BattleBodyResource　戦闘用体*/
	public UInt32 get_battleBodyResource(uint uid)
	{
		return _table[_uidtable[uid]].battleBodyResource ;
	}
	/**  SkinResource　スキンリソースID*/
	public UInt32 get_skinResource(uint uid)
	{
		return _table[_uidtable[uid]].skinResource ;
	}
	/**  Name　名称ID*/
	public UInt32 get_name(uint uid)
	{
		return _table[_uidtable[uid]].name ;
	}
	/**  IconResource　衣装アイコンのリソース*/
	public UInt32 get_iconResource(uint uid)
	{
		return _table[_uidtable[uid]].iconResource ;
	}
	/**  HeadResource　頭のSDリソース*/
	public UInt32 get_headResource(uint uid)
	{
		return _table[_uidtable[uid]].headResource ;
	}
	/**  BattleHeadResource　戦闘用頭*/
	public UInt32 get_battleHeadResource(uint uid)
	{
		return _table[_uidtable[uid]].battleHeadResource ;
	}
	/**  BattleBodySize　体の描画時のサイズ（倍率）*/
	public UInt16 get_battleBodySize(uint uid)
	{
		return _table[_uidtable[uid]].battleBodySize ;
	}
	/**  CostumeChangeAction　着せ替え時の演出*/
	public UInt32 get_CostumeChangeAction(uint uid)
	{
		return _table[_uidtable[uid]].CostumeChangeAction ;
	}
	/**  HideBodyObject　体オブジェクトの非表示フラグ*/
	public byte get_hideBodyObject(uint uid)
	{
		return _table[_uidtable[uid]].hideBodyObject ;
	}
	/**  HideHeadObject　頭オブジェクトの非表示フラグ*/
	public byte get_hideHeadObject(uint uid)
	{
		return _table[_uidtable[uid]].hideHeadObject ;
	}
}
}
