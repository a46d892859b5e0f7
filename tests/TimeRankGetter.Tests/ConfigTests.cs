using System.Configuration;
using Xunit;

namespace TimeRankGetter.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void SettingsPointAtThisMachine()
        {
            Assert.Equal("127.0.0.1", ValriTia.FtpAccess.FtpHost);
        }
    }
}
