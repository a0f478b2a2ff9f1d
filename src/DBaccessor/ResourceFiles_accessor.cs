/*
 * Loads resource file records, each pairing a uid with an asset bundle name and a file name, and
 * indexes them by uid. attach checks the header, seeks to each fixed-stride record in the shared
 * buffer, and decodes it. Each uid goes into _uidtable with its list position. The class also
 * defines a set of fixed uid constants. Lookups with them succeed only if the loaded table has
 * matching records. GetData offers positional access, and the enumerator yields the loaded uids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace DBaccessor {
//=============================================================================
// ■ResourceFiles_accessorクラス用データ構造体 .
//=============================================================================
[Serializable]
public struct RESOURCEFILES {
	/// UID \n変更不可
	[SerializeField][Tooltip("変更不可")] 
	private uint _uid;
	
	/// アセットバンドル名
	[SerializeField][Tooltip("アセットバンドル名")] 
	private string _assetBundleName;
	
	/// ファイル名
	[SerializeField][Tooltip("ファイル名")] 
	private string _fileName;
	
    public uint uid { get { return _uid; } private set { _uid = value; } }

    public string assetBundleName { get { return _assetBundleName; } private set { _assetBundleName = value; } }

    public string fileName { get { return _fileName; } private set { _fileName = value; } }

    /// <summary>
    /// Fixed uid values. The indexer returns a default record for any of them that the table lacks,
    /// while the get_ methods throw KeyNotFoundException.
    /// </summary>
    public const uint OUT_GAME_BASE_CHARA_ANIM_BODY = 17000;
    public const uint OUT_GAME_BASE_CHARA_ANIM_HEAD = 18000;
    public const uint OUT_GAME_BASE_CHARA_ANIM_HAIR = 19000;
    public const uint RESULT_EVENT_WIN = 60100;
    public const uint RESULT_EVENT_LOSE = 60101;
    public const uint TITLE_BG = 132660;
    public const uint card_blank_001 = 135050;
    public const uint tank_blank_001 = 135051;
    public const uint tank_blank_002 = 135052;
    public const uint member_icon_blank_001 = 135053;
    public const uint member_icon_ng_001 = 135054;
    public const uint com_cardicon_ribbon_001 = 136180;
    public const uint com_cardicon_ribbon_002 = 136181;
    public const uint PvP_ZoneIcon_Promotion = 136626;
    public const uint PvP_ZoneIcon_Relegation = 136627;
    public const uint PvP_ZoneIcon_Residual = 136628;
    public const uint Header_StaminaIcon_Normal = 136800;
    public const uint Header_StaminaIcon_PvP = 136801;
    public const uint StaminaIcon_Normal = 136850;
    public const uint StaminaIcon_PvP = 136851;
    public const uint StaminaIcon_BP = 136852;
    public const uint StaminaIcon_Mini = 139911;
    public const uint TIGER_CHARA_BODY_NONOUTLINE = 250069;
    public const uint BATTLE_UI_SKILL_STANDBY_BASE = 270209;
    public const uint BATTLE_UI_SKILL_STANDBY_01 = 270210;
    public const uint BATTLE_UI_SKILL_STANDBY_02 = 270211;
    public const uint BATTLE_UI_SKILL_STANDBY_03 = 270212;
    public const uint BATTLE_UI_SKILL_STANDBY_04 = 270213;
    public const uint BATTLE_UI_SKILL_STANDBY_05 = 270214;
    public const uint BATTLE_UI_SKILL_STANDBY_06 = 270215;
    public const uint BATTLE_UI_SKILL_STANDBY_07 = 270216;
    public const uint BATTLE_UI_SKILL_STANDBY_08 = 270217;
    public const uint BATTLE_UI_SKILL_STANDBY_09 = 270218;
    public const uint BATTLE_UI_SKILL_STANDBY_10 = 270219;
    public const uint IG_CUTIN_EX_PLAYER = 272000;
    public const uint IG_CUTIN_EX_RIVAL = 272001;
    public const uint BATTLE_UI_TUTORIAL_SERVICE = 279900;
    public const uint BATTLE_UI_TUTORIAL_CURSOR = 279901;
    public const uint IG_BATTLE_OPENING = 290000;
    public const uint ICON_CHALLANGE_BASE = 600010;
    public const uint ICON_CHALLANGE_CLEAR = 600011;
    public const uint ICON_STAGE_CLEARD = 600012;
    public const uint ICON_STAGE_COMPLETE = 600013;
    public const uint BANNER_BATTLE = 600014;
    public const uint BANNER_STORY = 600015;
    public const uint CHAPTER_COMMING_SOON_FRAME = 600016;
    public const uint CHAPTER_COMMING_SOON_ICON = 600017;
    public const uint DEFAULT_SHOP_BG = 600101;
    public const uint OUT_GAME_TUTORIAL_TEXT_LOG = 800700;
    public const uint OUT_GAME_TUTORIAL_TEXT_LOG_CHARA = 800701;

    public const int RECORD_SIZE = 0;
        
	/// <summary>
	/// The layout is a UInt32 uid followed by two Int32 values, each resolved to a string through
	/// GetStringUTF8, for 12 bytes read in all.
	/// </summary>
	public void AttachData(Stream stream, AccessorBase<RESOURCEFILES> accessor) {

		BinaryReader bin = new BinaryReader(stream);
        _uid = bin.ReadUInt32();
        _assetBundleName = accessor.GetStringUTF8(bin.ReadInt32());
        _fileName = accessor.GetStringUTF8(bin.ReadInt32());
	}
}

//=============================================================================
// ■ResourceFiles_accessorクラス
//=============================================================================
[Serializable]
public class ResourceFiles_accessor : AccessorBase<RESOURCEFILES> {
    Dictionary<UInt32, Int32> _uidtable;

	public ResourceFiles_accessor() : base() {
	}
	                        
	public ResourceFiles_accessor(Byte[] tableheader) {
        attach(tableheader);
    }

	/// <summary>
	/// A negative code from the header check is returned and the uid table stays unbuilt.
	/// </summary>
	public override Int32 attach(Byte[] tableheader) {

		Int32 result = _attach_header(tableheader, "ResourceFiles_accessor", 0);
		if(result < 0) { return result; }

        using(MemoryStream stream = new MemoryStream(tableheader)) {
			Int32 current = GetTableDataOffset();
			Int32 size = GetTableSize();

            this._table = new List<RESOURCEFILES>();
            this._uidtable = new Dictionary<UInt32, Int32>();

            for(uint i = 0; i < GetSize(); i++) {
                RESOURCEFILES record = new RESOURCEFILES();
                stream.Seek(current, SeekOrigin.Begin);
                record.AttachData(stream, this);
                this._table.Add(record);
                
                // The stored value is the list position i, which is what GetData expects; a
                // repeated uid throws ArgumentException here.
                this._uidtable.Add(record.uid, (Int32)i);

				current += size;
            }
        }
		return 0;
	}

    /// <summary>
    /// Yields each loaded uid once; it walks the dictionary's keys, so no particular order is
    /// guaranteed.
    /// </summary>
    public IEnumerator<UInt32> GetEnumerator() {
        foreach (KeyValuePair<UInt32, Int32> pair in this._uidtable) {
            yield return pair.Key;
        }
    }

    public RESOURCEFILES this[UInt32 uid] {
		get {
			try {
				// An unknown uid is caught and logged, and a default record is returned with uid 0
				// and null names.
				return this._table[this._uidtable[uid]];
			}
			catch(Exception ex) {
				Console.WriteLine(ex);
				return default(RESOURCEFILES);
			}
        }
    }

    public Boolean HasUIDRecord(UInt32 uid) {
        return _uidtable.ContainsKey(uid);
    }

	/// <summary>
	/// index is the load-order position, not a uid; it throws ArgumentOutOfRangeException outside
	/// the list.
	/// </summary>
	public RESOURCEFILES GetData(Int32 index) {
		return this._table[index];
	}
	
	public UInt32 get_uid(UInt32 uid) {
		return this._table[_uidtable[uid]].uid;
	}
	
	/// <summary>
	/// Throws KeyNotFoundException when uid was not loaded.
	/// </summary>
	public String get_assetBundleName(UInt32 uid) {
		return this._table[_uidtable[uid]].assetBundleName;
	}
	
	public String get_fileName(UInt32 uid) {
		return this._table[_uidtable[uid]].fileName;
	}
	

}

}  // namespace DBaccessor
