using System;
using System.Collections;
using System.Net;
using System.Windows.Forms;
using Cryptography2;
using Cryptography2.Certificates;
using Cryptography2.eIDAS;
using Cryptography2.TSL;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace CyvoDor
{
	/// <summary>
	/// Class provides access to utilities of Microsoft Windows Registry.
	/// </summary>
	internal class ApplicationRegistry
	{
		#region Registry path strings

		private const string sxml = ".sxml";
		private const string symeraQuavelio1 = "SymeraQuavelio.1";
		private const string defaultIcon = "SymeraQuavelio.1\\DefaultIcon";
		private const string shellOpen = "SymeraQuavelio.1\\Shell\\Open";
		private const string shellOpenValue = "&Weryfikuj...";
		private const string shellOpenCommand = "SymeraQuavelio.1\\Shell\\Open\\Command";
		private const string application = "Software\\BRILADOR Katowice\\SYMERA QuaveLio";
		private const string signers = "Signers";
		private const string fileLocations = "FileLocations";
		private const string repositoryCRL = "RepositoryCRL";
		private const string repositoryTSA = "RepositoryTSA";
		private const string lanSettings = "LANSettings";
		private const string signerIndex = "SignerIndex";
		private const string ntpIndex = "NTPIndex";
		private const string crlRefreshAtStart = "CrlRefreshAtStart";
		private const string tslRefreshCRL = "TSLRefreshCRL";
		private const string crlRefreshCloseAfter = "CrlRefreshCloseAfter";
		private const string tslList = "TSLList";
		private const string name = "Name";
		private const string policy = "Policy";
		private const string address = "Address";
		private const string messageImprintAlgorithm = "MessageImprintAlgorithm";
		private const string authorize = "Authorize";
		private const string authorizationMethod = "AuthorizationMethod";
		private const string authorizationCertificate = "AuthorizationCertificate";
		private const string useProxy = "UseProxy";

		private const string checkUpdates = "CheckUpdates";
		private const string checkedVersion = "checkedVersion";
		#endregion

		#region 3DES key and initial vector

		/// <summary>
		/// Shared key and IV for the TripleDES values this class writes and reads back: the
		/// trusted-list countries, and the proxy password as stored before it was protected for the
		/// user. Changing either makes values already in the registry undecryptable, and their
		/// readers then fall back to defaults.
		/// </summary>
		public static byte[] TripleDESKey = new byte[] {
			0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, 0x10,
			0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18};
		public static byte[] TripleDESIV = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };

		#endregion

		#region Importing from shell32.dll

		[System.Runtime.InteropServices.DllImport("shell32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto, SetLastError=true)]
		public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2); 
		#endregion

		#region Public methods

		/// <summary>
		/// Sets the file association in the system registry.
		/// </summary>
		public static void SetFileAssociation()
		{
			RegistryKey Key = null;

			try
			{
				// Writing under HKEY_CLASSES_ROOT may be refused without sufficient rights. The
				// catch then discards the error, and the association stays incomplete.
				Key = Registry.ClassesRoot.OpenSubKey(sxml, true);
				if (Key == null)
				{
					Key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(sxml);
				}
				// Points the .sxml extension at the SymeraQuavelio.1 ProgID.
				Key.SetValue(string.Empty, symeraQuavelio1, RegistryValueKind.String);
				Key.Close();

				Key = Registry.ClassesRoot.OpenSubKey(symeraQuavelio1, true);
				if (Key == null)
				{
					Key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(symeraQuavelio1);
				}
				Key.Close();

				Key = Registry.ClassesRoot.OpenSubKey(defaultIcon, true);
				if (Key == null)
				{
					Key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(defaultIcon);
				}
				// Icon reference in the form "path",index. Index 0 is the executable's first icon.
				string oValue = string.Format("\"{0}\",0", Application.ExecutablePath);
				Key.SetValue(string.Empty, oValue, RegistryValueKind.String);
				Key.Close();

				Key = Registry.ClassesRoot.OpenSubKey(shellOpen, true);
				if (Key == null)
				{
					Key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(shellOpen);
				}
				Key.SetValue(string.Empty, shellOpenValue, RegistryValueKind.String);
				Key.Close();

				Key = Registry.ClassesRoot.OpenSubKey(shellOpenCommand, true);
				if (Key == null)
				{
					Key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(shellOpenCommand);
				}
				// The quoted path and "%1" keep paths containing spaces intact when the shell
				// opens a file.
				oValue = string.Format("\"{0}\" \"%1\"", Application.ExecutablePath);
				Key.SetValue(string.Empty, oValue, RegistryValueKind.String);
				Key.Close();

				SHChangeNotify(0x8000000, 0, System.IntPtr.Zero, System.IntPtr.Zero);
			}
			catch (Exception)
			{
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Sets the index of last used signer info in registry.
		/// </summary>
		/// <param name="index">Integer value to set.</param>
		public static void SetSignerIndex(int index)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application, true);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				Key.SetValue(signerIndex, index, RegistryValueKind.DWord);
				Key.Close();
			}
			catch (Exception)
			{
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Gets the index of last signer info from registry.
		/// </summary>
		/// <param name="index">Integer value, last signer index from registry (-1 if it cannot be read).</param>
		public static void GetSignerIndex(out int index)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				// A value of a non-DWORD type makes the cast throw. The catch then returns -1, the
				// same result as a missing value.
				index = (int)Key.GetValue(signerIndex, -1);
				Key.Close();
			}
			catch (Exception)
			{
				index = -1;
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Sets the index of TSA from the TSA list to the indicated value.
		/// </summary>
		/// <param name="index">Integer value to set.</param>
		public static void SetNtpIndex(int index)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application, true);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				Key.SetValue(ntpIndex, index, RegistryValueKind.DWord);
				Key.Close();
			}
			catch (Exception)
			{
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Gets the index of last TSA from the TSA list.
		/// </summary>
		/// <param name="index">Integer value, last TSA index from registry (0 if it cannot be read).</param>
		public static void GetNtpIndex(out int index)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				// A missing or unreadable value means the first TSA, index 0.
				index = (int)Key.GetValue(ntpIndex, 0);
				Key.Close();
			}
			catch (Exception)
			{
				index = 0;
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Refreshes the list of repositories with certificate revocation list definition files.
		/// </summary>
		/// <param name="items">Collection of items to save in registry.</param>
		public static void SetRepositoryCRL(System.Windows.Forms.ListView.ListViewItemCollection items)
		{
			RegistryKey Key = null;

			try
			{
				// The subkey is deleted and rebuilt, so entries removed from the list also
				// disappear from the registry.
				Registry.CurrentUser.DeleteSubKeyTree(string.Format("{0}\\{1}", application, repositoryCRL));
				Key = Registry.CurrentUser.CreateSubKey(string.Format("{0}\\{1}", application, repositoryCRL));
				for (int i = 0; i < items.Count; i++)
				{
					// The first column becomes the value name and the second column the data.
					// Duplicate names overwrite each other.
					Key.SetValue(string.Format("{0}", items[i].Text), items[i].SubItems[1].Text);
				}
				Key.Close();
			}
			catch (Exception)
			{
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Reads all repositories of certificate revocation list definition files from registry.
		/// </summary>
		/// <param name="items">Collection of items to read from registry.</param>
		public static void GetRepositoryCRL(System.Windows.Forms.ListView.ListViewItemCollection items)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(string.Format("{0}\\{1}", application, repositoryCRL));
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(string.Format("{0}\\{1}", application, repositoryCRL));
				}
				ListViewItem Item;
				foreach (string oEntry in Key.GetValueNames())
				{
					Item = new ListViewItem(oEntry);
					// Name equals Text so that callers can find entries by key.
					Item.Name = Item.Text;
					Item.SubItems.Add(Key.GetValue(oEntry).ToString());
					Item.ImageIndex = 1;
					items.Add(Item);
				}
				Key.Close();
			}
			catch (Exception)
			{
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Sets the flag, which switches the automatic refreshing of certificate revocation list definition files for all eIDAS Trusted Lists.
		/// </summary>
		/// <param name="refreshCRL">True, to refresh all definition files. False, to update from one per TSP.</param>
		public static void SetTSLRefreshCRL(bool refreshCRL)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application, true);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				Key.SetValue(tslRefreshCRL, refreshCRL ? 1 : 0, RegistryValueKind.DWord);
				Key.Close();
			}
			catch (Exception)
			{
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Gets the flag, which switches the automatic refreshing of certificate revocation list definition files for all eIDAS Trusted Lists.
		/// </summary>
		/// <param name="refreshCRL">True, to refresh all definition files. False, to update from one per TSP.</param>
		public static void GetTSLRefreshCRL(out bool refreshCRL)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				// Only exactly 1 counts as true. With no value stored, the default is to refresh
				// all.
				refreshCRL = (int)Key.GetValue(tslRefreshCRL, 1) == 1;
				Key.Close();
			}
			catch (Exception)
			{
				refreshCRL = true;
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Sets the flag, which switches the automatic refreshing of certificate revocation list definition files for repositories with CRLs in registry when the application starts.
		/// </summary>
		/// <param name="atStart">True, to refresh at application start. False, to use flag values in registry.</param>
		public static void SetCrlRefreshAtStart(bool atStart)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application, true);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				Key.SetValue(crlRefreshAtStart, atStart ? 1 : 0, RegistryValueKind.DWord);
				Key.Close();
			}
			catch (Exception)
			{
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Gets the flag, which switches the automatic refreshing of certificate revocation list definition files for repositories with CRLs in registry when the application starts.
		/// </summary>
		/// <param name="atStart">True, to refresh at application start. False, to use flag values in registry.</param>
		public static void GetCrlRefreshAtStart(out bool atStart)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				// With no value stored, the default is to refresh at start.
				atStart = (int)Key.GetValue(crlRefreshAtStart, 1) == 1;
				Key.Close();
			}
			catch (Exception)
			{
				atStart = true;
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Sets the flag, which switches the closing of application after update ended.
		/// </summary>
		/// <param name="closeAfter">True, to close after refreshing repository. False, not to close.</param>
		public static void SetCrlRefreshCloseAfter(bool closeAfter)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application, true);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				Key.SetValue(crlRefreshCloseAfter, closeAfter ? 1 : 0, RegistryValueKind.DWord);
				Key.Close();
			}
			catch (Exception)
			{
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Gets the flag, which switches the closing of application after update ended.
		/// </summary>
		/// <param name="closeAfter">True, to close after refreshing repository. False, not to close.</param>
		public static void GetCrlRefreshCloseAfter(out bool closeAfter)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				// With no value stored, the default is to stay open after the refresh.
				closeAfter = (int)Key.GetValue(crlRefreshCloseAfter, 0) == 1;
				Key.Close();
			}
			catch (Exception)
			{
				closeAfter = false;
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Sets the list of TSL countries to be automatically refreshed with CRL if event occurs. This replaces the string stored in registry.
		/// </summary>
		/// <param name="countryCodes">Array list of two-letter country codes to set in the registry.</param>
		public static void SetTSLList(ArrayList countryCodes)
		{
			RegistryKey Key = null;

			try
			{
				string joinedCodes = string.Empty;
				// Codes are joined with no separator, for example {"PL", "DE"} becomes "PLDE".
				// Readers must split on fixed two-character width, so every entry has to be
				// exactly two letters. An empty list stores the encryption of an empty string.
				foreach (string code in countryCodes)
				{
					joinedCodes += code;
				}
				Key = Registry.CurrentUser.OpenSubKey(application, true);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				System.Text.Encoding oEncoding = new System.Text.UTF8Encoding();
				byte[] bValue = oEncoding.GetBytes(joinedCodes);
				// Stored as Base64 of the ciphertext so it fits a REG_SZ value. GetTSLList
				// reverses the steps in the opposite order: Base64, then decrypt, then UTF-8.
				string value = Convert.ToBase64String(Cryptography2.Symetric.TripleDES.Encrypt(bValue, TripleDESKey, TripleDESIV));
				Key.SetValue(tslList, value, RegistryValueKind.String);
				Key.Close();
			}
			catch (Exception)
			{
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Gets the list of TSL countries to be automatically refreshed with CRL if event occurs.
		/// </summary>
		/// <param name="countries">List of two-letter country codes read from the registry. If it cannot be read, single PL string is stored here.</param>
		public static void GetTSLList(out string countries)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				System.Text.Encoding oEncoding = new System.Text.UTF8Encoding();
				// A missing value makes GetValue return null and ToString throw. A bad Base64
				// string or a failed decryption also throws. Every one of these ends in the catch,
				// which yields "PL".
				byte[] bValue = Convert.FromBase64String(Key.GetValue(tslList).ToString());
				countries = oEncoding.GetString(Cryptography2.Symetric.TripleDES.Decrypt(bValue, TripleDESKey, TripleDESIV));
				Key.Close();
			}
			catch (Exception)
			{
				// Any failure, including a first run with nothing stored, falls back to a single
				// country.
				countries = "PL";
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Refreshes the list of repositories with time-stamp authorities.
		/// </summary>
		/// <param name="items">Collection of items to save in registry.</param>
		public static void SetRepositoryTSA(System.Windows.Forms.ListView.ListViewItemCollection items)
		{
			RegistryKey Key = null;
			RegistryKey SubKey = null;

			try
			{
				Registry.CurrentUser.DeleteSubKeyTree(string.Format("{0}\\{1}", application, repositoryTSA));
				Key = Registry.CurrentUser.CreateSubKey(string.Format("{0}\\{1}", application, repositoryTSA));
				for (int i = 0; i < items.Count; i++)
				{
					// Each list item becomes its own subkey, named by the item text. Items with
					// the same text therefore merge into one subkey, and the later item's values
					// win.
					SubKey = Registry.CurrentUser.CreateSubKey(string.Format("{0}\\{1}\\{2}", application, repositoryTSA, items[i].Text));
					// Mono's registry keeps key names lower-cased, so the name is also kept as a value.
					SubKey.SetValue(name, items[i].Text);
					SubKey.SetValue(string.Format("{0}", policy), items[i].SubItems[1].Text);
					SubKey.SetValue(string.Format("{0}", address), items[i].SubItems[2].Text);
					// Sub-item 3 carries the algorithm name as its text and the authorization
					// certificate in its Tag. GetRepositoryTSA fills both in the same slot. Any
					// name other than SHA-256 or SHA-512 is stored as the SHA-1 OID.
					switch (items[i].SubItems[3].Text)
					{
						case "SHA-1":
							SubKey.SetValue(string.Format("{0}", messageImprintAlgorithm), "1.3.14.3.2.26");
							break;
						case "SHA-256":
							SubKey.SetValue(string.Format("{0}", messageImprintAlgorithm), "2.16.840.1.101.3.4.2.1");
							break;
						case "SHA-512":
							SubKey.SetValue(string.Format("{0}", messageImprintAlgorithm), "2.16.840.1.101.3.4.2.3");
							break;
						default:
							SubKey.SetValue(string.Format("{0}", messageImprintAlgorithm), "1.3.14.3.2.26");
							break;
					}
					// The item Tag must be a boxed int holding a TspAuthorization value. Any other
					// type throws here, and the items after it are not written.
					SubKey.SetValue(authorize, (int)items[i].Tag, RegistryValueKind.DWord);
					if ((int)items[i].Tag == (int)TspAuthorization.UseCertificateLocalStore)
					{
						// The certificate is written only for local-store authorization. For other
						// modes the value is absent, and the reader keeps an empty string.
						SubKey.SetValue(string.Format("{0}", authorizationCertificate), items[i].SubItems[3].Tag);
					}
					// The proxy column (5) is compared case-insensitively with "TAK". Anything else is
					// stored as 0.
					SubKey.SetValue(useProxy, items[i].SubItems[5].Text.ToUpper() == "TAK" ? 1 : 0, RegistryValueKind.DWord);
					SubKey.Close();
				}
				Key.Close();
			}
			catch (Exception)
			{
				if (SubKey != null)
				{
					SubKey.Close();
				}
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Reads all repositories of time-stamp authorities from registry.
		/// </summary>
		/// <param name="items">Collection of items to read from registry.</param>
		/// <param name="comboBoxItems">Collection of items to read from registry in ComboBox format.</param>
		public static void GetRepositoryTSA(System.Windows.Forms.ListView.ListViewItemCollection items, System.Windows.Forms.ComboBox.ObjectCollection comboBoxItems)
		{
			RegistryKey Key = null;
			RegistryKey SubKey = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(string.Format("{0}\\{1}", application, repositoryTSA));
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(string.Format("{0}\\{1}", application, repositoryTSA));
				}
				System.Windows.Forms.ListViewItem Item;
				string policy;
				string address;
				string algorithm;
				int authorize;
				string certificate;
				bool useProxy;
				// Entries come back in registry enumeration order, not in the order they were
				// saved. The indexes in the combo box below follow this order.
				foreach (string oEntry in Key.GetSubKeyNames())
				{
					Item = new System.Windows.Forms.ListViewItem(oEntry);
					SubKey = Registry.CurrentUser.OpenSubKey(string.Format("{0}\\{1}", application, string.Format("{0}\\{1}", repositoryTSA, oEntry)));
					// Defaults are reset for each subkey, so a value missing from one entry never
					// inherits the previous entry's value.
					policy = string.Empty;
					address = string.Empty;
					algorithm = "SHA-1";
					authorize = 0;
					certificate = string.Empty;
					useProxy = false;
					foreach (string oSubEntry in SubKey.GetValueNames())
					{
						// Value names are matched case-insensitively and trimmed, so hand-edited
						// names with different case still load.
						switch (oSubEntry.ToUpper().Trim())
						{
							case "NAME":
								Item.Text = SubKey.GetValue(oSubEntry).ToString();
								break;
							case "POLICY":
								policy = SubKey.GetValue(oSubEntry).ToString();
								break;
							case "ADDRESS":
								address = SubKey.GetValue(oSubEntry).ToString();
								break;
							case "MESSAGEIMPRINTALGORITHM":
								algorithm = SubKey.GetValue(oSubEntry, "SHA-1").ToString();
								break;
							case "AUTHORIZE":
								authorize = (int)SubKey.GetValue(oSubEntry, 0);
								break;
							case "AUTHORIZATIONCERTIFICATE":
								certificate = (string)SubKey.GetValue(oSubEntry, 0);
								break;
							case "USEPROXY":
								useProxy = (int)SubKey.GetValue(oSubEntry, 0) == 1;
								break;
							default:
								break;
						}
					}
					Item.SubItems.Add(policy);
					Item.SubItems.Add(address);
					// OIDs are translated back to display names. An unknown OID shows as SHA-1,
					// the same fallback the writer uses.
					switch (algorithm)
					{
						case "1.3.14.3.2.26":
							Item.SubItems.Add("SHA-1");
							break;
						case "2.16.840.1.101.3.4.2.1":
							Item.SubItems.Add("SHA-256");
							break;
						case "2.16.840.1.101.3.4.2.3":
							Item.SubItems.Add("SHA-512");
							break;
						default:
							Item.SubItems.Add("SHA-1");
							break;
					}
					Item.Tag = authorize;
					switch ((int)Item.Tag)
					{
						case (int)TspAuthorization.UseCertificateDigitalSignature:
							Item.SubItems.Add("Certyfikatem podpisującego");
							break;
						case (int)TspAuthorization.UseCertificateLocalStore:
							Item.SubItems.Add("Certyfikatem uwierzytelniającym");
							break;
						default:
							Item.SubItems.Add("Nie");
							break;
					}
					// Sub-item 3 is the algorithm column added above. Its Tag holds the
					// certificate, mirroring SetRepositoryTSA.
					Item.SubItems[3].Tag = certificate;
					Item.SubItems.Add(useProxy ? "Tak" : "Nie");
					Item.ImageIndex = 2;
					items.Add(Item);
					SubKey.Close();
				}
				Key.Close();
				TsaComboBoxItem TsaItem;
				// The first combo entry carries -1 and means signing without a time stamp. Each
				// later entry carries its ListView index, so combo position equals list index + 1.
				TsaItem = new TsaComboBoxItem("< Podpis bez znacznika czasu >", -1);
				comboBoxItems.Add(TsaItem);
				foreach (System.Windows.Forms.ListViewItem CollectionItem in items)
				{
					TsaItem = new TsaComboBoxItem(CollectionItem.Text, CollectionItem.Index);
					comboBoxItems.Add(TsaItem);
				}
			}
			catch (Exception)
			{
				if (SubKey != null)
				{
					SubKey.Close();
				}
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Sets the user's certificate collection in registry.
		/// </summary>
		/// <param name="items">Collection of signers (items with fingerprints to set in registry).</param>
		public static void SetSigners(System.Windows.Forms.ComboBox.ObjectCollection items)
		{
			SignerComboBoxItem Item;
			RegistryKey Key = null;

			try
			{
				Registry.CurrentUser.DeleteSubKeyTree(string.Format("{0}\\{1}", application, signers));
				Key = Registry.CurrentUser.CreateSubKey(string.Format("{0}\\{1}", application, signers));
				for (int i = 0; i < items.Count; i++)
				{
					Item = (SignerComboBoxItem)items[i];
					// Value names are list positions ("0", "1", ...), and each data value is the
					// item's Tag. GetSigners searches for that Tag by thumbprint.
					Key.SetValue(string.Format("{0}", i), Item.Tag);
				}
				Key.Close();
			}
			catch (Exception)
			{
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Gets the user's certificate collection from registry.
		/// </summary>
		/// <param name="eidas">eIDAS object.</param>
		/// <param name="items">Collection of signers (items with fingerprints read from registry).</param>
		/// <param name="index">Index of last selected element in ComboBox.</param>
		public static void GetSigners(eIDAS eidas, System.Windows.Forms.ComboBox.ObjectCollection items, ref int index)
		{
			RegistryKey Key = null;
			bool signerMissing = false;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				// Only the Signers subkey is enumerated. The parent key is opened first only so
				// that it exists.
				Key.Close();
				Key = Registry.CurrentUser.OpenSubKey(string.Format("{0}\\{1}", application, signers));
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(string.Format("{0}\\{1}", application, signers));
				}
				X509Store Store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
				// OpenExistingOnly makes Open throw if the personal store is missing. Control then
				// reaches the catch, and nothing is added.
				Store.Open(OpenFlags.OpenExistingOnly);
				X509Certificate2Collection Certificates = Store.Certificates;
				X509Certificate2Collection Certs;
				Certificate Cert;
				string label;
				SignerComboBoxItem Item;
				foreach (string oEntry in Key.GetValueNames())
				{
					Certs = Certificates.Find(X509FindType.FindByThumbprint, Key.GetValue(oEntry).ToString(), false);
					if (Certs.Count > 0)
					{
						Cert = new Certificate(Certs[0]);
						// Only certificates that the eIDAS trusted-service check classes as
						// qualified are offered. Others are skipped silently and do not set
						// signerMissing.
						if (TrustService.GetType(eidas.GetX509CertificateType(Cert))
								.Equals(ServiceType.Qualified))
						{
							label = string.Format("{0} (Kwalifikowany, ważny do: {1})", Cert.SubjectSimpleName, Cert.GetExpirationDateString());
							Item = new SignerComboBoxItem(label, Cert.X509Certificate2.Thumbprint);
							items.Add(Item);
						}
						Cert.Reset();
					}
					else
					{
						// A stored thumbprint with no matching certificate in the store, for
						// example a removed or renewed card, marks the saved selection as stale.
						signerMissing = true;
					}
				}
				if (signerMissing)
				{
					// When any stored signer is missing, the caller's index is overridden: 1 if
					// items exist, otherwise -1. If nothing is missing, the index passed in is
					// left unchanged.
					index = items.Count > 0 ? 1 : -1;
				}
				Store.Close();
				Key.Close();
			}
			catch (Exception)
			{
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Sets proxy settings in registry.
		/// </summary>
		/// <param name="proxy">WebProxy type.</param>
		public static void SetLanSettings(WebProxy proxy)
		{
			RegistryKey Key = null;

			try
			{
				Registry.CurrentUser.DeleteSubKeyTree(string.Format("{0}\\{1}", application, lanSettings));
				Key = Registry.CurrentUser.CreateSubKey(string.Format("{0}\\{1}", application, lanSettings));
				// Address and Credentials must be set, and Credentials must be a
				// NetworkCredential. Otherwise this throws, and the settings key stays deleted.
				Key.SetValue(address, proxy.Address.AbsoluteUri);
				Key.SetValue("Login", ((NetworkCredential)proxy.Credentials).UserName);

				System.Text.Encoding oEncoding = new System.Text.UTF8Encoding();
				// The password is stored only encrypted for the current user and Base64-encoded.
				byte[] bValue = oEncoding.GetBytes(((NetworkCredential)proxy.Credentials).Password);
				string value = Convert.ToBase64String(ProtectedData.Protect(bValue, null, DataProtectionScope.CurrentUser));
				Key.SetValue("Password", value);
				Key.Close();
			}
			catch (Exception)
			{
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Gets proxy settings from registry.
		/// </summary>
		/// <param name="proxy">Proxy set in registry.</param>
		public static void GetLanSettings(ref WebProxy proxy)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(string.Format("{0}\\{1}", application, lanSettings));
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(string.Format("{0}\\{1}", application, lanSettings));
				}
				// The proxy is always replaced. A failure partway through leaves whatever fields
				// were already read in the new object.
				proxy = new WebProxy();
				foreach (string oEntry in Key.GetValueNames())
				{
					if (oEntry == address)
					{
						proxy.Address = new Uri(Key.GetValue(oEntry).ToString());
					}
					if (oEntry == "Login")
					{
						// Login and Password can come back in any order, so whichever appears
						// first creates the credential object.
						if (proxy.Credentials == null)
						{
							proxy.Credentials = new NetworkCredential();
						}
						((NetworkCredential)proxy.Credentials).UserName = Key.GetValue(oEntry).ToString();
					}
					if (oEntry == "Password")
					{
						if (proxy.Credentials == null)
						{
							proxy.Credentials = new NetworkCredential();
						}
						System.Text.Encoding oEncoding = new System.Text.UTF8Encoding();
						byte[] bValue = Convert.FromBase64String(Key.GetValue(oEntry).ToString());
						byte[] password;
						// A password stored before it was protected for the user is still read with the TripleDES key.
						try { password = ProtectedData.Unprotect(bValue, null, DataProtectionScope.CurrentUser); }
						catch (Exception) { password = Cryptography2.Symetric.TripleDES.Decrypt(bValue, TripleDESKey, TripleDESIV); }
						((NetworkCredential)proxy.Credentials).Password = oEncoding.GetString(password);
					}
				}
				Key.Close();
			}
			catch (Exception)
			{
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Decides whether to check updates for application.
		/// </summary>
		/// <param name="dontCheck">True, not to check updates. False, to perform checking updates.</param>
		public static void SetCheckUpdates(bool dontCheck)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application, true);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				// The stored flag is inverted in meaning: 1 means updates are not checked.
				Key.SetValue(checkUpdates, dontCheck ? 1 : 0, RegistryValueKind.DWord);
				Key.Close();
			}
			catch (Exception)
			{
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Gets the decision whether to check updates for application.
		/// </summary>
		/// <param name="dontCheck">True, not to check updates. False, to perform checking updates.</param>
		public static void GetCheckUpdates(out bool dontCheck)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				// A missing value reads as 0, so update checks are on by default.
				dontCheck = (int)Key.GetValue(checkUpdates, 0) == 1;
				Key.Close();
			}
			catch (Exception)
			{
				dontCheck = false;
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Sets the last version string as checked for update in registry used by updater module.
		/// </summary>
		/// <param name="checkedVersionValue">Value to set in registry.</param>
		public static void SetLastVersion(string checkedVersionValue)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application, true);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				Key.SetValue(checkedVersion, checkedVersionValue, RegistryValueKind.String);
				Key.Close();
			}
			catch (Exception)
			{
				if (Key != null)
				{
					Key.Close();
				}
			}
		}

		/// <summary>
		/// Gets the last version string as checked for update in registry used by updater module.
		/// </summary>
		/// <param name="checkedVersionValue">Value read from registry.</param>
		public static void GetLastVersion(out string checkedVersionValue)
		{
			RegistryKey Key = null;

			try
			{
				Key = Registry.CurrentUser.OpenSubKey(application);
				if (Key == null)
				{
					Key = Registry.CurrentUser.CreateSubKey(application);
				}
				// A value stored under a non-string type casts to null here.
				checkedVersionValue = (string)Key.GetValue(checkedVersion, string.Empty);
				Key.Close();
			}
			catch (Exception)
			{
				checkedVersionValue = string.Empty;
				if (Key != null)
				{
					Key.Close();
				}
			}
		}
		#endregion
	}
}
