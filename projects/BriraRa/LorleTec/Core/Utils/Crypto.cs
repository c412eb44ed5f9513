/*
 * Provides MD5 hex digests of files and strings, a reversible password encoding, password strength
 * checks, MD5 password hashes and their comparison, and random password generation. EncodePassword
 * and DecodePassword form a pair: encoding writes a four-byte length and then the UTF-8 text
 * through RC2 with the fixed key and IV and returns Base64, and decoding reverses that, using the
 * length to trim padding. Setting StorePlaintextPasswords turns both into pass-throughs, so it
 * must hold the same value when a password is encoded and when it is decoded.
 */
namespace LorleTec.Core.Utils
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Security.Cryptography;
    using System.IO;

    class Crypto
    {
        public static string ComputeMD5Hash(string filename)
        {
            var md5 = MD5.Create();
            StringBuilder sb = new StringBuilder();

            using (Stream stm = File.OpenRead(filename))
            {
                foreach (byte b in md5.ComputeHash(stm))
                    sb.Append(b.ToString("X").PadLeft(2, '0'));
            }

            return sb.ToString();
        }

        public static string ComputeDataMD5Hash(string data)
        {
            var md5 = MD5.Create();
            StringBuilder sb = new StringBuilder();

            // The string is hashed as UTF-16 little-endian bytes, so the digest differs from the
            // digest of its UTF-8 bytes.
            foreach (byte b in md5.ComputeHash(Encoding.Unicode.GetBytes (data)))
                sb.Append(b.ToString("X").PadLeft(2, '0'));

            return sb.ToString();
        }

        readonly static string scrambleIV = "AAAAAAAAAAA=";
        readonly static string scrambleKey = "AAAAAAAAAAAAAAAAAAAAAA==";
        /// <summary>
        /// Computed during type initialisation, after the key and IV fields above it and before any
        /// caller can set StorePlaintextPasswords, so it is always the encoded form.
        /// </summary>
        readonly static public String EmptyPassword = EncodePassword("");
        static public bool StorePlaintextPasswords = false;
        static public String EncodePassword(String password)
        {
            if (StorePlaintextPasswords)
                return password;

            // A null password encodes the same as an empty one.
            if (password == null)
                password = "";
            var utf8 = new UTF8Encoding();
            var rc2 = new RC2CryptoServiceProvider();
            byte[] inputBuffer = utf8.GetBytes(password);
            ICryptoTransform transform = rc2.CreateEncryptor(Convert.FromBase64String(scrambleKey), Convert.FromBase64String(scrambleIV));
            MemoryStream stream = new MemoryStream();
            CryptoStream cstream = new CryptoStream(stream, transform, CryptoStreamMode.Write);
            byte[] length = new byte[4];
            // The length counts characters and is stored low byte first: 300 gives 2C 01 00 00.
            length[0] = (byte)(password.Length & 0xff);
            length[1] = (byte)((password.Length >> 8) & 0xff);
            length[2] = (byte)((password.Length >> 16) & 0xff);
            length[3] = (byte)((password.Length >> 24) & 0xff);
            cstream.Write(length, 0, length.Length);
            cstream.Write(inputBuffer, 0, inputBuffer.Length);
            cstream.FlushFinalBlock();
            byte[] outputBytes = stream.ToArray();
            return Convert.ToBase64String(outputBytes);
        }

        /// <summary>
        /// Rules are checked in order and only the first failure sets reason; "abc123" passes the
        /// length and digit rules but fails the uppercase one. FirstOrDefault returns '\0' when no
        /// character matches, which the == 0 tests detect.
        /// </summary>
        static public bool IsStrongPassword(string password, out string reason)
        {
            bool ret = false;
            reason = "";

            if (string.IsNullOrEmpty(password))
            {
                reason = "password vuota";
            }
            else if (password.Length < 6)
            {
                reason = "la password deve essere lunga almeno 6 caratteri";
            }
            else if (password.FirstOrDefault(c => Char.IsDigit(c)) == 0)
            {
                reason = "la password deve contenere almeno una cifra";
            }
            else if (password.FirstOrDefault(c => Char.IsLetter (c) && c.ToString().ToUpper () == c.ToString()) == 0)
            {
                reason = "la password deve contenere almeno una lettera maiuscola";
            }
            else if (password.FirstOrDefault(c => Char.IsLetter(c) && c.ToString().ToLower () == c.ToString()) == 0)
            {
                reason = "la password deve contenere almeno una lettera minuscola";
            }
            else if (password.FirstOrDefault(c => Char.IsPunctuation(c) || Char.IsSymbol(c)) == 0)
            {
                reason = "la password deve contenere almeno un simbolo";
            }
            else
            {
                ret = true;
            }
            return ret;
        }

        static public string DecodePassword (String base64EncryptedPassword)
        {
            if (base64EncryptedPassword == null)
                return null;

            if (StorePlaintextPasswords)
                return base64EncryptedPassword;

            // An empty string decodes to an empty array, which the overload turns into null.
            return DecodePassword (Convert.FromBase64String (base64EncryptedPassword));
        }

        static private string DecodePassword (byte [] encryptedPassword)
        {
            if (encryptedPassword.Length == 0)
                return null;

            byte[] passwordBuffer;
            var utf8 = new UTF8Encoding();
            var rc2 = new RC2CryptoServiceProvider();
            ICryptoTransform transform = rc2.CreateDecryptor (Convert.FromBase64String (scrambleKey), Convert.FromBase64String (scrambleIV));
            MemoryStream stream = new MemoryStream(encryptedPassword);
            CryptoStream cstream = new CryptoStream(stream, transform, CryptoStreamMode.Read);
            // RC2 works in 8-byte blocks, so the ciphertext minus 4 bytes has room for the text:
            // "abc" encrypts 7 bytes into one 8-byte block, the buffer holds 4, and the decoded
            // "abc" plus a zero byte is cut to the stored length 3.
            passwordBuffer = new byte[encryptedPassword.Length - 4];
            byte[] length = new byte[4];
            cstream.Read(length, 0, 4);
            cstream.Read(passwordBuffer, 0, passwordBuffer.Length);
            int l = (length[0]) | (length[1] << 8) | (length[2] << 16) | (length[3] << 24);
            return utf8.GetString(passwordBuffer, 0, passwordBuffer.Length).Substring(0, l);
        }

        static public string HashPassword(String password)
        {
            byte[] k = Conversions.ToByteArray(password);
            using (MD5 md5 = new MD5CryptoServiceProvider())
            {
                byte[] hashedPassword = md5.ComputeHash(k);
                return Conversions.ToHexString(hashedPassword);
            }
        }

        static public bool MatchPasswords(String passwordHashA, String passwordHashB)
        {
            byte[] passwordA = Conversions.HexStringToBytes(passwordHashA);
            byte[] passwordB = Conversions.HexStringToBytes(passwordHashB);
            // Both inputs must decode to exactly 16 bytes, the MD5 digest size, or
            // ArgumentException is thrown; the comparison stops at the first differing byte.
            if (passwordA.Length != 16)
                throw new ArgumentException("Il parametro non è un hash valido", "passwordA");
            if (passwordB.Length != 16)
                throw new ArgumentException("Il parametro non è un hash valido", "passwordB");

            bool ret = true;
            for (int i = 0; i < passwordA.Length; i++)
            {
                if (passwordA[i] != passwordB[i])
                {
                    ret = false;
                    break;
                }
            }

            return ret;
        }

        static public String GeneratePassword (int length)
        {
            using (var random = RandomNumberGenerator.Create())
            {
                // Each of the length characters is drawn independently from a 64-character
                // alphabet; a length of 0 gives an empty string.
                var password = new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!?abcdefghijklmnopqrstuvwxyz", length)
                  .Select(s => s[NextSecureIndex(random, s.Length)]).ToArray());

                return password;
            }
        }

        static private int NextSecureIndex (RandomNumberGenerator random, int max)
        {
            byte[] buffer = new byte[4];
            // Limit is the largest multiple of max not above uint.MaxValue; redrawing values at or
            // above it keeps every index equally likely. For max 64, limit is 4294967232.
            uint limit = uint.MaxValue - (uint.MaxValue % (uint)max);
            uint value;
            do
            {
                random.GetBytes(buffer);
                value = BitConverter.ToUInt32(buffer, 0);
            }
            while (value >= limit);

            return (int)(value % (uint)max);
        }
    }
}
