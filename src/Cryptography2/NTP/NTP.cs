using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace Cryptography2.NTP
{
	#region Implementacja synchronizacji czasu z serwerami NTP

	// Protokół NTP do synchronizacji czasu z serwerem.
	internal class NTP
	{
		#region Type definitions

		#region Constants

		// Length of NTP message
		private const int ntpMessageLength = 48;

		// Number by which all offset are started
		private enum DataOffset
		{
			ReferenceIdentifier = 12,
			ReferenceTimestamp = 16,
			OriginateTimestamp = 24,
			ReceiveTimestamp = 32,
			TransmitTimestamp = 40
		}

		// Default number of UDP port number by requester
		private const int udpPortNumber = 123;

		#endregion

		#region Look-up tables for converting NTP values to textual derscriptions

		/*** Converts from NTP leap iindicator notation to textual description. */
		public enum leapIndicator : byte
		{
			NoWarning = 0, LastMinuteHas61Sec = 1, LastMinuteHas59Sec = 2, AlarmCondition = 3
		}

		/*** Converts from NTP mode notation to textual description. */
		public enum mode
		{
			Reserwed = 0, SymmetricActive, SymmetricPassive, Client, Server, Broadcast, ReservedNtpControlMessage, ReservedPrivateUse
		}

		/*** Converts from NTP stratum notation to textual description. */
		public enum stratum : uint
		{
			Unspecified = 0, PrimaryReference, SecondaryReference, Reserved
		}

		#endregion

		#region WinAPI SYSTEMTIME

		/*** Representation of SYSTEMTIME Windows structure. */
		private struct SYSTEMTIME
		{
			public short year;
			public short month;
			public short dayOfWeek;
			public short day;
			public short hour;
			public short minute;
			public short second;
			public short milliseconds;
		}

		// Import of the C++ function SetLocalTime.
		[DllImport("kernel32.dll", SetLastError = true)]
		static extern bool SetLocalTime(ref SYSTEMTIME lpSystemTime);
		
		#endregion

		#endregion

		#region Data

		/// <summary>
		/// Wartość logiczna określająca status obiektu.
		/// </summary>
		public bool Status
		{ 
			get	{ return status; }
		}
		private bool status = true;
		
		/*** Holds last servaer Address. */
		private String serverAddress = null;
		/*** Holds last NTP Version Number. */
		private int versionNumber;
		/*** Holds last Synchronize Local Clock. */
		private bool synchronizeLocalClock;

		/*** NTP message sent to server and data returned from server. */
		private byte[] ntpMessage = new byte[ntpMessageLength];

		/*** Destination timestamp, necessary to compute round trip delay and local clock offset. */
		private DateTime destinationTimestamp;

		#endregion

		#region Initialization

		/*** Destination timestamp, necessary to compute round trip delay and local clock offset. */
		public DateTime DestinationTimestamp
		{
			get { return destinationTimestamp; }
		}

		/*** Constructor sets local address to given ones, and initializes NTP transmition. */
		public NTP(String serverAddress, int versionNumber, bool synchronizeLocalClock)
		{
			this.serverAddress = serverAddress;
			this.versionNumber = versionNumber;
			this.synchronizeLocalClock = synchronizeLocalClock;
		}
		#endregion

		#region Decode NTP reply message

		// Byte no.   Bits      Description
		//  0         0-1       Leap Indicator         (0     means no warning) == leapIndicator()
		//  0         2-4       Version number         (3 or 4 - notation by RFC1305) == versionNumber()
		//  0         5-7       Mode value             (4     means unicast) == mode()
		//  1         0-7       Stratum value          (0 or 1 means primary source) == stratum()
		//  2         0-7       Poll interval in secs  (log2) == pollInterval()
		//  3         0-7       Precision              (as above) == precision()
		//  4-7       All bits  Root delay (ms)        (as signed 16.16 fixed binary point) == rootDelay()
		//  8-11      All bits  Root dispersion        (as unsigned 16.16 fixed binary point) == rootDispersion()
		// 12-15     All bits  Reference ID           (4-character name or marker) == referenceIdentifier()
		// 16-23     All bits  Reference timestamp    (refTime) == referenceTimestamp()
		// 24-31     All bits  Originate timestamp    (origTime) == originateTimestamp()
		// 32-39     All bits  Receive timestamp      (echoTime) == receiveTimestamp()
		// 40-47     All bits  Transmit timestamp     (xmitTime) == transmitTimestamp()
		// 48-55     All bits  Destination timestamp  (recvTime) == destinationTimestamp
		// --------------------------------------------------------------------------------------------- 56 ---
		// total roundDelayTime ======================================================= roundTripDelay()
		// total difference between server and local clock ======================== localClockOffset()

		#region Get simple values from buffer (in notailons)

		/*** Describe leap indicator value.
        See <see href="http://www.ntp.org/rfc/rfc1305.txt">RFC1305, Appendix A</see> for more information. */
		public leapIndicator LeapIndicator()
		{
			// Byte 0 packs the leap indicator in bits 7-6, the version in bits 5-3 and the mode in
			// bits 2-0.
			switch ((ntpMessage[0] & 0xC0) >> 6)
			{
				case 0: return leapIndicator.NoWarning;
				case 1: return leapIndicator.LastMinuteHas61Sec;
				case 2: return leapIndicator.LastMinuteHas59Sec;
				default: return leapIndicator.AlarmCondition;
			}
		}

		/*** Describe NTP version number value.
        See <see href="http://www.ntp.org/rfc/rfc1305.txt">RFC1305, Appendix A</see> for more information. */
		public int VersionNumber()
		{
			return (ntpMessage[0] & 0x38) >> 3;
		}

		/*** Describe Mode value.
        See <see href="http://www.ntp.org/rfc/rfc1305.txt">RFC1305, Appendix A</see> for more information. */
		public mode Mode()
		{
			switch (ntpMessage[0] & 0x07)
			{
				case 0: return mode.Reserwed;
				case 1: return mode.SymmetricActive;
				case 2: return mode.SymmetricPassive;
				case 3: return mode.Client;
				case 4: return mode.Server;
				case 5: return mode.Broadcast;
				case 6: return mode.ReservedNtpControlMessage;
				default: return mode.ReservedPrivateUse;
			}
		}

		/*** Describe Stratum value.
        See <see href="http://www.ntp.org/rfc/rfc1305.txt">RFC1305, Appendix A</see> for more information. */
		public stratum Stratum()
		{
			switch (ntpMessage[1])
			{
				case 0: return stratum.Unspecified;
				case 1: return stratum.PrimaryReference;
				// Values 2 to 15 are secondary references, and 16 and above are reserved.
				default: return ntpMessage[1] <= 15 ? stratum.SecondaryReference : stratum.Reserved;
			}
		}

		/*** Describe Poll Interval value.
        See <see href="http://www.ntp.org/rfc/rfc1305.txt">RFC1305, Appendix A</see> for more information. */
		public int PollInterval()
		{
			return (int)Math.Pow(2, ntpMessage[2]);
		}

		/*** Describe Precision value.
        See <see href="http://www.ntp.org/rfc/rfc1305.txt">RFC1305, Appendix A</see> for more information. */
		public double Precision()
		{
			return 1000 * Math.Pow(2, (sbyte)ntpMessage[3]);
		}

		/*** Describe Root Delay value.
        See <see href="http://www.ntp.org/rfc/rfc1305.txt">RFC1305, Appendix A</see> for more information. */
		public double RootDelay()
		{
			// The shift is done on int, so a high bit in byte 4 makes the sum negative, which
			// keeps the field signed. The result is 16.16 fixed point in milliseconds, e.g.
			// 0x00010000 gives 1000 ms.
			return 1000d * ((ntpMessage[4] << 24) + (ntpMessage[5] << 16) + (ntpMessage[6] << 8) + ntpMessage[7]) / (double)0x10000;
		}

		/*** Describe Root Dispersion value.
        See <see href="http://www.ntp.org/rfc/rfc1305.txt">RFC1305, Appendix A</see> for more information. */
		public double RootDispersion()
		{
			return 1000d * ((ntpMessage[8] << 24) + (ntpMessage[9] << 16) + (ntpMessage[10] << 8) + ntpMessage[11]) / (double)0x10000;
		}

		/*** Describe Reference Identifier value.
        See <see href="http://www.ntp.org/rfc/rfc1305.txt">RFC1305, Appendix A</see> for more information. */
		public String ReferenceIdentifier()
		{
			String referenceIdentifier = String.Empty;
			switch (Stratum())
			{
				case stratum.Unspecified:
				case stratum.PrimaryReference:
					referenceIdentifier = System.Text.Encoding.ASCII.GetString(ntpMessage,
					    (int)DataOffset.ReferenceIdentifier, 4);
					break;
				case stratum.SecondaryReference:
					switch (VersionNumber())
					{
						case 3: // Version 3 - referece identifier is an IPv4 address
							{
								try
								{
									byte[] addressBytes = new byte[4];
									Array.Copy(ntpMessage, (int)DataOffset.ReferenceIdentifier, addressBytes, 0, 4);
									IPHostEntry hostEntry = Dns.GetHostEntry(new IPAddress(addressBytes));
									// A failed reverse lookup is swallowed and leaves the
									// identifier empty.
									referenceIdentifier = String.Format("{0} ({1})", hostEntry.HostName, hostEntry.AddressList[0]);
								}
								catch { }
							}
							break;
						case 4: // Version 4 - referece identifier it is a timestamps
							{
								// For version 4 the eight bytes from offset 12 are read as a
								// timestamp, so they overlap the reference timestamp field.
								DateTime time = DateTimeFromMilliSeconds(MilliSeconds((int)DataOffset.ReferenceIdentifier));
								TimeZone.TimeZoneConverter tzc = new TimeZone.TimeZoneConverter();
								referenceIdentifier = tzc.ToLocalTime(time).ToString("dd MMMM yyyy");
							}
							break;
					}
					break;
			}
			return referenceIdentifier;
		}

		/*** Gets milliseconds value from 8-bytes long array at specified offset. */
		public ulong MilliSeconds(int offset)
		{
			ulong integerPart = ((ulong)ntpMessage[offset + 0] << 24) + ((ulong)ntpMessage[offset + 1] << 16) + ((ulong)ntpMessage[offset + 2] << 8) + ntpMessage[offset + 3];
			ulong fractPart = ((ulong)ntpMessage[offset + 4] << 24) + ((ulong)ntpMessage[offset + 5] << 16) + ((ulong)ntpMessage[offset + 6] << 8) + ntpMessage[offset + 7];

			// The fraction is below 2^32, so multiplying it by 1000 cannot overflow a ulong. A
			// fraction of 0x80000000 adds 500 ms.
			return integerPart * 1000ul + (fractPart * 1000ul) / 0x100000000ul;
		}

		/*** Converts milliseconds to DateTime. */
		public DateTime DateTimeFromMilliSeconds(ulong milliSeconds)
		{
			// The NTP epoch is 1900-01-01, and the DateTime produced has Kind Unspecified.
			return new DateTime(1900, 1, 1, 0, 0, 0) + TimeSpan.FromMilliseconds(milliSeconds);
		}

		/*** Describe Reference Timestamp value.
        See <see href="http://www.ntp.org/rfc/rfc1305.txt">RFC1305, Appendix A</see> for more information. */
		public DateTime ReferenceTimestamp()
		{
			TimeZone.TimeZoneConverter tzc = new TimeZone.TimeZoneConverter();
			DateTime time = DateTimeFromMilliSeconds(MilliSeconds((int)DataOffset.ReferenceTimestamp));

			return tzc.ToLocalTime(time);
		}

		/*** Describe Originate Timestamp value.
        See <see href="http://www.ntp.org/rfc/rfc1305.txt">RFC1305, Appendix A</see> for more information. */
		public DateTime OriginateTimestamp()
		{
			return DateTimeFromMilliSeconds(MilliSeconds((int)DataOffset.OriginateTimestamp));
		}

		/*** Describe Receive Timestamp value.
        See <see href="http://www.ntp.org/rfc/rfc1305.txt">RFC1305, Appendix A</see> for more information. */
		public DateTime ReceiveTimestamp()
		{
			TimeZone.TimeZoneConverter tzc = new TimeZone.TimeZoneConverter();
			DateTime time = DateTimeFromMilliSeconds(MilliSeconds((int)DataOffset.ReceiveTimestamp));

			return tzc.ToLocalTime(time);
		}

		/*** Describe Transmit Timestamp value.
        See <see href="http://www.ntp.org/rfc/rfc1305.txt">RFC1305, Appendix A</see> for more information. */
		public DateTime TransmitTimestamp()
		{
			TimeZone.TimeZoneConverter tzc = new TimeZone.TimeZoneConverter();
			DateTime time = DateTimeFromMilliSeconds(MilliSeconds((int)DataOffset.TransmitTimestamp));

			return tzc.ToLocalTime(time);
		}
		#endregion

		#region Get values computed from the message (in milliseconds)

		/*** Describe Round Trip Delay value.
        See <see href="http://www.ntp.org/rfc/rfc1305.txt">RFC1305, Appendix A</see> for more information. */
		public int RoundTripDelay()
		{
			return (int)((DestinationTimestamp - OriginateTimestamp()) -
				   (TransmitTimestamp() - ReceiveTimestamp())).TotalMilliseconds;
		}

		/*** Describe Local Clock Offset value.
        See <see href="http://www.ntp.org/rfc/rfc1305.txt">RFC1305, Appendix A</see> for more information. */
		public int LocalClockOffset()
		{
			return (int)(((ReceiveTimestamp() - OriginateTimestamp()) +
				   (TransmitTimestamp() - DestinationTimestamp)).TotalMilliseconds / 2d);
		}
		#endregion
		#endregion

		#region Exchange NTP NewRequest and NTP

		/*** Initializes the NTP request message. */
		private void Initialize()
		{
			ntpMessage = new byte[ntpMessageLength];

			// 0x1B is LI 0, version 3, mode 3 (client); any other version number sends 0x23, which
			// is version 4, client.
			if (versionNumber == 3)
			{
				// Set the first byte's bits to 00,011,011 for li=0, vn=3, and mode=3 (client)
				ntpMessage[0] = 0x1B;
			}
			else
			{
				// Set the first byte's bits to 00,100,011 for li=0, vn=4, and mode=3 (client)
				ntpMessage[0] = 0x23;
			}

			// This is local time counted from 1900. The fraction scales milliseconds to 1/2^32 s
			// units, e.g. 500 ms becomes 0x80000000.
			ulong ntpData = (ulong)(DateTime.Now - new DateTime(1900, 1, 1, 0, 0, 0)).TotalMilliseconds;
			ulong ntpDataInteger = ntpData / 1000;
			ulong ntpDataFraction = ((ntpData % 1000) * 0x100000000) / 1000;

			// Fill Transmit Timestamp with current values
			for (int i = 0; i < 4; i++) ntpMessage[(int)DataOffset.TransmitTimestamp + i] = (byte)(ntpDataInteger >> ((3 - i) * 8));
			for (int i = 0; i < 4; i++) ntpMessage[(int)DataOffset.TransmitTimestamp + 4 + i] = (byte)(ntpDataFraction >> ((3 - i) * 8));
			
			// Do not set other fields
		}

		/*** Computes apropriate datatime value from milliseconds. */
		private DateTime DateTimeFromMillisecunds(ulong milliseconds)
		{
			TimeSpan ticks = TimeSpan.FromMilliseconds((double)milliseconds);
			DateTime data = new DateTime(1900, 1, 1, 0, 0, 0);
		    
			return data + ticks;
		}

		/*** Sets the local time. See <see href="http://support.microsoft.com/kb/q137044/">Article Q137044</see>
      for more details why the first call to API function <b>SetLocalTime</b> always fails. */
		private bool SetLocalTime(DateTime time)
		{   
		    bool result = true;
            try
            {
                SYSTEMTIME st;
                st.year = (short)time.Year;
                st.month = (short)time.Month;
                // The DayOfWeek enum starts at Sunday = 0, which is the numbering SYSTEMTIME uses.
                st.dayOfWeek = (short)time.DayOfWeek;
                st.day = (short)time.Day;
                st.hour = (short)time.Hour;
                st.minute = (short)time.Minute;
                st.second = (short)time.Second;
                st.milliseconds = (short)time.Millisecond;
                // Overload resolution sends this call to the kernel32 import (ref SYSTEMTIME), not
                // back into this method.
                result = SetLocalTime(ref st);
            }
            catch{ result = false; }
            return result;
		}

		/*** Analize ReceviedMessage and return true if all are accurate. */
		public bool ResponseStatus()
		{
			// After Synchronize the buffer is 1024 bytes, so the length test always passes there
			// and the reply mode of 4 (server) is the deciding check.
			if ((ntpMessage.Length >= ntpMessageLength) && (Mode() == mode.Server))
				return true;
			else
				return false;
		}

		/*** Exchange NTP message with the server. */
		public bool Synchronize()
		{
		    bool succeeded = true;
            try
            {
                // Only the first resolved address is used, and the socket takes its address family.
                IPHostEntry serverHostEntry = Dns.GetHostEntry(serverAddress);

                // The request is built after DNS resolution, so a resolution failure leaves the
                // buffer untouched.
                Initialize();

                Socket s = new Socket(serverHostEntry.AddressList[0].AddressFamily, SocketType.Dgram, ProtocolType.Udp);

                s.Connect(serverHostEntry.AddressList[0], udpPortNumber);

                // With these timeouts, no answer within 5 s makes Send or Receive throw, and the
                // method returns false.
                s.SendTimeout = 5000;
                s.Send(ntpMessage);

                // The request buffer is replaced so a longer reply still fits. The timestamp
                // getters read the reply from this new buffer.
                ntpMessage = new byte[1024];

                s.ReceiveTimeout = 5000;
                s.Receive(ntpMessage, SocketFlags.None);					

                if (!ResponseStatus()) throw new Exception("Invalid response from " + serverAddress);
                // The arrival time is taken as local time and only after the reply has passed the
                // check. A failed exchange leaves it unchanged.
                destinationTimestamp = DateTime.Now;
                if (synchronizeLocalClock) succeeded = SetLocalTime(DateTime.Now.AddMilliseconds(LocalClockOffset()));
            }
            catch { succeeded = false; }
            return succeeded;
		}
		#endregion
	}
    #endregion
}
