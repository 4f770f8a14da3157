/*
 * Reads, builds and checks an XAdES SignatureTimeStamp property. LoadXml binds an existing element
 * and parses its Id, canonicalization algorithm and time stamps. GetXml returns that element or,
 * when unbound, builds one with the fixed prefixes xades and ds. Verify digests the canonical
 * SignatureValue element and requires each encapsulated time stamp's message imprint to equal it.
 * Its two overloads differ in carriage-return handling and in the hash algorithm used.
 */
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace XAdES
{
	public class SignatureTimeStampProperty : UnsignedSignatureProperty
    {
		/// <summary>
		/// Set by LoadXml. While it is non-null, GetXml returns it unchanged and
		/// AddEncapsulatedTimeStamp also writes into it.
		/// </summary>
		private XmlElement element;

        private string id;
		public string Id { get { return id; } }

		private string canonicalizationMethod;
		public string CanonicalizationMethod { get { return canonicalizationMethod; } }
		
		private ArrayList timeStamps;
		public ArrayList TimeStamps { get { return ArrayList.ReadOnly(timeStamps); } }
		
		/// <summary>
		/// Rebuilt from timeStamps on each call, keeping only the encapsulated time stamps, so
		/// Verify never checks XML time stamps.
		/// </summary>
		public ArrayList EncapsulatedTimeStamps
		{
			get
			{
				ArrayList encapsulatedTimeStamps = new ArrayList();
                foreach (object timeStamp in timeStamps)
				{
					if (timeStamp is EncapsulatedTimeStamp) encapsulatedTimeStamps.Add(timeStamp);
				}
				return ArrayList.ReadOnly(encapsulatedTimeStamps);
			}
		}

		public SignatureTimeStampProperty()
		{
			id = string.Empty;
			canonicalizationMethod = string.Empty;
			timeStamps = new ArrayList();
		}

		public SignatureTimeStampProperty(string id, string canonicalizationMethod)
		{
			this.id = id;
			this.canonicalizationMethod = canonicalizationMethod;
			timeStamps = new ArrayList();
		}

		/// <summary>
		/// Records no prefixes. Children are matched by local name only, and the algorithm comes
		/// from the first XML-DSig CanonicalizationMethod anywhere below the element.
		/// </summary>
		private void GetValue()
		{
			XmlAttribute attribute = element.GetAttributeNode("Id");
			id = attribute != null ? attribute.InnerText : string.Empty;

			XmlNodeList nodeList = element.GetElementsByTagName("CanonicalizationMethod", "http://www.w3.org/2000/09/xmldsig#");
			if (nodeList.Count > 0)
			{
				attribute = ((XmlElement) nodeList[0]).GetAttributeNode("Algorithm");
				canonicalizationMethod = attribute != null ? attribute.InnerText : string.Empty;
			}
			foreach (XmlNode childNode in element.ChildNodes)
			{
				if (childNode.LocalName == "EncapsulatedTimeStamp") timeStamps.Add(new EncapsulatedTimeStamp((XmlElement) childNode));
				else if (childNode.LocalName == "XMLTimeStamp") timeStamps.Add(new XMLTimeStamp((XmlElement) childNode));
			}
		}

		public override void LoadXml(XmlElement value)
		{
			if (value == null) throw new System.ArgumentNullException();
			element = value;
			GetValue();
		}

		/// <summary>
		/// An unbound property with no time stamps yields null. A built element lists the optional
		/// CanonicalizationMethod first, then the time stamps in insertion order.
		/// </summary>
		public override XmlElement GetXml()
		{
			XmlElement element = null;
			if ((this.element == null) && (timeStamps.Count > 0))
			{
				XmlDocument document = new XmlDocument();
				element = document.CreateElement("xades", "SignatureTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");
				XmlAttribute attribute;
				if (!id.Equals(string.Empty))
				{
					attribute = document.CreateAttribute(string.Empty, "Id", string.Empty);
					attribute.Value = id;
					element.Attributes.Append(attribute);
				}
				if (!canonicalizationMethod.Equals(string.Empty))
				{
					XmlElement canonicalizationMethodElement = document.CreateElement("ds", "CanonicalizationMethod", "http://www.w3.org/2000/09/xmldsig#");
					XmlAttribute canonicalizationMethodAttribute = document.CreateAttribute(string.Empty, "Algorithm", string.Empty);
					canonicalizationMethodAttribute.Value = canonicalizationMethod;
					canonicalizationMethodElement.Attributes.Append(canonicalizationMethodAttribute);
					element.AppendChild(canonicalizationMethodElement);
				}
				foreach (object timeStamp in timeStamps)
				{
				    if (timeStamp is EncapsulatedTimeStamp)
				    {
				        EncapsulatedTimeStamp encapsulatedTimeStamp = (EncapsulatedTimeStamp)timeStamp;
				        XmlElement tsElement = document.CreateElement("xades", "EncapsulatedTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");
				        if (!encapsulatedTimeStamp.Id.Equals(string.Empty))
				        {
				            attribute = document.CreateAttribute(string.Empty, "Id", string.Empty);
				            attribute.Value = encapsulatedTimeStamp.Id;
				            tsElement.Attributes.Append(attribute);
				        }
				        if (!encapsulatedTimeStamp.Encoding.Equals(string.Empty))
				        {
				            XmlAttribute encodingAttribute = document.CreateAttribute(string.Empty, "Encoding", string.Empty);
				            encodingAttribute.Value = encapsulatedTimeStamp.Encoding;
				            tsElement.Attributes.Append(encodingAttribute);
				        }
				        tsElement.InnerText = System.Convert.ToBase64String(encapsulatedTimeStamp.Value.Response.timeStampToken.Encode());
				        element.AppendChild(tsElement);
				    }
				    else
				    {
				        element.AppendChild((timeStamp as XMLTimeStamp).Value);
				    }
                }
			}
			else element = this.element;
			return element;
		}

		/// <summary>
		/// The list always grows. If the object is bound, that element also gets an xades-prefixed
		/// EncapsulatedTimeStamp child created in its owner document.
		/// </summary>
		public void AddEncapsulatedTimeStamp(EncapsulatedTimeStamp timeStamp)
		{
			if (timeStamp == null) throw new System.ArgumentNullException();
			timeStamps.Add(timeStamp);
			if (element != null)
			{
				XmlDocument document = element.OwnerDocument;
				XmlElement tsElement = document.CreateElement("xades", "EncapsulatedTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");
				if (!timeStamp.Id.Equals(string.Empty))
				{
					XmlAttribute idAttribute = document.CreateAttribute(string.Empty, "Id", string.Empty);
					idAttribute.Value = timeStamp.Id;
					tsElement.Attributes.Append(idAttribute);
				}
				if (!timeStamp.Encoding.Equals(string.Empty))
				{
					XmlAttribute encodingAttribute = document.CreateAttribute(string.Empty, "Encoding", string.Empty);
					encodingAttribute.Value = timeStamp.Encoding;
					tsElement.Attributes.Append(encodingAttribute);
				}
				tsElement.InnerText = System.Convert.ToBase64String(timeStamp.Value.Response.timeStampToken.Encode());
				element.AppendChild(tsElement);
			}
		}

		/// <summary>
		/// Copies the signature and takes its first XML-DSig SignatureValue, optionally removing
		/// carriage returns so CRLF and LF text hash alike. That element is then reloaded alone,
		/// and the SHA-1 of its transformed output is returned.
		/// </summary>
		public static byte[] SignatureValueHash(XmlElement signature, Transform transform, bool canonizeCarriageReturn)
		{
			XmlDocument document = new XmlDocument();
			document.PreserveWhitespace = true;
			document.LoadXml(signature.OuterXml);
			XmlNodeList nodeList = document.GetElementsByTagName("SignatureValue", "http://www.w3.org/2000/09/xmldsig#");
			// Reloading the same document with only the SignatureValue markup makes that element
			// the root, detached from the Signature.
			document.LoadXml(canonizeCarriageReturn ? nodeList[0].OuterXml.Replace("\r", string.Empty) : nodeList[0].OuterXml);

			transform.LoadInput(document);
			SHA1 sha1 = SHA1.Create();
			return transform.GetDigestedOutput(sha1);
        }

		/// <summary>
		/// Follows the same steps without removing carriage returns, parses with XAdESXmlDocument
		/// and hashes with whatever algorithm CryptoConfig creates for digestMethod. The digest
		/// length follows that algorithm, for example 32 bytes for SHA-256 against 20 for SHA-1.
		/// </summary>
		public static byte[] SignatureValueHash(XAdESSignedXml signature, string digestMethod, Transform transform)
		{
			XAdESXmlDocument document = new XAdESXmlDocument();
			document.PreserveWhitespace = true;
			document.LoadXml(signature.GetXml().OuterXml);
			XmlNodeList nodeList = document.GetElementsByTagName("SignatureValue", "http://www.w3.org/2000/09/xmldsig#");
			document.LoadXml(nodeList[0].OuterXml);

			transform.LoadInput(document);
			return transform.GetDigestedOutput((HashAlgorithm)CryptoConfig.CreateFromName(digestMethod));
		}

		/// <summary>
		/// Returns true only if every encapsulated time stamp's imprint matches the SHA-1 digest
		/// byte for byte over the digest's length. No time stamps at all, or any exception, gives
		/// false without a message.
		/// </summary>
		public bool Verify(XmlElement signature, Transform transform, bool canonizeCarriageReturn)
		{
            bool passed = false;
            try
            {
                byte[] signatureValueHash = SignatureValueHash(signature, transform, canonizeCarriageReturn);
                foreach (EncapsulatedTimeStamp timeStamp in EncapsulatedTimeStamps)
                {
                    for (int i = 0; i < signatureValueHash.Length; i++)
                    {
                        // passed is overwritten for each byte, so it ends true only if all
                        // compared bytes matched. The outer break stops at the first time stamp
                        // that does not match.
                        passed = signatureValueHash[i] == timeStamp.Value.Response.tstInfo.messageImprint.hashedMessage[i];
                        if (!passed) break;
                    }
                    if (!passed) break;
                }
            }
            catch
            {
                passed = false;
            }
            return passed;
		}

		/// <summary>
		/// Runs the same check against the digest from the named algorithm. An imprint shorter than
		/// that digest throws inside the loop, and the catch returns false.
		/// </summary>
		public bool Verify(XAdESSignedXml signature, string digestAlgorithm, Transform transform)
		{
            bool passed = false;
            try
            {
                byte[] signatureValueHash = SignatureValueHash(signature, digestAlgorithm, transform);
                foreach (EncapsulatedTimeStamp timeStamp in EncapsulatedTimeStamps)
                {
                    for (int i = 0; i < signatureValueHash.Length; i++)
                    {
                        passed = signatureValueHash[i] == timeStamp.Value.Response.tstInfo.messageImprint.hashedMessage[i];
                        if (!passed) break;
                    }
                    if (!passed) break;
                }
            }
            catch
            {
                passed = false;
            }
            return passed;
		}
	}
}
