using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Text;
using System.Net; 


namespace CyvoDor 
{
	/// <summary>
	/// Zbiór operacji na plikach
	/// </summary>
	internal class FileIO
	{
        #region FindMimeFromData
        /// <summary>
        /// Nieudokumentowana funkcja systemu Windows zwracająca typ zawartości na podstawie nazwy pliku
        /// (w połapaniu z rozszerzeniem w rejestrze Windows przykład: HKEY_CLASSES_ROOT\.TXT = text/plain)
        /// Zalecane na łamach MSDN do sprawdzania typu zawartości dostarczonej przez klienta www, gdyż 
        /// sprawdza wszystkie dostępne programy filtrujące nie tylko registry.
        /// </summary>
        /// <returns>0 - w przypadku poprawnego ufalezienia odpowiadającego MIME-typu pliku</returns>
        [DllImport("urlmon.dll", CharSet = CharSet.Unicode)]
        private static extern Int32 FindMimeFromData
            (
            IntPtr pBC,
            [MarshalAs(UnmanagedType.LPWStr)] string pwzUrl,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.U1, SizeParamIndex=2)] byte[] pBuffer, 
            Int32 cbSize,
            [MarshalAs(UnmanagedType.LPWStr)] string pwzMimeProposed, 
            Int32 dwMimeFlags, 
            [MarshalAs(UnmanagedType.LPWStr)] ref string ppwzMimeOut, 
            Int32 dwReserved 
            );
        #endregion

        #region IsValidURL
        /// <summary>
        /// Funkcja Windows WinInet API określająca czy ciąg znaków może być interpertowany jako adres URI
        /// </summary>
        [DllImport("urlmon.dll")]
        private static extern Int32 IsValidURL
            (
            IntPtr pBC,
            [MarshalAs(UnmanagedType.LPTStr)] string szURL,
            UInt32 dwReserved
            );

        #endregion

        #region SHGetFileInfo
        /// <summary>
		/// Funkcja systemu Windows do uzyskania informacji o plikach (ikon, typ zawartości itd.)
		/// </summary>
		/// <param name="pszPath">Nazwa systemowa ścieżki</param>
		/// <param name="dwFileAttributes">Atrybuty plików, jeżeli brak ufglagowania parametru SHGFI_USEFILEATTRIBUTES</param>
		/// <param name="psfi">Wynikowa struktura zawierajaca dane w zależności od podanych flag</param>
		/// <param name="cbSizeFileInfo">Rozmiar struktury SHFILEINFO</param>
		/// <param name="uFlags">Flagi ośkreślające rodzaj operacji i zakres danych</param>
		/// <returns>Wartość niezero w przypadku powodzenia</returns>
		[DllImport("shell32.dll")]
		private static extern IntPtr SHGetFileInfo
			(
			string pszPath,
			uint dwFileAttributes ,
			ref SHFILEINFO psfi,
			uint cbSizeFileInfo,
			uint uFlags
			);
		#endregion

		#region Flagi i struktury używane do funkcji SHGetFileInfo
        /// <summary>
        /// Flagi rodzaju ikon
        /// </summary>
		private enum IconSize : uint
		{
			/// <summary>
			/// SHGFI_LARGEICON
			/// Pobierz wielką ikonę systemu. Domyślnie jest to 32-by 32-pikselowa ikona.
			/// </summary>
			Large = 0x0u,
			/// <summary>
			/// SHGFI_SMALLICON
			/// Pobierz małą ikonę systemu. Ikona ta zawiera w sobie, ikonę systemu małego podlegającej konfigurowaniu i jest domyślnie 16-by-16 pikseli .
			/// </summary>
            Small = 0x1u,
		}
		private const uint SHGFI_ICON = 0x100u;
		private const uint SHGFI_LARGEICON = 0x0u;
		private const uint SHGFI_USEFILEATTRIBUTES = 0x10u;

        /// <summary>
        /// SHFILEINFO
        /// Zawiera informację o obiektach plikowych
        /// </summary>
		private struct SHFILEINFO
		{
            /// <summary>
            /// Uchwyt do obiektu
            /// </summary>
			public IntPtr hIcon;
            /// <summary>
            /// Indeks ikony w systemowej liście ikon
            /// </summary>
            public IntPtr iIcon;
            /// <summary>
            /// Atrybuty pliku SFGAO_...
            /// </summary>
			public uint dwAttributes;
            /// <summary>
            /// Wyświetlana nazwa pliku
            /// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)]
			public string szDisplayName;
            /// <summary>
            /// Typ pliku
            /// MSDN
            /// The name of the file type, for example "Text Document" rather than "TXT File". Any text following the first non-MBCS (var Multi-Byte Character Set) character at or beyond position 127 in szTypeName is ignored. Note that the 127 character limit includes only this string, the terminating null character, and any bytes of the szDisplayName string that lie before the first MBCS character. If either string has an embedded MBCS character, it will be truncated at that point. Avoid embedded MBCS characters in szDisplayName and szTypeName to avoid truncation.
            /// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
			public string szTypeName;
		}
		#endregion

		#region File extensions
        /// <summary>
        /// Możliwe wykonywalnie pliki rozszerzenia
        /// </summary>
		private static string[] executeFileExt= new string[]{".EXE", ".COM", ".BAT", ".REG", ".JS", ".MSI"};
		#endregion

		/// <summary>
        /// Zwraca ikonę systemową skojarzoną z rozszerzeniem podanego pliku
		/// </summary>
        /// <param name="file">nazwa pliku</param>
		/// <param name="smallIcon">SHGFI_SMALLICON - ikona mała</param>
		/// <returns>obrazek i ikoną zwiaząna z plikiem</returns>
		public static Icon FileIcon(string file, bool smallIcon)
		{
			SHFILEINFO shinfo=new SHFILEINFO();

			// With SHGFI_USEFILEATTRIBUTES the shell does not open the file, so only the extension
			// matters and a dummy name is enough: "C:\a\b.pdf" -> "file.pdf".
			string fileName= "file" + FileExtension(file);
			if(smallIcon)
			{
				SHGetFileInfo(fileName, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo),  SHGFI_USEFILEATTRIBUTES|SHGFI_ICON|((uint)IconSize.Small));
			}
			else
			{
				SHGetFileInfo(fileName, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo),  SHGFI_USEFILEATTRIBUTES|SHGFI_ICON|((uint)IconSize.Large));
			}
			return Icon.FromHandle(shinfo.hIcon);
		}

        /// <summary>
        /// typ MIME na podstawie nazwy pliku i systemu Windows i w przypadku niepowodzenia funkcją FindMimeFromData
        /// odnosi się do domyślnego 'octet-stream'. Zdefiniowany w  
        /// <see href="http://msdn.microsoft.com/library/default.asp?url=/workshop/networking/moniker/overview/appendix_a.asp">Multipurpose Internet Mail Extensions</see>
        /// </summary>
        /// <param name="fileName">nazwa pliku dla którego będzie zwrócony typ MIME</param>
        /// <returns>typ MIME</returns>
        public static string FileMimeType(string fileName)
		{
            string mimeType = string.Empty;
            // No data buffer is passed, so the type comes from the name alone. The return code is
            // ignored and an empty result falls back to application/octet-stream.
            FindMimeFromData(IntPtr.Zero, fileName, null, 0, null, 0, ref mimeType, 0);
            if (mimeType != string.Empty)
                return mimeType;
            else
                return "application/octet-stream";

		}
        /// <summary>
        /// Sprawdza czy istnieje podany plik w systemie plików
        /// </summary>
        /// <param name="file">Nazwa pliku</param>
        /// <returns>true jeżeli plik istnieje</returns>
        public static bool FileExists(string file)
		{
			return File.Exists(file);
		}
		/// <summary>
		/// Zwraca komponent określjący nazwę napędu w ścieżce podanego pliku
		/// </summary>
		/// <param name="file">Nazwa pliku</param>
		/// <returns>Nazwa napędu</returns>
		public static string FilePathRoot(string file)
		{
            return Path.GetPathRoot(file);
		}

		/// <summary>
		/// Zwraca komponent określjący nazwę ścieżki w pełnej nazwie podanego pliku
		/// Zwracana ścieżka jest bez końcowego znaku '\\'
		/// </summary>
		/// <param name="file">Nazwa pliku</param>
		/// <returns>Ścieżka pliku</returns>
		public static string FilePath(string file)
		{
            return Path.GetDirectoryName(file);
        }
		/// <summary>
		/// Liada sprawdzająca czy podany ciąg znakowy jest zgodny z formatem URI
		/// </summary>
		/// <param name="url">Nazwa URI</param>
        public static bool ValidUrl(string url)
        {
            bool valid = true;
            try
            {
                // IsValidURL returns 0 (S_OK) for a valid URL. The System.Uri constructor must
                // then also accept the string; it throws on relative or malformed input, which the
                // catch turns into false.
                valid = IsValidURL(IntPtr.Zero, url, 0) == 0;
                if (valid)
                    valid = new System.Uri(url) != null;
            }
            catch
            {
                valid = false;
            }
            return valid;


        }

        public static bool ValidFileName(string fileName)
        {
            // Besides the characters Windows forbids in file names, URL-reserved ones such as %,
            // &, =, +, #, [ and ] are rejected as well.
            char[] forbiddenChar = new char[] { '\\', '/', '*', '?', '\"', '<', '>', '|', '%', '&', ';', '@', '=', '+', '$', ',', ':', '#', '[', ']' };
            bool valid = true;
            char c;
            try
            {
                for (int i = 0; i < forbiddenChar.Length; i++)
                {
                    c = forbiddenChar[i];
                    valid = fileName.IndexOf(c) <= -1;
                    if (!valid)
                        break;
                }
                if (valid)
                    valid = !fileName.StartsWith("#");
                if (valid)
                {
                    // The name is passed through ISO-8859-2 and back. Characters that code page
                    // lacks come back changed, so the comparison fails: "zażółć.txt" passes,
                    // "日本.txt" does not.
                    byte[] bytesUtf8 = Encoding.Convert(Encoding.UTF8, Encoding.GetEncoding("ISO-8859-2"), Encoding.UTF8.GetBytes(fileName));
                    valid = Encoding.GetEncoding("ISO-8859-2").GetString(bytesUtf8).Equals(fileName, StringComparison.CurrentCulture);
                }
            }
            catch
            {
                valid = false;
            }
            return valid;
        } 

        /// <summary>
        /// Any failure returns false. With a known length, data is replaced before reading starts,
        /// so after a failure it may hold a partly filled array.
        /// </summary>
        public static bool FileDownload(string url, ref byte[] data, WebProxy proxy)
        {
            BufferedStream buffer = null;
            try
            {
                Uri downLoad = new Uri(url);
                HttpWebRequest getData = (HttpWebRequest)HttpWebRequest.Create(downLoad);
                getData.Proxy = proxy;
                getData.Method = "GET";
                HttpWebResponse response = (HttpWebResponse)getData.GetResponse();
                Int32 bytesRead;
                buffer = new BufferedStream(response.GetResponseStream());
                // Bez podanej długości (np. przesyłanie porcjami) dane czytane są do końca strumienia
                if (response.ContentLength < 0)
                {
                    MemoryStream whole = new MemoryStream();
                    buffer.CopyTo(whole);
                    data = whole.ToArray();
                    buffer.Close();
                    return true;
                }
                // With a known length the array is sized exactly, so nothing past Content-Length
                // is read; a length of zero gives an empty array.
                data = new byte[response.ContentLength];
                Int32 readFrom = 0;
                bytesRead = data.Length;
                if (bytesRead > data.Length) bytesRead = data.Length;
                do
                {
                    bytesRead = buffer.Read(data, readFrom, bytesRead);
                    // Połączenie zamknięte przed odebraniem podanej długości
                    if (bytesRead == 0 && readFrom != data.Length) throw new EndOfStreamException();
                    readFrom = readFrom + bytesRead;
                    // The next read is limited to what is left of the array, so Read never writes
                    // past its end.
                    if ((readFrom + bytesRead) > (data.Length - 1)) bytesRead = data.Length - readFrom;
                } while (readFrom != data.Length);
                buffer.Flush();
                buffer.Close();
                return true;
            }
            catch
            {
                if (buffer != null)
                {
                    buffer.Flush();
                    buffer.Close();
                }
                return false;
            }

        }

		/// <summary>
		/// Zwraca exstensję pliku
		/// </summary>
		/// <param name="file">Nazw pliku</param>
		/// <returns>Rozszerzenie nazwy pliku</returns>
		public static string FileExtension(string file)
		{
            // Extension includes the dot (".pdf"), is empty when there is none, and the call
            // throws on characters that are invalid in paths.
            FileInfo fileInfo = new FileInfo(file);
            return fileInfo.Extension;
		}
		/// <summary>
		/// Zwraca nazwę pliku wraz z rozszerzeniem ze ścieżki do pliku
		/// </summary>
		/// <param name="file">Ścieżka pliku</param>
		public static string FileName(string file)
		{
            return Path.GetFileName(file);
        }
		/// <summary>
		/// Zwraca kompletną nazwę pliku bez rozszerzenia 
		/// </summary>
		/// <param name="file">pełna nazwa pliku</param>
		/// <returns>nazwa pliku bez rozszerzenia</returns>
		public static string FileNameWithoutExtension(string file)
		{
            return Path.GetFileNameWithoutExtension(file);
		}
		
		/// <summary>
        /// Funkcja sprawdza czy plik jest uważany przez system za możliwy do wykonania
		/// </summary>
        /// <param name="file">Nazwa pliku</param>
		public static bool FileExecutable(string file)
		{
            bool executeFile = false;
			for (int i=0; i<executeFileExt.Length; i++)
			{
                // The extension is upper-cased before comparing, so ".exe" and ".Exe" both match;
                // a name with no extension never matches.
                executeFile = Path.GetExtension(file).ToUpper() == executeFileExt[i];
                if(executeFile)
                    break;
			}
            return executeFile;
		}
		
        /// <summary>
        /// Fukcja podejmuje próbę otwarcia pliku w aplikacji skojarzonej z jego typem
        /// </summary>
		/// <param name="file">nazwa pliku</param>
		public static void FileOpen(string file)
		{
			try
			{
				Process p= new Process();
                p.StartInfo.FileName = file;
                // Pod Mono plik otwiera program skojarzony w środowisku graficznym (xdg-open),
                // z rzeczywistą ścieżką pliku...
                if (Type.GetType("Mono.Runtime") != null)
                {
                    p.StartInfo.FileName = "xdg-open";
                    // The path is quoted so a name with spaces reaches xdg-open as one argument;
                    // backslashes become the platform separator first.
                    p.StartInfo.Arguments = string.Format("\"{0}\"", Path.GetFullPath(file.Replace('\\', Path.DirectorySeparatorChar)));
                    p.StartInfo.UseShellExecute = false;
                }
				p.Start();
				// Dispose frees only the Process object; the program that was started keeps
				// running.
				p.Dispose();
			}
			catch
			{
				// Any start failure, such as a missing file or no associated application, shows a
				// message instead of throwing.
				string  msg= string.Format("Błąd wyświetlenia zawartości pliku {0}.\r\n" +
					"Błędny plik lub brak zainstalowanej w systemie aplikacji skojarzonej z typem pliku.\r\n\r\n" +
					"Zawartość pliku nie zostanie wyświetlona.", file);
				MessageBox.Show(msg, "Wyświetlanie zawartości dokumentu", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

    }
}
