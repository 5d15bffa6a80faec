using System.Linq;
using GalmeZa.Data;
using Xunit;

namespace GalmeZa.Tests
{
    public class SmokeTests : DatabaseTest
    {
        [Fact]
        public void Smoke()
        {
            var s = SaveSettings(0);
            Assert.True(s.PortalSettingId > 0);
            var back = GDPRCookieConsentPortalSetting.SingleOrDefault(x => x.PortalId == 0);
            Assert.Equal("We use cookies", back.Message);
            Assert.Equal(12, back.AllPortalCookies.Count);
        }
    }
}
