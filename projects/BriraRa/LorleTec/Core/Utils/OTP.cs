namespace LorleTec.Core.Utils
{
    /// <summary>
    /// genera e testa password one-time
    /// </summary>
    public static class OTP
    {
        /// <summary>
        /// genera la prossima password (basandosi sul tempo corrente di sistema)
        /// </summary>
        /// <returns></returns>
        public static int GeneratePassword()
        {
            return GeneratePassword(System.DateTime.Now);
        }
        /// <summary>
        /// genera la password considerando baseTime come "data corrente"
        /// </summary>
        /// <param name="baseTime"></param>
        /// <returns></returns>
        public static int GeneratePassword(System.DateTime baseTime)
        {
            //NB: si usa il formato yyyyMMddHHmmss (24 ore) che ha 14 cifre
            string s = baseTime.ToUniversalTime().ToString("yyyyMMddHHmmss");//14 caratteri
            int i = (s.Substring(0, s.Length - 1)).GetHashCode();//13 caratteri
            int pw = i % 1000000;//6 caratteri, POTENZIALMENTE negativo
            if (pw < 0) pw = -pw;
            return pw;
        }
        /// <summary>
        /// verifica la password indicata, tollerando tolleranceInSeconds come delta temporale (in secondi)
        /// </summary>
        /// <param name="password"></param>
        /// <param name="tolleranceInSeconds"></param>
        /// <returns></returns>
        public static bool CheckPassword(int password, int tolleranceInSeconds)
        {
            return CheckPassword(password, System.DateTime.Now, tolleranceInSeconds);
        }
        /// <summary>
        /// verifica la password indicata, tollerando 30 minuti come delta temporale
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool CheckPassword(int password)
        {
            return CheckPassword(password, System.DateTime.Now, 1800);
        }
        /// <summary>
        /// verifica la password, considerando baseTime come ora attuale e tollerando tolleranceInSeconds come delta temporale
        /// </summary>
        /// <param name="password"></param>
        /// <param name="baseTime"></param>
        /// <param name="tolleranceInSeconds"></param>
        /// <returns></returns>
        public static bool CheckPassword(int password, System.DateTime baseTime, int tolleranceInSeconds)
        {
            if (password == 0)
                throw new System.ArgumentException("Password deve essere diversa da 0", "password");

            tolleranceInSeconds /= 10;

            for (int i = -tolleranceInSeconds; i <= tolleranceInSeconds; i++)
            {
                int gp = GeneratePassword(baseTime.AddSeconds(i * 10));
                if (gp == password)
                    return true;
            }
            return false;
        }
    }
}
