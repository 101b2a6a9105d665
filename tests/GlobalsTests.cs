/*
 * Fixes the expected output of the Globals string helpers on sample inputs.
 */
using Xunit;

namespace Tee_Notify_Fenvarex.Tests
{
    public class GlobalsTests
    {
        [Fact]
        public void StringHelpersBehaveAsTheirCodeSays()
        {
            Assert.Equal("999", Globals.ShortenNums(999));
            Assert.Equal("2K", Globals.ShortenNums(1500));
            // 1500 and 2500 both give "2K", so a half is not always rounded up, and 999999 gives
            // "1000K", not "1M".
            Assert.Equal("2K", Globals.ShortenNums(2500));
            Assert.Equal("1000K", Globals.ShortenNums(999999));
            Assert.Equal("3M", Globals.ShortenNums(2600000));

            Assert.Equal("file.txt", Globals.GetFilename(@"C:\dir\file.txt"));
            Assert.Equal("file.txt", Globals.GetFilename("file.txt"));

            Assert.Equal("a.test/x/b.test", Globals.RemoveHttp("http://a.test/x/https://b.test"));

            Assert.Equal("shop.test", Globals.GetOnlyDomain("https://shop.test/cat-tee"));
            Assert.Equal("shop.test", Globals.GetOnlyDomain("shop.test"));
        }
    }
}
