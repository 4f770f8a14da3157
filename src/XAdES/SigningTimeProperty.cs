/*
 * Holds the XAdES SigningTime value. It is either built from a DateTime and an optional offset and
 * written out by GetXml, or read from an existing element by LoadXml, which parses the text into a
 * UTC value and an offset. Once an element is loaded, GetXml returns that same element instead of
 * building a new one. GetNTPServerTimeValue asks each server in turn and returns the transmit
 * timestamp of the first one that answers, or DateTime.MinValue if none does.
 */
using System;
using System.Xml;
using System.Collections;

using Cryptography2.NTP;

namespace XAdES
{
	/// <summary>
	/// Właściwość czasu złożenia podpisu (SigningTime).
	/// </summary>
	public class SigningTimeProperty : SignedSignatureProperty
	{
		#region Wartości właściwości

		private XmlElement element;
		
		private DateTime value;
		public DateTime Value
		{
			get {	return value;	}
		}

		private TimeSpan offset;
		public TimeSpan Offset
		{
			get {	return offset;	}
		}

		#endregion

		#region Konstruktory

		public SigningTimeProperty()
		{
			this.element = null;
			this.value = DateTime.MinValue;
			// TimeSpan.MinValue marks the offset as not set; GetValue replaces it with a real
			// offset.
			this.offset = TimeSpan.MinValue;
		}
		
		public SigningTimeProperty( DateTime value )
		{
			this.element = null;
			this.value = value;
			this.offset = TimeSpan.MinValue;
		}

		public SigningTimeProperty( DateTime value, TimeSpan offset )
		{
			this.element = null;
			this.value = value;
			this.offset = offset;
		}

		#endregion

		#region Metody

		/// <summary>
		/// Formatuje czas w formacie zgodnym ze specyfikacją XAdES.
		/// </summary>
		/// <returns>Czas w odpowiednim formacie</returns>
		private string Format()
		{
			// The "s" format gives yyyy-MM-ddTHH:mm:ss with no zone, so "Z" is appended; the value
			// is written as it is, whatever its Kind.
			return this.value.ToString( "s" ) + "Z";
		}

		/// <summary>
		/// Pobiera czas z formatki XML.
		/// </summary>
		private void GetValue()
		{
			// The fixed positions expect yyyy-MM-ddTHH:mm:ss followed by Z or ±hh:mm; a shorter
			// string makes Substring throw.
			string dateTime = this.element.FirstChild.InnerText;

			// Zwróć odpowiednią wartość.
			int year = Convert.ToInt32( dateTime.Substring( 0, 4 ) );
			int month = Convert.ToInt32( dateTime.Substring( 5, 2 ) );
			int day = Convert.ToInt32( dateTime.Substring( 8, 2 ) );
			int hours = Convert.ToInt32( dateTime.Substring( 11, 2 ) );
			int minutes = Convert.ToInt32( dateTime.Substring( 14, 2 ) );
			int seconds = Convert.ToInt32( dateTime.Substring( 17, 2 ) );
			// Text of 20 characters or fewer, such as one ending in Z, is taken as having a zero
			// offset.
			if( dateTime.Length > 20 )
			{
				// The sign comes from the character before "hh", "+" or "-". For "T12:00:00+02:00"
				// the offset is +2 h and the stored value is 10:00.
				int sgn = dateTime[19] == '-' ? -1 : +1;
				int offsetHours = Convert.ToInt32(dateTime.Substring(20, 2));
				int offsetMinutes = Convert.ToInt32(dateTime.Substring(23, 2));
				
				this.offset = new TimeSpan( sgn * offsetHours, sgn * offsetMinutes, 0 );

				this.value = new DateTime( year, month, day, hours, minutes, seconds, DateTimeKind.Utc ) - this.offset;
			}
			else
			{
				this.offset = new TimeSpan( 0, 0, 0 );
				this.value = new DateTime( year, month, day, hours, minutes, seconds, DateTimeKind.Utc );
			}
		}

		/// <summary>
		/// Pobiera czas z pierwszego dostępnego serwera czasu NTP.
		/// </summary>
		public static DateTime GetNTPServerTimeValue(ArrayList urls)
		{
			DateTime datetime = DateTime.MinValue;
				
			try 
			{		    
				foreach (string url in urls)		
				{
					// This sends a version 3 request without setting the local clock. Synchronize
					// returns false on any failure, so the loop moves on to the next address.
					NTP ntp = new NTP(url, 3, false);
					if(ntp.Synchronize())
					{
					    datetime = ntp.TransmitTimestamp();
						break;
					}
				}
			}
			catch 
			{ 
				// An empty list, or a list where no server answers, also leaves the result at
				// MinValue.
				datetime = DateTime.MinValue; 
			}
			return datetime;
		}
				
		public override void LoadXml( XmlElement element )
		{
			this.element = element;
			this.GetValue();
		}

		public override XmlElement GetXml()
		{
			XmlElement element;

			if( this.element == null )
			{
				XmlDocument document = new XmlDocument();
				element =
					document.CreateElement(
						"xades",
						"SigningTime",
						"http://uri.etsi.org/01903/v1.3.2#"
						);
				element.InnerText = this.Format();
			}
			else
				element = this.element;

			return element;
		}

		public bool Verify( bool expectZulu )
		{
			bool result = true;

			try
			{
				// This fails when no element was loaded or the value is still the MinValue marker,
				// so a value-constructed property also fails here.
				if( this.element == null || this.value == DateTime.MinValue ) result = false;
			}
			catch 
			{ 
				result = false; 
			}
			return result;
		}

		#endregion
	}
}
