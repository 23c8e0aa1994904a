using easy.vpn.BO;
using Xunit;

namespace lanlevex.Tests
{
    public class MiscTests
    {
        // The add screen's URL check (AddDownloadControl.ValidateAddDownloadUrl): text that is no address is refused
        // and left as typed; an address without a scheme is taken in AddDownloadRulesTests.
        [Fact]
        public void AddScreenRefusesTextThatIsNoAddress()
        {
            string typed = "not a url";
            Assert.False(Misc.GetValidUrl(ref typed));
            Assert.Equal("not a url", typed);
        }
    }
}
