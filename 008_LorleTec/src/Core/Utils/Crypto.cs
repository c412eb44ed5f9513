/*
 * Provides MD5 hex digests of files and strings, reversible RC2 encoding of passwords to Base64, a
 * password strength check, and MD5 password hashing, comparison and random generation.
 * EncodePassword and DecodePassword are a pair. Encode writes a 4-byte little-endian character
 * count ahead of the UTF-8 bytes, and decode reads that count back to trim the decrypted text.
 * Both read the shared static StorePlaintextPasswords flag and pass strings through unchanged when
 * it is set, so the flag must hold the same value when a password is encoded and when it is
 * decoded.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Linq;

namespace LorleTec.Core.Utils
{
    internal class Crypto
    {
        // Key/IV pair used to encrypt passwords
        private static readonly string scrambleIV  = "UExBQ0VITEQ=";
        private static readonly string scrambleKey = "UExBQ0VIT0xERVJfS0VZIQ==";
        /// <summary>
        /// Computed during type initialization, where initializers run in textual order, so the key
        /// and IV strings above must be declared before it. The flag is still false here, so this
        /// always holds the RC2-encoded form of "".
        /// </summary>
        public static readonly string EmptyPassword = EncodePassword("");
        /// <summary>
        /// Public and mutable, and read on every call to EncodePassword and DecodePassword.
        /// </summary>
        public static bool StorePlaintextPasswords = false;
		
		/// <summary>
		/// Returns 32 uppercase hex characters. "X" drops the leading zero, so PadLeft restores it:
		/// byte 0x0A gives "A", which becomes "0A".
		/// </summary>
		public static string ComputeMD5Hash(string filename) {
			MD5 md5 = MD5.Create();
			StringBuilder sb = new StringBuilder();

			// Compute hash of a given file
			using (Stream file = File.OpenRead(filename))
				foreach (byte b in md5.ComputeHash(file))
					sb.Append(b.ToString("X").PadLeft(2, '0'));
		
			return sb.ToString();
		}

		/// <summary>
		/// Hashes the UTF-16LE bytes of the string, so the digest differs from hashing the same
		/// text saved as a UTF-8 file. A null string throws from GetBytes.
		/// </summary>
		public static string ComputeDataMD5Hash(string data) {
			MD5 md5 = MD5.Create();
			StringBuilder sb = new StringBuilder();

			// Compute hash of a given data buffer
			foreach (byte b in md5.ComputeHash(Encoding.Unicode.GetBytes(data)))
				sb.Append(b.ToString("X").PadLeft(2, '0'));
		
			return sb.ToString();
		}
		
		public static string EncodePassword(string password) {
			if (StorePlaintextPasswords)
				return (password);

			// A null password is encoded as an empty string
			if (password == null)
				password = "";

			// Encode the password into a byte vector
			UTF8Encoding encoding = new UTF8Encoding();
			RC2CryptoServiceProvider RC2 = new RC2CryptoServiceProvider();
			byte[] plaintextPw = encoding.GetBytes(password);

			// Encrypt the password and return as a Base-64 encoded string
			ICryptoTransform encryptor = RC2.CreateEncryptor(Convert.FromBase64String(scrambleKey), Convert.FromBase64String(scrambleIV));
			MemoryStream memoryStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write);

			// A scrambled password takes 4 bytes more to store the length
			byte[] buffer = new byte [4];
			// Stores the character count, not the byte count, low byte first: a length of 300
			// gives 0x2C, 0x01, 0x00, 0x00.
			buffer[0] = (byte) (password.Length & 0xFF);
			buffer[1] = (byte) ((password.Length >>8) & 0xFF);
			buffer[2] = (byte) ((password.Length >>16) & 0xFF);
			buffer[3] = (byte) ((password.Length >>24) & 0xFF);
			cryptoStream.Write(buffer, 0, 4);

			cryptoStream.Write(plaintextPw, 0, plaintextPw.Length);
			// Writes the padded final block. Without it the memory stream would lack the last
			// cipher block, and decryption would fail.
			cryptoStream.FlushFinalBlock();
			byte[] encryptedPassword = memoryStream.ToArray();

			return Convert.ToBase64String(encryptedPassword);
		}
		
		/// <summary>
		/// Verifica la validità di una password
		/// </summary>
		/// <param name="password">Password di cui verificare la validità</param>
		/// <param name="reason">Nell'uscita, motivo dell'invalidità</param>
		/// <returns>True se valida</returns>
		public static bool IsStrongPassword(string password, out string reason) {
			bool result = false;

			reason = string.Empty;
			// Rules are checked in order and only the first failing one is reported.
			// FirstOrDefault returning '\0' means no character matched. A letter without case
			// matches both the uppercase and the lowercase test.
			if (string.IsNullOrEmpty(password))
				reason = "password vuota";
			else if (password.Length < 6)
				reason = "la password deve essere lunga almeno 6 caratteri";
			else if (password.FirstOrDefault(c => char.IsDigit(c)) == '\0')
				reason = "la password deve contenere almeno una cifra";
			else if (password.FirstOrDefault(c => char.IsLetter(c) && c.ToString().ToUpper() == c.ToString()) == '\0' )
				reason = "la password deve contenere almeno una lettera maiuscola";
			else if (password.FirstOrDefault(c => char.IsLetter(c) && c.ToString().ToLower() == c.ToString()) == '\0' )
				reason = "la password deve contenere almeno una lettera minuscola";
			else if (password.FirstOrDefault(c => char.IsPunctuation(c) || char.IsSymbol(c)) == '\0' )
				reason = "la password deve contenere almeno un simbolo";
			else
				result = true;

			return result;
		}

		public static string DecodePassword(string base64EncryptedPassword) {
			// A null input gives null. Otherwise the Base64 text is decoded first, so malformed
			// text throws FormatException.
			if (base64EncryptedPassword == null)
				return null;
			else if (StorePlaintextPasswords)
				return (base64EncryptedPassword);
			else
				return DecodePassword(Convert.FromBase64String(base64EncryptedPassword));
		}

		private static string DecodePassword(byte[] encryptedPassword) {
			// An empty Base64 string decodes to zero bytes and yields null rather than "".
			if (encryptedPassword.Length == 0)
				return null;

			byte[] plaintext;
			UTF8Encoding encoding = new UTF8Encoding();
			RC2CryptoServiceProvider RC2 = new RC2CryptoServiceProvider();

			ICryptoTransform decryptor = RC2.CreateDecryptor(Convert.FromBase64String(scrambleKey), Convert.FromBase64String(scrambleIV));
			MemoryStream memoryStream = new MemoryStream(encryptedPassword);
			CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);

			// Decrypt the scrambled password byte vector and convert the result into a string
			plaintext = new byte [encryptedPassword.Length - 4];

			byte[] buffer = new byte [4];
			cryptoStream.Read(buffer, 0, 4);
			cryptoStream.Read(plaintext, 0, plaintext.Length);
			// Rebuilds the little-endian count written by EncodePassword: 0x2C | 0x01<<8 = 300.
			int length = buffer[0] | (buffer[1] << 8) | (buffer[2] << 16) | (buffer[3] << 24);

			// Unpack the 4-byte encoded length
			return encoding.GetString(plaintext, 0, plaintext.Length).Substring(0, length);
		}

		/// <summary>
		/// Returns the MD5 digest of the password bytes as a hex string, in the form MatchPasswords
		/// expects.
		/// </summary>
		public static string HashPassword(string password) {
			byte[] passwordBytes = Conversions.ToByteArray(password);
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] bytes = md5.ComputeHash(passwordBytes);

			return Conversions.ToHexString(bytes);
		}

		public static bool MatchPasswords(string passwordHashA, string passwordHashB) {
			byte[] rawHashA = Conversions.HexStringToBytes(passwordHashA);		
			byte[] rawHashB = Conversions.HexStringToBytes(passwordHashB);		

			// Both inputs must decode to 16 bytes, the size of an MD5 digest.
			if (rawHashA.Length != 16)
				throw new ArgumentException("Il parametro non è un hash valido", "passwordA");

			if (rawHashB.Length != 16)
				throw new ArgumentException("Il parametro non è un hash valido", "passwordB");

			bool result = true;

			// Stops at the first differing byte.
			for (int i = 0; i < rawHashA.Length; i++) {
				if (rawHashA[i] != rawHashB[i]) {
					result = false;
					break;
				}
			}
			
			return result;
		}

		/// <summary>
		/// Picks each of the length characters independently from the 64-character alphabet. A
		/// length of 0 gives an empty string, and a negative length throws from Enumerable.Repeat.
		/// </summary>
		public static string GeneratePassword(int length) {
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!?abcdefghijklmnopqrstuvwxyz";
			using (var random = new RNGCryptoServiceProvider()) {
				return new string(Enumerable.Repeat(chars, length)
					.Select(s => s[NextIndex(random, s.Length)]).ToArray());
			}
		}

		private static int NextIndex(RandomNumberGenerator random, int max) {
			byte[] buffer = new byte [4];
			random.GetBytes(buffer);
			// Reads four random bytes as a uint and reduces them modulo max: with max 64 the index
			// lies in 0..63.
			return (int) (BitConverter.ToUInt32(buffer, 0) % (uint) max);
		}
    }
}
