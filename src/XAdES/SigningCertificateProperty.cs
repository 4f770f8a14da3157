/*
 * Implements the XAdES SigningCertificate property as a list of CertIDs, filled either by LoadXml
 * from an element's Cert descendants or by AddCertID. The loaded element is kept and returned
 * unchanged by GetXml until AddCertID clears it, and GetXml then rebuilds the XML from the
 * CertIDs. Verify hashes each given certificate with each CertID's algorithm and requires every
 * CertID to match one certificate byte for byte.
 */
using System;
using System.Xml;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using Cryptography2.Certificates;

namespace XAdES
{
	public class SigningCertificateProperty : SignedSignatureProperty
	{
		/// <summary>
		/// Non-null means the XML came from LoadXml and has not been modified since, so GetXml
		/// returns it verbatim.
		/// </summary>
		private XmlElement element;
		private CertIDCollection certIds;

		public CertIDCollection CertIds
		{
			// Callers get a read-only view over the live list; changes go through AddCertID.
			get {return CertIDCollection.ReadOnly(this.certIds);}
		}

		public SigningCertificateProperty()
		{
			this.element = null;
			this.certIds = new CertIDCollection();
		}

		/// <summary>
		/// Appends to the existing list, so calling LoadXml twice accumulates the Cert entries of
		/// both elements.
		/// </summary>
		private void GetValue()
		{
			XmlNodeList nodes = this.element.GetElementsByTagName(@"Cert", "http://uri.etsi.org/01903/v1.3.2#");		
			foreach(XmlElement node in nodes)
			{
				this.certIds.Add(new CertID(node));
			}
		}

		public override void LoadXml(XmlElement value)
		{
			if(value == null)
			{
                throw new ArgumentNullException();
			}
            this.element = value;
			this.GetValue();
		}

		/// <summary>
		/// Handles three cases: with no cached element and at least one CertID it builds new XML;
		/// with a cached element it returns that element; with no CertIDs it returns null. A built
		/// element belongs to a new XmlDocument and must be imported before it is inserted
		/// elsewhere. It is not cached, so each call builds a fresh copy.
		/// </summary>
		public override XmlElement GetXml()
		{
			XmlElement element = null;
			if(this.element == null && this.certIds.Count > 0)
			{
				XmlDocument document = new XmlDocument();
				element = document.CreateElement(@"xades", @"SigningCertificate", "http://uri.etsi.org/01903/v1.3.2#");
				foreach(CertID certId in this.certIds)
				{
					XmlElement certElement = document.CreateElement(@"xades", @"Cert", "http://uri.etsi.org/01903/v1.3.2#");
					if(!certId.Uri.Equals(String.Empty))
					{
						XmlAttribute uriAttribute = document.CreateAttribute(String.Empty, @"URI", String.Empty); 
						uriAttribute.Value = certId.Uri;
						certElement.Attributes.Append(uriAttribute);
					}
					// Child order is fixed: CertDigest (DigestMethod, then DigestValue), followed
					// by IssuerSerial.
					XmlElement certDigestElement = document.CreateElement(@"xades", @"CertDigest", "http://uri.etsi.org/01903/v1.3.2#");
					XmlElement digestMethodElement = document.CreateElement(@"ds", @"DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
					XmlAttribute algorithmAttribute = document.CreateAttribute(String.Empty, @"Algorithm", String.Empty);
					algorithmAttribute.Value = certId.CertDigest.DigestMethod;
					digestMethodElement.Attributes.Append(algorithmAttribute);
					certDigestElement.AppendChild(digestMethodElement);
					XmlElement digestValueElement = document.CreateElement(@"ds", @"DigestValue", "http://www.w3.org/2000/09/xmldsig#");
					digestValueElement.InnerText = Convert.ToBase64String(certId.CertDigest.DigestValue);
					certDigestElement.AppendChild(digestValueElement);
					certElement.AppendChild(certDigestElement);
					XmlElement issuerSerialElement = document.CreateElement(@"xades", @"IssuerSerial", "http://uri.etsi.org/01903/v1.3.2#");
					XmlElement issuerElement = document.CreateElement(@"ds", @"X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
					issuerElement.InnerText = certId.IssuerSerial.IssuerName;
					issuerSerialElement.AppendChild(issuerElement);
					XmlElement serialElement = document.CreateElement(@"ds", @"X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
					serialElement.InnerText = certId.IssuerSerial.SerialNumber;
					issuerSerialElement.AppendChild(serialElement);
					certElement.AppendChild(issuerSerialElement);
					element.AppendChild(certElement);
				}
			}
			else
			{
				element = this.certIds.Count == 0 ? null : this.element;
			}

			return element;
		}

		public void AddCertID(CertID certID)
		{
			if(this.certIds == null)
			{
				throw new ArgumentNullException();
			}
			this.certIds.Add(certID);
			// Dropping the cached element makes the next GetXml rebuild it with this new entry
			// included.
			this.element = null;
		}

		/// <summary>
		/// Requires the same number of CertIDs and certificates. Each CertID is then checked
		/// against the certificates until one digest matches. If any CertID finds no match the
		/// result is false, and any exception, such as a null collection, also gives false. For
		/// example, two CertIDs and two certificates pass when each CertID matches one of the two.
		/// </summary>
		public Boolean Verify(CertificateCollection certificates)
		{
			Boolean status = true;
			try
			{
               if (this.certIds.Count != certificates.Count)
                {
                    throw new Exception("Invalid");
                }
				foreach(CertID certId in this.certIds)
				{
					foreach(Certificate certificate in certificates)
					{
						Byte[] certDigest = null;
						
						HashAlgorithm hashAlgorithm = null;
						switch(certId.CertDigest.DigestMethod)
						{
							case @"http://www.w3.org/2000/09/xmldsig#sha1":
								hashAlgorithm = new SHA1CryptoServiceProvider();
								break;
							case @"http://www.w3.org/2001/04/xmlenc#sha256":
								hashAlgorithm = new SHA256CryptoServiceProvider();
								break;
							case @"http://www.w3.org/2001/04/xmlenc#sha512":
								hashAlgorithm = new SHA512CryptoServiceProvider();
								break;
							// Unrecognized algorithm URIs fall back to SHA-256.
							default:
								hashAlgorithm = new SHA256CryptoServiceProvider();
								break;
						}
						certDigest = hashAlgorithm.ComputeHash(certificate.RawData);
						// Comparing lengths first keeps the byte loop within the stored digest.
						status = certId.CertDigest.DigestValue.Length == certDigest.Length;
						for(int i = 0; status && i < certDigest.Length; i++)
						{
							status = certId.CertDigest.DigestValue[i] == certDigest[i];
							if(!status)
							{
								break;
							}
						}
						if(status)
						{
							break;
						}
					}
                    if (!status)
                    {
                        break;
                    }
				}
			}
			catch
			{
				status = false;
			}			
			return status;
		}
	}
}
