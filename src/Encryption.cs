using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SqlMyTunesiTunes
{
	/// <summary>
	/// Symmetric encryption of short texts with a password. The key and IV are derived from the
	/// password with a fixed salt, so the same text and password always give the same Base64
	/// output. The program's own secrets are held here only in encrypted form and are opened with
	/// Decrypt(Passes[i], Pass).
	/// </summary>
	internal static class Encryption
	{
		public static readonly string Pass = "SqlMyTunesiTunes.Encryption";
		/// <summary>
		/// [0] opens stored passwords and the trial record; [1] is what licence keys are made from.
		/// </summary>
		public static readonly string[] Passes = new string[]
		{
			"3fQnINcXVI40BoZXyI3uRt+YSrZ0U1a+iA0BZ9KTkkaBzK0IVDBog3fZ1/IDFnlN",
			"6s8l/0Yf2XhtBVflMiN0CT68nvMwdqwmvrjBQmoN5CAe5bKwSWlrEtMs6SS9AYb9"
		};

		private static readonly byte[] Salt = Encoding.ASCII.GetBytes("SqlMyTunes for iTunes");

		public static string Encrypt(string text, string password)
		{
			using (SymmetricAlgorithm cipher = CreateCipher(password))
			using (MemoryStream ms = new MemoryStream())
			{
				using (CryptoStream cs = new CryptoStream(ms, cipher.CreateEncryptor(), CryptoStreamMode.Write))
				{
					byte[] data = Encoding.UTF8.GetBytes(text);
					cs.Write(data, 0, data.Length);
				}
				return Convert.ToBase64String(ms.ToArray());
			}
		}

		public static string Decrypt(string text, string password)
		{
			using (SymmetricAlgorithm cipher = CreateCipher(password))
			using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(text)))
			using (CryptoStream cs = new CryptoStream(ms, cipher.CreateDecryptor(), CryptoStreamMode.Read))
			using (StreamReader sr = new StreamReader(cs, Encoding.UTF8))
			{
				return sr.ReadToEnd();
			}
		}

		/// <summary>
		/// The MD5 of the text's UTF-8 bytes as upper-case hex.
		/// </summary>
		public static string TextToMD5(string text)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
				StringBuilder sb = new StringBuilder(hash.Length * 2);
				foreach (byte b in hash)
					sb.Append(b.ToString("X2"));
				return sb.ToString();
			}
		}

		private static SymmetricAlgorithm CreateCipher(string password)
		{
			Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(password, Salt, 1000);
			Aes aes = Aes.Create();
			aes.Key = derived.GetBytes(32);
			aes.IV = derived.GetBytes(16);
			return aes;
		}
	}
}
