	/*
	 *	This is an auto-generated code.
	 */

	using System;
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using UnityEngine;

	namespace DBaccessor
	{

/// <summary>
/// A record is a uid followed by RES_ID_NUMBER UInt32 values, 8 bytes in all with the current count
/// of 1.
/// </summary>
[Serializable]
		public struct MESSAGEGROUP
		{
			[SerializeField, Tooltip("変更不可"), ]
			private UInt32 _uid;
			public UInt32 uid { get { return _uid; } private set { _uid = value; } }


			/// <summary>
			/// SizeConst must equal RES_ID_NUMBER, since AttachData allocates and reads exactly
			/// that many entries.
			/// </summary>
			[SerializeField, Tooltip("リソース"), ]
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=1)]
			private UInt32[] _res_id;
			public UInt32[] res_id { get { return _res_id; } private set { _res_id = value; } }


			/// <summary>
			/// Backed by UInt32, so a member casts without loss to the uint the accessor methods
			/// take. For example, (uint)Defs.TankName is 60.
			/// </summary>
			public enum Defs : UInt32 {
				SystemMessage = 10, // メッセージ(NEW仕様)
				CharacterName = 20, // キャラクターの名前
				CharacterSchool = 30, // 所属学校
				CharacterTeam = 40, // 所属チーム
				BuildUpItemName = 50, // ビルドアップアイテム名
				TankName = 60, // 戦車の名前
				CountryName = 70, // 国
				PresentMessage = 80, // プレゼント用のアイテム説明
				TalkText = 90, // キャラクターセリフ
				CharacterProfile = 100, // キャラクタープロフィール
				OutGameText = 110, // アウトゲームのテキスト
				MissionMessage = 120, // ミッションメッセージ
				InGame=130, // インゲーム系のメッセージ
				Stamp = 140, // スタンプ
				Challenge = 150, // 挑戦状用
				CharacterIntroduction = 160, // キャラクター紹介
				SkillName = 170, // スキル名
				Tutorial = 180, // チュートリアル用
				Tips = 190, // Tips
				scenarioEp1 = 1010, //EP1に含まれるテキスト
				scenarioEp2 = 1020, //EP2に含まれるテキスト
				scenarioEp3 = 1030, //EP3に含まれるテキスト
				scenarioEp4 = 1040, //EP4に含まれるテキスト
				scenarioEp5 = 1050, //EP5に含まれるテキスト
				scenarioEp5_5 = 1055, //EP5.5に含まれるテキスト
				scenarioEp6 = 1060, //EP6に含まれるテキスト
				scenarioEp7 = 1070, //EP7に含まれるテキスト
				scenario3DEp = 3010, //3DEPに含まれるテキスト
			}

			public const int RES_ID_NUMBER = 1;

			public const int RECORD_SIZE = 0;

			/// <summary>
			/// Creates a fresh res_id array on each call. Later copies of the struct, such as the
			/// one stored in _table, share that array, because copying a struct copies only the
			/// reference.
			/// </summary>
			public void AttachData(Stream stream, AccessorBase<MESSAGEGROUP> accessor) {
				BinaryReader bin = new BinaryReader(stream);
				_uid = bin.ReadUInt32();
				_res_id = new UInt32[RES_ID_NUMBER];
				for (int i=0; i<RES_ID_NUMBER; i++) {
					_res_id[i] = bin.ReadUInt32();
				}
			}

		} /* end of struct definition */

		/// <summary>
		/// Accessor for MESSAGEGROUP tables, with records in _table and a uid-to-position index.
		/// </summary>
		[Serializable]
		public class MessageGroup_accessor : AccessorBase<MESSAGEGROUP>
		{
			private Dictionary<uint, int> _uidtable;

			/// Constructor
			public MessageGroup_accessor()
			{
			}
			public MessageGroup_accessor(Byte[] tableheader)
			{
				attach(tableheader);
			}

			/// for upper class: テーブルデータをベースクラスが保持できる形式に変換して格納する。
			override public int attach(Byte[] tableheader)
			{
				int ret = _attach_header(tableheader, "MessageGroup_accessor", 0);
				if (ret < 0) return ret;

				using (MemoryStream ms = new MemoryStream(tableheader)) {
					int table_size_bytes = GetTableDataOffset();
					int record_size_bytes = GetTableSize();
					_table = new List<MESSAGEGROUP>();
					_uidtable = new Dictionary<uint, int>();
					// Record r starts at the data offset plus r strides. For example, with a
					// stride of 8, record 2 starts 16 bytes past the offset.
					for (int r=0; r<GetSize(); r++) {
						MESSAGEGROUP data = new MESSAGEGROUP();
						ms.Seek(table_size_bytes, SeekOrigin.Begin);
						data.AttachData(ms, this);
						_table.Add(data);
						_uidtable.Add(data.uid, r);
						table_size_bytes += record_size_bytes;
					}
				}
				return 0;
			}

			/// Some things useful...
			public IEnumerator<uint> GetEnumerator()
			{
				foreach (System.Collections.Generic.KeyValuePair<uint, int> ent in _uidtable) {
					yield return ent.Key;
				}
			}
			/// <summary>
			/// On a miss the default record has res_id null, so reading res_id[0] from it throws
			/// NullReferenceException.
			/// </summary>
			public MESSAGEGROUP this[uint uid]
			{
				get {
					try {
						int __index = _uidtable[uid];
						return	_table[__index];
					} catch (System.Exception e) {
						Console.WriteLine(e);
						return default(MESSAGEGROUP);
					}
				}
			}

			public bool HasUIDRecord(uint uid) { return _uidtable.ContainsKey(uid); }
			public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
			/// <summary>
			/// With RES_ID_NUMBER at 1, idx 0 is the only valid index. Any other value throws
			/// IndexOutOfRangeException.
			/// </summary>
			public uint get_res_id(uint uid, int idx) { return _table[_uidtable[uid]].res_id[idx]; }
		} /* end of accessor class */

	} // end of namespace DBaccessor
