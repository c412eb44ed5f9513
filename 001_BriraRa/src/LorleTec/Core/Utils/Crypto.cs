/*
 * Provides static credential helpers: reversible RC2 encoding of passwords to Base64 and back, MD5
 * hashing of passwords, files and text into hex strings, a rule-based strength check with Italian
 * messages, and random password generation. EncodePassword and DecodePassword form a pair. The
 * encoded form is a 4-byte little-endian length header followed by the UTF-8 bytes, encrypted with
 * a fixed key and IV, and decoding reads the header back to trim the text. The static
 * StorePlaintextPasswords flag is read by both, so it must have the same value when a password is
 * encoded and when it is decoded. HashPassword produces the form that MatchPasswords compares.
 */
namespace LorleTec.Core.Utils
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    ///<summary>
    /// Encrypt and decrypt a string using an RC2 algorithm.
    /// </summary>
    class Crypto
    {
        /// <summary>
        /// If this is true, don't encrypt passwords.
        /// </summary>
        public static bool StorePlaintextPasswords
            = false;


        /// <summary>
        /// The empty password.
        /// </summary>
        public readonly static string EmptyPassword = EncodePassword("");

        #region Scramble key and IV

        /// <summary>
        /// Both constants are Base64 text that is converted to bytes on every call, so encode and
        /// decode always use the same key and IV.
        /// </summary>
        private const string scrambleIV = "AAAAAAAAAAA=";
        private const string scrambleKey = "AAAAAAAAAAAAAAAAAAAAAA==";

        #endregion

        #region Decode and encode methods

        /// <summary>
        /// Encodes the specified password.
        /// </summary>
        /// <param name="password">The password to encode.</param>
        /// <returns></returns>
        public static string EncodePassword(string password)
        {
            // EmptyPassword is initialized while this flag is still false, so it always holds the
            // encrypted form even if the flag is set later.
            if (StorePlaintextPasswords)
                return password;

            // Null is treated as empty only in encrypted mode; in plaintext mode null is returned
            // unchanged.
            if (password == null) password = "";

            // Raw pass bytes
            UTF8Encoding encoding = new UTF8Encoding();
            // The UTF-8 byte count can exceed password.Length for non-ASCII text, but the header
            // stores the character count because DecodePassword trims by characters.
            byte[] rawPass = encoding.GetBytes(password);

            // encrypt
            RC2CryptoServiceProvider rc2 = new RC2CryptoServiceProvider();
            ICryptoTransform encryptor = rc2.CreateEncryptor(Convert.FromBase64String(scrambleKey), Convert.FromBase64String(scrambleIV));

            MemoryStream msEncrypt = new MemoryStream();
            CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write);

            // write side padding
            // our ciphertext will be bigger than our plaintext as it has
            // size bytes appended to it
            byte[] size = new byte[4];
            // Little-endian length header; for example, "abc" gives 3,0,0,0.
            size[0] = (byte)(password.Length >> 0 & 0xFF);
            size[1] = (byte)(password.Length >> 8 & 0xFF);
            size[2] = (byte)(password.Length >> 16 & 0xFF);
            size[3] = (byte)(password.Length >> 24 & 0xFF);
            csEncrypt.Write(size, 0, 4);

            // write password
            csEncrypt.Write(rawPass, 0, rawPass.Length);
            // Required to write the final padded block; without it the output would be truncated
            // and could not be decrypted. With the library's default padding, "abc" (7 plaintext
            // bytes) becomes one 8-byte block, or 12 Base64 characters.
            csEncrypt.FlushFinalBlock();

            return Convert.ToBase64String(msEncrypt.ToArray());
        }
        /// <summary>
        /// Checks the rules in order and stops at the first failure, putting its Italian message in
        /// reason; reason is empty only when the method returns true.
        /// </summary>
        public static bool IsStrongPassword(string password, out string reason)
        {
            bool bRet = false;
            reason = "";
            // Each later FirstOrDefault test compares against 0 because the default char '\0'
            // means no character matched.
            if (string.IsNullOrEmpty(password))
                reason = "password vuota";
            else
            if (password.Length < 6)
                reason = "la password deve essere lunga almeno 6 caratteri";
            else
                if (password.FirstOrDefault(c => char.IsDigit(c)) == 0)
                reason = "la password deve contenere almeno una cifra";
            else
                    if (password.FirstOrDefault(c => (char.IsLetter(c) && c.ToString().ToUpper() == c.ToString())) == 0)
                reason = "la password deve contenere almeno una lettera maiuscola";
            else
                        if (password.FirstOrDefault(c => char.IsLetter(c) && c.ToString().ToLower() == c.ToString()) == 0)
                reason = "la password deve contenere almeno una lettera minuscola";
            else
                            if (password.FirstOrDefault(c => (char.IsPunctuation(c) || char.IsSymbol(c))) == 0)
                reason = "la password deve contenere almeno un simbolo";
            else
                bRet = true;
            return bRet;
        }
        /// <summary>
        /// Decodes the specified password.
        /// </summary>
        /// <param name="base64EncryptedPassword">The base64 encrypted password.</param>
        /// <returns></returns>
        public static string DecodePassword(string base64EncryptedPassword)
        {
            if (base64EncryptedPassword == null)
                return null;

            // Null is tested first, so null stays null whatever the flag is.
            if (StorePlaintextPasswords)
                return base64EncryptedPassword;

            return DecodePassword(Convert.FromBase64String(base64EncryptedPassword));
        }

        /// <summary>
        /// Decodes the password.
        /// </summary>
        /// <param name="encryptedPassword">The encrypted password.</param>
        /// <returns></returns>
        private static string DecodePassword(byte[] encryptedPassword)
        {
            // An empty string decodes to null here. EncodePassword("") is never empty because of
            // the 4-byte header, so it decodes to "".
            if (encryptedPassword.Length == 0)
                return null;

            // Raw pass bytes
            byte[] rawPass;
            UTF8Encoding encoding = new UTF8Encoding();

            // decrypt
            RC2CryptoServiceProvider rc2 = new RC2CryptoServiceProvider();
            ICryptoTransform decryptor = rc2.CreateDecryptor(Convert.FromBase64String(scrambleKey), Convert.FromBase64String(scrambleIV));

            MemoryStream msEncrypt = new MemoryStream(encryptedPassword);
            CryptoStream csEncrypt = new CryptoStream(msEncrypt, decryptor, CryptoStreamMode.Read);

            // read side pad to get actual size
            rawPass = new byte[encryptedPassword.Length - 4];
            // rawPass is sized from the ciphertext, which includes padding, so it can be longer
            // than the real text; bytes that the stream does not fill stay zero.
            byte[] size = new byte[4];
            csEncrypt.Read(size, 0, 4);

            // read password
            csEncrypt.Read(rawPass, 0, rawPass.Length);

            // Rebuilds the length that EncodePassword wrote. For "abc", rawPass is 4 bytes holding
            // 'a','b','c',0; the zero decodes to '\0' and Substring(0, 3) drops it.
            int wordSize = size[0] << 0 | size[1] << 8 | size[2] << 16 | size[3] << 24;
            return encoding.GetString(rawPass, 0, rawPass.Length).Substring(0, wordSize);
        }


        /// <summary>
        /// Creates an hashed password in a 128-bits, 32-char HEX string
        /// </summary>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public static string HashPassword(string password)
        {
            // Conversions is a helper not shown here; the 16-byte MD5 digest is turned into a hex
            // string by the same helper at the end.
            byte[] raw = Conversions.ToByteArray(password);

            MD5 md5 = new MD5CryptoServiceProvider();

            byte[] passHash = md5.ComputeHash(raw);

            return Conversions.ToHexString(passHash);
        }


        /// <summary>
        /// This function confronts two passwords and returns true if they
        /// match (false otherwise).
        /// Both passwords must be expressed as a 128-bit, 32-char HEX string
        /// </summary>
        /// <param name="passwordHashA">The password hash A.</param>
        /// <param name="passwordHashB">The password hash B.</param>
        /// <returns></returns>
        public static bool MatchPasswords(string passwordHashA, string passwordHashB)
        {
            byte[] rawHashA = Conversions.HexStringToBytes(passwordHashA);
            byte[] rawHashB = Conversions.HexStringToBytes(passwordHashB);

            // MD5 digests are exactly 16 bytes, so both inputs must decode to 16 bytes or an
            // ArgumentException is thrown.
            if (rawHashA.Length != 16)
                throw new ArgumentException("Il parametro non è un hash valido", "passwordA");

            if (rawHashB.Length != 16)
                throw new ArgumentException("Il parametro non è un hash valido", "passwordB");

            bool matches = true;

            // Returns false as soon as a byte differs; the length checks above guarantee both
            // arrays have 16 entries.
            for (int i = 0; i < rawHashA.Length; i++)
            {
                if (rawHashA[i] != rawHashB[i])
                {
                    matches = false;
                    break;
                }
            }
            return matches;
        }
        #endregion



        /// <summary>
        /// Hashes the file's contents as a stream, so large files are not loaded whole; a missing
        /// file throws from File.OpenRead.
        /// </summary>
        public static string ComputeMD5Hash(string filename)
        {
            MD5 md5 = MD5.Create();
            StringBuilder sb = new StringBuilder();
            using (Stream fs = File.OpenRead(filename))
            {
                byte[] hash = md5.ComputeHash(fs);
                // The result is 32 uppercase hex characters, two per byte.
                foreach (byte b in hash)
                {
                    // can be "x2" if you want lowercase
                    sb.Append(b.ToString("X").PadLeft(2, '0'));
                }
            }
            return sb.ToString();
        }
        public static string ComputeDataMD5Hash(string data)
        {
            MD5 md5 = MD5.Create();
            StringBuilder sb = new StringBuilder();

            {
                // Encoding.Unicode hashes the UTF-16 little-endian bytes, so the result differs
                // from a hash of the UTF-8 bytes of the same text.
                byte[] hash = md5.ComputeHash(Encoding.Unicode.GetBytes(data));
                foreach (byte b in hash)
                {
                    // can be "x2" if you want lowercase
                    sb.Append(b.ToString("X").PadLeft(2, '0'));
                }
            }
            return sb.ToString();
        }
        public static string GeneratePassword(int length)
        {
            // The alphabet has 64 characters: 26 uppercase letters, 10 digits, '!' and '?', and 26
            // lowercase letters.
            string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!?" +
                 "abcdefghijklmnopqrstuvwxyz";
            // Length 0 gives an empty string; a negative length throws when the array is created.
            char[] result = new char[length];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[4];
                for (int i = 0; i < result.Length; i++)
                {
                    rng.GetBytes(buffer);
                    // Four fresh random bytes per character, read as an unsigned int; for example,
                    // value 130 gives 130 % 64 = 2, which is 'C'.
                    uint value = BitConverter.ToUInt32(buffer, 0);
                    // Characters are drawn independently, so the result is not guaranteed to pass
                    // IsStrongPassword.
                    result[i] = chars[(int)(value % (uint)chars.Length)];
                }
            }
            string newPassword = new string(result);
            return newPassword;
        }
    }
}
