/* DBaccess for C# */
/* DO NOT EDIT: auto generate by DBconv.py v.1.0 at Mon May  9 18:06:02 2022 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DBaccessor {
[Serializable]
public class CardEvolution_accessor : AccessorBase<CARDEVOLUTION> {

	public CardEvolution_accessor() {}
	public CardEvolution_accessor(byte[] tableheader) {
		attach(tableheader);
	}
	public override int attach(byte[] tableheader) {
		int r = _attach_header(tableheader, "CardEvolution_accessor", 0);
		if (0 > r) {
			return r;
		}
		using(MemoryStream stream = new MemoryStream(tableheader)) {
			int dataoffset = GetTableDataOffset();
			int tablesize = GetTableSize();
			_table = new List<CARDEVOLUTION>();
			for(int i=0;i<GetSize();i++) {
				CARDEVOLUTION rdata = new CARDEVOLUTION();
				stream.Seek(dataoffset, SeekOrigin.Begin);
				rdata.AttachData(stream, this);
				_table.Add(rdata);
				dataoffset += tablesize;
			}
		}
		return 0;
	}
	public CARDEVOLUTION this[int recordno] {
		get {
			CARDEVOLUTION v;
			try {
				v = _table[recordno];
			} catch(Exception e) {
				Console.WriteLine(e);
				v = new CARDEVOLUTION();
			}
			return v;
		}
	}

	// Accessor Functions.
	public uint get_MaterialList_Material(int recordno, int idx) { return _table[recordno].MaterialList[idx].Material; }

	public byte get_MaterialList_Count(int recordno, int idx) { return _table[recordno].MaterialList[idx].Count; }

	public int get_Coin(int recordno) { return _table[recordno].Coin; }
}

[Serializable]
public struct CARDEXPTABLE {
	[SerializeField]
	[Tooltip("必要経験値（次のレベルまでに必要）")]
	int _NextExp;
	[SerializeField]
	[Tooltip("累積経験値")]
	int _SumExp;
	[SerializeField]
	[Tooltip("経験値テーブルID")]
	byte _ExpTableId;
	[SerializeField]
	[Tooltip("レベル")]
	byte _Level;
	public const int RECORD_SIZE = 0;

	public int NextExp {
		get { return _NextExp; }
		private set { _NextExp = value; } }
	public int SumExp {
		get { return _SumExp; }
		private set { _SumExp = value; } }
	public byte ExpTableId {
		get { return _ExpTableId; }
		private set { _ExpTableId = value; } }
	public byte Level {
		get { return _Level; }
		private set { _Level = value; } }

	public void AttachData(Stream stream, AccessorBase<CARDEXPTABLE> accessor) {
		BinaryReader bin = new BinaryReader(stream);
		_NextExp = bin.ReadInt32();
		_SumExp = bin.ReadInt32();
		_ExpTableId = bin.ReadByte();
		_Level = bin.ReadByte();
		bin.ReadByte(); // align.
		bin.ReadByte(); // align.
	}
}

[Serializable]
public class CardExpTable_accessor : AccessorBase<CARDEXPTABLE> {

	public CardExpTable_accessor() {}
	public CardExpTable_accessor(byte[] tableheader) {
		attach(tableheader);
	}
	public override int attach(byte[] tableheader) {
		int r = _attach_header(tableheader, "CardExpTable_accessor", 0);
		if (0 > r) {
			return r;
		}
		using(MemoryStream stream = new MemoryStream(tableheader)) {
			int dataoffset = GetTableDataOffset();
			int tablesize = GetTableSize();
			_table = new List<CARDEXPTABLE>();
			for(int i=0;i<GetSize();i++) {
				CARDEXPTABLE rdata = new CARDEXPTABLE();
				stream.Seek(dataoffset, SeekOrigin.Begin);
				rdata.AttachData(stream, this);
				_table.Add(rdata);
				dataoffset += tablesize;
			}
		}
		return 0;
	}
	public CARDEXPTABLE this[int recordno] {
		get {
			CARDEXPTABLE v;
			try {
				v = _table[recordno];
			} catch(Exception e) {
				Console.WriteLine(e);
				v = new CARDEXPTABLE();
			}
			return v;
		}
	}

	// Accessor Functions.
	public byte get_ExpTableId(int recordno) { return _table[recordno].ExpTableId; }

	public byte get_Level(int recordno) { return _table[recordno].Level; }

	public int get_NextExp(int recordno) { return _table[recordno].NextExp; }

	public int get_SumExp(int recordno) { return _table[recordno].SumExp; }

	// 経験値テーブルIDとレベルから情報が取れます.
	public CARDEXPTABLE Find(int table_id, int level ) {
		return _table.Find(
			value => {
				return (value.ExpTableId == table_id) && (value.Level == level);
			} );
	}

	// 所持経験値から、経験値テーブルIDに対応するレベルが取れます.
	// 最大レベルなら、レコードが取れなかったので指定されたレベルまで取り直します.
	public CARDEXPTABLE FindForExp(int table_id, int exp, int level_max ) {
		int index = _table.FindIndex(
			value => {
				return (value.ExpTableId == table_id) && ((value.SumExp > exp) || value.Level==level_max);
			} );
		CARDEXPTABLE result;
		if( index >= 0 ) {
			result = _table[index];
		} else {	// 最大レベルなら該当する行が無い.
			result = Find( table_id, level_max );
		}
		return result;
	}
}

public static class CardExpTable_helper {

	public static int ExpMin( this CARDEXPTABLE tbl ) {
		return tbl.SumExp - tbl.NextExp;
	}

	public static float ExpRatio( this CARDEXPTABLE tbl, int exp ) {
		return (float)(exp - tbl.ExpMin()) / (float)tbl.NextExp;
	}
}

[Serializable]
public struct CARDINFO_RESISTBADEFFECT {
	[SerializeField]
	[Tooltip("火災")]
	public int min;
	[SerializeField]
	public int max;
	public void AttachData(BinaryReader bin, AccessorBase<CARDINFO> accessor) {
		min = bin.ReadInt32();
		max = bin.ReadInt32();
	}
}

[Serializable]
public struct CARDINFO_PASSIVE {
	[SerializeField]
	[Tooltip("パッシブスキルセット1")]
	public uint skillSet;
	[SerializeField]
	[Tooltip("発動条件")]
	public uint condition;
	public void AttachData(BinaryReader bin, AccessorBase<CARDINFO> accessor) {
		skillSet = bin.ReadUInt32();
		condition = bin.ReadUInt32();
	}
}

[Serializable]
public struct CARDINFO {
	[SerializeField]
	[Tooltip("ユニークID")]
	uint _uid;
	[SerializeField]
	[Tooltip("カード名称")]
	uint _nameId;
	[SerializeField]
	[Tooltip("進化先カード")]
	uint _NextCardID;
	[SerializeField]
	[Tooltip("図鑑ID")]
	int _BookID;
	[SerializeField]
	[Tooltip("初期レベル")]
	int _LevelMin;
	[SerializeField]
	[Tooltip("キャラID")]
	uint _CharacterType;
	[SerializeField]
	[Tooltip("コスチューム体")]
	uint _CostumeBodyType;
	[SerializeField]
	[Tooltip("コスチューム頭")]
	uint _CostumeHairType;
	[SerializeField]
	[Tooltip("ガシャでゲットした時のアクション")]
	uint _GashaAction;
	[SerializeField]
	[Tooltip("ガシャでゲットした時のボイス")]
	int _GashaVoice;
	[SerializeField]
	[Tooltip("ガシャでゲットした時のボイス再生までの待機時間")]
	float _GashaVoiceWait;
	[SerializeField]
	[Tooltip("レアリティ")]
	int _Rarity;
	[SerializeField]
	[Tooltip("進化した回数")]
	int _RarityPlus;
	[SerializeField]
	[Tooltip("進化素材")]
	[MarshalAs(UnmanagedType.ByValArray, SizeConst=5)]
	int[] _evolutionItem;
	[SerializeField]
	[Tooltip("売却額コイン")]
	int _coinPrice;
	[SerializeField]
	[Tooltip("売却額レアメダル")]
	int _rareMedalPrice;
	[SerializeField]
	[Tooltip("必殺技・運強化費用")]
	int _luckEnhancePrice;
	[SerializeField]
	[Tooltip("初期HP")]
	int _HPMin;
	[SerializeField]
	[Tooltip("最大HP")]
	int _HPMax;
	[SerializeField]
	[Tooltip("初期攻撃力")]
	int _AttackMin;
	[SerializeField]
	[Tooltip("最大攻撃力")]
	int _AttackMax;
	[SerializeField]
	[Tooltip("初期防御力")]
	int _DefenceMin;
	[SerializeField]
	[Tooltip("最大防御力")]
	int _DefenceMax;
	[SerializeField]
	[Tooltip("初期装填速度")]
	int _ReloadMin;
	[SerializeField]
	[Tooltip("最大装填速度")]
	int _ReloadMax;
	[SerializeField]
	[Tooltip("初期クリティカル")]
	int _CriticalMin;
	[SerializeField]
	[Tooltip("最大クリティカル")]
	int _CriticalMax;
	[SerializeField]
	[Tooltip("初期ブロック")]
	int _BlockMin;
	[SerializeField]
	[Tooltip("最大ブロック")]
	int _BlockMax;
	[SerializeField]
	[Tooltip("対状態異常耐性")]
	[MarshalAs(UnmanagedType.ByValArray, SizeConst=11)]
	CARDINFO_RESISTBADEFFECT[] _ResistBadEffect;
	[SerializeField]
	[Tooltip("カードアイコンリソースID")]
	uint _CardIconId;
	[SerializeField]
	[Tooltip("カード画像リソースID")]
	uint _CardGraphicId;
	[SerializeField]
	[Tooltip("カードキラ表示時前面画像リソースID")]
	uint _CardFrontImage;
	[SerializeField]
	[Tooltip("バストショットリソースID")]
	uint _BustshotGraphicId;
	[SerializeField]
	[Tooltip("スキルカットインリソースID")]
	uint _SkillCutInGraphicId;
	[SerializeField]
	[Tooltip("戦車相性によるダメージ倍率")]
	[MarshalAs(UnmanagedType.ByValArray, SizeConst=4)]
	float[] _addDamageScaleByRideTankWeight;
	[SerializeField]
	[MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
	uint[] _skillDef;
	[SerializeField]
	[Tooltip("新パッシブスキル定義")]
	[MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
	CARDINFO_PASSIVE[] _passive;
	[SerializeField]
	[Tooltip("経験値テーブルID")]
	byte _ExpTableId;
	[SerializeField]
	[Tooltip("属性")]
	byte _AttributeType;
	[SerializeField]
	[Tooltip("役割")]
	byte _Role;
	public const int EVOLUTIONITEM_NUMBER = 5;
	public const int RESISTBADEFFECT_NUMBER = 11;
	public const int ADDDAMAGESCALEBYRIDETANKWEIGHT_NUMBER = 4;
	public const int SKILLDEF_NUMBER = 3;
	public const int PASSIVE_NUMBER = 3;
	public const uint Dummy = 0; // ID
	public const uint CloverLuck2 = 20000001; // ID
	public const uint CloverLuck3 = 30000001; // ID
	public const uint CloverSP3 = 30000002; // ID
	public const uint Clover3 = 30000003; // ID
	public const uint CloverLuck4 = 40000001; // ID
	public const uint CloverSP4 = 40000002; // ID
	public const uint Clover4 = 40000003; // ID
	public const int RECORD_SIZE = 0;

	public uint uid {
		get { return _uid; }
		set { _uid = value; } }
	public uint nameId {
		get { return _nameId; }
		set { _nameId = value; } }
	public uint NextCardID {
		get { return _NextCardID; }
		set { _NextCardID = value; } }
	public int BookID {
		get { return _BookID; }
		set { _BookID = value; } }
	public int LevelMin {
		get { return _LevelMin; }
		set { _LevelMin = value; } }
	public uint CharacterType {
		get { return _CharacterType; }
		set { _CharacterType = value; } }
	public uint CostumeBodyType {
		get { return _CostumeBodyType; }
		set { _CostumeBodyType = value; } }
	public uint CostumeHairType {
		get { return _CostumeHairType; }
		set { _CostumeHairType = value; } }
	public uint GashaAction {
		get { return _GashaAction; }
		set { _GashaAction = value; } }
	public int GashaVoice {
		get { return _GashaVoice; }
		set { _GashaVoice = value; } }
	public float GashaVoiceWait {
		get { return _GashaVoiceWait; }
		set { _GashaVoiceWait = value; } }
	public int Rarity {
		get { return _Rarity; }
		set { _Rarity = value; } }
	public int RarityPlus {
		get { return _RarityPlus; }
		set { _RarityPlus = value; } }
	public int[] evolutionItem {
		get { return _evolutionItem; }
		set { _evolutionItem = value; } }
	public int coinPrice {
		get { return _coinPrice; }
		set { _coinPrice = value; } }
	public int rareMedalPrice {
		get { return _rareMedalPrice; }
		set { _rareMedalPrice = value; } }
	public int luckEnhancePrice {
		get { return _luckEnhancePrice; }
		set { _luckEnhancePrice = value; } }
	public int HPMin {
		get { return _HPMin; }
		set { _HPMin = value; } }
	public int HPMax {
		get { return _HPMax; }
		set { _HPMax = value; } }
	public int AttackMin {
		get { return _AttackMin; }
		set { _AttackMin = value; } }
	public int AttackMax {
		get { return _AttackMax; }
		set { _AttackMax = value; } }
	public int DefenceMin {
		get { return _DefenceMin; }
		set { _DefenceMin = value; } }
	public int DefenceMax {
		get { return _DefenceMax; }
		set { _DefenceMax = value; } }
	public int ReloadMin {
		get { return _ReloadMin; }
		set { _ReloadMin = value; } }
	public int ReloadMax {
		get { return _ReloadMax; }
		set { _ReloadMax = value; } }
	public int CriticalMin {
		get { return _CriticalMin; }
		set { _CriticalMin = value; } }
	public int CriticalMax {
		get { return _CriticalMax; }
		set { _CriticalMax = value; } }
	public int BlockMin {
		get { return _BlockMin; }
		set { _BlockMin = value; } }
	public int BlockMax {
		get { return _BlockMax; }
		set { _BlockMax = value; } }
	public CARDINFO_RESISTBADEFFECT[] ResistBadEffect {
		get { return _ResistBadEffect; }
		set { _ResistBadEffect = value; } }
	public uint CardIconId {
		get { return _CardIconId; }
		set { _CardIconId = value; } }
	public uint CardGraphicId {
		get { return _CardGraphicId; }
		set { _CardGraphicId = value; } }
	public uint CardFrontImage {
		get { return _CardFrontImage; }
		set { _CardFrontImage = value; } }
	public uint BustshotGraphicId {
		get { return _BustshotGraphicId; }
		set { _BustshotGraphicId = value; } }
	public uint SkillCutInGraphicId {
		get { return _SkillCutInGraphicId; }
		set { _SkillCutInGraphicId = value; } }
	public float[] addDamageScaleByRideTankWeight {
		get { return _addDamageScaleByRideTankWeight; }
		set { _addDamageScaleByRideTankWeight = value; } }
	public uint[] skillDef {
		get { return _skillDef; }
		set { _skillDef = value; } }
	public CARDINFO_PASSIVE[] passive {
		get { return _passive; }
		set { _passive = value; } }
	public byte ExpTableId {
		get { return _ExpTableId; }
		set { _ExpTableId = value; } }
	public byte AttributeType {
		get { return _AttributeType; }
		set { _AttributeType = value; } }
	public byte Role {
		get { return _Role; }
		set { _Role = value; } }

	public void AttachData(Stream stream, AccessorBase<CARDINFO> accessor) {
		BinaryReader bin = new BinaryReader(stream);
		_uid = bin.ReadUInt32();
		_nameId = bin.ReadUInt32();
		_NextCardID = bin.ReadUInt32();
		_BookID = bin.ReadInt32();
		_LevelMin = bin.ReadInt32();
		_CharacterType = bin.ReadUInt32();
		_CostumeBodyType = bin.ReadUInt32();
		_CostumeHairType = bin.ReadUInt32();
		_GashaAction = bin.ReadUInt32();
		_GashaVoice = bin.ReadInt32();
		_GashaVoiceWait = bin.ReadSingle();
		_Rarity = bin.ReadInt32();
		_RarityPlus = bin.ReadInt32();
		_evolutionItem = new int[ EVOLUTIONITEM_NUMBER ];
		for( int i=0; i<EVOLUTIONITEM_NUMBER; i++ ) { 
			_evolutionItem[i] = bin.ReadInt32();
		}
		_coinPrice = bin.ReadInt32();
		_rareMedalPrice = bin.ReadInt32();
		_luckEnhancePrice = bin.ReadInt32();
		_HPMin = bin.ReadInt32();
		_HPMax = bin.ReadInt32();
		_AttackMin = bin.ReadInt32();
		_AttackMax = bin.ReadInt32();
		_DefenceMin = bin.ReadInt32();
		_DefenceMax = bin.ReadInt32();
		_ReloadMin = bin.ReadInt32();
		_ReloadMax = bin.ReadInt32();
		_CriticalMin = bin.ReadInt32();
		_CriticalMax = bin.ReadInt32();
		_BlockMin = bin.ReadInt32();
		_BlockMax = bin.ReadInt32();
		_ResistBadEffect = new CARDINFO_RESISTBADEFFECT[ RESISTBADEFFECT_NUMBER ];
		for( int i=0; i<RESISTBADEFFECT_NUMBER; i++ ) {
			_ResistBadEffect[i].AttachData(bin, accessor);
		}
		_CardIconId = bin.ReadUInt32();
		_CardGraphicId = bin.ReadUInt32();
		_CardFrontImage = bin.ReadUInt32();
		_BustshotGraphicId = bin.ReadUInt32();
		_SkillCutInGraphicId = bin.ReadUInt32();
		_addDamageScaleByRideTankWeight = new float[ ADDDAMAGESCALEBYRIDETANKWEIGHT_NUMBER ];
		for( int i=0; i<ADDDAMAGESCALEBYRIDETANKWEIGHT_NUMBER; i++ ) { 
			_addDamageScaleByRideTankWeight[i] = bin.ReadSingle();
		}
		_skillDef = new uint[ SKILLDEF_NUMBER ];
		for( int i=0; i<SKILLDEF_NUMBER; i++ ) { 
			_skillDef[i] = bin.ReadUInt32();
		}
		_passive = new CARDINFO_PASSIVE[ PASSIVE_NUMBER ];
		for( int i=0; i<PASSIVE_NUMBER; i++ ) {
			_passive[i].AttachData(bin, accessor);
		}
		_ExpTableId = bin.ReadByte();
		_AttributeType = bin.ReadByte();
		_Role = bin.ReadByte();
		bin.ReadByte(); // align.
	}
}

[Serializable]
public class CardInfo_accessor : AccessorBase<CARDINFO> {
	Dictionary<uint, int> _uidtable;
	public CardInfo_accessor() {}
	public CardInfo_accessor(byte[] tableheader) {
		attach(tableheader);
	}
	public override int attach(byte[] tableheader) {
		int r = _attach_header(tableheader, "CardInfo_accessor", 0);
		if (0 > r) {
			return r;
		}
		using(MemoryStream stream = new MemoryStream(tableheader)) {
			int dataoffset = GetTableDataOffset();
			int tablesize = GetTableSize();
			_table = new List<CARDINFO>();
			_uidtable = new Dictionary<uint, int>();
			for(int i=0;i<GetSize();i++) {
				CARDINFO rdata = new CARDINFO();
				stream.Seek(dataoffset, SeekOrigin.Begin);
				rdata.AttachData(stream, this);
				_table.Add(rdata);
				_uidtable.Add(rdata.uid, i);
				dataoffset += tablesize;
			}
		}
		return 0;
	}
	public IEnumerator<uint> GetEnumerator() {
		foreach( KeyValuePair<uint, int> pair in _uidtable ) {
			yield return pair.Key;
		}
	}
	public CARDINFO this[uint uid] {
		get {
			CARDINFO v;
			try {
				v = _table[_uidtable[uid]];
			} catch(Exception e) {
				Console.WriteLine(e);
				v = new CARDINFO();
			}
			return v;
		}
		set {
			_table[_uidtable[uid]] = value;
		}
	}
	public bool HasUIDRecord(uint uid) { return _uidtable.ContainsKey(uid); }
	public CARDINFO GetData(int index) { return _table[index]; }
	public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }

	public uint get_nameId(uint uid) { return _table[_uidtable[uid]].nameId; }

	public uint get_NextCardID(uint uid) { return _table[_uidtable[uid]].NextCardID; }

	public byte get_ExpTableId(uint uid) { return _table[_uidtable[uid]].ExpTableId; }

	public int get_BookID(uint uid) { return _table[_uidtable[uid]].BookID; }

	public int get_LevelMin(uint uid) { return _table[_uidtable[uid]].LevelMin; }

	public uint get_CharacterType(uint uid) { return _table[_uidtable[uid]].CharacterType; }

	public uint get_CostumeBodyType(uint uid) { return _table[_uidtable[uid]].CostumeBodyType; }

	public uint get_CostumeHairType(uint uid) { return _table[_uidtable[uid]].CostumeHairType; }

	public uint get_GashaAction(uint uid) { return _table[_uidtable[uid]].GashaAction; }

	public int get_GashaVoice(uint uid) { return _table[_uidtable[uid]].GashaVoice; }

	public float get_GashaVoiceWait(uint uid) { return _table[_uidtable[uid]].GashaVoiceWait; }

	public int get_Rarity(uint uid) { return _table[_uidtable[uid]].Rarity; }

	public int get_RarityPlus(uint uid) { return _table[_uidtable[uid]].RarityPlus; }

	public int get_evolutionItem(uint uid, int idx) { return _table[_uidtable[uid]].evolutionItem[idx]; }

	public int get_coinPrice(uint uid) { return _table[_uidtable[uid]].coinPrice; }

	public int get_rareMedalPrice(uint uid) { return _table[_uidtable[uid]].rareMedalPrice; }

	public int get_luckEnhancePrice(uint uid) { return _table[_uidtable[uid]].luckEnhancePrice; }

	public byte get_AttributeType(uint uid) { return _table[_uidtable[uid]].AttributeType; }

	public byte get_Role(uint uid) { return _table[_uidtable[uid]].Role; }

	public int get_HPMin(uint uid) { return _table[_uidtable[uid]].HPMin; }

	public int get_HPMax(uint uid) { return _table[_uidtable[uid]].HPMax; }

	public int get_AttackMin(uint uid) { return _table[_uidtable[uid]].AttackMin; }

	public int get_AttackMax(uint uid) { return _table[_uidtable[uid]].AttackMax; }

	public int get_DefenceMin(uint uid) { return _table[_uidtable[uid]].DefenceMin; }

	public int get_DefenceMax(uint uid) { return _table[_uidtable[uid]].DefenceMax; }

	public int get_ReloadMin(uint uid) { return _table[_uidtable[uid]].ReloadMin; }

	public int get_ReloadMax(uint uid) { return _table[_uidtable[uid]].ReloadMax; }

	public int get_CriticalMin(uint uid) { return _table[_uidtable[uid]].CriticalMin; }

	public int get_CriticalMax(uint uid) { return _table[_uidtable[uid]].CriticalMax; }

	public int get_BlockMin(uint uid) { return _table[_uidtable[uid]].BlockMin; }

	public int get_BlockMax(uint uid) { return _table[_uidtable[uid]].BlockMax; }

	public int get_ResistBadEffect_min(uint uid, int idx) { return _table[_uidtable[uid]].ResistBadEffect[idx].min; }

	public int get_ResistBadEffect_max(uint uid, int idx) { return _table[_uidtable[uid]].ResistBadEffect[idx].max; }

	public uint get_CardIconId(uint uid) { return _table[_uidtable[uid]].CardIconId; }

	public uint get_CardGraphicId(uint uid) { return _table[_uidtable[uid]].CardGraphicId; }

	public uint get_CardFrontImage(uint uid) { return _table[_uidtable[uid]].CardFrontImage; }

	public uint get_BustshotGraphicId(uint uid) { return _table[_uidtable[uid]].BustshotGraphicId; }

	public uint get_SkillCutInGraphicId(uint uid) { return _table[_uidtable[uid]].SkillCutInGraphicId; }

	public float get_addDamageScaleByRideTankWeight(uint uid, int idx) { return _table[_uidtable[uid]].addDamageScaleByRideTankWeight[idx]; }

	public uint get_skillDef(uint uid, int idx) { return _table[_uidtable[uid]].skillDef[idx]; }

	public uint get_passive_skillSet(uint uid, int idx) { return _table[_uidtable[uid]].passive[idx].skillSet; }

	public uint get_passive_condition(uint uid, int idx) { return _table[_uidtable[uid]].passive[idx].condition; }

	public int Length { get { return _table.Count; } }
	public uint get_PrevCardId(uint uid) { return _table.Find( match => match.NextCardID == uid ).uid; }
}

[Serializable]
public struct CARDLEVEL {
	[SerializeField]
	[Tooltip("レアリティ")]
	int _rarity;
	[SerializeField]
	[Tooltip("レベル上限")]
	[MarshalAs(UnmanagedType.ByValArray, SizeConst=5)]
	int[] _level_max;
	[SerializeField]
	[Tooltip("運レベル上限")]
	int _luck_max;
	public const int LEVEL_MAX_NUMBER = 5;
	public const int RECORD_SIZE = 0;

	public int rarity {
		get { return _rarity; }
		private set { _rarity = value; } }
	public int[] level_max {
		get { return _level_max; }
		private set { _level_max = value; } }
	public int luck_max {
		get { return _luck_max; }
		private set { _luck_max = value; } }

	public void AttachData(Stream stream, AccessorBase<CARDLEVEL> accessor) {
		BinaryReader bin = new BinaryReader(stream);
		_rarity = bin.ReadInt32();
		_level_max = new int[ LEVEL_MAX_NUMBER ];
		for( int i=0; i<LEVEL_MAX_NUMBER; i++ ) { 
			_level_max[i] = bin.ReadInt32();
		}
		_luck_max = bin.ReadInt32();
	}
}

[Serializable]
public class CardLevel_accessor : AccessorBase<CARDLEVEL> {

	public CardLevel_accessor() {}
	public CardLevel_accessor(byte[] tableheader) {
		attach(tableheader);
	}
	public override int attach(byte[] tableheader) {
		int r = _attach_header(tableheader, "CardLevel_accessor", 0);
		if (0 > r) {
			return r;
		}
		using(MemoryStream stream = new MemoryStream(tableheader)) {
			int dataoffset = GetTableDataOffset();
			int tablesize = GetTableSize();
			_table = new List<CARDLEVEL>();
			for(int i=0;i<GetSize();i++) {
				CARDLEVEL rdata = new CARDLEVEL();
				stream.Seek(dataoffset, SeekOrigin.Begin);
				rdata.AttachData(stream, this);
				_table.Add(rdata);
				dataoffset += tablesize;
			}
		}
		return 0;
	}
	public CARDLEVEL this[int recordno] {
		get {
			CARDLEVEL v;
			try {
				v = _table[recordno];
			} catch(Exception e) {
				Console.WriteLine(e);
				v = new CARDLEVEL();
			}
			return v;
		}
	}

	// Accessor Functions.
	public int get_rarity(int recordno) { return _table[recordno].rarity; }

	public int get_level_max(int recordno, int idx) { return _table[recordno].level_max[idx]; }

	public int get_luck_max(int recordno) { return _table[recordno].luck_max; }
}
}
