using easy.vpn.BO;
using Xunit;

namespace lanlevex.Tests
{
    public class MiscTests
    {
        [Theory]
        [InlineData("http://example.com/file.zip", true)]
        [InlineData("https://example.com", true)]
        [InlineData("ftp://files.example.com/a", true)]
        [InlineData("mailto:someone@example.com", false)]
        [InlineData("example.com/file.zip", false)]
        [InlineData("", false)]
        public void IsValidUrl(string url, bool valid)
        {
            Assert.Equal(valid, Misc.IsValidUrl(url));
        }

        [Theory]
        [InlineData(" example.com/a.zip ", true, "http://example.com/a.zip")]
        [InlineData("https://example.com/a", true, "https://example.com/a")]
        [InlineData("not a url", false, "not a url")]
        public void GetValidUrlAddsSchemeOnlyWhenResultIsValid(string input, bool valid, string result)
        {
            Assert.Equal(valid, Misc.GetValidUrl(ref input));
            Assert.Equal(result, input);
        }
    }
}
