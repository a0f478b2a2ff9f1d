/*
 * Loads battle tables from a byte array into in-memory lists of fixed-layout records, each keyed
 * by a 32-bit uid. Each accessor's attach first checks the header through the base class's
 * _attach_header. It then walks GetSize() records, seeking to each record's start and letting the
 * record struct read its own fields through a BinaryReader, and maps each uid to its list index.
 * Lookups go from uid to index through _uidtable, then to the record in _table. The get_ methods
 * throw on an unknown uid, while the indexer prints the exception and returns a default record.
 * attach has to run, either directly or through the byte[] constructor, before any lookup, because
 * the parameterless constructor leaves _uidtable null.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace DBaccessor
{
  /// <summary>
  /// Accessor for BATTLEACTIONPARAM records, whose struct and field layout are defined outside this
  /// class; its getters read scalar fields, the nested main block, and entries of the indexed
  /// effects array.
  /// </summary>
  [Serializable]
 public class BattleActionParam_accessor : AccessorBase<BATTLEACTIONPARAM>
  {
    /// <summary>
    /// Maps each record's uid to its position in _table; it is built only by attach and stays null
    /// until attach succeeds.
    /// </summary>
    private Dictionary<uint, int> _uidtable;

    /// <summary>
    /// Builds an empty accessor; attach must be called before HasUIDRecord, the indexer,
    /// enumeration or any getter, because all of them dereference _uidtable.
    /// </summary>
    public BattleActionParam_accessor()
    {
    }

    public BattleActionParam_accessor(byte[] tableheader)
    {
      // A constructor cannot return attach's result code, so callers that need to see a negative
      // code should use the parameterless constructor and call attach themselves.
      attach(tableheader);
    }

    /// <summary>
    /// Returns the negative code from _attach_header on failure and 0 after loading; a second call
    /// builds fresh lists and replaces both tables.
    /// </summary>
    public override int attach(byte[] tableheader)
    {
      // Any negative result from the base-class header check stops loading before either table is
      // created, so earlier contents, if any, are kept.
      int result = _attach_header(tableheader, "BattleActionParam_accessor", 0);
      if (result < 0)
      {
        return result;
      }
      // The stream wraps the whole header array, so recordOffset and every later offset are
      // absolute positions inside tableheader.
      using (MemoryStream memoryStream = new MemoryStream(tableheader))
      {
        // The starting position comes from the parsed header, and each iteration advances it by
        // one stride.
        int recordOffset = GetTableDataOffset();
        // tableSize is the distance between the starts of consecutive records, not the number of
        // records.
        int tableSize = GetTableSize();
        _table = new List<BATTLEACTIONPARAM>();
        _uidtable = new Dictionary<uint, int>();
        // The int index and the unsigned record count are both widened to long for the compare,
        // so there is no sign trouble; a count of zero leaves both lookup tables empty.
        for (int idx = 0; idx < GetSize(); idx++)
        {
          BATTLEACTIONPARAM record = new BATTLEACTIONPARAM();
          // Because of this Seek, each record's start comes from the header stride rather than
          // from how many bytes the previous AttachData consumed; with offset 64 and stride 32,
          // records are read from 64, 96 and 128.
          memoryStream.Seek(recordOffset, SeekOrigin.Begin);
          // record is a local value that AttachData fills in place; the list then receives the
          // filled value.
          record.AttachData(memoryStream, this);
          _table.Add(record);
          // idx is the position just added to _table, which keeps the two tables in step; a
          // repeated uid makes Dictionary.Add throw ArgumentException, and that exception leaves
          // attach instead of a return code.
          _uidtable.Add(record.uid, idx);
          recordOffset += tableSize;
        }
      }
      return 0;
    }

    /// <summary>
    /// Yields each loaded uid once, in the dictionary's own enumeration order, which this code does
    /// not sort; this lets a foreach over the accessor visit every key.
    /// </summary>
    public IEnumerator<uint> GetEnumerator()
    {
      foreach (var v in _uidtable)
      {
        yield return v.Key;
      }
    }

    /// <summary>
    /// Unlike the get_ methods, this indexer does not throw: an unknown uid, or a lookup before
    /// attach, is caught, written to the console, and answered with a default-constructed record.
    /// </summary>
    public BATTLEACTIONPARAM this[uint uid]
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
          return new BATTLEACTIONPARAM();
        }
      }
    }

    /// <summary>
    /// Checking this first avoids the KeyNotFoundException that every get_ method throws for an
    /// unknown uid.
    /// </summary>
    public bool HasUIDRecord(uint uid)
    {
      return _uidtable.ContainsKey(uid);
    }

    /// <summary>
    /// Each getter goes from uid to index to record with no checks, so an unknown uid throws
    /// KeyNotFoundException and a call before attach throws NullReferenceException.
    /// </summary>
    public uint get_uid(uint uid)
    {
      return _table[_uidtable[uid]].uid;
    }

    public int get_activeCoolTime(uint uid)
    {
      return _table[_uidtable[uid]].activeCoolTime;
    }

    public byte get_category(uint uid)
    {
      return _table[_uidtable[uid]].category;
    }

    public uint get_level(uint uid)
    {
      return _table[_uidtable[uid]].level;
    }

    public uint get_main_to(uint uid)
    {
      return _table[_uidtable[uid]].main.to;
    }

    public uint get_main_action(uint uid)
    {
      return _table[_uidtable[uid]].main.action;
    }

    public long get_main_baseScale(uint uid)
    {
      return _table[_uidtable[uid]].main.baseScale;
    }

    public int get_main_baseAddFixed(uint uid)
    {
      return _table[_uidtable[uid]].main.baseAddFixed;
    }

    public int get_main_attribute(uint uid)
    {
      return _table[_uidtable[uid]].main.attribute;
    }

    public int get_main_killer(uint uid)
    {
      return _table[_uidtable[uid]].main.killer;
    }

    public int get_main_killability(uint uid)
    {
      return _table[_uidtable[uid]].main.killability;
    }

    public int get_main_addAccuracy(uint uid)
    {
      return _table[_uidtable[uid]].main.addAccuracy;
    }

    public int get_main_subTargetEvasion(uint uid)
    {
      return _table[_uidtable[uid]].main.subTargetEvasion;
    }

    public int get_main_addCritical(uint uid)
    {
      return _table[_uidtable[uid]].main.addCritical;
    }

    public int get_main_subTargetBlock(uint uid)
    {
      return _table[_uidtable[uid]].main.subTargetBlock;
    }

    public long get_main_subTargetDefenseScale(uint uid)
    {
      return _table[_uidtable[uid]].main.subTargetDefenseScale;
    }

    public long get_main_addRandomWidth(uint uid)
    {
      return _table[_uidtable[uid]].main.addRandomWidth;
    }

    public long get_main_correctionByRemainingMember1(uint uid)
    {
      return _table[_uidtable[uid]].main.correctionByRemainingMember1;
    }

    public long get_main_correctionByRemainingMember2(uint uid)
    {
      return _table[_uidtable[uid]].main.correctionByRemainingMember2;
    }

    public long get_main_correctionByRemainingMember3(uint uid)
    {
      return _table[_uidtable[uid]].main.correctionByRemainingMember3;
    }

    public long get_main_correctionByRemainingMember4(uint uid)
    {
      return _table[_uidtable[uid]].main.correctionByRemainingMember4;
    }

    public long get_main_correctionByRemainingMember5(uint uid)
    {
      return _table[_uidtable[uid]].main.correctionByRemainingMember5;
    }

    public int get_main_addHateByHit(uint uid)
    {
      return _table[_uidtable[uid]].main.addHateByHit;
    }

    /// <summary>
    /// The effects getters also index the record's array, so an idx outside that array throws; its
    /// length is set by the struct defined outside this class.
    /// </summary>
    public uint get_effects_to(uint uid, int idx)
    {
      return _table[_uidtable[uid]].effects[idx].to;
    }

    public uint get_effects_action(uint uid, int idx)
    {
      return _table[_uidtable[uid]].effects[idx].action;
    }

    public uint get_effects_successRate(uint uid, int idx)
    {
      return _table[_uidtable[uid]].effects[idx].successRate;
    }

    public int get_effects_effectiveTurn(uint uid, int idx)
    {
      return _table[_uidtable[uid]].effects[idx].effectiveTurn;
    }

    public int get_effects_arg0(uint uid, int idx)
    {
      return _table[_uidtable[uid]].effects[idx].arg0;
    }

    public int get_effects_arg1(uint uid, int idx)
    {
      return _table[_uidtable[uid]].effects[idx].arg1;
    }

    public int get_effects_arg2(uint uid, int idx)
    {
      return _table[_uidtable[uid]].effects[idx].arg2;
    }

    public int get_effects_arg3(uint uid, int idx)
    {
      return _table[_uidtable[uid]].effects[idx].arg3;
    }

    public int get_effects_arg4(uint uid, int idx)
    {
      return _table[_uidtable[uid]].effects[idx].arg4;
    }

    public uint get_skill_name(uint uid)
    {
      return _table[_uidtable[uid]].skill_name;
    }

    public uint get_skill_flavor(uint uid)
    {
      return _table[_uidtable[uid]].skill_flavor;
    }

    public uint get_skill_icon(uint uid)
    {
      return _table[_uidtable[uid]].skill_icon;
    }

    public uint get_battle_skill_def(uint uid)
    {
      return _table[_uidtable[uid]].battle_skill_def;
    }

    public byte get_action_level(uint uid)
    {
      return _table[_uidtable[uid]].action_level;
    }
  }

  /// <summary>
  /// Same load-and-lookup scheme, applied to BATTLEAI records.
  /// </summary>
  [Serializable]
 public class BattleAI_accessor : AccessorBase<BATTLEAI>
  {
    private Dictionary<uint, int> _uidtable;

    public BattleAI_accessor()
    {
    }

    public BattleAI_accessor(byte[] tableheader)
    {
      attach(tableheader);
    }

    public override int attach(byte[] tableheader)
    {
      int result = _attach_header(tableheader, "BattleAI_accessor", BATTLEAI.RECORD_SIZE);
      if (result < 0)
      {
        return result;
      }
      using (MemoryStream memoryStream = new MemoryStream(tableheader))
      {
        int recordOffset = GetTableDataOffset();
        int tableSize = GetTableSize();
        _table = new List<BATTLEAI>();
        _uidtable = new Dictionary<uint, int>();
        // Each BATTLEAI record consumes 68 bytes from its start: 4 for uid, 24 for condition and 5
        // × 8 for actions; the header stride decides where the next record begins.
        for (int idx = 0; idx < GetSize(); idx++)
        {
          BATTLEAI record = new BATTLEAI();
          memoryStream.Seek(recordOffset, SeekOrigin.Begin);
          record.AttachData(memoryStream, this);
          _table.Add(record);
          _uidtable.Add(record.uid, idx);
          recordOffset += tableSize;
        }
      }
      return 0;
    }

    public IEnumerator<uint> GetEnumerator()
    {
      foreach (var v in _uidtable)
      {
        yield return v.Key;
      }
    }

    public BATTLEAI this[uint uid]
    {
      get
      {
        try
        {
          // BATTLEAI is a struct, so the caller receives a copy, but that copy's actions field
          // refers to the same array as the stored record, so writing its elements changes the
          // loaded table; on failure the returned record has uid 0, a zeroed condition and null
          // actions.
          return _table[_uidtable[uid]];
        }
        catch (Exception e)
        {
          Console.WriteLine(e);
          return new BATTLEAI();
        }
      }
    }

    /// <summary>
    /// Only reports whether the uid is a key; it does not check the record's contents.
    /// </summary>
    public bool HasUIDRecord(uint uid)
    {
      return _uidtable.ContainsKey(uid);
    }

    public uint get_uid(uint uid)
    {
      return _table[_uidtable[uid]].uid;
    }

    public uint get_condition_type(uint uid)
    {
      return _table[_uidtable[uid]].condition.type;
    }

    public uint get_condition_needsCharge(uint uid)
    {
      return _table[_uidtable[uid]].condition.needsCharge;
    }

    public uint get_condition_arg0(uint uid)
    {
      return _table[_uidtable[uid]].condition.arg0;
    }

    public uint get_condition_arg1(uint uid)
    {
      return _table[_uidtable[uid]].condition.arg1;
    }

    public int get_condition_rate(uint uid)
    {
      return _table[_uidtable[uid]].condition.rate;
    }

    public int get_condition_executeLimit(uint uid)
    {
      return _table[_uidtable[uid]].condition.executeLimit;
    }

    /// <summary>
    /// idx must be 0 to 4, because AttachData always allocates five entries; any other value throws
    /// IndexOutOfRangeException.
    /// </summary>
    public uint get_actions_actionUid(uint uid, int idx)
    {
      return _table[_uidtable[uid]].actions[idx].actionUid;
    }

    /// <summary>
    /// The weight is a signed byte, so it ranges from -128 to 127.
    /// </summary>
    public sbyte get_actions_rate(uint uid, int idx)
    {
      return _table[_uidtable[uid]].actions[idx].rate;
    }
  }

  /// <summary>
  /// One AI entry made of a uid, one condition block and five weighted action choices, read from
  /// the stream in that order.
  /// </summary>
  [Serializable]
  public struct BATTLEAI
  {
    /// <summary>
    /// Five matches both SizeConst on _actions and the literal 5 that AttachData uses to size and
    /// fill the array.
    /// </summary>
    public const int ACTIONS_NUMBER = 5;
    [SerializeField]
    [Tooltip("ユニークID")]
    private uint _uid;
    [SerializeField]
    private BATTLEAI_CONDITION _condition;
    /// <summary>
    /// SizeConst only affects interop marshaling; the array itself is created in AttachData, so a
    /// record not loaded through it has a null actions array.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    [SerializeField]
    private BATTLEAI_ACTIONS[] _actions;
    public const uint Nil = 0;
    public const uint ChainEnd = 210000000;
    public const uint ChainReset = 210000001;
    public const int RECORD_SIZE = 0;

    public uint uid
    {
      get
      {
        return _uid;
      }
      private set
      {
        _uid = value;
      }
    }

    public BATTLEAI_CONDITION condition
    {
      get
      {
        return _condition;
      }
      private set
      {
        _condition = value;
      }
    }

    public BATTLEAI_ACTIONS[] actions
    {
      get
      {
        return _actions;
      }
      private set
      {
        _actions = value;
      }
    }

    /// <summary>
    /// Reads little-endian values starting at the stream position that attach has just set with
    /// Seek; the same BinaryReader is handed to the nested structs, so each continues exactly where
    /// the previous read stopped.
    /// </summary>
    public void AttachData(Stream stream, AccessorBase<BATTLEAI> accessor)
    {
      BinaryReader binaryReader = new BinaryReader(stream);
      _uid = binaryReader.ReadUInt32();
      _condition.AttachData(binaryReader, accessor);
      // A new array is allocated for each record, so no two loaded records share an actions array.
      _actions = new BATTLEAI_ACTIONS[5];
      for (int i = 0; i < 5; i++)
      {
        // _actions[i] names the array element itself, so AttachData fills the stored struct in
        // place rather than a temporary copy.
        _actions[i].AttachData(binaryReader, accessor);
      }
    }
  }

  /// <summary>
  /// A condition block of six four-byte fields, 24 bytes in total, read in declaration order.
  /// </summary>
  [Serializable]
  public struct BATTLEAI_CONDITION
  {
    [SerializeField]
    [Tooltip("条件")]
    public uint type;
    [SerializeField]
    [Tooltip("[ためる]が必要か")]
    public uint needsCharge;
    [Tooltip("引数")]
    [SerializeField]
    public uint arg0;
    [SerializeField]
    [Tooltip("引数")]
    public uint arg1;
    [SerializeField]
    [Tooltip("選択確率")]
    public int rate;
    [SerializeField]
    [Tooltip("実行可能回数")]
    public int executeLimit;

    /// <summary>
    /// The read order must match the byte layout, since swapping two reads shifts every later
    /// value; rate and executeLimit are read as signed, so the bytes that would read as 4294967295
    /// unsigned give -1 here.
    /// </summary>
    public void AttachData(BinaryReader bin, AccessorBase<BATTLEAI> accessor)
    {
      type = bin.ReadUInt32();
      needsCharge = bin.ReadUInt32();
      arg0 = bin.ReadUInt32();
      arg1 = bin.ReadUInt32();
      rate = bin.ReadInt32();
      executeLimit = bin.ReadInt32();
    }
  }

  /// <summary>
  /// One action choice: an action uid and a signed weight, which together take eight bytes in the
  /// stream.
  /// </summary>
  [Serializable]
  public struct BATTLEAI_ACTIONS
  {
    [SerializeField]
    [Tooltip("アクションUID")]
    public uint actionUid;
    [SerializeField]
    [Tooltip("確率(重み)")]
    public sbyte rate;

    public void AttachData(BinaryReader bin, AccessorBase<BATTLEAI> accessor)
    {
      actionUid = bin.ReadUInt32();
      rate = bin.ReadSByte();
      // The three discarded bytes complete the eight-byte entry, so the next entry's actionUid
      // starts at the right offset; without them every later action would be misread.
      bin.ReadByte();
      bin.ReadByte();
      bin.ReadByte();
    }
  }

  /// <summary>
  /// Same load-and-lookup scheme for routine records, each holding a uid and a fixed list of 29
  /// uint values.
  /// </summary>
  [Serializable]
 public class BattleAIRoutine_accessor : AccessorBase<DBaccessor.BATTLEAIROUTINE>
  {
    private Dictionary<uint, int> _uidtable;

    public BattleAIRoutine_accessor()
    {
    }

    public BattleAIRoutine_accessor(byte[] tableheader)
    {
      attach(tableheader);
    }

    public override int attach(byte[] tableheader)
    {
      int result = _attach_header(tableheader, "BattleAIRoutine_accessor", DBaccessor.BATTLEAIROUTINE.RECORD_SIZE);
      if (result < 0)
      {
        return result;
      }
      using (MemoryStream memoryStream = new MemoryStream(tableheader))
      {
        int recordOffset = GetTableDataOffset();
        int tableSize = GetTableSize();
        _table = new List<DBaccessor.BATTLEAIROUTINE>();
        _uidtable = new Dictionary<uint, int>();
        // Each record consumes 120 bytes from its start: 4 for uid and 29 × 4 for the routine
        // entries.
        for (int idx = 0; idx < GetSize(); idx++)
        {
          DBaccessor.BATTLEAIROUTINE record = new DBaccessor.BATTLEAIROUTINE();
          memoryStream.Seek(recordOffset, SeekOrigin.Begin);
          record.AttachData(memoryStream, this);
          _table.Add(record);
          _uidtable.Add(record.uid, idx);
          recordOffset += tableSize;
        }
      }
      return 0;
    }

    public IEnumerator<uint> GetEnumerator()
    {
      foreach (var v in _uidtable)
      {
        yield return v.Key;
      }
    }

    public DBaccessor.BATTLEAIROUTINE this[uint uid]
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
          // On failure the returned default record has uid 0 and a null routine array.
          return new DBaccessor.BATTLEAIROUTINE();
        }
      }
    }

    public bool HasUIDRecord(uint uid)
    {
      return _uidtable.ContainsKey(uid);
    }

    public uint get_uid(uint uid)
    {
      return _table[_uidtable[uid]].uid;
    }

    /// <summary>
    /// idx must be 0 to 28; any other value throws IndexOutOfRangeException, and the returned entry
    /// is read straight from the stored array.
    /// </summary>
    public uint get_routine(uint uid, int idx)
    {
      return _table[_uidtable[uid]].routine[idx];
    }
  }

  /// <summary>
  /// A uid followed by 29 unsigned routine entries.
  /// </summary>
  [Serializable]
  public struct BATTLEAIROUTINE
  {
    public const int ROUTINE_NUMBER = 29;
    [SerializeField]
    [Tooltip("ユニークID")]
    private uint _uid;
    /// <summary>
    /// SizeConst matches ROUTINE_NUMBER; the array that is actually used is allocated by
    /// AttachData.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 29)]
    [SerializeField]
    private uint[] _routine;
    public const uint Nil = 0;
    public const int RECORD_SIZE = 0;

    public uint uid
    {
      get
      {
        return _uid;
      }
      private set
      {
        _uid = value;
      }
    }

    public uint[] routine
    {
      get
      {
        return _routine;
      }
      private set
      {
        _routine = value;
      }
    }

    public void AttachData(Stream stream, AccessorBase<DBaccessor.BATTLEAIROUTINE> accessor)
    {
      BinaryReader binaryReader = new BinaryReader(stream);
      _uid = binaryReader.ReadUInt32();
      // A fresh array is allocated for each record, so records do not share routine storage.
      _routine = new uint[ROUTINE_NUMBER];
      for (int i = 0; i < ROUTINE_NUMBER; i++)
      {
        _routine[i] = binaryReader.ReadUInt32();
      }
    }
  }

  /// <summary>
  /// Same load-and-lookup scheme for background records, each holding two resource blocks.
  /// </summary>
  [Serializable]
 public class BattleBackGroundCommon_accessor : AccessorBase<DBaccessor.BATTLEBACKGROUNDCOMMON>
  {
    private Dictionary<uint, int> _uidtable;

    public BattleBackGroundCommon_accessor()
    {
    }

    public BattleBackGroundCommon_accessor(byte[] tableheader)
    {
      attach(tableheader);
    }

    public override int attach(byte[] tableheader)
    {
      int result = _attach_header(tableheader, "BattleBackGroundCommon_accessor", DBaccessor.BATTLEBACKGROUNDCOMMON.RECORD_SIZE);
      if (result < 0)
      {
        return result;
      }
      using (MemoryStream memoryStream = new MemoryStream(tableheader))
      {
        int recordOffset = GetTableDataOffset();
        int tableSize = GetTableSize();
        _table = new List<DBaccessor.BATTLEBACKGROUNDCOMMON>();
        _uidtable = new Dictionary<uint, int>();
        for (int idx = 0; idx < GetSize(); idx++)
        {
          DBaccessor.BATTLEBACKGROUNDCOMMON record = new DBaccessor.BATTLEBACKGROUNDCOMMON();
          memoryStream.Seek(recordOffset, SeekOrigin.Begin);
          record.AttachData(memoryStream, this);
          _table.Add(record);
          _uidtable.Add(record.uid, idx);
          recordOffset += tableSize;
        }
      }
      return 0;
    }

    public IEnumerator<uint> GetEnumerator()
    {
      foreach (var v in _uidtable)
      {
        yield return v.Key;
      }
    }

    public DBaccessor.BATTLEBACKGROUNDCOMMON this[uint uid]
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
          return new DBaccessor.BATTLEBACKGROUNDCOMMON();
        }
      }
    }

    public bool HasUIDRecord(uint uid)
    {
      return _uidtable.ContainsKey(uid);
    }

    public uint get_uid(uint uid)
    {
      return _table[_uidtable[uid]].uid;
    }

    /// <summary>
    /// idx must be 0 or 1, because AttachData allocates exactly RESOURCES_NUMBER blocks.
    /// </summary>
    public uint get_resources_tankLocator(uint uid, int idx)
    {
      return _table[_uidtable[uid]].resources[idx].tankLocator;
    }

    public uint get_resources_cameraLocator(uint uid, int idx)
    {
      return _table[_uidtable[uid]].resources[idx].cameraLocator;
    }

    public uint get_resources_cameraAnimator(uint uid, int idx)
    {
      return _table[_uidtable[uid]].resources[idx].cameraAnimator;
    }

    public uint get_resources_skyDomeLocator(uint uid, int idx)
    {
      return _table[_uidtable[uid]].resources[idx].skyDomeLocator;
    }
  }

  /// <summary>
  /// A uid followed by two four-field resource blocks, 36 bytes in all.
  /// </summary>
  [Serializable]
  public struct BATTLEBACKGROUNDCOMMON
  {
    public const int RESOURCES_NUMBER = 2;
    [SerializeField]
    [Tooltip("ユニークID")]
    private uint _uid;
    /// <summary>
    /// SizeConst 2 matches RESOURCES_NUMBER, which sizes the array in AttachData.
    /// </summary>
    [SerializeField]
    [Tooltip("リソース")]
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    private BATTLEBACKGROUNDCOMMON_RESOURCES[] _resources;
    public const uint Default = 0;
    public const uint Raid = 1;
    public const int RECORD_SIZE = 0;

    public uint uid
    {
      get
      {
        return _uid;
      }
      private set
      {
        _uid = value;
      }
    }

    public BATTLEBACKGROUNDCOMMON_RESOURCES[] resources
    {
      get
      {
        return _resources;
      }
      private set
      {
        _resources = value;
      }
    }

    public void AttachData(Stream stream, AccessorBase<BATTLEBACKGROUNDCOMMON> accessor)
    {
      BinaryReader binaryReader = new BinaryReader(stream);
      _uid = binaryReader.ReadUInt32();
      _resources = new BATTLEBACKGROUNDCOMMON_RESOURCES[RESOURCES_NUMBER];
      for (int i = 0; i < RESOURCES_NUMBER; i++)
      {
        // Fills the array element in place, and passes the same reader so each block starts right
        // after the previous one.
        _resources[i].AttachData(binaryReader, accessor);
      }
    }
  }

  /// <summary>
  /// Four unsigned values read in declaration order, 16 bytes per block.
  /// </summary>
  [Serializable]
  public struct BATTLEBACKGROUNDCOMMON_RESOURCES
  {
    [SerializeField]
    [Tooltip("左側(自軍)")]
    public uint tankLocator;
    [SerializeField]
    public uint cameraLocator;
    [SerializeField]
    public uint cameraAnimator;
    [SerializeField]
    public uint skyDomeLocator;

    public void AttachData(BinaryReader bin, AccessorBase<BATTLEBACKGROUNDCOMMON> accessor)
    {
      tankLocator = bin.ReadUInt32();
      cameraLocator = bin.ReadUInt32();
      cameraAnimator = bin.ReadUInt32();
      skyDomeLocator = bin.ReadUInt32();
    }
  }

  /// <summary>
  /// Same load-and-lookup scheme for background parameter records, which include an eight-entry
  /// prefab array.
  /// </summary>
  [Serializable]
 public class BattleBackGroundParam_accessor : AccessorBase<BATTLEBACKGROUNDPARAM>
  {
    private Dictionary<uint, int> _uidtable;

    public BattleBackGroundParam_accessor()
    {
    }

    public BattleBackGroundParam_accessor(byte[] tableheader)
    {
      attach(tableheader);
    }

    public override int attach(byte[] tableheader)
    {
      int result = _attach_header(tableheader, "BattleBackGroundParam_accessor", BATTLEBACKGROUNDPARAM.RECORD_SIZE);
      if (result < 0)
      {
        return result;
      }
      using (MemoryStream memoryStream = new MemoryStream(tableheader))
      {
        int recordOffset = GetTableDataOffset();
        int tableSize = GetTableSize();
        _table = new List<BATTLEBACKGROUNDPARAM>();
        _uidtable = new Dictionary<uint, int>();
        for (int idx = 0; idx < GetSize(); idx++)
        {
          BATTLEBACKGROUNDPARAM record = new BATTLEBACKGROUNDPARAM();
          memoryStream.Seek(recordOffset, SeekOrigin.Begin);
          record.AttachData(memoryStream, this);
          _table.Add(record);
          _uidtable.Add(record.uid, idx);
          recordOffset += tableSize;
        }
      }
      return 0;
    }

    public IEnumerator<uint> GetEnumerator()
    {
      foreach (var v in _uidtable)
      {
        yield return v.Key;
      }
    }

    public BATTLEBACKGROUNDPARAM this[uint uid]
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
          return new BATTLEBACKGROUNDPARAM();
        }
      }
    }

    public bool HasUIDRecord(uint uid)
    {
      return _uidtable.ContainsKey(uid);
    }

    public uint get_uid(uint uid)
    {
      return _table[_uidtable[uid]].uid;
    }

    public uint get_passiveEffect(uint uid)
    {
      return _table[_uidtable[uid]].passiveEffect;
    }

    public uint get_skyDome(uint uid)
    {
      return _table[_uidtable[uid]].skyDome;
    }

    /// <summary>
    /// idx must be 0 to 7, matching OVERVIEWFIELDPREFABS_NUMBER.
    /// </summary>
    public uint get_overviewFieldPrefabs(uint uid, int idx)
    {
      return _table[_uidtable[uid]].overviewFieldPrefabs[idx];
    }

    public uint get_frontBlockNum(uint uid)
    {
      return _table[_uidtable[uid]].frontBlockNum;
    }

    public uint get_eventFieldPrefab(uint uid)
    {
      return _table[_uidtable[uid]].eventFieldPrefab;
    }

    public uint get_eventFieldSimplePrefab(uint uid)
    {
      return _table[_uidtable[uid]].eventFieldSimplePrefab;
    }
  }

  /// <summary>
  /// Three uint fields, an eight-entry uint array, then three more uint fields, 56 bytes in total.
  /// </summary>
  [Serializable]
  public struct BATTLEBACKGROUNDPARAM
  {
    public const int OVERVIEWFIELDPREFABS_NUMBER = 8;
    [SerializeField]
    [Tooltip("ユニークID")]
    private uint _uid;
    [SerializeField]
    private uint _passiveEffect;
    [SerializeField]
    private uint _skyDome;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    [SerializeField]
    [Tooltip("スクロールマップ用背景ブロックプレハブ")]
    private uint[] _overviewFieldPrefabs;
    [SerializeField]
    [Tooltip("配置箇所から前方に")]
    private uint _frontBlockNum;
    [SerializeField]
    private uint _eventFieldPrefab;
    [SerializeField]
    private uint _eventFieldSimplePrefab;
    public const uint Nil = 0;
    public const int RECORD_SIZE = 0;

    public uint uid
    {
      get
      {
        return _uid;
      }
      private set
      {
        _uid = value;
      }
    }

    public uint passiveEffect
    {
      get
      {
        return _passiveEffect;
      }
      private set
      {
        _passiveEffect = value;
      }
    }

    public uint skyDome
    {
      get
      {
        return _skyDome;
      }
      private set
      {
        _skyDome = value;
      }
    }

    public uint[] overviewFieldPrefabs
    {
      get
      {
        return _overviewFieldPrefabs;
      }
      private set
      {
        _overviewFieldPrefabs = value;
      }
    }

    public uint frontBlockNum
    {
      get
      {
        return _frontBlockNum;
      }
      private set
      {
        _frontBlockNum = value;
      }
    }

    public uint eventFieldPrefab
    {
      get
      {
        return _eventFieldPrefab;
      }
      private set
      {
        _eventFieldPrefab = value;
      }
    }

    public uint eventFieldSimplePrefab
    {
      get
      {
        return _eventFieldSimplePrefab;
      }
      private set
      {
        _eventFieldSimplePrefab = value;
      }
    }

    /// <summary>
    /// The three fields after the array are read only after all eight entries, so changing the
    /// array length would shift frontBlockNum, eventFieldPrefab and eventFieldSimplePrefab.
    /// </summary>
    public void AttachData(Stream stream, AccessorBase<BATTLEBACKGROUNDPARAM> accessor)
    {
      BinaryReader binaryReader = new BinaryReader(stream);
      _uid = binaryReader.ReadUInt32();
      _passiveEffect = binaryReader.ReadUInt32();
      _skyDome = binaryReader.ReadUInt32();
      // A fresh array is allocated for each record, so records do not share prefab storage.
      _overviewFieldPrefabs = new uint[OVERVIEWFIELDPREFABS_NUMBER];
      for (int i = 0; i < OVERVIEWFIELDPREFABS_NUMBER; i++)
      {
        _overviewFieldPrefabs[i] = binaryReader.ReadUInt32();
      }
      _frontBlockNum = binaryReader.ReadUInt32();
      _eventFieldPrefab = binaryReader.ReadUInt32();
      _eventFieldSimplePrefab = binaryReader.ReadUInt32();
    }
  }

  /// <summary>
  /// Accessor for records that hold only a uid, so its useful operations are HasUIDRecord and
  /// enumeration; get_uid returns its argument for a known uid and throws for an unknown one.
  /// </summary>
  [Serializable]
 public class BattleChallengeId_accessor : AccessorBase<BATTLECHALLENGEID>
  {
    private Dictionary<uint, int> _uidtable;

    public BattleChallengeId_accessor()
    {
    }

    public BattleChallengeId_accessor(byte[] tableheader)
    {
      attach(tableheader);
    }

    public override int attach(byte[] tableheader)
    {
      int result = _attach_header(tableheader, "BattleChallengeId_accessor", BATTLECHALLENGEID.RECORD_SIZE);
      if (result < 0)
      {
        return result;
      }
      using (MemoryStream memoryStream = new MemoryStream(tableheader))
      {
        int recordOffset = GetTableDataOffset();
        int tableSize = GetTableSize();
        _table = new List<BATTLECHALLENGEID>();
        _uidtable = new Dictionary<uint, int>();
        for (int idx = 0; idx < GetSize(); idx++)
        {
          BATTLECHALLENGEID record = new BATTLECHALLENGEID();
          memoryStream.Seek(recordOffset, SeekOrigin.Begin);
          record.AttachData(memoryStream, this);
          _table.Add(record);
          _uidtable.Add(record.uid, idx);
          recordOffset += tableSize;
        }
      }
      return 0;
    }

    public IEnumerator<uint> GetEnumerator()
    {
      foreach (var v in _uidtable)
      {
        yield return v.Key;
      }
    }

    public BATTLECHALLENGEID this[uint uid]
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
          return new BATTLECHALLENGEID();
        }
      }
    }

    public bool HasUIDRecord(uint uid)
    {
      return _uidtable.ContainsKey(uid);
    }

    public uint get_uid(uint uid)
    {
      return _table[_uidtable[uid]].uid;
    }
  }

  /// <summary>
  /// Each record reads only its four-byte uid; any further bytes in the stride are passed over by
  /// the next Seek in attach.
  /// </summary>
  [Serializable]
  public struct BATTLECHALLENGEID
  {
    public const uint USE_EXTRA = 0;
    public const uint USE_SKILL = 1;
    public const uint USE_SKILL_HEAL = 2;
    public const uint USE_SKILL_ATTACK = 3;
    public const uint FINISH_EXTRA = 4;
    public const uint USE_CONTINUE = 5;
    public const uint TANK_BREAKDOWN = 6;
    public const uint MAX_DAMAGE = 7;
    public const uint TOTAL_DAMAGE_TAKEN = 8;
    public const uint TIME = 9;
    public const uint BAD_STATUS_TAKEN = 10;
    [Tooltip("ユニークID")]
    [SerializeField]
    private uint _uid;
    public const int RECORD_SIZE = 0;

    public uint uid
    {
      get
      {
        return _uid;
      }
      private set
      {
        _uid = value;
      }
    }

    public void AttachData(Stream stream, AccessorBase<BATTLECHALLENGEID> accessor)
    {
      BinaryReader binaryReader = new BinaryReader(stream);
      _uid = binaryReader.ReadUInt32();
    }
  }

  /// <summary>
  /// Same load-and-lookup scheme for character talk records: a uid, a signed voice group id and 40
  /// data uids.
  /// </summary>
  [Serializable]
 public class BattleCharTalk_accessor : AccessorBase<BATTLECHARTALK>
  {
    private Dictionary<uint, int> _uidtable;

    public BattleCharTalk_accessor()
    {
    }

    public BattleCharTalk_accessor(byte[] tableheader)
    {
      attach(tableheader);
    }

    public override int attach(byte[] tableheader)
    {
      int result = _attach_header(tableheader, "BattleCharTalk_accessor", BATTLECHARTALK.RECORD_SIZE);
      if (result < 0)
      {
        return result;
      }
      using (MemoryStream memoryStream = new MemoryStream(tableheader))
      {
        int recordOffset = GetTableDataOffset();
        int tableSize = GetTableSize();
        _table = new List<BATTLECHARTALK>();
        _uidtable = new Dictionary<uint, int>();
        for (int idx = 0; idx < GetSize(); idx++)
        {
          BATTLECHARTALK record = new BATTLECHARTALK();
          memoryStream.Seek(recordOffset, SeekOrigin.Begin);
          record.AttachData(memoryStream, this);
          _table.Add(record);
          _uidtable.Add(record.uid, idx);
          recordOffset += tableSize;
        }
      }
      return 0;
    }

    public IEnumerator<uint> GetEnumerator()
    {
      foreach (var v in _uidtable)
      {
        yield return v.Key;
      }
    }

    public BATTLECHARTALK this[uint uid]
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
          return new BATTLECHARTALK();
        }
      }
    }

    public bool HasUIDRecord(uint uid)
    {
      return _uidtable.ContainsKey(uid);
    }

    public uint get_uid(uint uid)
    {
      return _table[_uidtable[uid]].uid;
    }

    public int get_voiceGroupId(uint uid)
    {
      return _table[_uidtable[uid]].voiceGroupId;
    }

    /// <summary>
    /// idx must be 0 to 39, matching DATAUID_NUMBER.
    /// </summary>
    public uint get_dataUid(uint uid, int idx)
    {
      return _table[_uidtable[uid]].dataUid[idx];
    }
  }

  /// <summary>
  /// 168 bytes per record: a four-byte uid, a four-byte signed voiceGroupId and 40 × 4 bytes of
  /// data uids.
  /// </summary>
  [Serializable]
  public struct BATTLECHARTALK
  {
    [Tooltip("CharacterInfo テーブルの")]
    [SerializeField]
    private uint _uid;
    [SerializeField]
    private int _voiceGroupId;
    /// <summary>
    /// SizeConst 40 matches DATAUID_NUMBER, which is declared just below and sizes the array in
    /// AttachData.
    /// </summary>
    [SerializeField]
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
    private uint[] _dataUid;
    public const int DATAUID_NUMBER = 40;
    public const int RECORD_SIZE = 0;

    public uint uid
    {
      get
      {
        return _uid;
      }
      private set
      {
        _uid = value;
      }
    }

    public int voiceGroupId
    {
      get
      {
        return _voiceGroupId;
      }
      private set
      {
        _voiceGroupId = value;
      }
    }

    public uint[] dataUid
    {
      get
      {
        return _dataUid;
      }
      private set
      {
        _dataUid = value;
      }
    }

    /// <summary>
    /// uid is read first, then voiceGroupId, then the 40 entries; this order must match the bytes
    /// at the record's start.
    /// </summary>
    public void AttachData(Stream stream, AccessorBase<BATTLECHARTALK> accessor)
    {
      BinaryReader binaryReader = new BinaryReader(stream);
      _uid = binaryReader.ReadUInt32();
      _voiceGroupId = binaryReader.ReadInt32();
      _dataUid = new uint[DATAUID_NUMBER];
      for (int i = 0; i < DATAUID_NUMBER; i++)
      {
        _dataUid[i] = binaryReader.ReadUInt32();
      }
    }
  }
}
