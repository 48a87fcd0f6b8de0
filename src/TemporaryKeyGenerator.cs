/*
 * Builds ten-character temporary keys from a cryptographic random source and computes their
 * expiry. The first character comes from 23 letters that leave out I, O and S; the other nine also
 * draw on the digits 2, 3, 4, 6, 7, 8 and 9.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace TORROTO.CommonLibrary
{
    public class TemporaryKeyGenerator
    {
        private static readonly RandomNumberGenerator _random = RandomNumberGenerator.Create();
        public string GenerateTemporaryKey()
        {
            const string letters = "ABCDEFGHJKLMNPQRTUVWXYZ";
            const string lettersAndDigits = "ABCDEFGHJKLMNPQRTUVWXYZ2346789";
            var token = new StringBuilder();

            token.Append(letters[NextIndex(letters.Length)]);

            for (var i = 0; i < 9; i++)
            {
                token.Append(lettersAndDigits[NextIndex(lettersAndDigits.Length)]);
            }

            return token.ToString();
        }

        private static int NextIndex(int length)
        {
            var bytes = new byte[4];
            // Largest multiple of length that fits a uint; draws at or above it are retried so
            // every index is equally likely. For length 30 the limit is 4294967280, so the top 16
            // values are redrawn.
            var limit = uint.MaxValue - (uint.MaxValue % (uint)length);
            uint value;

            do
            {
                _random.GetBytes(bytes);
                value = BitConverter.ToUInt32(bytes, 0);
            }
            while (value >= limit);

            return (int)(value % (uint)length);
        }

        /// <summary>
        /// Adds duration days to local DateTime.Now rather than the ISystemClock.
        /// </summary>
        public DateTime GenerateKeyExpirationDate(int duration)
        {
            return DateTime.Now.AddDays(duration);
        }
    }
}
