/*
 * Encrypts and decrypts byte arrays and strings with 128-bit Rijndael. The key and IV are derived
 * again on every call from the fixed password and salt through Rfc2898DeriveBytes with 1000
 * iterations. Both directions derive them from the same constants in the same order, so any output
 * of EncryptBytes decrypts with DecryptBytes. The string methods wrap that pair with UTF-8 and
 * Base64, so EncryptString and DecryptString round-trip.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CommonLibrary
{
	/// <summary>
	/// AES暗号化
	/// </summary>
	public class AesManager
	{
		/// <summary>暗号化パスワード</summary>
		private static readonly string Password = "ENCRYPTION_PASSWORD_PLACEHOLDER";
		/// <summary>暗号化ソルト</summary>
		private static readonly string Salt     = "ENCRYPTION_SALT_PLACEHOLDER";

		/// <summary>キーの長さ</summary>
		private static readonly int RijndaelKeySize   = 128;
		/// <summary>IVの長さ</summary>
		private static readonly int RijndaelBlockSize = 128;
		/// <summary>リピート回数</summary>
		private static readonly int RepeatCount       = 1000;

		public AesManager() {}

		/// <summary>
		/// 暗号 (Bytes)
		/// </summary>
		/// <param name="srcBytes">元Bytes</param>
		/// <returns>暗号化Bytes</returns>
		public static byte[] EncryptBytes(byte[] srcBytes)
		{
			// A 128-bit block size makes this Rijndael instance equivalent to AES, and its
			// defaults are CBC mode with PKCS7 padding.
			var aes = new RijndaelManaged();
			// キーの長さ (128bit)
			aes.KeySize   = RijndaelKeySize;
			// IVの長さ
			aes.BlockSize = RijndaelBlockSize;

			// パスワードから共有キーと初期化ベクトルを作成
			// saltを決める
			var salt = Encoding.UTF8.GetBytes(Salt);
			// Rfc2898DeriveBytesクラスを使用してパスワードと塩で鍵(キーと初期化ベクトル)を作成する
			var deriveBytes = new Rfc2898DeriveBytes(Password, salt);
			// リピート回数
			deriveBytes.IterationCount = RepeatCount;

			// 共有キーと初期化ベクトルを生成する
			aes.Key = deriveBytes.GetBytes(aes.KeySize / 8);
			// Key and IV come from one derived byte stream: the first 16 bytes become the key and
			// the next 16 the IV, so DecryptBytes must request them in this same order.
			aes.IV  = deriveBytes.GetBytes(aes.BlockSize / 8);

			// 暗号化
			var encryptor = aes.CreateEncryptor();
			// PKCS7 padding rounds the output up to the next 16-byte block and always adds at
			// least one byte: 5 input bytes give 16, and 16 give 32.
			var dest = encryptor.TransformFinalBlock(srcBytes, 0, srcBytes.Length);
			encryptor.Dispose ();

			return dest;
		}

		/// <summary>
		/// 暗号 (String)
		/// </summary>
		/// <param name="srcString">元文字列</param>
		/// <returns>暗号化文字列</returns>
		public static string EncryptString(string srcString)
		{
			var srcBytes = Encoding.UTF8.GetBytes(srcString);
			srcBytes   = EncryptBytes(srcBytes);
			return Convert.ToBase64String(srcBytes);
		}

		/// <summary>
		/// 複合 (Bytes)
		/// </summary>
		/// <param name="srcBytes">暗号化Bytes</param>
		/// <returns>元Bytes</returns>
		public static byte[] DecryptBytes(byte[] srcBytes)
		{
			var aes = new RijndaelManaged();
			// キーの長さ (128bit)
			aes.KeySize   = RijndaelKeySize;
			// IVの長さ
			aes.BlockSize = RijndaelBlockSize;

			// パスワードから共有キーと初期化ベクトルを作成
			// saltを決める
			var salt = Encoding.UTF8.GetBytes(Salt);
			// Rfc2898DeriveBytesクラスを使用してパスワードと塩で鍵(キーと初期化ベクトル)を作成する
			var deriveBytes = new Rfc2898DeriveBytes(Password, salt);
			// リピート回数
			deriveBytes.IterationCount = RepeatCount;

			// 共有キーと初期化ベクトルを生成する
			aes.Key = deriveBytes.GetBytes(aes.KeySize / 8);
			aes.IV  = deriveBytes.GetBytes(aes.BlockSize / 8);

			// 複合化
			var decryptor = aes.CreateDecryptor ();
			// Input whose length is not a multiple of 16, or whose final padding is not valid
			// PKCS7, raises CryptographicException here.
			var dest = decryptor.TransformFinalBlock(srcBytes, 0, srcBytes.Length);
			decryptor.Dispose();

			return dest;
		}

		/// <summary>
		/// 複合 (String)
		/// </summary>
		/// <param name="srcString">暗号化文字列</param>
		/// <returns>元文字列</returns>
		public static string DecryptString(string srcString)
		{
			// Throws FormatException when the input is not valid Base64.
			var srcBytes = Convert.FromBase64String(srcString);
			srcBytes   = DecryptBytes(srcBytes);
			return Encoding.UTF8.GetString(srcBytes);
		}
	}
}
