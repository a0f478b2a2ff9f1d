/*
 * Declares the STAMPINFO record and its uid-keyed accessor. STAMPINFO.AttachData reads one fixed
 * 12-byte record from a stream, and StampInfo_accessor.attach calls it once per record after the
 * base class has read the header, building a uid-to-index map. Lookups work like the stage
 * accessor's, with GetData adding access by list position.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;


namespace DBaccessor
{
	[Serializable]
	public struct STAMPINFO
	{
		/// <summary>
		/// ユニークID
		/// 
		/// 変更不可
		/// </summary>
		[SerializeField]
		[Tooltip("ユニークID")]
		private UInt32 _uid;

		/// <summary>
		/// スタンプアイコンリソースID
		/// 
		/// SpreadSheet : dl_resourceのresource_idを設定
		/// BundleName : dl_stamp%03u
		/// AssetName : StampIcon
		/// </summary>
		[SerializeField]
		[Tooltip("スタンプアイコンリソースID")]
		private UInt32 _res;

		/// <summary>
		/// インゲームで使用できるスタンプ
		/// </summary>
		[SerializeField]
		private Byte _isIngame;

		/// <summary>
		/// アウトゲームで使用できるスタンプ
		/// </summary>
		[SerializeField]
		private Byte _isOutgame;

		/// <summary>
		/// Setters are private, so values come only from AttachData.
		/// </summary>
		public UInt32 uid { get { return (_uid); } private set { _uid = value; } }
		public UInt32 res { get { return (_res); } private set { _res = value; } }
		public Byte isIngame { get { return (_isIngame); } private set { _isIngame = value; } }
		public Byte isOutgame { get { return (_isOutgame); } private set { _isOutgame = value; } }


		public const Int32 RECORD_SIZE = 0;

		/// <summary>
		/// データ展開
		/// 
		/// </summary>
		/// <param name="stream">ストリーム</param>
		/// <param name="accessor"> 展開元テーブル参照用アクセサ</param>
		public void AttachData(System.IO.Stream stream, AccessorBase<STAMPINFO> accessor)
		{
			// 自動生成に付きスルーパス
			BinaryReader bin = new BinaryReader(stream);
			// Layout in file order: uid at byte 0, res at 4, the two flags at 8 and 9, then two
			// padding bytes, 12 bytes in all; the reads must keep this order.
			_uid = bin.ReadUInt32();
			_res = bin.ReadUInt32();
			_isIngame = bin.ReadByte();
			_isOutgame = bin.ReadByte();
			// padding (1byte)
			bin.ReadByte();
			// padding (1byte)
			bin.ReadByte();
		}
	}


    [Serializable]
    public class StampInfo_accessor : AccessorBase<STAMPINFO>
    {
        /// <summary>
        /// UIDと配列番号の変換テーブル
        /// </summary>
        Dictionary<uint, int> _uidtable = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StampInfo_accessor() : base () { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StampInfo_accessor(Byte[] tableheader) { attach(tableheader); }

        /// <summary>
        /// アタッチ
        /// </summary>
        /// <param name="tableheader"></param>
        public override int attach(Byte[] tableheader)
        {
            // Negative header results are returned before any record is read.
            int ret = _attach_header(tableheader, "StampInfo_accessor", STAMPINFO.RECORD_SIZE);
            if (ret < 0) { return ret; }

            // 各テーブルデータのセットアップ
            using (MemoryStream memory = new MemoryStream(tableheader))
            {
                int size = GetTableDataOffset();
                int rsize = GetTableSize();

                //メモリ確保
                _table = new List<STAMPINFO>();
                _uidtable = new Dictionary<uint, int>();

                for (int i = 0; i < GetSize(); i++)
                {
                    STAMPINFO obj = new STAMPINFO();
                    // Each record is read from the data offset plus i times the header's record
                    // size, so the padding reads in AttachData do not decide where the next record
                    // starts.
                    memory.Seek(size, SeekOrigin.Begin);
					obj.AttachData(memory, this);
                    _table.Add(obj);
                    // A repeated uid throws from Dictionary.Add and stops the attach with partly
                    // filled collections.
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
            foreach (var obj in _uidtable)
            {
                yield return obj.Key;
            }
        }

        /// <summary>
        /// [uid]でデータ情報を取得
        /// </summary>
        /// <param name="uid"> uid</param>
        public STAMPINFO this[UInt32 uid]
        {
            get
            {
                try
                {
                    // Missing uids and calls before attach are logged and answered with a zeroed
                    // STAMPINFO.
                    return _table[_uidtable[uid]];
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e);
                }

                return new STAMPINFO();
            }
        }

        /// <summary>
        /// データが存在しているかチェック
        /// </summary>
        /// <param name="uid"></param>
        /// <returns> true = 存在する false = 存在しない</returns>
        public bool HasUIDRecord(UInt32 uid)
        {
            // Needs a prior attach; _uidtable is null until then.
            return _uidtable.ContainsKey(uid);
        }

        /// <summary>
        /// テーブルIDでデータを取得
        /// </summary>
        /// <param name="index"> テーブル上のID</param>
        public STAMPINFO GetData(Int32 index)
        {
            // index is the position in file order, not a uid; outside 0 to GetSize()-1 the list
            // throws ArgumentOutOfRangeException.
            return _table[index];
        }

        /// <summary>
        /// Unlike the indexer these throw KeyNotFoundException for an unknown uid.
        /// </summary>
        public UInt32 get_uid(UInt32 uid) { return _table[_uidtable[uid]].uid; }
        public Byte get_isIngame(UInt32 uid) { return _table[_uidtable[uid]].isIngame; }
        public Byte get_isOutgame(UInt32 uid) { return _table[_uidtable[uid]].isOutgame; }
        public UInt32 get_res(UInt32 uid) { return _table[_uidtable[uid]].res; }
    }
}
