/*
 * Tests for TemporaryKeyGenerator: the shape and alphabet of the keys, and the expiry date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace TORROTO.CommonLibrary.Tests
{
    public class TemporaryKeyGeneratorTests
    {
        /// <summary>
        /// 23 upper-case letters are allowed for the first character; the later characters may also
        /// use these 7 digits, 30 characters in all.
        /// </summary>
        private const string FirstCharacters = "ABCDEFGHJKLMNPQRTUVWXYZ";
        private const string OtherCharacters = FirstCharacters + "2346789";

        [Fact]
        public void GenerateTemporaryKeyDrawsTenCharactersFromItsAlphabets()
        {
            var generator = new TemporaryKeyGenerator();
            // Each of the 300 keys has nine characters after the first, which gives the draw count
            // that the check below relies on.
            var keys = Enumerable.Range(0, 300).Select(i => generator.GenerateTemporaryKey()).ToList();
            var seen = new HashSet<char>();

            foreach (var key in keys)
            {
                Assert.Equal(10, key.Length);
                Assert.Contains(key[0], FirstCharacters);
                Assert.All(key.Substring(1), c => Assert.Contains(c, OtherCharacters));
                seen.UnionWith(key.Substring(1));
            }

            // 2,700 draws from 30 characters reach every one of them.
            Assert.Equal(OtherCharacters.Length, seen.Count);
            // None of the 300 keys may repeat another.
            Assert.Equal(keys.Count, keys.Distinct().Count());
        }

        [Fact]
        public void GenerateKeyExpirationDateAddsDaysToNow()
        {
            var before = DateTime.Now;
            var expiry = new TemporaryKeyGenerator().GenerateKeyExpirationDate(14);

            // The lower bound comes before the call and the upper bound after it, so the expiry
            // must be the current time plus 14 days, not a date at midnight.
            Assert.InRange(expiry, before.AddDays(14), DateTime.Now.AddDays(14));
        }
    }
}
