/*
 * Wraps AES with a 256-bit key and 128-bit block. Key and IV are derived once in the constructor
 * with PBKDF2, and the object transforms byte arrays or strings in either direction. The string
 * overload handles plaintext as UTF-8 and ciphertext as lowercase hex, then delegates to the byte
 * overload, which returns null on a CryptographicException.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace brivovio
{
	//-------------------------------------------------------
	//AES暗号による複合化処理
	//-------------------------------------------------------
	public class TBCryptoAES {
		private RijndaelManaged _rijndael;									//リンダルマン暗号化アルゴリズム

		private static int keySize = 256;										//暗号キー　256固定
		private static int blockSize = 128;									//ブロックサイズ　128固定

		//モード　暗号的変換
		public enum Mode {
			Encrypt,															//暗号化
			Decrypt,															//複合化
		}

		//Constructor
		public TBCryptoAES( string key, string pass ) {
			// マネージ暗号化アルゴリズムの、具象クラスの初期化
			_rijndael = new RijndaelManaged();										//リンダルマン暗号化アルゴリズム
			_rijndael.KeySize   = keySize;											//キーサイズ（ビット単位）
			_rijndael.BlockSize = blockSize;										//ブロックサイズ（ビット単位）

			// stringをbyte[]に変換
			byte[] bytes = Encoding.UTF8.GetBytes( pass );							//byte配列に変換

			//  暗号化キーを含むアルゴリズムキーと初期化ベクトルを設定
			Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes( key, bytes );	//key、パスワード、1000回折り返し
			// The key argument is the PBKDF2 password and the UTF-8 bytes of pass are its salt.
			// Both sides must use the same iteration count to derive the same bytes.
			deriveBytes.IterationCount = 1000;										//折り返し回数
			// Key and IV come from one derived stream in order: the first 32 bytes become the key
			// and the next 16 the IV. Swapping these two calls would change both.
			_rijndael.Key = deriveBytes.GetBytes( _rijndael.KeySize / 8 );			//取得した暗号キーをリンダルマンのKeyに代入する
			_rijndael.IV  = deriveBytes.GetBytes( _rijndael.BlockSize / 8 );		//取得した暗号キーをリンダルマンのIVに代入する
		}

		/// 暗号的変換
		public byte[] Transform( byte[] src, Mode mode ) {
			try {
				ICryptoTransform transform; //暗号化・複合化実行オブジェクト

				switch ( mode ) {
				case Mode.Encrypt:
					transform = _rijndael.CreateEncryptor(); //暗号化
					break;
				case Mode.Decrypt:
					transform = _rijndael.CreateDecryptor(); //複合化
					break;
				default:
					return null;
				}
				// The whole input is one final block, so padding (PKCS7 by default) is added on
				// encrypt and checked on decrypt. A wrong key or corrupt data fails here.
				byte[] bytes = transform.TransformFinalBlock( src, 0, src.Length );	//バイト配列で暗号化、複合化を実行する
				transform.Dispose();												//暗号化・複合化オブジェクトを破棄
				return bytes;
			}
			catch ( CryptographicException e ) {
				Debug.LogError( "複合化失敗：" + e);
				return null;
			}
		}

		/// 暗号的変換
		/// <param name="src">変換したい文字列</param>
		/// <param name="mode">暗号化・複合化</param>
		/// <returns>文字列</returns>
		public string Transform( string src, Mode mode ) {
			if ( mode == Mode.Encrypt ) {
				byte[] bytes = Encoding.UTF8.GetBytes( src ); //byte配列供にエンコードする
				byte[] transformed = Transform( bytes, mode ); //バイト配列で暗号化・複合化を実行する

				StringBuilder backTransformed = new StringBuilder();
				foreach( byte b in transformed ) {
					// Two hex digits per byte, so 16 ciphertext bytes become 32 characters.
					backTransformed.Append( b.ToString( "x2" ) );
				}
				return backTransformed.ToString();
			}
			else {
				// Each character pair becomes one byte, and an odd trailing character is ignored.
				// A non-hex pair makes Convert.ToByte throw a FormatException that is not caught
				// here.
				int len = src.Length / 2;
				byte[] bytes = new byte[ len ];
				for ( int i = 0; i < len; i++ ) {
					bytes[ i ] = Convert.ToByte( src.Substring( i * 2, 2 ), 16 );
				}
				byte[] transformed = Transform( bytes, mode ); //バイト配列で暗号化・複合化を実行する
				if ( transformed == null ) {
					return null;
				}
				return Encoding.UTF8.GetString( transformed );
			}
		}
	};
}
