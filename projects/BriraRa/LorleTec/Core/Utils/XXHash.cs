using System.IO.Hashing;

namespace LorleTec.Core.Utils
{
    /// <summary>
    /// Hash xxHash a 32 bit (seed 0), calcolato dal pacchetto System.IO.Hashing.
    /// </summary>
    public static class XXHash
    {
        public static uint CalculateHash(byte[] buffer)
        {
            return XxHash32.HashToUInt32(buffer);
        }
    }
}
