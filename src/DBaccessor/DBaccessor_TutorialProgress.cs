/*
 * Loads the tutorial progress table from a binary buffer into structs and serves lookups by uid.
 * TutorialProgress_accessor.attach checks the header through the base class. For each record it
 * seeks to the record's start and calls TUTORIALPROGRESS.AttachData. That method reads six scalar
 * fields, then has each of the three TUTORIALPROGRESS_MODELTALK entries read its own fields from
 * the same BinaryReader, with string fields resolved through the accessor's GetStringUTF8. Each
 * record's uid is mapped to its list index in _uidtable, and every lookup goes through that map.
 */
using System.Runtime.InteropServices;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DBaccessor {
	/** DBデータ領域 **/
	[System.Serializable]
	public struct TUTORIALPROGRESS_MODELTALK{
		/** 該当モデル **/
		[SerializeField]
		 public uint CharaId;
		/** モデルトーク1行目の開始時間 **/
		[SerializeField]
		 public float firstLineStartTtime;
		/** モデルトーク1行目が開始した際の発火ポイント(ボディ) **/
		[SerializeField]
		 public string firstLineStartTrigger_Boby;
		/** モデルトーク1行目が開始した際の発火ポイント(カオ) **/
		[SerializeField]
		 public string firstLineStartTrigger_Head;
		/** モデルトーク1行目が開始した際の発火ポイント(髪) **/
		[SerializeField]
		 public string firstLineStartTrigger_Hair;
		/** モデルトーク1行目の中断時間 **/
		[SerializeField]
		 public float firstLineMiddleTtime;
		/** モデルトーク1行目が中断した際の発火ポイント(ボディ) **/
		[SerializeField]
		 public string firstLineMiddleTrigger_Boby;
		/** モデルトーク1行目が中断した際の発火ポイント(カオ) **/
		[SerializeField]
		 public string firstLineMiddleTrigger_Head;
		/** モデルトーク1行目が中断した際の発火ポイント(髪) **/
		[SerializeField]
		 public string firstLineMiddleTrigger_Hair;
		/** モデルトーク2行目の開始時間 **/
		[SerializeField]
		 public float secondLineStartTtime;
		/** モデルトーク2行目が開始した際の発火ポイント(ボディ) **/
		[SerializeField]
		 public string secondLineStartTrigger_Boby;
		/** モデルトーク2行目が開始した際の発火ポイント(カオ) **/
		[SerializeField]
		 public string secondLineStartTrigger_Head;
		/** モデルトーク2行目が開始した際の発火ポイント(髪) **/
		[SerializeField]
		 public string secondLineStartTrigger_Hair;
		/** モデルトーク2行目の中断時間 **/
		[SerializeField]
		 public float secondLineMiddleTtime;
		/** モデルトーク2行目が中断した際の発火ポイント(ボディ) **/
		[SerializeField]
		 public string secondLineMiddleTrigger_Boby;
		/** モデルトーク2行目が中断した際の発火ポイント(カオ) **/
		[SerializeField]
		 public string secondLineMiddleTrigger_Head;
		/** モデルトーク2行目が中断した際の発火ポイント(髪) **/
		[SerializeField]
		 public string secondLineMiddleTrigger_Hair;
		/** モデルトークテキストのX座標 **/
		[SerializeField]
		 public float X;
		/** モデルトークテキストのY座標 **/
		[SerializeField]
		 public float Y;

		/** 再帰的にデータ展開を行って構造体に入れる **/
		public void AttachData(BinaryReader bin, AccessorBase<TUTORIALPROGRESS> accessor){
			// Fields are read strictly in this order, so moving a line shifts every later value.
			// One entry reads nineteen 4-byte values, 76 bytes in all: the uint, the four times, X
			// and Y, plus twelve Int32 string references.
			CharaId            = bin.ReadUInt32();
			firstLineStartTtime        = bin.ReadSingle();
			// Each trigger is stored as an Int32 that the accessor's GetStringUTF8 turns into a
			// string, so these bytes are a reference, not text; the string is resolved once here
			// and kept in the struct.
			firstLineStartTrigger_Boby = accessor.GetStringUTF8(bin.ReadInt32());
			firstLineStartTrigger_Head = accessor.GetStringUTF8(bin.ReadInt32());
			firstLineStartTrigger_Hair = accessor.GetStringUTF8(bin.ReadInt32());
			firstLineMiddleTtime       = bin.ReadSingle();
			firstLineMiddleTrigger_Boby= accessor.GetStringUTF8(bin.ReadInt32());
			firstLineMiddleTrigger_Head= accessor.GetStringUTF8(bin.ReadInt32());
			firstLineMiddleTrigger_Hair= accessor.GetStringUTF8(bin.ReadInt32());
			secondLineStartTtime        = bin.ReadSingle();
			secondLineStartTrigger_Boby = accessor.GetStringUTF8(bin.ReadInt32());
			secondLineStartTrigger_Head = accessor.GetStringUTF8(bin.ReadInt32());
			secondLineStartTrigger_Hair = accessor.GetStringUTF8(bin.ReadInt32());
			secondLineMiddleTtime       = bin.ReadSingle();
			secondLineMiddleTrigger_Boby= accessor.GetStringUTF8(bin.ReadInt32());
			secondLineMiddleTrigger_Head= accessor.GetStringUTF8(bin.ReadInt32());
			secondLineMiddleTrigger_Hair= accessor.GetStringUTF8(bin.ReadInt32());
			// After Y the reader sits at the start of the next model talk entry, which is why the
			// caller can call AttachData back to back on one reader.
			X = bin.ReadSingle();
			Y = bin.ReadSingle();
		}
	}

	/** DBデータ領域 **/
	[System.Serializable]
	public struct TUTORIALPROGRESS{
		/** UID **/
		[Tooltip("変更禁止")]
		[SerializeField]
		 private uint _uid;
		/** モデルトークのトーク番号 **/
		[SerializeField]
		 private uint _message;
		/** ボイスを聞かせるためスクリーンショットが必要かどおか **/
		[SerializeField]
		 private float _screenRatio;
		/** キャラ名（ボイスがない場合に名前を表記する） **/
		[SerializeField]
		 private uint _charaName;
		/** （CommonSoundに定義された）WAV要素のid **/
		[SerializeField]
		 private uint _voice;
		/** ボイスのウェイト時間（ms） **/
		[SerializeField]
		 private float _voiceWait;
		/** モデルトーク **/
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=MODELTALK_NUMBER)]
		[SerializeField]
		 private TUTORIALPROGRESS_MODELTALK[] _modelTalk;

		/// <summary>
		/// This constant sets both the marshalled array size and the number of entries AttachData
		/// reads per record, so each step up or down changes the bytes read per record by 76.
		/// </summary>
		public const int MODELTALK_NUMBER = 3;

		/** チュートリアル開始 **/
		public const uint None = 0;
		/** ホーム タイトル 開始 **/
		public const uint Home_00_00 = 100;
		/** ホーム タイトル 概要説明 **/
		public const uint Home_00_01 = 101;
		/** ホーム タイトル 概要説明 **/
		public const uint Home_00_02 = 102;
		/** ホーム タイトル 概要説明 **/
		public const uint Home_00_03 = 103;
		/** ホーム タイトル 概要説明 **/
		public const uint Home_00_04 = 104;
		/** ホーム タイトル 概要説明 **/
		public const uint Home_00_05 = 105;
		/** ホーム タイトル 概要説明 **/
		public const uint Home_00_06 = 106;
		/** ホーム タイトル 概要説明 **/
		public const uint Home_00_07 = 107;
		/** ホーム タイトル 概要説明 **/
		public const uint Home_00_08 = 108;
		/** ホーム タイトル 概要説明 **/
		public const uint Home_00_09 = 109;
		/** ホーム タイトル 概要説明 **/
		public const uint Home_00_10 = 110;
		/** ホーム タイトル 概要説明 **/
		public const uint Home_00_11 = 111;
		/** ホーム タイトル 概要説明 **/
		public const uint Home_00_12 = 112;
		/** ホーム タイトル 概要説明 **/
		public const uint Home_00_13 = 113;
		/** ホーム 概要説明 **/
		public const uint Home_00_14 = 114;
		/** ホーム ガシャ誘導 **/
		public const uint Home_00_15 = 115;
		/** ガシャ 開始 **/
		public const uint Gasha_00_00 = 200;
		/** ガシャ エキストラ **/
		public const uint Gasha_00_01 = 201;
		/** ガシャ結果 ガシャ結果の見方 紹介 **/
		public const uint GashaResult_00_00 = 300;
		/** ガシャ結果 カード説明 #!CHARACTER_NAME! **/
		public const uint GashaResult_00_01 = 301;
		/** ガシャ結果 ガシャ使用回数表示 **/
		public const uint GashaResult_00_02 = 302;
		/** ガシャ結果 エキストラ **/
		public const uint GashaResult_00_03 = 303;
		/** ガシャ結果 エキストラ **/
		public const uint GashaResult_00_04 = 304;
		/** ガシャ結果 エキストラ **/
		public const uint GashaResult_00_05 = 305;
		/** ホーム 開始 **/
		public const uint Home_01_00 = 400;
		/** ホーム 次のステップへ誘導 情報バーにカーソル **/
		public const uint Home_01_01 = 401;
		/** ホーム 次のステップへ誘導 ウチのコにカーソル **/
		public const uint Home_01_02 = 402;
		/** ホーム 次のステップへ誘導 ステージ管理に遷移 **/
		public const uint Home_01_03 = 403;
		/** ホーム 次のステップへ誘導 ユニット編成に遷移 **/
		public const uint Home_01_04 = 404;
		/** ホーム 次のステップへ誘導 カードリストに遷移 **/
		public const uint Home_01_05 = 405;
		/** ホーム 次のステップへ誘導 トロフィーに遷移 **/
		public const uint Home_01_06 = 406;
		/** ホーム 次のステップへ誘導 店舗に遷移 **/
		public const uint Home_01_07 = 407;
		/** ホーム 次のステップへ誘導 イベントに遷移 **/
		public const uint Home_01_08 = 408;
		/** カードリスト カード挿入説明 **/
		public const uint CardSelect_00_00 = 500;
		/** ユニット編成 カード装備説明 **/
		public const uint UnitEdite_01_00 = 600;
		/** ユニット編成 挿入規定説明 #!CHARACTER_NAME! **/
		public const uint UnitEdite_00_00 = 700;
		/** ユニット編成 枚数規定説明 **/
		public const uint UnitEdite_01_01 = 701;
		/** ユニット編成 ステージ遷移誘導説明 #ステージへ行こう！ **/
		public const uint UnitEdite_01_02 = 702;
		/** ホーム 情報バー解説 **/
		public const uint Home_02_00 = 800;
		/** ホーム ウチのコ解説 **/
		public const uint Home_02_01 = 801;
		/** ホーム ステージ管理解説 #地下1階！へ **/
		public const uint Home_02_02 = 802;
		/** ホーム ステージ管理解説 #それでは出発しよう！ **/
		public const uint Home_02_03 = 803;
		/** ステージセレクト ステージ選択誘導 **/
		public const uint StageSelect_00_00 = 900;
		/** ステージ詳細 ステージ詳細説明 **/
		public const uint StageDetail_00_00 = 1000;
		/** デッキセレクト ゴーストカード誘導 #!CHARACTER_NAME! **/
		public const uint DeckSelect_00_00 = 1100;
		/** デッキセレクト ゴーストカード解説 **/
		public const uint DeckSelect_00_01 = 1101;
		/** デッキセレクト 誘導ルート全体解説 #!CHARACTER_NAME! **/
		public const uint DeckSelect_00_02 = 1102;
		/** デッキセレクト ゴーストカード効果解説 **/
		public const uint DeckSelect_00_03 = 1103;
		/** デッキセレクト 所持ワザ解説 **/
		public const uint DeckSelect_00_04 = 1104;
		/** デッキセレクト ボス情報解説 #に会いに行こう！ **/
		public const uint DeckSelect_00_05 = 1105;
		/** デッキセレクト 誘導ルート再度解説 #!CHARACTER_NAME! **/
		public const uint DeckSelect_00_06 = 1106;
		/** デッキセレクト ステータスによる対策説明 #てくる。おきをつけよう **/
		public const uint DeckSelect_00_07 = 1107;
		/** デッキセレクト ゲームスタート誘導 #ゲームスタート **/
		public const uint DeckSelect_00_08 = 1108;
		/** ゲーム中 ゲーム中解説 #!CHARACTER_NAME! !BATTLEASKEN! **/
		public const uint InGame = 1200;
		/** タイトル 開始 **/
		public const uint Title_00_00 = 1300;
		/** タイトル ガシャでもらえるやつだよ！ **/
		public const uint Title_00_01 = 1301;
		/** タイトル とっても楽しいね！ **/
		public const uint Title_00_02 = 1302;
		/** タイトル どっちで遊ぶ？ **/
		public const uint Title_00_03 = 1303;
		/** タイトル すきっ！ **/
		public const uint Title_00_04 = 1304;
		/** タイトル にゃはは！ **/
		public const uint Title_00_05 = 1305;
		/** タイトル まってました！ **/
		public const uint Title_00_06 = 1306;
		/** タイトル やっとわしの出番じゃな **/
		public const uint Title_00_07 = 1307;
		/** タイトル 大好きです♥ **/
		public const uint Title_00_08 = 1308;
		/** タイトル うれしいでちゅ **/
		public const uint Title_00_09 = 1309;
		/** タイトル にゃあ **/
		public const uint Title_00_10 = 1310;
		/** タイトル い、いいの？ **/
		public const uint Title_00_11 = 1311;
		/** タイトル ますたぁだぁいすきにゃん **/
		public const uint Title_00_12 = 1312;
		/** タイトル おそばにおいてほしいですっ **/
		public const uint Title_00_13 = 1313;
		/** バーチャルホーム 終了 **/
		public const uint Home_End = 1400;
		/** チュートリアル終了 **/
		public const uint End = 10000;
		public const int RECORD_SIZE = 0;
		/** UID **/
		public uint uid {
			// AttachData writes the backing fields directly; the private setters leave callers
			// read-only access.
			get { return _uid; }
			private set{ _uid = value; }
		}
		/** モデルトークのトーク番号 **/
		public uint message {
			get { return _message; }
			private set{ _message = value; }
		}
		/** ボイスを聞かせるためスクリーンショットが必要かどおか **/
		public float screenRatio {
			get { return _screenRatio; }
			private set{ _screenRatio = value; }
		}
		/** キャラ名（ボイスがない場合に名前を表記する） **/
		public uint charaName {
			get { return _charaName; }
			private set{ _charaName = value; }
		}
		/** （CommonSoundに定義された）WAV要素のid **/
		public uint voice {
			get { return _voice; }
			private set{ _voice = value; }
		}
		/** ボイスのウェイト時間（ms） **/
		public float voiceWait {
			get { return _voiceWait; }
			private set{ _voiceWait = value; }
		}
		/** モデルトーク **/
		public TUTORIALPROGRESS_MODELTALK[] modelTalk {
			// Returns the array reference itself, so every copy of a TUTORIALPROGRESS shares this
			// array, and writes to its elements reach the record held in the accessor's list; a
			// default struct has null here.
			get { return _modelTalk; }
			private set{ _modelTalk = value; }
		}

		/** 再帰的にデータ展開を行って構造体に入れる **/
		public void AttachData( Stream stream, AccessorBase<TUTORIALPROGRESS> accessor){
			// The reader wraps the stream at the position attach seeked to and is not disposed
			// here, so the MemoryStream that attach owns stays open for the next record.
			BinaryReader bin = new BinaryReader(stream);
			// Six 4-byte scalars come first (24 bytes), then three model talk entries of 76 bytes
			// each, so one record reads 24 + 3 × 76 = 252 bytes from its start offset.
			_uid                       = bin.ReadUInt32();
			_message                       = bin.ReadUInt32();
			_screenRatio               = bin.ReadSingle();
			_charaName                 = bin.ReadUInt32();
			_voice                     = bin.ReadUInt32();
			_voiceWait                 = bin.ReadSingle();
			// Each record gets its own new array, so records never share model talk entries.
			_modelTalk                 = new TUTORIALPROGRESS_MODELTALK[MODELTALK_NUMBER];
			for(var i=0; i<MODELTALK_NUMBER; ++i){
				// Calling AttachData on the array element itself fills the stored struct in place;
				// copying the element to a local first would fill only the copy.
				_modelTalk[i].AttachData( bin,accessor);
			}
		}
	}

	/// <summary>
	/// Holds the decoded records in a list plus a uid index; a successful attach has to come before
	/// any lookup, since _uidtable is assigned only there.
	/// </summary>
	[System.Serializable]
	public class TutorialProgress_accessor : AccessorBase<TUTORIALPROGRESS>{
		
		/// <summary>
		/// Maps each record's uid to its position in _table; both are filled in the same loop, so
		/// value i always points at the i-th record read.
		/// </summary>
		private Dictionary<uint, int> _uidtable;

		public TutorialProgress_accessor() : base(){}
		/// <summary>
		/// The status from attach is not kept here; use the parameterless constructor and call
		/// attach to see a negative header status.
		/// </summary>
		public TutorialProgress_accessor( byte[] tableheader ){ attach(tableheader); }
		public override int attach( byte[] tableheader ){
			// A negative status from the base header check returns before _table and _uidtable are
			// touched.
			int status = _attach_header( tableheader, "TutorialProgress_accessor", 0 );
			if( status < 0 ) return status;

			using(MemoryStream stream = new MemoryStream(tableheader)){
				// Records start at GetTableDataOffset and lie GetTableSize bytes apart; with an
				// offset of 64 and a size of 252, the record with i = 2 starts at 64 + 2 × 252 =
				// 568.
				int offset = GetTableDataOffset();
				int diff = GetTableSize();
				_table = new List<TUTORIALPROGRESS>();
				_uidtable = new Dictionary<uint, int>();
				for(uint i=0; i<GetSize(); ++i){
					TUTORIALPROGRESS table;
					table = new TUTORIALPROGRESS();
					// Seeking to each record's start means reading does not depend on how many
					// bytes AttachData consumed, so a stride larger than 252 just skips the rest.
					stream.Seek( offset, System.IO.SeekOrigin.Begin );
					table.AttachData(stream, this);
					_table.Add( table);
					// Dictionary.Add throws ArgumentException on a repeated uid, which ends attach
					// partway with the tables partly filled.
					_uidtable.Add( table.uid, (int)i);
					offset += diff;
				}
			}
			return 0;
		}

		/// <summary>
		/// Yields uids in the dictionary's enumeration order, which is not guaranteed to be the
		/// order of the file.
		/// </summary>
		public IEnumerator<uint> GetEnumerator(){
			foreach( KeyValuePair<uint,int> kvp in _uidtable ){
				yield return kvp.Key;
			}
		}

		public TUTORIALPROGRESS this[uint uid] {
			get {
				// An unknown uid raises KeyNotFoundException here, which is caught and written to
				// the console instead of reaching the caller.
				try{
					return _table[ _uidtable[uid] ];
				} catch( Exception e ){
					Console.WriteLine(e);
				}
				// The fallback has uid 0, the same value as None, and a null modelTalk, so check
				// HasUIDRecord first when uid 0 or model talk data matters.
				return new TUTORIALPROGRESS();
			}
		}

		public bool HasUIDRecord( uint uid ){
			return _uidtable.ContainsKey( uid );
		}


		public uint get_uid( uint uid ){
			// Unlike the indexer, these getters let KeyNotFoundException escape for an unknown
			// uid; for a known uid this returns the value passed in.
			return _table[ _uidtable[uid] ].uid;
		} 


		public uint get_message( uint uid ){
			return _table[ _uidtable[uid] ].message;
		} 


		public float get_screenRatio( uint uid ){
			return _table[ _uidtable[uid] ].screenRatio;
		} 


		public uint get_charaName( uint uid ){
			return _table[ _uidtable[uid] ].charaName;
		} 


		public uint get_voice( uint uid ){
			return _table[ _uidtable[uid] ].voice;
		} 


		public float get_voiceWait( uint uid ){
			return _table[ _uidtable[uid] ].voiceWait;
		} 


		public uint get_modelTalk_CharaId( uint uid, int idx ){
			// idx selects a model talk entry and must be 0 to MODELTALK_NUMBER - 1, that is 0 to
			// 2; any other value throws IndexOutOfRangeException from the array.
			return _table[ _uidtable[uid] ].modelTalk[idx].CharaId;
		} 


		public float get_modelTalk_firstLineStartTtime( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].firstLineStartTtime;
		} 


		public string get_modelTalk_firstLineStartTrigger_Boby( uint uid, int idx ){
			// Returns the string already resolved during attach; no lookup into string data
			// happens here.
			return _table[ _uidtable[uid] ].modelTalk[idx].firstLineStartTrigger_Boby;
		} 


		public string get_modelTalk_firstLineStartTrigger_Head( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].firstLineStartTrigger_Head;
		} 


		public string get_modelTalk_firstLineStartTrigger_Hair( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].firstLineStartTrigger_Hair;
		} 


		public float get_modelTalk_firstLineMiddleTtime( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].firstLineMiddleTtime;
		} 


		public string get_modelTalk_firstLineMiddleTrigger_Boby( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].firstLineMiddleTrigger_Boby;
		} 


		public string get_modelTalk_firstLineMiddleTrigger_Head( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].firstLineMiddleTrigger_Head;
		} 


		public string get_modelTalk_firstLineMiddleTrigger_Hair( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].firstLineMiddleTrigger_Hair;
		} 


		public float get_modelTalk_secondLineStartTtime( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].secondLineStartTtime;
		} 


		public string get_modelTalk_secondLineStartTrigger_Boby( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].secondLineStartTrigger_Boby;
		} 


		public string get_modelTalk_secondLineStartTrigger_Head( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].secondLineStartTrigger_Head;
		} 


		public string get_modelTalk_secondLineStartTrigger_Hair( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].secondLineStartTrigger_Hair;
		} 


		public float get_modelTalk_secondLineMiddleTtime( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].secondLineMiddleTtime;
		} 


		public string get_modelTalk_secondLineMiddleTrigger_Boby( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].secondLineMiddleTrigger_Boby;
		} 


		public string get_modelTalk_secondLineMiddleTrigger_Head( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].secondLineMiddleTrigger_Head;
		} 


		public string get_modelTalk_secondLineMiddleTrigger_Hair( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].secondLineMiddleTrigger_Hair;
		} 


		public float get_modelTalk_X( uint uid, int idx ){
			// Same uid and idx rules as the other model talk getters.
			return _table[ _uidtable[uid] ].modelTalk[idx].X;
		} 


		public float get_modelTalk_Y( uint uid, int idx ){
			return _table[ _uidtable[uid] ].modelTalk[idx].Y;
		} 

	}
}
