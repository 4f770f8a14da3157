/*
 * Converts DateTime values between UTC and the local time of one named Windows time zone, which is
 * Central European Standard Time unless the constructor is given another name. Each public
 * conversion reads the zone's binary TZI value from the registry and marshals it into TZI. It then
 * copies that into TIME_ZONE_INFORMATION and hands it to a kernel32 conversion function, with
 * DateTime and SYSTEMTIME translated through FILETIME on the way in and out. Nothing is cached, so
 * every call reads the registry again. Any failure returns default(DateTime), whose Ticks are 0.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace Cryptography2.TimeZone
{
    class TimeZoneConverter
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct SYSTEMTIME
        {
            public ushort wYear;
            public ushort wMonth;
            public ushort wDayOfWeek;
            public ushort wDay;
            public ushort wHour;
            public ushort wMinute;
            public ushort wSecond;
            public ushort wMilliseconds;
        }

        /// <summary>
        /// Field order mirrors the 44-byte registry TZI value: three 32-bit biases (12 bytes), then
        /// two 16-byte SYSTEMTIME records. PtrToStructure reads the bytes in this order, so the
        /// fields must not be reordered.
        /// </summary>
        public struct TZI
        {
            public int bias;
            public int standardBias;
            public int daylightBias;
            public SYSTEMTIME standardDate;
            public SYSTEMTIME daylightDate;
        }

        /// <summary>
        /// The two names are fixed 32-character UTF-16 buffers. GetTimeZoneInformation leaves them
        /// unset and copies only the bias and transition fields from the TZI value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct TIME_ZONE_INFORMATION
        {
            [MarshalAs(UnmanagedType.I4)]
            public int Bias;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string StandardName;
            public SYSTEMTIME StandardDate;
            [MarshalAs(UnmanagedType.I4)]
            public int StandardBias;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DaylightName;
            public SYSTEMTIME DaylightDate;
            [MarshalAs(UnmanagedType.I4)]
            public int DaylightBias;
        }

        private const string timeZonesKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Time Zones\";
        /// <summary>
        /// Used by the parameterless constructor. Any name given must match a subkey under
        /// timeZonesKey.
        /// </summary>
        private string timeZoneName = "Central European Standard Time";

        public TimeZoneConverter(string timeZoneName) 
        {
            this.timeZoneName = timeZoneName;
        }

        public TimeZoneConverter()
        {
        }

        [DllImport("kernel32.dll")]
        public static extern bool SystemTimeToFileTime(ref SYSTEMTIME lpSystemTime, out System.Runtime.InteropServices.ComTypes.FILETIME lpFileTime);

        [DllImport("kernel32.dll")]
        public static extern bool FileTimeToSystemTime(ref System.Runtime.InteropServices.ComTypes.FILETIME lpFileTime, out SYSTEMTIME lpSystemTime);

        /// <summary>
        /// Both conversion functions take the zone rules as a TIME_ZONE_INFORMATION, which is why
        /// the registry TZI is copied into that layout first.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool TzSpecificLocalTimeToSystemTime(ref TIME_ZONE_INFORMATION lpTimeZone, ref SYSTEMTIME lpLocalTime, out SYSTEMTIME lpUniversalTime);

        [DllImport("kernel32.dll")]
        public static extern bool SystemTimeToTzSpecificLocalTime(ref TIME_ZONE_INFORMATION lpTimeZone, ref SYSTEMTIME lpUniversalTime, out SYSTEMTIME lpLocalTime);

        /// <summary>
        /// Reads the FILETIME count back as DateTime ticks, the mirror of DateTimeToSystemTime, so
        /// ticks round-trip unchanged through the two helpers. The low half goes through uint so
        /// its top bit is not sign-extended: a dwLowDateTime of -1 contributes 0xFFFFFFFF, not a
        /// value with all 64 bits set.
        /// </summary>
        private static DateTime SystemTimeToDateTime(ref SYSTEMTIME systemTime)
        {
            System.Runtime.InteropServices.ComTypes.FILETIME fileTime = new System.Runtime.InteropServices.ComTypes.FILETIME();
            SystemTimeToFileTime(ref systemTime, out fileTime);
            return new DateTime((((long)fileTime.dwHighDateTime) << 32) | (uint)fileTime.dwLowDateTime);
        }

        private static SYSTEMTIME DateTimeToSystemTime(DateTime dateTime)
        {
            SYSTEMTIME systemTime;
            System.Runtime.InteropServices.ComTypes.FILETIME fileTime = new System.Runtime.InteropServices.ComTypes.FILETIME();
            // The tick count is split into two 32-bit halves. The int casts keep the bit patterns,
            // which SystemTimeToDateTime puts back together.
            fileTime.dwHighDateTime = (int)(dateTime.Ticks >> 32);
            fileTime.dwLowDateTime = (int)(dateTime.Ticks);
            FileTimeToSystemTime(ref fileTime, out systemTime);
            return systemTime;
        }

        private static TZI GetTimeZoneTZI(string timeZoneName)
        {
            string tzi = "TZI";
            byte[] value = null;

            // An unknown zone name makes OpenSubKey return null, so GetValue throws and the catch
            // leaves value null. No TZI can then be built, and the public method's catch returns
            // default(DateTime).
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format("{0}{1}", timeZonesKey, timeZoneName)))
            {
                try
                {
                    value = (byte[])key.GetValue(tzi);
                    key.Close();
                }
                catch
                {
                    if (key != null)
                        key.Close();
                }
            }
            // Pinning keeps the array's address fixed while PtrToStructure reads from it. The
            // finally frees the handle even when marshalling throws.
            GCHandle handle = GCHandle.Alloc(value, GCHandleType.Pinned);
            try
            {
                return (TZI)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(TZI));
            }
            finally
            {
                handle.Free();
            }
        }

        private TIME_ZONE_INFORMATION GetTimeZoneInformation(TZI tzi)
        {
            TIME_ZONE_INFORMATION tzInformation = new TIME_ZONE_INFORMATION();
            tzInformation.Bias = tzi.bias;
            tzInformation.StandardDate = tzi.standardDate;
            tzInformation.StandardBias = tzi.standardBias;
            tzInformation.DaylightDate = tzi.daylightDate;
            tzInformation.DaylightBias = tzi.daylightBias;
            return tzInformation;
        }

        /// <summary>
        /// Windows applies UTC = local + Bias + StandardBias or DaylightBias, depending on which
        /// period the date falls in. With Bias -60 and StandardBias 0, a standard-time local 12:00
        /// comes back as 11:00, and the returned DateTime has Kind Unspecified.
        /// </summary>
        public DateTime ToUniversalTime(DateTime dateTime)
        {
            DateTime universalDateTime = new DateTime();
            try
            {
                TIME_ZONE_INFORMATION tzInfo = GetTimeZoneInformation(GetTimeZoneTZI(timeZoneName));
                SYSTEMTIME systemTime = DateTimeToSystemTime(dateTime);
                SYSTEMTIME universalTime;
                TzSpecificLocalTimeToSystemTime(ref tzInfo, ref systemTime, out universalTime);
                universalDateTime = SystemTimeToDateTime(ref universalTime);
            }
            catch
            {
                universalDateTime = new DateTime();
            }
            return universalDateTime;
        }

        /// <summary>
        /// Inverse of ToUniversalTime, with the same registry read and the same failure result.
        /// With Bias -60 in standard time, 11:00 UTC becomes 12:00 local.
        /// </summary>
        public DateTime ToLocalTime(DateTime dateTime)
        {
            DateTime localDateTime = new DateTime();
            try
            {
                TIME_ZONE_INFORMATION tzInfo = GetTimeZoneInformation(GetTimeZoneTZI(timeZoneName));
                SYSTEMTIME systemTime = DateTimeToSystemTime(dateTime);
                SYSTEMTIME localTime;
                SystemTimeToTzSpecificLocalTime(ref tzInfo, ref systemTime, out localTime);
                localDateTime = SystemTimeToDateTime(ref localTime);
            }
            catch
            {
                localDateTime = new DateTime();
            }
            return localDateTime;
        }
    }
}
