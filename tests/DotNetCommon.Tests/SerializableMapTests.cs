/*
 * Checks that SerializableMap turns its pairs into one string and back without loss. It also
 * checks how loading treats empty and malformed input.
 */
using DotNetCommon.Utils;
using Xunit;

namespace DotNetCommon.Tests
{
    public class SerializableMapTests
    {
        [Fact]
        public void SeparatorsInKeysAndValuesSurviveSaveAndLoad()
        {
            var map = new SerializableMap();
            // The value holds semicolons, a comma, backslashes and non-ASCII letters, and the next
            // pair has an empty value, so the encoding must survive all of them.
            map.AddPair("SyncVHD", @"D:\a;b,c\Диск.vhd");
            map.AddPair("Label", "");
            map.SaveMap(out string saved);

            var loaded = new SerializableMap();
            loaded.AddPair("Stale", "1");
            loaded.LoadMap(saved);

            // Equality with the saved map also shows that "Stale" is gone: loading replaces what
            // the map held.
            Assert.Equal(map.GetMap(), loaded.GetMap());
        }

        [Fact]
        public void EmptyInputClearsTheMapAndBrokenPairsAreSkipped()
        {
            var map = new SerializableMap();
            map.AddPair("Label", "Data");
            // Empty input empties the map instead of leaving the previous pair.
            map.LoadMap("");
            Assert.False(map.GetValue("Label", out _));

            // The input holds a malformed entry, a well-formed one and a trailing separator. Only
            // the well-formed pair is expected to load.
            map.LoadMap("TGFiZWw=;TG9hZFZIRA==,MQ==;");
            Assert.True(map.GetValue("LoadVHD", out string value));
            Assert.Equal("1", value);
        }
    }
}
