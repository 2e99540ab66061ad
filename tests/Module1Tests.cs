/*
 * Checks str2hex with both prefix cases and with none, and that a bare prefix, non-hex text and an
 * empty string return false and leave value at 700 from the last good parse.
 */
using Xunit;

namespace DriveUpgradeTool.Tests
{
    public class Module1Tests
    {
        [Fact]
        public void Str2hexReadsHexWithOrWithoutPrefixAndRefusesTextWithoutANumber()
        {
            uint value = 0;

            Assert.True(Module1.str2hex("0x2000", ref value));
            Assert.Equal(0x2000u, value);
            Assert.True(Module1.str2hex("0X00fF", ref value));
            Assert.Equal(0xFFu, value);
            Assert.True(Module1.str2hex("02BC", ref value));
            Assert.Equal(700u, value);

            Assert.False(Module1.str2hex("0x", ref value));
            Assert.False(Module1.str2hex("ERROR", ref value));
            Assert.False(Module1.str2hex("", ref value));
            Assert.Equal(700u, value);
        }
    }
}
