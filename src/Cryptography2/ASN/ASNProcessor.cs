using System;
using System.IO;

namespace Cryptography2.ASN
{
    public class ASNProcessor
    {
        public static int DataLengthDecode(Stream stream, ref long lengthSize) { throw new NotImplementedException(); }
        public static string OidDecode(byte[] data) { throw new NotImplementedException(); }
        public static string Utf8StringDecode(byte[] data) { throw new NotImplementedException(); }
        public static DateTime GeneralizedTimeDecode(byte[] data) { throw new NotImplementedException(); }
        public static long IntegerDecode(byte[] data) { throw new NotImplementedException(); }
        public static long EnumeratedDecode(byte[] data) { throw new NotImplementedException(); }
    }
}
