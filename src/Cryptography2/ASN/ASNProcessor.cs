using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Cryptography2.ASN
{
    /// <summary>
    /// Klasa dekodująca elementy ASN.1 zakodowane w DER
    /// </summary>
    public class ASNProcessor
    {
        /// <summary>
        /// Metoda odczytująca długość danych elementu (forma krótka i długa), wywoływana po odczycie znacznika
        /// </summary>
        /// <param name="stream">Strumień ustawiony na pierwszym bajcie długości</param>
        /// <param name="lengthSize">Liczba odczytanych bajtów długości</param>
        /// <returns>Długość danych elementu, -1 gdy długość jest niepełna lub za duża</returns>
        public static int DataLengthDecode(Stream stream, ref long lengthSize)
        {
            int length = stream.ReadByte();
            lengthSize = 1L;
            if (length > 127)
            {
                int count = length & 127;
                length = 0;
                for (int i = 0; i < count; i++)
                {
                    int value = stream.ReadByte();
                    lengthSize++;
                    if (value < 0 || length > 0x7fffff)
                        return -1;
                    length = (length << 8) | value;
                }
            }
            return length;
        }

        /// <summary>
        /// Metoda zwracająca dane elementu (znacznik, długość, dane)
        /// </summary>
        private static byte[] Content(byte[] data)
        {
            MemoryStream stream = new MemoryStream(data);
            stream.Position = 1L;
            long lengthSize = 0L;
            int length = DataLengthDecode(stream, ref lengthSize);
            if (length < 0 || length > stream.Length - stream.Position)
                throw new InvalidDataException();
            byte[] content = new byte[length];
            stream.Read(content, 0, length);
            return content;
        }

        /// <summary>
        /// Metoda dekodująca identyfikator obiektu (OID) do postaci kropkowej
        /// </summary>
        public static string OidDecode(byte[] data)
        {
            byte[] content = Content(data);
            StringBuilder oid = new StringBuilder();
            long value = 0L;
            bool first = true;
            foreach (byte b in content)
            {
                value = (value << 7) | (long)(b & 127);
                if (b > 127)
                    continue;
                if (first)
                {
                    long arc = Math.Min(value / 40L, 2L);
                    oid.AppendFormat("{0}.{1}", arc, value - arc * 40L);
                    first = false;
                }
                else
                {
                    oid.AppendFormat(".{0}", value);
                }
                value = 0L;
            }
            return oid.ToString();
        }

        /// <summary>
        /// Metoda dekodująca łańcuch znaków (UTF8String, PrintableString, IA5String, VisibleString, BMPString)
        /// </summary>
        public static string Utf8StringDecode(byte[] data)
        {
            byte[] content = Content(data);
            // BMPString (0x1E) jest kodowany w UCS-2 big-endian, pozostałe łańcuchy są zgodne z UTF-8
            return data[0] == 0x1E ? Encoding.BigEndianUnicode.GetString(content) : Encoding.UTF8.GetString(content);
        }

        /// <summary>
        /// Metoda dekodująca czas GeneralizedTime (UTC) do czasu lokalnego
        /// </summary>
        public static DateTime GeneralizedTimeDecode(byte[] data)
        {
            string time = Encoding.ASCII.GetString(Content(data)).TrimEnd('Z');
            return DateTime.ParseExact(time, new string[] { "yyyyMMddHHmmss", "yyyyMMddHHmmss.FFFFFFF" }, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
        }

        /// <summary>
        /// Metoda dekodująca liczbę całkowitą ze znakiem (INTEGER)
        /// </summary>
        public static long IntegerDecode(byte[] data)
        {
            byte[] content = Content(data);
            long value = content.Length > 0 && content[0] > 127 ? -1L : 0L;
            foreach (byte b in content)
                value = (value << 8) | b;
            return value;
        }

        /// <summary>
        /// Metoda dekodująca wartość wyliczeniową (ENUMERATED)
        /// </summary>
        public static long EnumeratedDecode(byte[] data)
        {
            return IntegerDecode(data);
        }
    }
}
