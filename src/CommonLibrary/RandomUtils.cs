/*
 * Builds a string of the given length by picking characters from chars uniformly, with repeats
 * allowed.
 */
using System.Text;
using UnityEngine;

namespace CommonLibrary
{
	/// <summary>
	/// 乱数を使う処理
	/// </summary>
	public static class RandomUtils
	{
		/// <summary>
		/// 指定した文字からランダムに選んだ文字列を作る
		/// </summary>
		public static string GenerateRandomPassword(int length, string chars)
		{
			var builder = new StringBuilder(length);
			for (int i = 0; i < length; i++)
			{
				// The integer Random.Range excludes its maximum, so the index stays in
				// 0..chars.Length-1. A length of 0 gives an empty string.
				builder.Append(chars[Random.Range(0, chars.Length)]);
			}
			return builder.ToString();
		}
	}
}
