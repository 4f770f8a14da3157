using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using XAdES;
using Xunit;

namespace CyvoDor.Tests
{
    public class SignTests
    {
        /// <summary>
        /// Message boxes and forms need an X server: without DISPLAY one Xvfb is started (it ends
        /// with this process); while the returned timer runs, message boxes get closed as a user
        /// would close them.
        /// </summary>
        static Timer Display()
        {
            if (Environment.GetEnvironmentVariable("DISPLAY") == null)
            {
                Process xvfb = Process.Start(new ProcessStartInfo("Xvfb", "-displayfd 1 -terminate -screen 0 1024x768x24") { UseShellExecute = false, RedirectStandardOutput = true });
                Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine());
            }
            Timer closer = new Timer { Interval = 200, Enabled = true };
            closer.Tick += (sender, e) => { foreach (Form form in new ArrayList(Application.OpenForms)) if (form.Modal) form.Close(); };
            return closer;
        }

        [Fact]
        public void ADocumentThatIsNotASignedOneFailsTheSchema()
        {
            XAdESXmlDocument document = new XAdESXmlDocument();
            document.LoadXml("<Dokument><Tresc>Ala ma kota</Tresc></Dokument>");
            using (Display())
                Assert.Equal(XmlSchemaValidationStatus.NotValid, XAdESXmlDocument.ValidateAgainstSchema(document));
        }
    }
}
