using System;
using System.Net;
using Xunit;

namespace CyvoDor.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void LanSettingsWithAPasswordSurviveARestart()
        {
            WebProxy read = null;
            ApplicationRegistry.GetLanSettings(ref read); // as FormMain does at start
            WebProxy written = new WebProxy("http://127.0.0.1:3128/");
            written.Credentials = new NetworkCredential("jan", "tajne hasło");
            ApplicationRegistry.SetLanSettings(written);

            ApplicationRegistry.GetLanSettings(ref read);

            Assert.Equal("http://127.0.0.1:3128/", read.Address.AbsoluteUri);
            Assert.Equal("jan", ((NetworkCredential)read.Credentials).UserName);
            Assert.Equal("tajne hasło", ((NetworkCredential)read.Credentials).Password);
        }
    }
}
