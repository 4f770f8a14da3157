/*
 * Models XAdES certificate references. A CertID pairs a digest algorithm URI and its digest value
 * with the issuer name and serial number, and an optional URI. It is built either from a
 * Certificate, hashing its raw bytes with SHA-256, or by reading an existing Cert element.
 * CertIDCollection stores CertIDs in an ArrayList and enumerates them through its own cursor-based
 * enumerator. SignedSignatureProperty is the base for properties that load from and produce XML.
 */
using System;
using System.Collections;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using Cryptography2.Certificates;

namespace XAdES
{
	public class DigestAlgAndValue
	{
		private string digestMethod;
		private byte[] digestValue;
		
		public string DigestMethod
		{
			get { return this.digestMethod; }
			set { this.digestMethod = value; }
		}

		public Byte[] DigestValue
		{
			get { return this.digestValue; }
			set { this.digestValue = value; }
		}


		public DigestAlgAndValue()
		{
		}
	}

	public class CertID
   {
		private string uri;
		private DigestAlgAndValue certDigest;
		private X509IssuerSerial issuerSerial;

		public string Uri
		{
			get {return this.uri;}
		}

		public DigestAlgAndValue CertDigest
		{
			get {return this.certDigest;}
		}
		
		public X509IssuerSerial IssuerSerial
		{
			get {return this.issuerSerial;}
		}


		/// <summary>
		/// The stored algorithm URI names SHA-256, matching the hash computed below, so Verify
		/// later picks the same algorithm. Uri stays empty, which tells GetXml to omit the URI
		/// attribute.
		/// </summary>
		public CertID(Certificate certificate)
      {
			if(certificate == null) 
            { 
                throw new ArgumentNullException(); 
            }
			this.uri = String.Empty;
			this.certDigest = new DigestAlgAndValue();
			this.certDigest.DigestMethod = @"http://www.w3.org/2001/04/xmlenc#sha256";
			SHA256 sha256CryptoServiceProvider = new SHA256CryptoServiceProvider();
			this.certDigest.DigestValue = sha256CryptoServiceProvider.ComputeHash(certificate.RawData);
			this.issuerSerial = new X509IssuerSerial();
			this.issuerSerial.IssuerName = certificate.RFC2253IssuerName;
			this.issuerSerial.SerialNumber = certificate.GetSerialNumberIntegerString();
		}

		/// <summary>
		/// The certificate constructor runs first, then its empty Uri is replaced.
		/// </summary>
		public CertID(string uri, Certificate certificate) : this(certificate)
		{
			this.uri = uri;
		}

		/// <summary>
		/// Reads the first DigestMethod, DigestValue, X509IssuerName and X509SerialNumber
		/// descendants in the XML-DSig namespace. If any is missing, nodes[0] is null and the
		/// access throws; a DigestValue that is not Base64 throws a FormatException. A missing URI
		/// attribute gives an empty Uri.
		/// </summary>
		public CertID(XmlElement value)
		{
			if(value == null)
			{
                throw new ArgumentNullException();
			}
			string uri = value.GetAttribute(@"URI");
            this.uri = String.IsNullOrEmpty(uri) ? String.Empty : uri;
			this.certDigest = new DigestAlgAndValue();
			this.issuerSerial = new X509IssuerSerial();
			XmlNodeList nodes = value.GetElementsByTagName(@"DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
			this.certDigest.DigestMethod = ((XmlElement)nodes[0]).GetAttribute(@"Algorithm");
			nodes = value.GetElementsByTagName(@"DigestValue", "http://www.w3.org/2000/09/xmldsig#");
			this.certDigest.DigestValue = Convert.FromBase64String(nodes[0].InnerText);

			nodes = value.GetElementsByTagName(@"X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
			this.issuerSerial.IssuerName = nodes[0].InnerText;
			nodes = value.GetElementsByTagName(@"X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
			this.issuerSerial.SerialNumber = nodes[0].InnerText;
		}
	}

	public class CertIDCollection : ICollection
	{
		private ArrayList certIds;

		/// <summary>
		/// The returned collection wraps the same underlying list, so later additions to the source
		/// show through. Add or the indexer setter on it throw NotSupportedException.
		/// </summary>
		public static CertIDCollection ReadOnly(CertIDCollection certIds)
		{
			CertIDCollection certIdColl = new CertIDCollection();
			if(certIds.certIds != null)
			{
				certIdColl.certIds = ArrayList.ReadOnly(certIds.certIds);
			}
			else
			{
				certIdColl.certIds = ArrayList.ReadOnly(new ArrayList());
			}
			return certIdColl;
		}


		public CertIDCollection()
		{
			this.certIds = new ArrayList();
		}

		public virtual int Add(CertID certId)
		{
                  return this.certIds.Add(certId);

		}
		
		public CertID this[int index]
		{
			get {return (CertID)certIds[index];}
			set {certIds[index] = value;}
		}

		/// <summary>
		/// Writes items one after another starting at index; if the target runs out of room,
		/// SetValue throws partway through.
		/// </summary>
		public virtual void CopyTo(Array certIds, int index)
		{
			foreach (CertID certId in this.certIds)
			{
				certIds.SetValue(certId, index);
				index++;
			}
		}

		public virtual IEnumerator GetEnumerator()
		{
			return new Enumerator(this.certIds);
		}

		public virtual bool IsSynchronized
		{
			get {return false;}
		}

		public virtual object SyncRoot
		{
			get {return this;}
		}

		public virtual int Count
		{
			get {return this.certIds.Count;}
		}

		/// <summary>
		/// Cursor starts at -1 and moves at most to Count. With two items, MoveNext returns true,
		/// true, then false and stays false. The list is read live, so changes made during
		/// enumeration are not detected.
		/// </summary>
		public class Enumerator : IEnumerator
		{
			private int Cursor;
			private ArrayList certIds;
			public Enumerator(ArrayList certIds)
			{
				this.certIds = certIds;
				this.Cursor = -1;
			}

			void IEnumerator.Reset()
			{
				this.Cursor = -1;
			}

			bool IEnumerator.MoveNext()
			{
				if(this.Cursor < this.certIds.Count)
				{
					this.Cursor++;
				}
				return(!(this.Cursor == this.certIds.Count));
			}

			object IEnumerator.Current
			{
				get 
				{
					// Current is only valid after a successful MoveNext and before the end.
					if(this.Cursor < 0 || this.Cursor == this.certIds.Count)
					{
						throw new InvalidOperationException();
					}
					return this.certIds[this.Cursor];
				}
			}
		}
	}

	public abstract class SignedSignatureProperty
	{
		public SignedSignatureProperty()
		{}

		public abstract void LoadXml(XmlElement value);

      public abstract XmlElement GetXml();
	}
}
