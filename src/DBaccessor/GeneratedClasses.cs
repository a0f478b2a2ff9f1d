/*
 * Loads binary table images into in-memory lookup tables for player experience, present
 * categories, PvP stage lotteries, PvP info, PvP leagues, league result displays and raid bosses.
 * Each accessor's attach first checks the header with _attach_header. It then opens a MemoryStream
 * over the same byte array and, for each of GetSize() records, seeks to that record's start and
 * lets the record struct's AttachData read the fields with a BinaryReader. Keyed accessors also
 * fill _uidtable, which maps each record's uid to its list position, so a lookup goes from uid to
 * index to the _table entry. The indexers catch lookup failures and return a default struct, while
 * the get_ helpers let a missing key throw.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DBaccessor
{
	//================================
	//パーソナルスキル取得経験値テーブル
	//================================

	[Serializable]
	public class PlayerExpTable_accessor:AccessorBase<PLAYEREXPTABLE>
	{

		/// <summary>
		/// Maps each record's uid to its position in _table. It is rebuilt together with _table on
		/// every attach that gets past the header check.
		/// </summary>
		Dictionary<uint, int> _uidtable;
		public PlayerExpTable_accessor() : base() {}
		/// <summary>
		/// The int result of attach is discarded here, so a negative header result goes unnoticed.
		/// To inspect that code, use the parameterless constructor and call attach directly.
		/// </summary>
		public PlayerExpTable_accessor(byte[] tableheader) : base() { attach(tableheader); }

		override public int attach(byte[] tableheader)
		{
			int ret_header=0;

			ret_header = _attach_header(tableheader, "PlayerExpTable_accessor", 0);
			// A negative value from _attach_header is returned unchanged and nothing below runs,
			// so _table and _uidtable keep whatever they held before.
			if (ret_header < 0) { return ret_header; }

			using (MemoryStream ms = new MemoryStream(tableheader))
			{
				// r is the absolute position of the current record and advances by the fixed
				// stride l. For example, a data offset of 64 and a stride of 24 put records 0, 1
				// and 2 at 64, 88 and 112.
				int r = GetTableDataOffset();
				int l = GetTableSize();

				_table = new List<PLAYEREXPTABLE>();
				_uidtable = new Dictionary<uint, int>() ;
				for (int n = 0; n < GetSize(); n++)
				{
					PLAYEREXPTABLE record;
					record = new PLAYEREXPTABLE();
					// Seeking before each record makes every read start on the record boundary,
					// even when the stride is larger than the bytes AttachData consumes.
					ms.Seek(r, SeekOrigin.Begin);
					// record is a struct local, so AttachData fills this copy before it is added,
					// and the list then holds its own copy of the filled value.
					record.AttachData(ms, this);
					_table.Add(record) ;
					// Dictionary.Add throws ArgumentException on a repeated uid. That aborts
					// attach partway through, with only the earlier records loaded.
					_uidtable.Add(record.uid, n);
					r += l;
				}
			}
			return 0;
		}

		/// <summary>
		/// Yields the uids in the dictionary's enumeration order, which is not guaranteed to be the
		/// order in the data. A C# foreach over the accessor can use this method by pattern.
		/// </summary>
		public IEnumerator<uint> GetEnumerator()
		{
			foreach (KeyValuePair<uint, int> uiditem in _uidtable)
			{
				yield return uiditem.Key;
			}
		}

		public PLAYEREXPTABLE this[uint uid]
		{
			get
			{
				// An unknown uid throws KeyNotFoundException inside the try. The exception is
				// written to the console and a default record with every field zero is returned,
				// so a miss looks like a zero record unless HasUIDRecord is checked first.
				try { return _table[_uidtable[uid]];}
				catch (Exception ex) { Console.WriteLine(ex); return new PLAYEREXPTABLE(); }
			}
		}

		public bool HasUIDRecord(uint uid)
		{
			return _uidtable.ContainsKey(uid);
		}


				/// <summary>
				/// The get_ helpers below have no catch, so an unknown uid throws
				/// KeyNotFoundException to the caller, unlike the indexer.
				/// </summary>
				public uint get_uid (uint uid)
				{
					return _table[_uidtable[uid]].uid;
				}

				public int get_NextExp (uint uid)
				{
					return _table[_uidtable[uid]].NextExp;
				}

				public int get_SumExp (uint uid)
				{
					return _table[_uidtable[uid]].SumExp;
				}

				public int get_Stamina (uint uid)
				{
					return _table[_uidtable[uid]].Stamina;
				}

				public int get_FollowLimit (uint uid)
				{
					return _table[_uidtable[uid]].FollowLimit;
				}

				public int get_FollowerLimit (uint uid)
				{
					return _table[_uidtable[uid]].FollowerLimit;
				}	}

	//================================
	//プレゼント種別テーブル
	//================================

	[Serializable]
	public struct PRESENTCATEGORY
	{
		/// <summary>
		/// Only the uid is read from the data. The constants below name particular uid values and
		/// are not stored in the record.
		/// </summary>
		[SerializeField] private uint _uid;
		public const uint Card = 1;
	
		public const uint Clothes = 2;
	
		public const uint Tank = 3;
	
		public const uint Coin = 4;
	
		public const uint Buildup = 5;
	
		public const uint Other = 255;
	
		public uint uid { get { return _uid; } private set { _uid = value; } }
		


		public const int RECORD_SIZE = 0 ;

		public void AttachData(Stream stream, AccessorBase<PRESENTCATEGORY> accessor)
		{
			// Reads a single little-endian UInt32 (4 bytes) as the uid. The BinaryReader is left
			// undisposed because disposing it would close the MemoryStream owned by attach, and
			// the next Seek there would throw.
			BinaryReader bin = new BinaryReader(stream);
			_uid = bin.ReadUInt32();
		}

	}

	[Serializable]
	public class PresentCategory_accessor:AccessorBase<PRESENTCATEGORY>
	{

		Dictionary<uint, int> _uidtable;
		public PresentCategory_accessor() : base() {}
		public PresentCategory_accessor(byte[] tableheader) : base() { attach(tableheader); }

		override public int attach(byte[] tableheader)
		{
			int ret_header=0;

			// Follows the same header check, seek-per-record loop and uid indexing as the
			// experience table above, with present-category records.
			ret_header = _attach_header(tableheader, "PresentCategory_accessor", 0);
			if (ret_header < 0) { return ret_header; }

			using (MemoryStream ms = new MemoryStream(tableheader))
			{
				int r = GetTableDataOffset();
				int l = GetTableSize();

				_table = new List<PRESENTCATEGORY>();
				_uidtable = new Dictionary<uint, int>() ;
				for (int n = 0; n < GetSize(); n++)
				{
					PRESENTCATEGORY record;
					record = new PRESENTCATEGORY();
					ms.Seek(r, SeekOrigin.Begin);
					record.AttachData(ms, this);
					_table.Add(record) ;
					// A repeated uid throws here too and leaves the table partly loaded.
					_uidtable.Add(record.uid, n);
					r += l;
				}
			}
			return 0;
		}

		public IEnumerator<uint> GetEnumerator()
		{
			foreach (KeyValuePair<uint, int> uiditem in _uidtable)
			{
				yield return uiditem.Key;
			}
		}

		public PRESENTCATEGORY this[uint uid]
		{
			get
			{
				try { return _table[_uidtable[uid]];}
				catch (Exception ex) { Console.WriteLine(ex); return new PRESENTCATEGORY(); }
			}
		}

		public bool HasUIDRecord(uint uid)
		{
			return _uidtable.ContainsKey(uid);
		}


				public uint get_uid (uint uid)
				{
					return _table[_uidtable[uid]].uid;
				}	
		/// <summary>
		/// Equals the number of uids, because each record added to the list also received a
		/// dictionary entry.
		/// </summary>
		public int Count { get { return _table.Count; } }

		/// <summary>
		/// Cache for Categories; it is filled on the first read and reused afterwards.
		/// </summary>
		private uint[] _allData;
		public uint[] Categories
		{
			get
			{
				// The array is rebuilt from the dictionary keys whenever the IsNullOrEmpty
				// extension reports true, so an empty table rebuilds it on every read. Its order
				// follows the dictionary's enumeration.
				if (_allData.IsNullOrEmpty())
				{
					_allData = new List<uint>(_uidtable.Keys).ToArray() ;
				}
				return _allData;
			}
		}
			}

	//================================
	//PvPステージ抽選テーブル
	//================================

	[Serializable]
	public struct PVPBATTLESTAGELOTTERY
	{
		[SerializeField][TooltipAttribute("ステージデータ")] private uint _stage;
	
		public uint stage { get { return _stage; } private set { _stage = value; } }
		


		public const int RECORD_SIZE = 0 ;

		public void AttachData(Stream stream, AccessorBase<PVPBATTLESTAGELOTTERY> accessor)
		{
			BinaryReader bin = new BinaryReader(stream);
			// Each lottery record is a single 4-byte UInt32 stage value.
			_stage = bin.ReadUInt32();
		}

	}
	[Serializable]
	public class PvPBattleStageLottery_accessor:AccessorBase<PVPBATTLESTAGELOTTERY>
	{
		public PvPBattleStageLottery_accessor() : base() {}
		public PvPBattleStageLottery_accessor(byte[] tableheader) : base() { attach(tableheader); }

		override public int attach(byte[] tableheader)
		{
			int ret_header=0;

			ret_header = _attach_header(tableheader, "PvPBattleStageLottery_accessor", 0);
			if (ret_header < 0) { return ret_header; }

			using (MemoryStream ms = new MemoryStream(tableheader))
			{
				int r = GetTableDataOffset();
				int l = GetTableSize();

				// No uid index is built here, so records are reached only by their position in
				// _table.
				_table = new List<PVPBATTLESTAGELOTTERY>();
				for (int n = 0; n < GetSize(); n++)
				{
					PVPBATTLESTAGELOTTERY record;
					record = new PVPBATTLESTAGELOTTERY();
					ms.Seek(r, SeekOrigin.Begin);
					record.AttachData(ms, this);
					_table.Add(record) ;
					r += l;
				}
			}
			return 0;
		}
		public PVPBATTLESTAGELOTTERY this[int recordno] {
			get
			{
				// An out-of-range recordno throws ArgumentOutOfRangeException, which is logged,
				// and a default record with stage 0 is returned.
				try { return _table[recordno];}
				catch (Exception ex) { Console.WriteLine(ex); return new PVPBATTLESTAGELOTTERY(); }
			}
		}

		public uint get_stage (int recordno)
		{
			// This helper has no catch, so an out-of-range recordno throws to the caller.
			return _table[recordno].stage;
		}	
/// <summary>
/// Picks one row uniformly and builds a Stage from it. It needs at least one record: with an empty
/// table the index is 0 and _table[0] throws.
/// </summary>
public Tiger.OutGame.Stage GetRandomStage() {
	// The int overload of UnityEngine.Random.Range excludes its maximum, so with 4 records the
	// index is 0, 1, 2 or 3.
	int stage = UnityEngine.Random.Range( 0, _table.Count );
	// The stage value of the chosen row is passed along with the Field member of
	// TouguAcquisitionStageType, converted to int.
	return Tiger.OutGame.Stage.Create(_table[ stage ].stage, (int)Tiger.Definition.TouguAcquisitionStageType.Field );
}
	}

	//================================
	//PvP情報テーブル
	//================================

	[Serializable]
	public struct PVPINFO_LEAGUESETTINGS
	{
					[SerializeField][TooltipAttribute("リーグクラス")] public uint leagueClass;
				[SerializeField][TooltipAttribute("ランキング報酬")] public uint reward;
				[SerializeField][TooltipAttribute("降格圏(％)")] public byte downRate;
				[SerializeField][TooltipAttribute("昇格圏(％)")] public byte upRate;
					/// <summary>
					/// Reads sequentially from the reader passed in by PVPINFO.AttachData, so the
					/// order of these reads must match the byte layout of each setting.
					/// </summary>
					public void AttachData(BinaryReader bin, AccessorBase<PVPINFO> accessor)
		{
								leagueClass = bin.ReadUInt32();
								reward = bin.ReadUInt32();
								downRate = bin.ReadByte();
								upRate = bin.ReadByte();
								// These two reads discard 2 bytes, so each setting spans 12 bytes
								// (4 + 4 + 1 + 1 + 2). Without them, the next setting would be
								// read starting 2 bytes early.
								bin.ReadByte();
				bin.ReadByte();
						}
	}




	[Serializable]
	public struct PVPINFO
	{
		[SerializeField][TooltipAttribute("UID")] private uint _uid;
		[SerializeField][TooltipAttribute("トップ画像")] private uint _topImage;
		[SerializeField][TooltipAttribute("ルールWebViewページURL")] private string _detailUrl;
		[SerializeField][TooltipAttribute("報酬WebViewページURL")] private string _rewardUrl;
			/// <summary>
			/// SizeConst 5 matches LEAGUESETTINGS_NUMBER and the literal 5 used in AttachData and
			/// GetRankingRate's bound, so these must change together.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=5)]
		[SerializeField][TooltipAttribute("リーグ設定")] private PVPINFO_LEAGUESETTINGS[] _leagueSettings;
	
					public const int LEAGUESETTINGS_NUMBER = 5;
		
		public const uint Nil = 0;
	
		public uint uid { get { return _uid; } private set { _uid = value; } }
		public uint topImage { get { return _topImage; } private set { _topImage = value; } }
		public string detailUrl { get { return _detailUrl; } private set { _detailUrl = value; } }
		public string rewardUrl { get { return _rewardUrl; } private set { _rewardUrl = value; } }
			public PVPINFO_LEAGUESETTINGS[] leagueSettings { get { return _leagueSettings; } private set { _leagueSettings = value; } }
		


		public const int RECORD_SIZE = 0 ;

		public void AttachData(Stream stream, AccessorBase<PVPINFO> accessor)
		{
			BinaryReader bin = new BinaryReader(stream);
			_uid = bin.ReadUInt32();
			_topImage = bin.ReadUInt32();
			// Each URL is stored in the record as an Int32, which the accessor's GetStringUTF8
			// turns into a string. The record therefore holds 4 bytes per URL, not the text
			// itself.
			_detailUrl = accessor.GetStringUTF8(bin.ReadInt32());
			_rewardUrl = accessor.GetStringUTF8(bin.ReadInt32());
					// The five settings are read in order right after the two URL fields, so a
					// record consumes 4 + 4 + 4 + 4 + 5 × 12 = 76 bytes from its start.
					_leagueSettings = new PVPINFO_LEAGUESETTINGS[5] ;
			for (int n = 0; n < 5; n++ ) {
				_leagueSettings[n].AttachData(bin, accessor);
			}
			}

	}

	[Serializable]
	public class PvPInfo_accessor:AccessorBase<PVPINFO>
	{

		Dictionary<uint, int> _uidtable;
		public PvPInfo_accessor() : base() {}
		public PvPInfo_accessor(byte[] tableheader) : base() { attach(tableheader); }

		override public int attach(byte[] tableheader)
		{
			int ret_header=0;

			ret_header = _attach_header(tableheader, "PvPInfo_accessor", 0);
			if (ret_header < 0) { return ret_header; }

			using (MemoryStream ms = new MemoryStream(tableheader))
			{
				int r = GetTableDataOffset();
				int l = GetTableSize();

				_table = new List<PVPINFO>();
				_uidtable = new Dictionary<uint, int>() ;
				for (int n = 0; n < GetSize(); n++)
				{
					PVPINFO record;
					record = new PVPINFO();
					ms.Seek(r, SeekOrigin.Begin);
					record.AttachData(ms, this);
					_table.Add(record) ;
					// PvP info uids must be unique, like those of the other keyed tables; a repeat
					// throws from Add.
					_uidtable.Add(record.uid, n);
					r += l;
				}
			}
			return 0;
		}

		public IEnumerator<uint> GetEnumerator()
		{
			foreach (KeyValuePair<uint, int> uiditem in _uidtable)
			{
				yield return uiditem.Key;
			}
		}

		public PVPINFO this[uint uid]
		{
			get
			{
				try { return _table[_uidtable[uid]];}
				catch (Exception ex) { Console.WriteLine(ex); return new PVPINFO(); }
			}
		}

		public bool HasUIDRecord(uint uid)
		{
			return _uidtable.ContainsKey(uid);
		}


				public uint get_uid (uint uid)
				{
					return _table[_uidtable[uid]].uid;
				}

				public uint get_topImage (uint uid)
				{
					return _table[_uidtable[uid]].topImage;
				}

				public string get_detailUrl (uint uid)
				{
					return _table[_uidtable[uid]].detailUrl;
				}

				public string get_rewardUrl (uint uid)
				{
					return _table[_uidtable[uid]].rewardUrl;
				}	
		/// <summary>
		/// idx selects one of the five league settings. Values outside 0–4 throw
		/// IndexOutOfRangeException, and a missing uid throws KeyNotFoundException.
		/// </summary>
		public uint get_leagueSettings_leagueClass (uint uid, int idx)
		{
			return _table[ _uidtable[uid] ].leagueSettings[idx].leagueClass;
		}

		public uint get_leagueSettings_reward (uint uid, int idx)
		{
			return _table[ _uidtable[uid] ].leagueSettings[idx].reward;
		}

		public byte get_leagueSettings_downRate (uint uid, int idx)
		{
			return _table[ _uidtable[uid] ].leagueSettings[idx].downRate;
		}

		public byte get_leagueSettings_upRate (uint uid, int idx)
		{
			return _table[ _uidtable[uid] ].leagueSettings[idx].upRate;
		}			
		// リーグに対するランキング率を取得する
		public void GetRankingRate(uint infoUid, uint leagueUid, out byte downRate, out byte upRate) {
			// Both outputs start at 0, so a leagueUid that matches no setting yields 0 for both
			// rates.
			downRate = 0;
			upRate = 0;
			// The record is fetched through DB.Instance.PvPInfo and its indexer, not through this
			// instance's _table, so the result depends on the table loaded there.
			PVPINFO pvpInfo = DBaccessor.DB.Instance.PvPInfo[infoUid];
			for(int i = 0; i < PVPINFO.LEAGUESETTINGS_NUMBER; ++i) {
				// Only the first setting whose leagueClass equals leagueUid is used; the break
				// stops the search there.
				if(pvpInfo.leagueSettings[i].leagueClass == leagueUid) {
					downRate = pvpInfo.leagueSettings[i].downRate;
					upRate = pvpInfo.leagueSettings[i].upRate;
					break;
				}
			}
		}	}

	//================================
	//PvPリーグテーブル
	//================================

	[Serializable]
	public struct PVPLEAGUE
	{
		[SerializeField][TooltipAttribute("UID")] private uint _uid;
		[SerializeField][TooltipAttribute("リーグ名")] private uint _leagueName;
		[SerializeField][TooltipAttribute("取得経験値")] private int _Exp;
		[SerializeField][TooltipAttribute("取得経験値")] private int _point;
		[SerializeField][TooltipAttribute("降格先リーグ")] private uint _relegationLeague;
		[SerializeField][TooltipAttribute("昇格先リーグ")] private uint _promotionLeague;
		[SerializeField][TooltipAttribute("表示アイコン")] private uint _icon;
		[SerializeField][TooltipAttribute("表示リーグ名画像")] private uint _leagueNameRes;
		[SerializeField][TooltipAttribute("開始曜日")] private byte _StartDay;
		[SerializeField][TooltipAttribute("開始時")] private byte _StartHour;
		[SerializeField][TooltipAttribute("開始分")] private byte _StartMin;
		[SerializeField][TooltipAttribute("終了曜日")] private byte _EndDay;
		[SerializeField][TooltipAttribute("終了時")] private byte _EndHour;
		[SerializeField][TooltipAttribute("終了分")] private byte _EndMin;
		[SerializeField][TooltipAttribute("降格率")] private byte _DownRate;
		[SerializeField][TooltipAttribute("昇格率")] private byte _UpRate;
	
		/// <summary>
		/// Nil, BottomLeague and TopLeague are uid constants and are not read from the data.
		/// </summary>
		public const uint Nil = 0;
	
		public const uint BottomLeague = 1;
	
		public const uint TopLeague = 5;
	
		public uint uid { get { return _uid; } private set { _uid = value; } }
		public uint leagueName { get { return _leagueName; } private set { _leagueName = value; } }
		public int Exp { get { return _Exp; } private set { _Exp = value; } }
		public int point { get { return _point; } private set { _point = value; } }
		public uint relegationLeague { get { return _relegationLeague; } private set { _relegationLeague = value; } }
		public uint promotionLeague { get { return _promotionLeague; } private set { _promotionLeague = value; } }
		public uint icon { get { return _icon; } private set { _icon = value; } }
		public uint leagueNameRes { get { return _leagueNameRes; } private set { _leagueNameRes = value; } }
		public byte StartDay { get { return _StartDay; } private set { _StartDay = value; } }
		public byte StartHour { get { return _StartHour; } private set { _StartHour = value; } }
		public byte StartMin { get { return _StartMin; } private set { _StartMin = value; } }
		public byte EndDay { get { return _EndDay; } private set { _EndDay = value; } }
		public byte EndHour { get { return _EndHour; } private set { _EndHour = value; } }
		public byte EndMin { get { return _EndMin; } private set { _EndMin = value; } }
		public byte DownRate { get { return _DownRate; } private set { _DownRate = value; } }
		public byte UpRate { get { return _UpRate; } private set { _UpRate = value; } }
		


		public const int RECORD_SIZE = 0 ;

		public void AttachData(Stream stream, AccessorBase<PVPLEAGUE> accessor)
		{
			// Reads eight 4-byte fields and then eight single bytes, 40 bytes per record, in
			// declaration order. Exp and point are signed Int32, and the league links and resource
			// fields are UInt32.
			BinaryReader bin = new BinaryReader(stream);
			_uid = bin.ReadUInt32();
			_leagueName = bin.ReadUInt32();
			_Exp = bin.ReadInt32();
			_point = bin.ReadInt32();
			_relegationLeague = bin.ReadUInt32();
			_promotionLeague = bin.ReadUInt32();
			_icon = bin.ReadUInt32();
			_leagueNameRes = bin.ReadUInt32();
			_StartDay = bin.ReadByte();
			_StartHour = bin.ReadByte();
			_StartMin = bin.ReadByte();
			_EndDay = bin.ReadByte();
			_EndHour = bin.ReadByte();
			_EndMin = bin.ReadByte();
			_DownRate = bin.ReadByte();
			_UpRate = bin.ReadByte();
		}

	}
	[Serializable]
	public class PvPLeague_accessor:AccessorBase<PVPLEAGUE>
	{

		Dictionary<uint, int> _uidtable;
		public PvPLeague_accessor() : base() {}
		public PvPLeague_accessor(byte[] tableheader) : base() { attach(tableheader); }

		override public int attach(byte[] tableheader)
		{
			int ret_header=0;

			ret_header = _attach_header(tableheader, "PvPLeague_accessor", 0);
			if (ret_header < 0) { return ret_header; }

			using (MemoryStream ms = new MemoryStream(tableheader))
			{
				int r = GetTableDataOffset();
				int l = GetTableSize();

				_table = new List<PVPLEAGUE>();
				_uidtable = new Dictionary<uint, int>() ;
				for (int n = 0; n < GetSize(); n++)
				{
					PVPLEAGUE record;
					record = new PVPLEAGUE();
					ms.Seek(r, SeekOrigin.Begin);
					record.AttachData(ms, this);
					_table.Add(record) ;
					// relegationLeague and promotionLeague hold uids of other league records. They
					// are only read here and are not checked against this dictionary.
					_uidtable.Add(record.uid, n);
					r += l;
				}
			}
			return 0;
		}

		public IEnumerator<uint> GetEnumerator()
		{
			foreach (KeyValuePair<uint, int> uiditem in _uidtable)
			{
				yield return uiditem.Key;
			}
		}

		public PVPLEAGUE this[uint uid]
		{
			get
			{
				try { return _table[_uidtable[uid]];}
				catch (Exception ex) { Console.WriteLine(ex); return new PVPLEAGUE(); }
			}
		}

		public bool HasUIDRecord(uint uid)
		{
			return _uidtable.ContainsKey(uid);
		}


				public uint get_uid (uint uid)
				{
					return _table[_uidtable[uid]].uid;
				}

				public uint get_leagueName (uint uid)
				{
					return _table[_uidtable[uid]].leagueName;
				}

				public byte get_StartDay (uint uid)
				{
					return _table[_uidtable[uid]].StartDay;
				}

				public byte get_StartHour (uint uid)
				{
					return _table[_uidtable[uid]].StartHour;
				}

				public byte get_StartMin (uint uid)
				{
					return _table[_uidtable[uid]].StartMin;
				}

				public byte get_EndDay (uint uid)
				{
					return _table[_uidtable[uid]].EndDay;
				}

				public byte get_EndHour (uint uid)
				{
					return _table[_uidtable[uid]].EndHour;
				}

				public byte get_EndMin (uint uid)
				{
					return _table[_uidtable[uid]].EndMin;
				}

				public byte get_DownRate (uint uid)
				{
					return _table[_uidtable[uid]].DownRate;
				}

				public byte get_UpRate (uint uid)
				{
					return _table[_uidtable[uid]].UpRate;
				}

				public int get_Exp (uint uid)
				{
					return _table[_uidtable[uid]].Exp;
				}

				public int get_point (uint uid)
				{
					return _table[_uidtable[uid]].point;
				}

				public uint get_relegationLeague (uint uid)
				{
					return _table[_uidtable[uid]].relegationLeague;
				}

				public uint get_promotionLeague (uint uid)
				{
					return _table[_uidtable[uid]].promotionLeague;
				}

				public uint get_icon (uint uid)
				{
					return _table[_uidtable[uid]].icon;
				}

				public uint get_leagueNameRes (uint uid)
				{
					return _table[_uidtable[uid]].leagueNameRes;
				}	}

	//================================
	//PvPリーグ昇格結果演出テーブル
	//================================

	[Serializable]
	public struct PVPLEAGUERESULTTYPE
	{
		[SerializeField][TooltipAttribute("ユニークID")] private uint _uid;
		[SerializeField][TooltipAttribute("演出イメージ")] private uint _image;
		[SerializeField][TooltipAttribute("ダイアログ文章")] private uint _dialogText;
	
		/// <summary>
		/// NONE through RELEGATION are constant uid values, not fields read from the record.
		/// </summary>
		public const uint NONE = 0;
	
		public const uint PROMOTION = 1;
	
		public const uint RESIDUAL = 2;
	
		public const uint RELEGATION = 3;
	
		public uint uid { get { return _uid; } private set { _uid = value; } }
		public uint image { get { return _image; } private set { _image = value; } }
		public uint dialogText { get { return _dialogText; } private set { _dialogText = value; } }
		


		public const int RECORD_SIZE = 0 ;

		public void AttachData(Stream stream, AccessorBase<PVPLEAGUERESULTTYPE> accessor)
		{
			// Reads three UInt32 values (uid, image, dialogText), 12 bytes per record.
			BinaryReader bin = new BinaryReader(stream);
			_uid = bin.ReadUInt32();
			_image = bin.ReadUInt32();
			_dialogText = bin.ReadUInt32();
		}

	}

	[Serializable]
	public class PvPLeagueResultType_accessor:AccessorBase<PVPLEAGUERESULTTYPE>
	{

		Dictionary<uint, int> _uidtable;
		public PvPLeagueResultType_accessor() : base() {}
		public PvPLeagueResultType_accessor(byte[] tableheader) : base() { attach(tableheader); }

		override public int attach(byte[] tableheader)
		{
			int ret_header=0;

			ret_header = _attach_header(tableheader, "PvPLeagueResultType_accessor", 0);
			if (ret_header < 0) { return ret_header; }

			using (MemoryStream ms = new MemoryStream(tableheader))
			{
				int r = GetTableDataOffset();
				int l = GetTableSize();

				_table = new List<PVPLEAGUERESULTTYPE>();
				_uidtable = new Dictionary<uint, int>() ;
				for (int n = 0; n < GetSize(); n++)
				{
					PVPLEAGUERESULTTYPE record;
					record = new PVPLEAGUERESULTTYPE();
					ms.Seek(r, SeekOrigin.Begin);
					record.AttachData(ms, this);
					_table.Add(record) ;
					// Indexes result types by uid so the constants above can be used as keys. A
					// uid missing from the data is handled only by the indexer's default fallback.
					_uidtable.Add(record.uid, n);
					r += l;
				}
			}
			return 0;
		}

		public IEnumerator<uint> GetEnumerator()
		{
			foreach (KeyValuePair<uint, int> uiditem in _uidtable)
			{
				yield return uiditem.Key;
			}
		}

		public PVPLEAGUERESULTTYPE this[uint uid]
		{
			get
			{
				try { return _table[_uidtable[uid]];}
				catch (Exception ex) { Console.WriteLine(ex); return new PVPLEAGUERESULTTYPE(); }
			}
		}

		public bool HasUIDRecord(uint uid)
		{
			return _uidtable.ContainsKey(uid);
		}


				public uint get_uid (uint uid)
				{
					return _table[_uidtable[uid]].uid;
				}

				public uint get_image (uint uid)
				{
					return _table[_uidtable[uid]].image;
				}

				public uint get_dialogText (uint uid)
				{
					return _table[_uidtable[uid]].dialogText;
				}	}

	//================================
	//レイドボスベーステーブル
	//================================

	[Serializable]
	public struct RAIDBOSSBASE
	{
		[SerializeField][TooltipAttribute("ユニークID")] private uint _uid;
		[SerializeField][TooltipAttribute("ステージID")] private uint _stageInfo;
		[SerializeField][TooltipAttribute("バナー用戦車画像")] private uint _bannerImage;
		[SerializeField][TooltipAttribute("詳細用戦車画像")] private uint _detailImage;
		[SerializeField][TooltipAttribute("お出かけ画面発見時戦車画像")] private uint _discoveryImage;
		[SerializeField][TooltipAttribute("名前")] private uint _name;
	
		/// <summary>
		/// Nil is a uid constant and is not read from the data.
		/// </summary>
		public const uint Nil = 0;
	
		public uint uid { get { return _uid; } private set { _uid = value; } }
		public uint stageInfo { get { return _stageInfo; } private set { _stageInfo = value; } }
		public uint bannerImage { get { return _bannerImage; } private set { _bannerImage = value; } }
		public uint detailImage { get { return _detailImage; } private set { _detailImage = value; } }
		public uint discoveryImage { get { return _discoveryImage; } private set { _discoveryImage = value; } }
		public uint name { get { return _name; } private set { _name = value; } }
		


		public const int RECORD_SIZE = 0 ;

		public void AttachData(Stream stream, AccessorBase<RAIDBOSSBASE> accessor)
		{
			// Reads six UInt32 fields, 24 bytes per record, in declaration order. stageInfo, the
			// three images and name are kept as numbers, not resolved values.
			BinaryReader bin = new BinaryReader(stream);
			_uid = bin.ReadUInt32();
			_stageInfo = bin.ReadUInt32();
			_bannerImage = bin.ReadUInt32();
			_detailImage = bin.ReadUInt32();
			_discoveryImage = bin.ReadUInt32();
			_name = bin.ReadUInt32();
		}

	}

	[Serializable]
	public class RaidBossBase_accessor:AccessorBase<RAIDBOSSBASE>
	{

		Dictionary<uint, int> _uidtable;
		public RaidBossBase_accessor() : base() {}
		public RaidBossBase_accessor(byte[] tableheader) : base() { attach(tableheader); }

		override public int attach(byte[] tableheader)
		{
			int ret_header=0;

			ret_header = _attach_header(tableheader, "RaidBossBase_accessor", 0);
			if (ret_header < 0) { return ret_header; }

			using (MemoryStream ms = new MemoryStream(tableheader))
			{
				int r = GetTableDataOffset();
				int l = GetTableSize();

				_table = new List<RAIDBOSSBASE>();
				_uidtable = new Dictionary<uint, int>() ;
				for (int n = 0; n < GetSize(); n++)
				{
					RAIDBOSSBASE record;
					record = new RAIDBOSSBASE();
					ms.Seek(r, SeekOrigin.Begin);
					record.AttachData(ms, this);
					_table.Add(record) ;
					// A repeated raid boss uid throws ArgumentException here and stops loading at
					// that record.
					_uidtable.Add(record.uid, n);
					r += l;
				}
			}
			return 0;
		}

		public IEnumerator<uint> GetEnumerator()
		{
			foreach (KeyValuePair<uint, int> uiditem in _uidtable)
			{
				yield return uiditem.Key;
			}
		}

		public RAIDBOSSBASE this[uint uid]
		{
			get
			{
				// An unknown raid boss uid is logged and yields a default record whose stageInfo
				// and images are all 0.
				try { return _table[_uidtable[uid]];}
				catch (Exception ex) { Console.WriteLine(ex); return new RAIDBOSSBASE(); }
			}
		}

		public bool HasUIDRecord(uint uid)
		{
			return _uidtable.ContainsKey(uid);
		}


				public uint get_uid (uint uid)
				{
					return _table[_uidtable[uid]].uid;
				}

				public uint get_stageInfo (uint uid)
				{
					return _table[_uidtable[uid]].stageInfo;
				}

				public uint get_bannerImage (uint uid)
				{
					return _table[_uidtable[uid]].bannerImage;
				}

				public uint get_detailImage (uint uid)
				{
					return _table[_uidtable[uid]].detailImage;
				}

				public uint get_discoveryImage (uint uid)
				{
					return _table[_uidtable[uid]].discoveryImage;
				}

				public uint get_name (uint uid)
				{
					return _table[_uidtable[uid]].name;
				}	}

	//================================
	//レイドボスランキング報酬テーブル
	//================================

	[Serializable]
	public struct RAIDBOSSRANKINGREWARD_REWARDS
	{
					[SerializeField][TooltipAttribute("グループ")] public int group;
				[SerializeField][TooltipAttribute("ID")] public uint value;
				[SerializeField][TooltipAttribute("個数")] public int num;
					/// <summary>
					/// Reads from a BinaryReader that the caller has already positioned and
					/// consumes 12 bytes: group and num as signed Int32, and value as UInt32.
					/// Unlike the league settings, it skips no padding bytes.
					/// </summary>
					public void AttachData(BinaryReader bin, AccessorBase<RAIDBOSSRANKINGREWARD> accessor)
		{
								group = bin.ReadInt32();
								value = bin.ReadUInt32();
								num = bin.ReadInt32();
						}
	}
}
