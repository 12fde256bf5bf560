/*
 * Checks that Util.CleanInput drops | and & but keeps letters, spaces, _, parentheses, brackets
 * and dots.
 */
using Transform;
using Xunit;

namespace xlsx2pdf.Tests
{
    public class UtilTests
    {
        [Fact]
        public void CleanInputRemovesCharactersOutsideItsList()
        {
            Assert.Equal("a b_(1)[2].xls", Util.CleanInput("a| b_(1)[2]&.xls"));
        }
    }
}
