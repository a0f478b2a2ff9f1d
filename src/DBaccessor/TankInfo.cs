/*
 * Parses tank records from a binary table. TANKINFO reads a fixed sequence of little-endian fields
 * and hands three nested structs and three fixed-length arrays to their own reads, while
 * TankInfo_accessor builds the record list and uid index from a header byte array. Unlike the
 * other tables, TANKINFO's properties and the accessor's indexer are writable, so loaded records
 * can be replaced in place. The order of reads in AttachData is the file layout, so adding,
 * removing or reordering a read shifts every later field. Each accessor getter indexes _table
 * through _uidtable and throws for an unknown uid.
 */
namespace DBaccessor
{
	using UnityEngine;
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Pair of ints read as min, then max, and stored eleven times per tank in ResistBadEffect.
	/// </summary>
	[System.Serializable]
	public struct TANKINFO_RESISTBADEFFECT
	{

		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("火災")]
		public int min;
		[UnityEngine.SerializeField]
		public int max;


		/// <summary>
		/// Reads 8 bytes. It takes the shared BinaryReader rather than a stream, so reading
		/// continues exactly where TANKINFO.AttachData left off.
		/// </summary>
		public void AttachData(BinaryReader bin,AccessorBase<TANKINFO> accessor)
		{
			min = bin.ReadInt32();
			max = bin.ReadInt32();
		}

	}

	[System.Serializable]
	public struct TANKINFO_PASSIVE
	{

		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("スキルセット")]
	

		public uint skillSet;
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("発動条件")]
		public uint condition;


		/// <summary>
		/// Reads skillSet, then condition, 8 bytes in all.
		/// </summary>
		public void AttachData(BinaryReader bin,AccessorBase<TANKINFO> accessor)
		{
			skillSet = bin.ReadUInt32();
			condition = bin.ReadUInt32();
		}

	}

	[System.Serializable]
	public struct TANKINFO_BODYANIMATION
	{

		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("【キャラ】通常")]
	

		public uint sizeM;
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("【キャラ】小型")]
		public uint sizeSS;
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("【ボコ】")]
		public uint forBoco;


		/// <summary>
		/// Reads three uints, 12 bytes, in the order sizeM, sizeSS, forBoco.
		/// </summary>
		public void AttachData(BinaryReader bin,AccessorBase<TANKINFO> accessor)
		{
			sizeM = bin.ReadUInt32();
			sizeSS = bin.ReadUInt32();
			forBoco = bin.ReadUInt32();
		}

	}

	[System.Serializable]
	public struct TANKINFO
	{

		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("ユニークID")]
		uint _uid;
		/// <summary>
		/// Setters are public here, unlike the TANKEVENT fields, so callers can edit a copy and
		/// store it back through the accessor's indexer setter.
		/// </summary>
		public uint uid { get{ return _uid;  } set {_uid = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("カードID")]
		int _CardID;
		public int CardID { get{ return _CardID;  } set {_CardID = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("リリース日")]
		int _ReleaseDate;
		public int ReleaseDate { get{ return _ReleaseDate;  } set {_ReleaseDate = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("戦車正式名")]
		uint _TankName;
		public uint TankName { get{ return _TankName;  } set {_TankName = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("戦車略称")]
		uint _TankShortName;
		public uint TankShortName { get{ return _TankShortName;  } set {_TankShortName = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("製造国")]
		uint _Country;
		public uint Country { get{ return _Country;  } set {_Country = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("重量")]
		uint _Weight;
		public uint Weight { get{ return _Weight;  } set {_Weight = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("装甲")]
		uint _Armor;
		public uint Armor { get{ return _Armor;  } set {_Armor = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("武装")]
		uint _Weapon;
		public uint Weapon { get{ return _Weapon;  } set {_Weapon = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("特徴")]
		uint _Characteristics;
		public uint Characteristics { get{ return _Characteristics;  } set {_Characteristics = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("学校")]
		int _SchoolType;
		public int SchoolType { get{ return _SchoolType;  } set {_SchoolType = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("チーム")]
		int _TeamType;
		public int TeamType { get{ return _TeamType;  } set {_TeamType = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("疑似属性")]
		uint _AttributeType;
		public uint AttributeType { get{ return _AttributeType;  } set {_AttributeType = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("コスト")]
		int _Cost;
		public int Cost { get{ return _Cost;  } set {_Cost = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("HP")]
		int _HPMin;
		public int HPMin { get{ return _HPMin;  } set {_HPMin = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("攻撃力")]
		int _AttackMin;
		public int AttackMin { get{ return _AttackMin;  } set {_AttackMin = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("防御力")]
		int _DefenceMin;
		public int DefenceMin { get{ return _DefenceMin;  } set {_DefenceMin = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("装填速度")]
		int _ReloadMin;
		public int ReloadMin { get{ return _ReloadMin;  } set {_ReloadMin = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("HP")]
		int _HPMax;
		public int HPMax { get{ return _HPMax;  } set {_HPMax = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("攻撃力")]
		int _AttackMax;
		public int AttackMax { get{ return _AttackMax;  } set {_AttackMax = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("防御力")]
		int _DefenceMax;
		public int DefenceMax { get{ return _DefenceMax;  } set {_DefenceMax = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("装填速度")]
		int _ReloadMax;
		public int ReloadMax { get{ return _ReloadMax;  } set {_ReloadMax = value;} }

		/// <summary>
		/// Fixed element count for ResistBadEffect. AttachData allocates and fills exactly this
		/// many pairs, which is 88 bytes.
		/// </summary>
		public const int RESISTBADEFFECT_NUMBER = 11;
		[System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst=11)]
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("対状態異常耐性")]
		TANKINFO_RESISTBADEFFECT[] _ResistBadEffect; 
		/// <summary>
		/// The array is a reference. Copies of the record returned by the indexer share it with the
		/// stored record, so writing an element changes the table directly.
		/// </summary>
		public TANKINFO_RESISTBADEFFECT[] ResistBadEffect { get{ return _ResistBadEffect;  } set {_ResistBadEffect = value;} }

		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("定員")]
		int _Seat;
		public int Seat { get{ return _Seat;  } set {_Seat = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("パッシブ")]
		TANKINFO_PASSIVE _Passive; 
		public TANKINFO_PASSIVE Passive{ get{ return _Passive;  } set {_Passive = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("売却価格")]
		int _SellPrice;
		public int SellPrice { get{ return _SellPrice;  } set {_SellPrice = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("カード画像リソースID")]
		uint _TankGraphicId;
		public uint TankGraphicId { get{ return _TankGraphicId;  } set {_TankGraphicId = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("車体モデル")]
		uint _modelBody;
		public uint modelBody { get{ return _modelBody;  } set {_modelBody = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("戦車詳細画面：詳細モードモデル倍率")]
		float _DetailDisplayScale;
		public float DetailDisplayScale { get{ return _DetailDisplayScale;  } set {_DetailDisplayScale = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("戦車画面：モデル表示モードモデル倍率")]
		float _ModelDisplayScale;
		public float ModelDisplayScale { get{ return _ModelDisplayScale;  } set {_ModelDisplayScale = value;} }

		/// <summary>
		/// Six floats, 24 bytes. get_receiveDamageScaleByAttribute accepts idx 0 to 5.
		/// </summary>
		public const int RECEIVEDAMAGESCALEBYATTRIBUTE_NUMBER = 6;
		[System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst=6)]
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("属性別被ダメージ耐性倍率値")]
		float[] _receiveDamageScaleByAttribute; 
		public float[] receiveDamageScaleByAttribute { get{ return _receiveDamageScaleByAttribute;  } set {_receiveDamageScaleByAttribute = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("車載キャラ用オーバーライドコントローラ")]
		TANKINFO_BODYANIMATION _bodyAnimation; 
		public TANKINFO_BODYANIMATION bodyAnimation{ get{ return _bodyAnimation;  } set {_bodyAnimation = value;} }
		/// <summary>
		/// Filled at load time from a 4-byte int passed to accessor.GetStringUTF8, so the record
		/// keeps the resulting string, not the int.
		/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("【ボコ用】アタッチ先ロケータ名")]
		string _bocoAttachLocatorName;
		public string bocoAttachLocatorName { get{ return _bocoAttachLocatorName;  } set {_bocoAttachLocatorName = value;} }

		/// <summary>
		/// Two uints read back to back. get_effectSettings accepts idx 0 to 1.
		/// </summary>
		public const int EFFECTSETTINGS_NUMBER = 2;
		[System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst=2)]
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("アニメーションイベントによって発生するエフェクト設定")]
		uint[] _effectSettings; 
		public uint[] effectSettings { get{ return _effectSettings;  } set {_effectSettings = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("ロール")]
		byte _Role;
		public byte Role { get{ return _Role;  } set {_Role = value;} }
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("重量タイプ")]
		byte _weightType;
		public byte weightType { get{ return _weightType;  } set {_weightType = value;} }

		public const int RECORD_SIZE = 0;
		/// <summary>
		/// Consumes 260 bytes in total: 22 four-byte scalars (88), 11 resist pairs (88), Seat and
		/// Passive (12), five scalars from SellPrice to ModelDisplayScale (20), six damage scales
		/// (24), bodyAnimation (12), the string's int (4), two effect settings (8), and Role,
		/// weightType and two discarded bytes (4).
		/// </summary>
		public void AttachData( Stream stream, AccessorBase<TANKINFO> accessor )
		{
			BinaryReader bin = new BinaryReader(stream);

			_uid = bin.ReadUInt32();
			_CardID = bin.ReadInt32();
			_ReleaseDate = bin.ReadInt32();
			_TankName = bin.ReadUInt32();
			_TankShortName = bin.ReadUInt32();
			_Country = bin.ReadUInt32();
			_Weight = bin.ReadUInt32();
			_Armor = bin.ReadUInt32();
			_Weapon = bin.ReadUInt32();
			_Characteristics = bin.ReadUInt32();
			_SchoolType = bin.ReadInt32();
			_TeamType = bin.ReadInt32();
			_AttributeType = bin.ReadUInt32();
			_Cost = bin.ReadInt32();
			_HPMin = bin.ReadInt32();
			_AttackMin = bin.ReadInt32();
			_DefenceMin = bin.ReadInt32();
			_ReloadMin = bin.ReadInt32();
			_HPMax = bin.ReadInt32();
			_AttackMax = bin.ReadInt32();
			_DefenceMax = bin.ReadInt32();
			_ReloadMax = bin.ReadInt32();
			// Array elements are variables, so calling AttachData on _ResistBadEffect[i] fills the
			// stored element rather than a copy.
			_ResistBadEffect = new TANKINFO_RESISTBADEFFECT[RESISTBADEFFECT_NUMBER];
			for(int i=0;i<RESISTBADEFFECT_NUMBER;++i)
			{
				_ResistBadEffect[i].AttachData( bin, accessor);
			}
			_Seat = bin.ReadInt32();
			// This is called on the field, not the Passive property, because the property returns
			// a copy and values read into it would be lost.
			_Passive.AttachData( bin, accessor);
			_SellPrice = bin.ReadInt32();
			_TankGraphicId = bin.ReadUInt32();
			_modelBody = bin.ReadUInt32();
			_DetailDisplayScale = bin.ReadSingle();
			_ModelDisplayScale = bin.ReadSingle();
			_receiveDamageScaleByAttribute = new float[RECEIVEDAMAGESCALEBYATTRIBUTE_NUMBER];
			for(int i=0;i<RECEIVEDAMAGESCALEBYATTRIBUTE_NUMBER;++i)
			{
				_receiveDamageScaleByAttribute[i] = bin.ReadSingle();
			}
			_bodyAnimation.AttachData( bin, accessor);
			// The int is read first, so the stream advances 4 bytes whatever string GetStringUTF8
			// returns.
			_bocoAttachLocatorName = accessor.GetStringUTF8(bin.ReadInt32());
			_effectSettings = new uint[EFFECTSETTINGS_NUMBER];
			for(int i=0;i<EFFECTSETTINGS_NUMBER;++i)
			{
				_effectSettings[i] = bin.ReadUInt32();
			}
			_Role = bin.ReadByte();
			_weightType = bin.ReadByte();
			// Two discarded bytes end the record on a multiple of 4 bytes.
			bin.ReadByte();
			bin.ReadByte();
		}

	}

	[System.Serializable]
	public class TankInfo_accessor : AccessorBase<TANKINFO>
	{

		/// <summary>
		/// Maps each uid to its position in _table. It is built alongside _table in attach and is
		/// not changed by the indexer setter.
		/// </summary>
		private Dictionary<uint,int> _uidtable;

		public TankInfo_accessor()
		{
		}

		public TankInfo_accessor(byte[] tableheader)
		{
			// The return code of attach is not checked. If the header is rejected, the tables stay
			// null.
			attach(tableheader);
		}

		public override int attach(byte[] tableheader)
		{
			// A negative code from _attach_header is returned before _table or _uidtable is
			// touched, so any tables from an earlier attach stay in place.
			int err = _attach_header(tableheader, "TankInfo_accessor", 0);
			if (0 > err)
			{
				return err;
			}

			using (MemoryStream ms = new MemoryStream(tableheader))
			{

				int offset = GetTableDataOffset();
				int tablesize = GetTableSize();

				_table = new List<TANKINFO>();
				_uidtable = new Dictionary<uint, int>();

				for (int i=0;i<GetSize();++i)
				{
					// data is a local value. AttachData fills it, and _table.Add then stores a
					// copy of the filled record.
					TANKINFO data = new TANKINFO();
					ms.Seek(offset, SeekOrigin.Begin);
					data.AttachData(ms, this);

					_table.Add(data);

					// A repeated uid makes Dictionary.Add throw, so attach throws instead of
					// returning a code.
					_uidtable.Add(data.uid, i);

					// Worked example: with a data offset of 64 and a stride of 260, record 0
					// starts at 64, record 1 at 324 and record 2 at 584.
					offset += tablesize;
				}

			}

			return 0;				
		}


		/// <summary>
		/// Yields uids in the dictionary's enumeration order, which is not guaranteed to match
		/// table order. The public GetEnumerator lets foreach run directly over the accessor.
		/// </summary>
		public IEnumerator<uint> GetEnumerator()
		{
			foreach( KeyValuePair<uint,int> pair in _uidtable)
			{
				yield return pair.Key;
			}
		}

		/// <summary>
		/// The getter catches any exception, including KeyNotFoundException for an unknown uid. It
		/// logs the exception to the console and returns a default TANKINFO whose arrays and string
		/// are null, so indexing those arrays throws NullReferenceException.
		/// </summary>
		public TANKINFO this[uint uid]
		{
			get 
			{ 
				try
				{
					return _table[_uidtable[uid]];
				}
				catch (Exception e)
				{
					Console.WriteLine(e);
					return new TANKINFO();
				}
			}
			// The setter has no fallback, so an unknown uid throws KeyNotFoundException. Because
			// TANKINFO is a struct, edits are made on a local copy and written back here. The
			// index stays keyed by the uid passed in, whatever uid the new value carries.
			set
			{ 
				 _table[_uidtable[uid]] = value;
			}
		}

		/// <summary>
		/// This is the only lookup that reports absence instead of throwing or falling back. Call
		/// it before the get_ methods when a uid may be missing.
		/// </summary>
		public bool HasUIDRecord(uint uid)
		{
			return (_uidtable.ContainsKey(uid));
		}


		/// <summary>
		/// Returns the uid passed in when it exists. Otherwise it throws KeyNotFoundException.
		/// </summary>
		public uint get_uid(uint uid)
		{
			return _table[_uidtable[uid]].uid;
		}

		public int get_CardID(uint uid)
		{
			return _table[_uidtable[uid]].CardID;
		}

		public int get_ReleaseDate(uint uid)
		{
			return _table[_uidtable[uid]].ReleaseDate;
		}

		public uint get_TankName(uint uid)
		{
			return _table[_uidtable[uid]].TankName;
		}

		public uint get_TankShortName(uint uid)
		{
			return _table[_uidtable[uid]].TankShortName;
		}

		public uint get_Country(uint uid)
		{
			return _table[_uidtable[uid]].Country;
		}

		public uint get_Weight(uint uid)
		{
			return _table[_uidtable[uid]].Weight;
		}

		public uint get_Armor(uint uid)
		{
			return _table[_uidtable[uid]].Armor;
		}

		public uint get_Weapon(uint uid)
		{
			return _table[_uidtable[uid]].Weapon;
		}

		public uint get_Characteristics(uint uid)
		{
			return _table[_uidtable[uid]].Characteristics;
		}

		public int get_SchoolType(uint uid)
		{
			return _table[_uidtable[uid]].SchoolType;
		}

		public int get_TeamType(uint uid)
		{
			return _table[_uidtable[uid]].TeamType;
		}

		public byte get_Role(uint uid)
		{
			return _table[_uidtable[uid]].Role;
		}

		public uint get_AttributeType(uint uid)
		{
			return _table[_uidtable[uid]].AttributeType;
		}

		public int get_Cost(uint uid)
		{
			return _table[_uidtable[uid]].Cost;
		}

		public int get_HPMin(uint uid)
		{
			return _table[_uidtable[uid]].HPMin;
		}

		public int get_AttackMin(uint uid)
		{
			return _table[_uidtable[uid]].AttackMin;
		}

		public int get_DefenceMin(uint uid)
		{
			return _table[_uidtable[uid]].DefenceMin;
		}

		public int get_ReloadMin(uint uid)
		{
			return _table[_uidtable[uid]].ReloadMin;
		}

		public int get_HPMax(uint uid)
		{
			return _table[_uidtable[uid]].HPMax;
		}

		public int get_AttackMax(uint uid)
		{
			return _table[_uidtable[uid]].AttackMax;
		}

		public int get_DefenceMax(uint uid)
		{
			return _table[_uidtable[uid]].DefenceMax;
		}

		public int get_ReloadMax(uint uid)
		{
			return _table[_uidtable[uid]].ReloadMax;
		}

		/// <summary>
		/// idx must be 0 to 10 (RESISTBADEFFECT_NUMBER). The min and max for the same idx come from
		/// one 8-byte pair.
		/// </summary>
		public int get_ResistBadEffect_min(uint uid, int idx)
		{
			return _table[_uidtable[uid]].ResistBadEffect[idx].min;
		}

		public int get_ResistBadEffect_max(uint uid, int idx)
		{
			return _table[_uidtable[uid]].ResistBadEffect[idx].max;
		}


		public int get_Seat(uint uid)
		{
			return _table[_uidtable[uid]].Seat;
		}

		/// <summary>
		/// Passive is copied out of the stored record before its field is read, so the table is not
		/// affected.
		/// </summary>
		public uint get_Passive_skillSet(uint uid)
		{
			return _table[_uidtable[uid]].Passive.skillSet;
		}

		public uint get_Passive_condition(uint uid)
		{
			return _table[_uidtable[uid]].Passive.condition;
		}

		public int get_SellPrice(uint uid)
		{
			return _table[_uidtable[uid]].SellPrice;
		}

		public uint get_TankGraphicId(uint uid)
		{
			return _table[_uidtable[uid]].TankGraphicId;
		}

		public uint get_modelBody(uint uid)
		{
			return _table[_uidtable[uid]].modelBody;
		}

		public byte get_weightType(uint uid)
		{
			return _table[_uidtable[uid]].weightType;
		}

		public float get_DetailDisplayScale(uint uid)
		{
			return _table[_uidtable[uid]].DetailDisplayScale;
		}

		public float get_ModelDisplayScale(uint uid)
		{
			return _table[_uidtable[uid]].ModelDisplayScale;
		}

		/// <summary>
		/// idx must be 0 to 5. Out-of-range values throw IndexOutOfRangeException from the array.
		/// </summary>
		public float get_receiveDamageScaleByAttribute(uint uid, int idx)
		{
			return _table[_uidtable[uid]].receiveDamageScaleByAttribute[idx];
		}


		public uint get_bodyAnimation_sizeM(uint uid)
		{
			return _table[_uidtable[uid]].bodyAnimation.sizeM;
		}

		public uint get_bodyAnimation_sizeSS(uint uid)
		{
			return _table[_uidtable[uid]].bodyAnimation.sizeSS;
		}

		public uint get_bodyAnimation_forBoco(uint uid)
		{
			return _table[_uidtable[uid]].bodyAnimation.forBoco;
		}

		/// <summary>
		/// Returns the string resolved during attach. No string lookup happens here.
		/// </summary>
		public string get_bocoAttachLocatorName(uint uid)
		{
			return _table[_uidtable[uid]].bocoAttachLocatorName;
		}

		/// <summary>
		/// idx must be 0 or 1 because EFFECTSETTINGS_NUMBER is 2.
		/// </summary>
		public uint get_effectSettings(uint uid, int idx)
		{
			return _table[_uidtable[uid]].effectSettings[idx];
		}


	}

}
