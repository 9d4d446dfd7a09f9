using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;


namespace Velrotra.Smart
{
	public static class GlobalFunctions
	{
		/// <summary>
		/// Возвращает значение, если оно не равно <c>DBNull</c>,
		/// а в противном случае возвращает другое указанное значение.
		/// </summary>
		/// <typeparam name="T">Тип возвращаемого значения.</typeparam>
		/// <param name="value">Значение для проверки.</param>
		/// <param name="defaultValue">Значение для возврат, если <i>value</i> = <c>DBNull</c>.</param>
		public static T CheckDBNull<T>(object value, T defaultValue)
		{
			return (value is DBNull) ? defaultValue : (T)value;
		}

		private static string HashToString(byte[] hash)
		{
			StringBuilder sb = new StringBuilder();
			foreach(byte b in hash)
				sb.Append(b.ToString("X2"));
			return sb.ToString();
		}

		public static string CalculateMD5Hash(string input)
		{
			using(MD5 md5 = MD5.Create())
			{
				byte[] inputBytes = Encoding.Unicode.GetBytes(input);
				return HashToString(md5.ComputeHash(inputBytes));
			}
		}

		public static string CalculateMD5Hash(Stream stream)
		{
			using(MD5 md5 = MD5.Create())
				return HashToString(md5.ComputeHash(stream));
		}
	}
}
