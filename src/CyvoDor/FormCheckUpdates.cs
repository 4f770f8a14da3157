using System;
using System.Windows.Forms;
using System.Net;

namespace CyvoDor
{
	/// <summary>
	/// Formularz weryfikacji aktualności wersji.
	/// </summary>
	public partial class FormCheckUpdates : Form
	{
		# region deklaracja uchwytów i zmiennych globalnych

		private WebProxy proxy;

		/// <summary>
		/// Adres serwera uaktualnień (ustawienie UrlUpdates w pliku konfiguracyjnym programu).
		/// </summary>
		private string uri = Properties.Settings.Default.UrlUpdates;

		
		/// <summary>
		/// Decides whether the "don't show again" checkbox is shown and, on closing, whether its
		/// state or dontCheckUpdates is what gets written to the registry.
		/// </summary>
		public bool showDontRemind;

		/// <summary>
		/// Flaga określająca, czy użytkownik nie chce sprawdzać ponownie, czy istnieje nowsza wersja:
		/// true – nie sprawdzać ponownie, false – można sprawdzać ponownie.
		/// </summary>
		
		public bool dontCheckUpdates;

		/// <summary>
		/// Numer bieżący wersji aplikacji.
		/// </summary>
		private string version = String.Empty;

		/// <summary>
		/// Numer wersji pobrany z serwera przez połączenie HTTP.
		/// </summary>
		private string lastVersion = String.Empty;

		/// <summary>
		/// Ostatni sprawdzony numer wersji.
		/// </summary>
		private string lastVersionChecked = String.Empty;

		/// <summary>
		/// Flaga informująca o sprawdzeniu wersji przy starcie programu; true, jeżeli istnieje nowsza wersja i użytkownik nie zaznaczył pominięcia sprawdzenia wersji – w przeciwnym razie false.
		/// </summary>
		public bool showCheckUpdates = true;

		/// <summary>
		/// Unchecked means no usable version could be read or compared. Error means the running
		/// version is higher than the one on the server.
		/// </summary>
		private enum VersionStatus : byte
		{
			Unchecked = 0,
			Old,
			Last,
			Error
		}

		#endregion

		
		/// <summary>
		/// The registry flag and the last checked version must be read before showCheckUpdates is
		/// computed, because the expression below uses both.
		/// </summary>
		public FormCheckUpdates(WebProxy proxy, bool showDontRemind)
		{
			InitializeComponent();
			this.proxy = proxy;
			this.showDontRemind = showDontRemind;
			checkBoxDontRemain.Checked = false;
			// The checkbox first starts unchecked and is then overwritten with the stored flag.
			ApplicationRegistry.GetCheckUpdates(out dontCheckUpdates);
			checkBoxDontRemain.Checked = dontCheckUpdates;

			// Ustaw numer bieżącej wersji.
			version = Application.ProductVersion;

			// Pobierz ostatnio zweryfikowany numer wersji.
			ApplicationRegistry.GetLastVersion(out lastVersionChecked);

			// Sprawdź, czy najnowsza jest różna od ostatniej zweryfikowanej.
			showCheckUpdates =
				this.CheckUpdates() &&
				(!lastVersion.Equals(lastVersionChecked) ||
                showDontRemind == false ||
                dontCheckUpdates == false);

			// Ustaw etykiety.
			VersionInformation();
		}


		/// <summary>
		/// Sprawdza, czy istnieje nowsza wersja programu.
		/// </summary>
		/// <returns>True, jeżeli udało się pobrać numer najnowszej wersji – w przeciwnym razie false.</returns>
		private bool CheckUpdates()
		{
			bool result = true;
			System.Xml.XmlTextReader reader = null;
			try
			{
				System.Xml.XmlDocument documentXML = new System.Xml.XmlDocument();
				documentXML.PreserveWhitespace = true;

				#region Pobierz ostatnią wersję.

				System.Net.WebClient webClient = new System.Net.WebClient();
				webClient.Proxy = proxy;
				// A network failure, malformed XML or a missing version element all throw here or
				// below, and each makes the method return false. With no version element,
				// nodeList[0] is null.
				byte[] getData = webClient.DownloadData(new Uri(uri));
				System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(getData);
				reader = new System.Xml.XmlTextReader(memoryStream);
				// With no resolver, the downloaded document cannot make the parser fetch external
				// DTDs or entities.
				reader.XmlResolver = null;
				documentXML.Load(reader);
				reader.Close();

				// Pobierz listę węzłów ścieżka wersji.
				System.Xml.XmlNodeList nodeList = documentXML.GetElementsByTagName("version");

				// Pobierz ostatnią wersję z wyszukanego elementu.
				lastVersion = nodeList[0].InnerText;

				#endregion

			}
			catch
			{
				if (reader != null) reader.Close();
				result = false;
			}

			return result;
		}


		
		private VersionStatus ApplicationVersionStatus()
		{
			VersionStatus result = VersionStatus.Last;

			try
			{
				// Sprawdź, czy wersja programu to same cyfry bez kropek oddzielających grupy cyfr.
				Decimal.Parse(this.version.Replace(".", String.Empty).Trim(), System.Globalization.NumberStyles.Integer);

				// Jeżeli nie udało się pobrać wersji lub jest nieprawidłowa, zgłoś błąd.
				if (version.Equals(String.Empty) || lastVersion.Equals(String.Empty)) throw new Exception();

				string[] versionList = this.version.Split('.');
				string[] lastVersionList = this.lastVersion.Split('.');

				// Pobierz długość listy (powinna być rozmiarem 4).
				for (int i = 0; i < versionList.Length; i++)
				{
					// Pobierz poszczególne składniki i przekonwertuj je na liczby.
					int versionValue = Convert.ToInt32(versionList[i]);
					// The loop length comes from the local version. If the server version has
					// fewer parts, this index throws and the result is Unchecked; extra server
					// parts are ignored.
					int versionValueLast = Convert.ToInt32(lastVersionList[i]);

					// Jeżeli składnik jest różny dla obu wersji, sprawdź, który jest większy.
					if (versionValue != versionValueLast)
					{
						// Jeżeli najnowsza jest większa niż bieżąca, ustaw status starej wersji.
						if (versionValue < versionValueLast)
						{
							result = VersionStatus.Old;
							break;
						}
						// Jeżeli najnowsza jest mniejsza niż bieżąca, ustaw błąd.
						else if (versionValue > versionValueLast)
						{
							result = VersionStatus.Error;
							break;
						}
					}
				}
			}
			catch
			{
				// Clearing lastVersion makes FormClosing keep the previously stored version
				// instead of saving an unusable one.
				lastVersion = String.Empty;
				result = VersionStatus.Unchecked;
			}
			return result;
		}
		

		/// <summary>
		/// Ustawia etykiety.
		/// </summary>
		private void VersionInformation()
		{
			labelApplicationVersionValue.Text = version;

			if (lastVersion == String.Empty) labelApplicationVersionLastValue.Text = "Brak informacji";
			else labelApplicationVersionLastValue.Text = lastVersion;

			switch (ApplicationVersionStatus())
			{
				// Nie sprawdzono wersji.
				case VersionStatus.Unchecked:
                    labelInformation.Text =
                        "Nie udało się pobrać informacji o aktualności wersji aplikacji.";
                    labelInformationContent.Text =
                        "Brak aktywnego połączenia internetowego.\r\n" +
                        "Sprawdź powyższe informacje i spróbuj ponownie.";

                    checkBoxDontRemain.Visible = showDontRemind;

                    break;
				// Uruchomiono starą wersję.
				case VersionStatus.Old:
					// An outdated version unchecks the box, so closing with the box visible cannot
					// silence the reminder.
					checkBoxDontRemain.Checked = false;
					labelInformation.Text =
						"Istnieje nowsza wersja aplikacji SYMERA.Quavelio.";
					labelInformationContent.Text =
						"Sprawdź na stronie podmiotu, z którego będziesz otrzymywać elektroniczne dokumenty, czy do poprawnej ich weryfikacji nie jest wymagana aktualizacja posiadanej wersji aplikacji.\r\n\r\n" +
						"Informacje o wymaganej minimalnej wersji aplikacji i jej instalator znajdziesz na stronie podmiotu.";

                    checkBoxDontRemain.Visible = showDontRemind;

					break;
				// Uruchomiono aktualną wersję.
				case VersionStatus.Last:
					labelInformation.Text =
						"Uruchomiono najnowszą wersję aplikacji.";
					labelInformationContent.Text =
						"Aplikacja nie wymaga aktualizacji.";

                    checkBoxDontRemain.Visible = showDontRemind;
                    break;
				// Uruchomiono wersję nieistniejącą.
				case VersionStatus.Error:
                    checkBoxDontRemain.Visible = true;
                    labelInformation.Text =
						"Uruchomiono nieprawidłową wersję aplikacji.";
					labelInformationContent.Text = String.Empty;

					// W wypadku uruchomienia nieprawidłowej wersji nie traktuj ostatniej zweryfikowanej jako sprawdzonej.
					dontCheckUpdates = false;
					showCheckUpdates = true;
					// The final state for an invalid version is hidden, which overrides the
					// assignment at the top of this case.
					checkBoxDontRemain.Visible = false;

					break;
			}
		}


		#region Zdarzenia okna

		/// <summary>
		/// Zdarzenie przed zamknięciem okna.
		/// </summary>
		/// <param name="sender">Okno</param>
		/// <param name="e">Parametry zdarzenia</param>
		private void FormCheckUpdates_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Ustaw parametr aktualności wersji.
			if (showDontRemind)
				ApplicationRegistry.SetCheckUpdates(checkBoxDontRemain.Checked);
			else
				ApplicationRegistry.SetCheckUpdates(dontCheckUpdates);
			
			// An empty value means no valid server version was obtained, so the last checked
			// version is written back unchanged.
			if (lastVersion == String.Empty)
				ApplicationRegistry.SetLastVersion(lastVersionChecked);
			else
				ApplicationRegistry.SetLastVersion(lastVersion);
		}

		#endregion

		#region Zdarzenia kontrolek

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		#endregion
	}
}
