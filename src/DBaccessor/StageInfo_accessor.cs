/*
 * Gives uid-keyed access to a table of STAGEINFO records. attach lets the base class read and
 * check the header, then walks the records through a MemoryStream over the same bytes, lets each
 * STAGEINFO read itself, and stores each uid's list index in _uidtable. The indexer logs a missing
 * uid and returns a default record, while HasUIDRecord and the get_ methods go straight to
 * _uidtable and throw instead.
 */
using System;
using System.IO;
using System.Collections.Generic;


namespace DBaccessor
{
    [Serializable]
    public class StageInfo_accessor : AccessorBase<STAGEINFO>
    {
        /// <summary>
        /// UIDと配列番号の変換テーブル
        /// </summary>
        Dictionary<uint, int> _uidtable = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StageInfo_accessor() : base () { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StageInfo_accessor(Byte[] tableheader) { attach(tableheader); }

        /// <summary>
        /// アタッチ
        /// </summary>
        /// <param name="tableheader"></param>
        public override int attach(Byte[] tableheader)
        {
			// A negative header result is returned before _table and _uidtable are rebuilt, so
			// they keep whatever an earlier attach produced.
			int ret = _attach_header(tableheader, "StageInfo_accessor", 0);
			if (ret < 0) { return ret; }

            // 各テーブルデータのセットアップ
            using (MemoryStream memory = new MemoryStream(tableheader))
            {
                // size is the absolute position of the current record, not a size; it starts at
                // the header's data offset and grows by the header's record size.
                int size = GetTableDataOffset();
                int rsize = GetTableSize();

                //メモリ確保
                _table = new List<STAGEINFO>();
                _uidtable = new Dictionary<uint, int>();

                for (int i = 0; i < GetSize(); i++)
                {
                    STAGEINFO obj = new STAGEINFO();
                    // Seeking to each record's start keeps the layout independent of how many
                    // bytes AttachData consumes: with data offset 256 and record size 120, record
                    // 1 is read from 376.
                    memory.Seek(size, SeekOrigin.Begin);
					obj.AttachData(memory, this);
                    _table.Add(obj);
                    // A duplicate uid makes Dictionary.Add throw; attach does not catch it, so
                    // both collections are left holding only the records before the duplicate.
                    _uidtable.Add(obj.uid, i);

                    size += rsize;
                }
            }

            return 0;
        }

        /// <summary>
        /// UIDの列挙イベント
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.IEnumerator<UInt32> GetEnumerator()
        {
            // Yields uids in the dictionary's enumeration order, which is not guaranteed to match
            // record order; the public GetEnumerator lets foreach run over the accessor.
            foreach (var obj in _uidtable)
            {
                yield return obj.Key;
            }
        }

        /// <summary>
        /// [uid]でデータ情報を取得
        /// </summary>
        /// <param name="uid"> uid</param>
        public STAGEINFO this[UInt32 uid]
        {
            get
            {
                try
                {
                    // A missing uid, or a call before any attach, throws inside the try and ends
                    // in the default record below.
                    return _table[_uidtable[uid]];
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e);
                }

                // A default STAGEINFO cannot be told apart from a real record whose fields are all
                // zero; HasUIDRecord answers whether the uid exists.
                return new STAGEINFO();
            }
        }

        /// <summary>
        /// データが存在しているかチェック
        /// </summary>
        /// <param name="uid"></param>
        /// <returns> true = 存在する false = 存在しない</returns>
        public bool HasUIDRecord(UInt32 uid)
        {
            // _uidtable is only created by attach, so this needs a prior attach.
            return _uidtable.ContainsKey(uid);
        }


        /// <summary>
        /// These getters skip the indexer's catch: an unknown uid throws KeyNotFoundException.
        /// </summary>
        public UInt32 get_uid(UInt32 uid) { return _table[_uidtable[uid]].uid; }
        public Byte get_attribute(UInt32 uid) { return _table[_uidtable[uid]].attribute; }
        public UInt32 get_indexMsg(UInt32 uid) { return _table[_uidtable[uid]].indexMsg; }
        public UInt32 get_title(UInt32 uid) { return _table[_uidtable[uid]].title; }
        public UInt32 get_bossImage(UInt32 uid) { return _table[_uidtable[uid]].bossImage; }
        public UInt32 get_detailImage(UInt32 uid) { return _table[_uidtable[uid]].detailImage; }
        public UInt32 get_synopsis(UInt32 uid) { return _table[_uidtable[uid]].synopsis; }
        public Int32 get_count(UInt32 uid) { return _table[_uidtable[uid]].count; }
        public UInt32 get_talkBeforeBattle(UInt32 uid) { return _table[_uidtable[uid]].talkBeforeBattle; }
        public UInt32 get_battleStage(UInt32 uid) { return _table[_uidtable[uid]].battleStage; }
        public UInt32 get_talkAfterBattle(UInt32 uid) { return _table[_uidtable[uid]].talkAfterBattle; }
        public Byte get_costType(UInt32 uid) { return _table[_uidtable[uid]].costType; }
        public Byte get_costStamina(UInt32 uid) { return _table[_uidtable[uid]].costStamina; }
        public UInt32 get_costItem(UInt32 uid) { return _table[_uidtable[uid]].costItem; }
        public Byte get_stage_type(UInt32 uid) { return _table[_uidtable[uid]].stage_type; }
        public Byte get_default_lock(UInt32 uid) { return _table[_uidtable[uid]].default_lock; }
        /// <summary>
        /// idx indexes the record's unlock_stage array; an index outside it throws.
        /// </summary>
        public UInt32 get_unlock_stage(UInt32 uid, Int32 idx) { return _table[_uidtable[uid]].unlock_stage[idx]; }
        public Byte get_enableContinue(UInt32 uid) { return _table[_uidtable[uid]].enableContinue; }
        public Byte get_enableMulti(UInt32 uid) { return _table[_uidtable[uid]].enableMulti; }
        public Int32 get_recommendedLevel(UInt32 uid) { return _table[_uidtable[uid]].recommendedLevel; }
        public UInt32 get_eventPointId(UInt32 uid) { return _table[_uidtable[uid]].eventPointId; }
        public Int32 get_eventPointNum(UInt32 uid) { return _table[_uidtable[uid]].eventPointNum; }
        public UInt32 get_resetSchedule(UInt32 uid) { return _table[_uidtable[uid]].resetSchedule; }
        public UInt32 get_firstTimeClearBonus_item(UInt32 uid) { return _table[_uidtable[uid]].firstTimeClearBonus_item; }
        public UInt32 get_firstTimeClearBonus_coin(UInt32 uid) { return _table[_uidtable[uid]].firstTimeClearBonus_coin; }
        /// <summary>
        /// Both challenge getters read the same idx-th challenge_list element.
        /// </summary>
        public UInt32 get_challenge_list_challenge(UInt32 uid, Int32 idx) { return _table[_uidtable[uid]].challenge_list[idx].challenge; }
        public UInt32 get_challenge_list_reward(UInt32 uid, Int32 idx) { return _table[_uidtable[uid]].challenge_list[idx].reward; }
        public UInt32 get_rivalTalkUid(UInt32 uid) { return _table[_uidtable[uid]].rivalTalkUid; }
        public Byte get_multiResetType(UInt32 uid) { return _table[_uidtable[uid]].multiResetType; }
        public Byte get_enableSpeedTicket(UInt32 uid) { return _table[_uidtable[uid]].enableSpeedTicket; }
    }
}
