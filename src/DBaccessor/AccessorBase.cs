/*
 * Turns one byte array holding a table into usable data. A fixed header is marshaled from offset
 * 0, the table and group names are read as zero-terminated ANSI strings from the header's text
 * area, and the bytes are kept in _rawdata for later string lookups. Subclasses either call
 * _attach, which also marshals every record into _table, or call _attach_header and then read
 * records themselves through GetTableDataOffset, GetTableSize and GetSize. Both return 0 on
 * success, -2 for data that does not fit and -3 for a record size mismatch, and the string getters
 * return empty strings until an attach has stored bytes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;


namespace DBaccessor
{
    /// <summary>
    /// T is the record struct kept in _table; _attach casts each marshaled record to T, so the
    /// datatype passed there has to be T.
    /// </summary>
    public abstract class AccessorBase<T> where T : struct
    {
        /// <summary>
        /// テーブルヘッダー情報
        /// </summary>
        table_header _table_header;
		/// <summary>
		/// エクセル上のワークシート名
		/// </summary>
		string _tablename;
		/// <summary>
		/// テーブルを入力したソース
		/// </summary>
		string _groupname;

        /// <summary>
        /// バイナリデータテーブル
        /// </summary>
        protected Byte[] _rawdata;

        /// <summary>
        /// データテーブル
        /// </summary>
        [SerializeField]
        protected List<T> _table = null;

		/// <summary>
		/// クラス名称
		/// 
		/// デバッグ用情報
		/// </summary>
		protected string _className;

		/// <summary>
		/// Created in _attach_header and _attach. The UTF-8 getter depends on it, so strings can be
		/// read only after an attach.
		/// </summary>
		protected System.Text.Encoding _utf8enc;

		/// <summary>
		/// アタッチ
		/// </summary>
		/// <param name="tableheader"></param>
		public abstract int attach(Byte[] tableheader);

		/// <summary>
		/// コンストラクタ
		/// </summary>
		protected AccessorBase() { }


		/// <summary>
		/// Reads only the header and the two names and leaves records to the caller; it returns -2
		/// when the array is shorter than any start offset or size in the header, and 0 after
		/// incrementing the header's reference field.
		/// </summary>
		protected int _attach_header(Byte[] tableheader, string className, int record_size)
		{
			// バイナリの保存と基本テーブルの設定
			_rawdata = tableheader;
			_className = className;

			// テーブルヘッダ情報のインスタンス生成
			_table_header = new table_header();

			// テーブルヘッダー部分の読み込み処理
			{
				// Copies exactly the header's unmanaged size from the start of the array; this
				// method catches nothing, so an array shorter than the header makes Marshal.Copy
				// throw to the caller.
				var size = Marshal.SizeOf(_table_header);
				var ptr = Marshal.AllocHGlobal(size);

				// throwOnInvalidBytes is true, so GetStringUTF8 throws on malformed UTF-8 instead
				// of substituting characters.
				_utf8enc = new UTF8Encoding(true, true);

				try
				{
					Marshal.Copy(tableheader, 0, ptr, size);
					_table_header = (table_header)Marshal.PtrToStructure(ptr, typeof(table_header));
				}
				finally
				{
					Marshal.FreeHGlobal(ptr);
				}
			}

			// サイズが足りない場合渡すものが間違っている可能性アリ
			if (_rawdata.Length < _table_header.textarea_start) { return -2; }
			if (_rawdata.Length < _table_header.textarea_size) { return -2; }
			if (_rawdata.Length < _table_header.tabledata_start) { return -2; }
			if (_rawdata.Length < _table_header.tabledata_size) { return -2; }
			if (_rawdata.Length < _table_header.reltable_start) { return -2; }
			if (_rawdata.Length < _table_header.keytable_start) { return -2; }

			// テーブル名のアタッチ
			{
				// The name offset is relative to the text area, and size is what remains of that
				// area after it: with textarea_start 64, textarea_size 40 and tablename 8, 32
				// bytes are copied from index 72 and the name ends at the first zero byte.
				var size = (int)(_table_header.textarea_size - _table_header.tablename);
				var ptr = Marshal.AllocHGlobal(size);
				try
				{
					int offset = (Int32)(_table_header.textarea_start + _table_header.tablename);

					Marshal.Copy(tableheader, offset, ptr, size);
					_tablename = Marshal.PtrToStringAnsi(ptr);
				}
				finally
				{
					Marshal.FreeHGlobal(ptr);
				}
			}

			// グループ名のアタッチ
			{
				var size = (int)(_table_header.textarea_size - _table_header.groupname);
				var ptr = Marshal.AllocHGlobal(size);
				try
				{
					int offset = (Int32)(_table_header.textarea_start + _table_header.groupname);

					Marshal.Copy(tableheader, offset, ptr, size);
					_groupname = Marshal.PtrToStringAnsi(ptr);
				}
				finally
				{
					Marshal.FreeHGlobal(ptr);
				}
			}

			// 参照カウンタ
			_table_header.reference++;

			return 0;
		}


        /// <summary>
        /// テーブルデータのアタッチ
        /// </summary>
        /// <param name="tableheader"></param>
        /// <param name="className">データテーブルのクラス名称</param>
        /// <param name="datatype"> 展開するデータテーブルの型</param>
        protected int _attach(Byte[] tableheader, string className, Type datatype)
        {
            // バイナリの保存と基本テーブルの設定
            _rawdata = tableheader;
            _className = className;
            _utf8enc = new UTF8Encoding(true, true);

            // テーブルヘッダ情報のインスタンス生成
            _table_header = new table_header();

            // テーブルヘッダー部分の読み込み処理
            {
                var size = Marshal.SizeOf(_table_header);
                var ptr = Marshal.AllocHGlobal(size);

                // There are no length checks here; an offset outside the array makes Marshal.Copy
                // throw ArgumentOutOfRangeException, which derives from ArgumentException and so
                // becomes -2.
                try
                {
                    Marshal.Copy(tableheader, 0, ptr, size);
                    _table_header = (table_header)Marshal.PtrToStructure(ptr, typeof(table_header));
                }
                // 変換失敗は不正データ
                catch (ArgumentException)
                {
					return -2;
                }
				finally
				{
					Marshal.FreeHGlobal(ptr);
				}
			}

			// テーブル名のアタッチ
			{
				var size = (int)(_table_header.textarea_size - _table_header.tablename);
				var ptr = Marshal.AllocHGlobal(size);
				try
				{
					int offset = (Int32)(_table_header.textarea_start + _table_header.tablename);

					Marshal.Copy(tableheader, offset, ptr, size);
					_tablename = Marshal.PtrToStringAnsi(ptr);
				}
				// 変換失敗は不正データ
				catch (ArgumentException)
				{
					return -2;
				}
				finally
				{
					Marshal.FreeHGlobal(ptr);
				}
			}

			// グループ名のアタッチ
			{
				var size = (int)(_table_header.textarea_size - _table_header.groupname);
				var ptr = Marshal.AllocHGlobal(size);
				try
				{
					int offset = (Int32)(_table_header.textarea_start + _table_header.groupname);

					Marshal.Copy(tableheader, offset, ptr, size);
					_groupname = Marshal.PtrToStringAnsi(ptr);
				}
				// 変換失敗は不正データ
				catch (ArgumentException)
				{
					return -2;
				}
				finally
				{
					Marshal.FreeHGlobal(ptr);
				}
			}

			// テーブルのレコードサイズを確認
			if (_table_header.table_recordsize != Marshal.SizeOf(datatype))
            {
				// Returned when the header's record size differs from the marshaled size of
				// datatype, for example 24 against a 20-byte struct; no record is read and _table
				// keeps its previous value.
				return -3;
            }

            // 各テーブルデータのセットアップ
            _table = new List<T>();
            // Records sit back to back from tabledata_start, each table_recordsize bytes, and one
            // unmanaged buffer is reused for all of them: with start 128 and size 16, record 2 is
            // copied from 160. A failed copy returns -2 with the records read so far left in
            // _table.
            try
            {
                var size = Marshal.SizeOf(datatype);
                var ptr = Marshal.AllocHGlobal(size);
                int __offset = (Int32)(_table_header.tabledata_start);
                try
                {
                    for (int i = 0; i < _table_header.table_number; i++)
                    {
                        Marshal.Copy(tableheader, __offset, ptr, size);
                        _table.Add((T)Marshal.PtrToStructure(ptr, datatype));
                        __offset += size;
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }
            // 変換失敗は不正データ
            catch (ArgumentException)
            {
				return -2;
            }


			_table_header.reference++;

            return 0;
        }


        /// <summary>
        /// 文字列の取得
        /// </summary>
        /// <param name="offset">相対オフセット</param>
        public string GetString(int offset)
        {
            // アタッチされていない場合には、エラー
            if (_rawdata == null) { return string.Empty; }

            // move offset
            int size = (Int32 )(_table_header.textarea_size - (offset - _table_header.textarea_start));

            // string
            var ptr = Marshal.AllocHGlobal(size);
            try
            {
                // offset is used directly as an index into _rawdata, so it is absolute; size is
                // the text-area bytes left from there, e.g. textarea_start 64, textarea_size 40,
                // offset 70 gives 34.
                int tmp = (Int32)offset;

                Marshal.Copy((byte[])_rawdata, tmp, ptr, size);
                return Marshal.PtrToStringAnsi(ptr);
            }
            // 変換失敗は不正データ
            catch (ArgumentException)
            {
                // An offset or size outside the array ends here as an empty string rather than an
                // exception.
                return string.Empty;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// UTF16の文字列の取得
        /// </summary>
        /// <param name="offset">相対オフセット</param>
        public string GetStringUTF16(int offset)
        {
			// アタッチされていない場合には、エラー
			if (_rawdata == null) { return string.Empty; }
            // An offset of 0 means no string, whereas GetString reads whatever sits at index 0.
            if (offset == (int)0) { return string.Empty; }

            // move offset
            int size = (Int32)(_table_header.textarea_size - (offset - _table_header.textarea_start));

            // string
            var ptr = Marshal.AllocHGlobal(size);
            // Nothing is caught here, so a copy outside the array throws to the caller; the string
            // ends at the first two-byte zero.
            string ret;
            try
            {
                int tmp = (Int32)offset;

                Marshal.Copy((byte[])_rawdata, tmp, ptr, size);
                ret = Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }

            return ret;
        }

		/// <summary>
		/// UTF-8の文字列の取得
		/// </summary>
		/// <param name="offset">相対オフセット</param>
		public string GetStringUTF8(int offset)
		{
			if ((_rawdata == null) || (offset == 0)) { return string.Empty; }
			
			int size;
			// Scans for the zero terminator over at most textarea_size bytes; size ends as the
			// byte count before it, so bytes 41 42 00 at offset give size 2 and a zero byte at
			// offset gives an empty string.
			for(size = 0; size < _table_header.textarea_size; size++)
			{
				if (_rawdata[offset + size] == 0) { break; }
			}

			if (size == 0) { return string.Empty; }
			// Decodes exactly size bytes without the terminator.
			return _utf8enc.GetString(_rawdata, offset, size);
		}



		/// <summary>
		/// テーブルのレコード数を確認
		/// </summary>
		public UInt32 GetSize() { return _table_header.table_number; }

		/// <summary>
		/// テーブルのレコードサイズを確認
		/// </summary>
		public int GetTableSize() { return (int)_table_header.table_recordsize; }

		/// <summary>
		/// テーブルのデータオフセット位置を取得
		/// </summary>
		/// <returns></returns>
		public int GetTableDataOffset() { return (int)_table_header.tabledata_start; }

		/// <summary>
		/// テーブルのクラス名を取得
		/// </summary>
		/// <returns></returns>
		public String GetClassName() { return _className; }

		/// <summary>
		/// データがアタッチされているかのチェック
		/// </summary>
		/// <returns></returns>
		public bool IsAttach() { return (_rawdata != null); }
    }
}
