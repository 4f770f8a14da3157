/*
 * Round-trips the program's stored settings through ApplicationRegistry: the LAN proxy with its
 * credentials, the TSA list, the CRL points and the signer list. Each test writes values from
 * fresh controls, reads them back into other fresh controls and compares them, so it checks what a
 * restarted program would load. The signer test also needs the signer imported into the store and
 * the trust list loaded before the signers are read.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Cryptography2.eIDAS;
using Xunit;

namespace CyvoDor.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void LanSettingsWithAPasswordSurviveARestart()
        {
            // read starts null; GetLanSettings replaces it through ref, and each later call
            // overwrites it.
            WebProxy read = null;
            ApplicationRegistry.GetLanSettings(ref read); // as FormMain does at start
            WebProxy written = new WebProxy("http://127.0.0.1:3128/");
            // A password with a space and a non-ASCII letter, so the round trip must keep its
            // encoding.
            written.Credentials = new NetworkCredential("jan", "tajne hasło");
            ApplicationRegistry.SetLanSettings(written);

            // This second read must return the values SetLanSettings has just written.
            ApplicationRegistry.GetLanSettings(ref read);

            Assert.Equal("http://127.0.0.1:3128/", read.Address.AbsoluteUri);
            Assert.Equal("jan", ((NetworkCredential)read.Credentials).UserName);
            Assert.Equal("tajne hasło", ((NetworkCredential)read.Credentials).Password);

            // stored for the user, not with the key in the program; a password stored that way is still read
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\BRILADOR Katowice\\SYMERA QuaveLio\\LANSettings", true);
            // The old form of a password: the UTF-8 bytes of another password, encrypted with
            // TripleDES under ApplicationRegistry's key and IV, then Base64.
            string old = Convert.ToBase64String(Cryptography2.Symetric.TripleDES.Encrypt(System.Text.Encoding.UTF8.GetBytes("stare hasło"), ApplicationRegistry.TripleDESKey, ApplicationRegistry.TripleDESIV));
            // The value SetLanSettings stored is not that same form of the password just written,
            // so it is kept in another form.
            Assert.NotEqual(Convert.ToBase64String(Cryptography2.Symetric.TripleDES.Encrypt(System.Text.Encoding.UTF8.GetBytes("tajne hasło"), ApplicationRegistry.TripleDESKey, ApplicationRegistry.TripleDESIV)), key.GetValue("Password"));
            // Writing the old form over the stored value checks that GetLanSettings still decodes
            // it.
            key.SetValue("Password", old);
            key.Close();
            ApplicationRegistry.GetLanSettings(ref read);
            Assert.Equal("stare hasło", ((NetworkCredential)read.Credentials).Password);
        }

        /// <summary>
        /// A row of the TSA list as FormMain's add and edit make it: 0 name, 1 policy, 2 address,
        /// 3 algorithm (its Tag the authorizing certificate), 4 authorization (the item's Tag its mode), 5 proxy.
        /// </summary>
        internal static ListViewItem Tsa(string name, string algorithm, int authorize, string authorization, string fingerprint, string proxy)
        {
            // The item text is column 0, so the Add calls fill columns 1 to 5 in order, and
            // SubItems[3].Tag can be set only once the algorithm column exists.
            ListViewItem item = new ListViewItem(name);
            item.SubItems.Add("1.2.3.4." + authorize);
            item.SubItems.Add("http://127.0.0.1:8318/" + name);
            item.SubItems.Add(algorithm);
            item.SubItems[3].Tag = fingerprint;
            item.SubItems.Add(authorization);
            item.Tag = authorize;
            item.SubItems.Add(proxy);
            return item;
        }

        [Fact]
        public void TsaListWithEachAuthorizationModeSurvivesARestart()
        {
            ListView written = new ListView();
            // A throwaway ComboBox takes the entries this first read adds.
            ApplicationRegistry.GetRepositoryTSA(written.Items, new ComboBox().Items); // as FormMain does at start
            // Clearing drops whatever the first read loaded, so only the three rows below are
            // written.
            written.Items.Clear();
            // One row for each authorization mode, 0, 1 and 2; only the mode 2 row carries a
            // fingerprint.
            written.Items.Add(Tsa("TSA-none", "SHA-1", 0, "Nie", null, "Tak"));
            written.Items.Add(Tsa("TSA-signer", "SHA-256", 1, "Certyfikatem podpisującego", null, "Nie"));
            written.Items.Add(Tsa("TSA-other", "SHA-512", 2, "Certyfikatem uwierzytelniającym", "0A1B2C", "Tak"));
            ApplicationRegistry.SetRepositoryTSA(written.Items);

            ListView read = new ListView();
            ComboBox combo = new ComboBox();
            ApplicationRegistry.GetRepositoryTSA(read.Items, combo.Items);

            // After the read the combo holds one entry more than there are rows.
            Assert.Equal(written.Items.Count + 1, combo.Items.Count);
            foreach (ListViewItem row in written.Items)
            {
                // Rows are matched by name, so the order they come back in does not matter, and
                // Single fails on a missing or doubled row.
                ListViewItem back = read.Items.Cast<ListViewItem>().Single(item => item.Text == row.Text);
                // Assert.Equal compares the Tags as objects, so the mode must come back as an int
                // and not as text.
                Assert.Equal(row.Tag, back.Tag);
                // All six columns, name through proxy, must come back with the same text.
                for (int column = 0; column < 6; column++)
                    Assert.Equal(row.SubItems[column].Text, back.SubItems[column].Text);
            }
            // The authorizing certificate's fingerprint must also survive on the algorithm
            // column's Tag.
            Assert.Equal("0A1B2C", read.Items.Cast<ListViewItem>().Single(item => item.Text == "TSA-other").SubItems[3].Tag);
        }

        [Fact]
        public void CrlPointsSurviveARestart()
        {
            ListView written = new ListView();
            ApplicationRegistry.GetRepositoryCRL(written.Items); // as FormMain does at start
            written.Items.Clear();
            // Each row is a name and a CRL address.
            written.Items.Add(new ListViewItem(new[] { "CA testowe", "http://127.0.0.1:8180/ca.crl" }));
            written.Items.Add(new ListViewItem(new[] { "Inne CA", "http://127.0.0.1:8180/other-ca.crl" }));
            ApplicationRegistry.SetRepositoryCRL(written.Items);

            ListView read = new ListView();
            ApplicationRegistry.GetRepositoryCRL(read.Items);

            // Rows are compared as sorted "name address" strings, so the read order does not
            // matter.
            Assert.Equal(
                written.Items.Cast<ListViewItem>().Select(item => item.Text + " " + item.SubItems[1].Text).OrderBy(x => x),
                read.Items.Cast<ListViewItem>().Select(item => item.Text + " " + item.SubItems[1].Text).OrderBy(x => x));
        }

        [Fact]
        public void AQualifiedSignerPickedFromTheStoreSurvivesARestart()
        {
            // The signer has to be in the store before GetSigners runs.
            X509Certificate2 signer = Pki.ImportSigner();
            eIDAS eidas;
            // The trust list is loaded through TslTests.Update and what it returns is closed at
            // once; a fresh eIDAS is then built with the program's key and IV.
            TslTests.Update("eu-lotl.xml", new ArrayList(), out eidas).Close();
            eidas = new eIDAS("PL", ApplicationRegistry.TripleDESKey, ApplicationRegistry.TripleDESIV);
            int index = -1;
            // index is passed by ref, so the read may change it.
            ApplicationRegistry.GetSigners(eidas, new ComboBox().Items, ref index); // as FormMain does at start
            ComboBox written = new ComboBox();
            // The second argument, the thumbprint, is what must come back as the item's Tag.
            written.Items.Add(new SignerComboBoxItem("Jan Kowalski", signer.Thumbprint));
            ApplicationRegistry.SetSigners(written.Items);

            ComboBox read = new ComboBox();
            ApplicationRegistry.GetSigners(eidas, read.Items, ref index);

            // Exactly one signer must come back, and its Tag must be the thumbprint written.
            Assert.Equal(signer.Thumbprint, ((SignerComboBoxItem)Assert.Single(read.Items.Cast<object>())).Tag);
        }
    }
}
