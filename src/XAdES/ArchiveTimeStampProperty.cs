/*
 * Reads, builds and checks an XAdES ArchiveTimeStamp unsigned signature property. LoadXml binds
 * the object to an existing element and parses that element's prefixes, Id, canonicalization
 * algorithm and time stamps into fields. After that, GetXml returns the same element; an unbound
 * object builds a new element from its fields instead. Verify recomputes the archive digest with
 * ArchiveTimeStampHash, which concatenates canonical bytes from the signature and its unsigned
 * properties and hashes them with SHA-1. It then compares that digest with the message imprint of
 * each encapsulated time stamp.
 */
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Xml;

namespace XAdES
{
	public class ArchiveTimeStampProperty : UnsignedSignatureProperty
    {
		/// <summary>
		/// Set by LoadXml. While it is non-null, GetXml returns it as is and
		/// AddEncapsulatedTimeStamp also writes new time stamps into it.
		/// </summary>
		private XmlElement element;

		private string prefix;
		public string Prefix { get { return prefix; } }

		private string xmlDSigPrefix;
		public string XmlDSigPrefix { get { return xmlDSigPrefix; } }

		private string id;
		public string Id { get { return id; } }

		private string canonicalizationMethod;
		public string CanonicalizationMethod { get { return canonicalizationMethod; } }
		
		/// <summary>
		/// Holds EncapsulatedTimeStamp and XMLTimeStamp objects in document or insertion order. The
		/// TimeStamps getter returns a read-only view over this same list, so later additions show
		/// through it.
		/// </summary>
		private ArrayList timeStamps;
		public ArrayList TimeStamps { get { return ArrayList.ReadOnly(timeStamps); } }
		
		/// <summary>
		/// Builds a new read-only list on each call that keeps only the encapsulated time stamps,
		/// in their original order. XML time stamps are dropped, so Verify never checks them.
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

		public ArchiveTimeStampProperty()
		{
			prefix = string.Empty;
			xmlDSigPrefix = string.Empty;
			id = string.Empty;
			canonicalizationMethod = string.Empty;
			timeStamps = new ArrayList();
		}

		public ArchiveTimeStampProperty(string prefix, string xmlDSigPrefix)
		{
			this.prefix = prefix;
			this.xmlDSigPrefix = xmlDSigPrefix;
			id = string.Empty;
			canonicalizationMethod = string.Empty;
			timeStamps = new ArrayList();
		}

		public ArchiveTimeStampProperty(string prefix, string xmlDSigPrefix, string canonicalizationMethod)
		{
			this.prefix = prefix;
			this.xmlDSigPrefix = xmlDSigPrefix;
			id = string.Empty;
			this.canonicalizationMethod = canonicalizationMethod;
			timeStamps = new ArrayList();
		}

		public ArchiveTimeStampProperty(string prefix, string xmlDSigPrefix, string id, string canonicalizationMethod)
		{
			this.prefix = prefix;
			this.xmlDSigPrefix = xmlDSigPrefix;
			this.id = id;
			this.canonicalizationMethod = canonicalizationMethod;
			timeStamps = new ArrayList();
		}

		/// <summary>
		/// Copies the element's prefix and Id, using an empty string when Id is absent. It then
		/// takes the prefix and Algorithm of the first XML-DSig CanonicalizationMethod anywhere
		/// below the element; if there is none, xmlDSigPrefix and canonicalizationMethod keep their
		/// constructor values. Direct children are matched by local name only.
		/// </summary>
		private void GetValue()
		{
			prefix = element.Prefix;
			XmlAttribute attribute = element.GetAttributeNode("Id");
			id = attribute != null ? attribute.InnerText : string.Empty;
			XmlNodeList nodeList = element.GetElementsByTagName("CanonicalizationMethod", "http://www.w3.org/2000/09/xmldsig#");
			if (nodeList.Count > 0)
			{
				xmlDSigPrefix = nodeList[0].Prefix;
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
		/// When LoadXml has been called, the bound element comes back unchanged. Otherwise a new
		/// ArchiveTimeStamp is built in a fresh document, but only if at least one time stamp
		/// exists, so an unbound object with no time stamps yields null. The built element holds
		/// the optional CanonicalizationMethod first, then the time stamps in list order.
		/// </summary>
		public override XmlElement GetXml()
		{
			XmlElement value = null;
			if ((element == null) && (timeStamps.Count > 0))
			{
				XmlDocument document = new XmlDocument();
				value = document.CreateElement(prefix, "ArchiveTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");
				XmlAttribute attribute;
				if (!id.Equals(string.Empty))
				{
					attribute = document.CreateAttribute(string.Empty, "Id", string.Empty);
					attribute.Value = id;
					value.Attributes.Append(attribute);
				}
				if (!canonicalizationMethod.Equals(string.Empty))
				{
					XmlElement canonicalizationMethodElement = document.CreateElement(XmlDSigPrefix, "CanonicalizationMethod", "http://www.w3.org/2000/09/xmldsig#");
					XmlAttribute canonicalizationMethodAttribute = document.CreateAttribute(string.Empty, "Algorithm", string.Empty);
					canonicalizationMethodAttribute.Value = canonicalizationMethod;
					canonicalizationMethodElement.Attributes.Append(canonicalizationMethodAttribute);
					value.AppendChild(canonicalizationMethodElement);
				}

				foreach (object timeStamp in timeStamps)
				{
			        if (timeStamp is EncapsulatedTimeStamp)
			        {
				        EncapsulatedTimeStamp encapsulatedTimeStamp = (EncapsulatedTimeStamp) timeStamp;
				        XmlElement tsElement = document.CreateElement(prefix, "EncapsulatedTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");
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
				        value.AppendChild(tsElement);
			        }
                    else
                    {
				        value.AppendChild((timeStamp as XMLTimeStamp).Value);
				    }
			    }
			}
			else value = element;
			return value;
		}

		/// <summary>
		/// The list always grows. Only when the object is bound to a loaded element does it also
		/// write an EncapsulatedTimeStamp child, using this property's prefix, into that element's
		/// owner document, so the element returned by GetXml includes the new time stamp.
		/// </summary>
		public void AddEncapsulatedTimeStamp(EncapsulatedTimeStamp timeStamp)
		{
			if (timeStamp == null) throw new System.ArgumentNullException();
			timeStamps.Add(timeStamp);
			if (element != null)
			{
				XmlDocument document = element.OwnerDocument;
				XmlElement newChild = document.CreateElement(prefix, "EncapsulatedTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");
				if (!timeStamp.Id.Equals(string.Empty))
				{
					XmlAttribute idAttribute = document.CreateAttribute(string.Empty, "Id", string.Empty);
					idAttribute.Value = timeStamp.Id;
					newChild.Attributes.Append(idAttribute);
				}
				if (!timeStamp.Encoding.Equals(string.Empty))
				{
					XmlAttribute encodingAttribute = document.CreateAttribute(string.Empty, "Encoding", string.Empty);
					encodingAttribute.Value = timeStamp.Encoding;
					newChild.Attributes.Append(encodingAttribute);
				}
				newChild.InnerText = System.Convert.ToBase64String(timeStamp.Value.Response.timeStampToken.Encode());
				element.AppendChild(newChild);
			}
		}

		/// <summary>
		/// Resolves a reference URI against the folder in path, treating a null or empty path as
		/// the current directory. It returns null when the result leaves that folder or when any
		/// step throws. Example: path C:\docs with uri a.pdf gives base C:\docs\ and returns
		/// C:\docs\a.pdf, while uri ..\b.pdf resolves to C:\b.pdf and returns null.
		/// </summary>
		private static string GetReferencePath(string path, string uri)
		{
			try
			{
				string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(path) ? "." : path);
				// The trailing separator makes the prefix test exact, so a base of C:\docs does
				// not also accept C:\docs2\file.
				if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString())) baseFolder += Path.DirectorySeparatorChar;
				string fullName = Path.GetFullPath(string.Format("{0}{1}", baseFolder, uri));
				return fullName.StartsWith(baseFolder, System.StringComparison.OrdinalIgnoreCase) ? fullName : null;
			}
			catch (System.Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Reads the whole file of an external reference. A null name from GetReferencePath makes
		/// the FileStream constructor throw, and on any failure the stream is closed and the
		/// exception is rethrown.
		/// </summary>
		private static byte[] GetReferenceBytes(string fileName)
		{
			byte[] bytes = null;
			FileStream fileStream = null;
			try
			{
				fileStream = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				bytes = new byte[fileStream.Length];
				fileStream.Read(bytes, 0, bytes.Length);
				fileStream.Close();
			}
			catch (System.Exception)
			{
				if (fileStream != null) fileStream.Close();
				throw;
			}
			return bytes;
		}

		/// <summary>
		/// Returns the bytes of a #id reference. The first element in document order whose Id
		/// attribute equals id exactly is copied into a standalone document. The copy gets an
		/// XML-DSig default namespace declaration, is optionally stripped of carriage returns and
		/// reparsed, and is then run through transform.
		/// </summary>
		private static byte[] GetReferenceBytes(XmlDocument document, string id, Transform transform, bool canonizeCarriageReturn)
		{
			byte[] bytes = null;

			XmlDocument innerDocument = new XmlDocument();
			innerDocument.PreserveWhitespace = true;
			XmlElement selectedNode = null;
			foreach (XmlElement node in document.GetElementsByTagName("*"))
			{
				if (node.HasAttribute("Id") && node.GetAttributeNode("Id").Value.Equals(id))
				{
					selectedNode = node;
					break;
				}
			}

            innerDocument.LoadXml(selectedNode.OuterXml);

            XmlAttribute xmlns = innerDocument.CreateAttribute("", "xmlns", "http://www.w3.org/2000/xmlns/");
			xmlns.Value = "http://www.w3.org/2000/09/xmldsig#";
			innerDocument.DocumentElement.Attributes.InsertAfter(xmlns, innerDocument.DocumentElement.Attributes[0]);
			
            string xml = innerDocument.DocumentElement.OuterXml;
			// Removing every carriage return before reparsing makes CRLF and LF line endings
			// produce the same bytes.
			if (canonizeCarriageReturn) xml = xml.Replace("\r", string.Empty);
			innerDocument.LoadXml(xml);
			
            transform.LoadInput(innerDocument);
			Stream stream = (Stream)transform.GetOutput();
			bytes = new byte[stream.Length];
			stream.Read(bytes, 0, bytes.Length);
			stream.Close();

			return bytes;
		}

		/// <summary>
		/// Handles an empty-URI reference: the whole document is fed through the reference's
		/// transforms in order, each output becoming the next input. If the final output is not a
		/// stream, for example a node list, or the document itself when the chain is empty,
		/// inclusive C14N turns it into bytes.
		/// </summary>
		private static byte[] GetReferenceBytes(XmlDocument document, TransformChain transformChain, bool canonizeCarriageReturn)
		{
			XmlDocument innerDocument = new XmlDocument();
			innerDocument.PreserveWhitespace = true;
			innerDocument.LoadXml(canonizeCarriageReturn ? document.OuterXml.Replace("\r", string.Empty) : document.OuterXml);

			object output = innerDocument;
			foreach (Transform transform in transformChain)
			{
				transform.LoadInput(output);
				output = transform.GetOutput();
			}
			if (!(output is Stream))
			{
				Transform transform = new XmlDsigC14NTransform();
				transform.LoadInput(output);
				output = transform.GetOutput();
			}
			Stream stream = (Stream)output;
			byte[] bytes = new byte[stream.Length];
			stream.Read(bytes, 0, bytes.Length);
			stream.Close();

			return bytes;
		}

		/// <summary>
		/// Canonicalizes one unsigned-property element the same way as a #id reference. It makes a
		/// standalone copy, adds the XML-DSig default namespace, optionally removes carriage
		/// returns and applies the given transform.
		/// </summary>
		private static byte[] GetElementBytes(XmlElement node, Transform transform, bool canonizeCarriageReturn)
		{
	        byte[] bytes = null;

	        XmlDocument document = new XmlDocument();
	        document.PreserveWhitespace = true;
	        document.LoadXml(node.OuterXml);

            XmlAttribute xmlns = document.CreateAttribute("", "xmlns", "http://www.w3.org/2000/xmlns/");
	        xmlns.Value = "http://www.w3.org/2000/09/xmldsig#";
	        document.DocumentElement.Attributes.InsertAfter(xmlns, document.DocumentElement.Attributes[0]);

	        string xml = document.DocumentElement.OuterXml;
	        if (canonizeCarriageReturn) xml = xml.Replace("\r", string.Empty);
	        document.LoadXml(xml);

	        transform.LoadInput(document);
	        Stream stream = (Stream)transform.GetOutput();
	        bytes = new byte[stream.Length];
	        stream.Read(bytes, 0, bytes.Length);
	        stream.Close();

	        return bytes;
        }

        /// <summary>
        /// Serializes the first descendant of the signature XML with the given XML-DSig local name
        /// and runs it through transform. The signature must contain such an element.
        /// </summary>
        private static byte[] GetSignatureElementBytes(XAdESSignedXml signature, string name, Transform transform, bool canonizeCarriageReturn)
		{
			byte[] bytes = null;

			XmlDocument document = new XmlDocument();
			document.PreserveWhitespace = true;
			XmlNodeList nodeList = signature.GetXml().GetElementsByTagName(name, "http://www.w3.org/2000/09/xmldsig#");
			string xml = nodeList[0].OuterXml;
			if (canonizeCarriageReturn) xml = xml.Replace("\r", string.Empty);
			document.LoadXml(xml);
			transform.LoadInput(document);

			Stream stream = (Stream)transform.GetOutput();
			bytes = new byte[stream.Length];
			stream.Read(bytes, 0, bytes.Length);
			stream.Close();

			return bytes;
		}

		/// <summary>
		/// Concatenates, in this order, the bytes of each SignedInfo reference, then SignedInfo,
		/// SignatureValue and KeyInfo, then every child of the first UnsignedSignatureProperties
		/// except the ArchiveTimeStamp being checked. It returns the SHA-1 of that stream. Only a
		/// CryptographicException becomes a null result; other exceptions reach the caller.
		/// </summary>
		public static byte[] ArchiveTimeStampHash(string path, XmlDocument document, XAdESSignedXml signature, XmlElement archiveTimeStamp, Transform transform,  bool canonizeCarriageReturn)
		{
			byte[] hash = null;
			MemoryStream memoryStream = new MemoryStream();
			try
			{
				byte[] bytes = null;

				foreach (Reference reference in signature.SignedInfo.References)
				{
					// The URI selects the source. An empty URI means the whole document through
					// the reference's own transforms; a URI without a leading # means a file
					// relative to path; #id means the element with that Id, under inclusive C14N.
					bytes = reference.Uri.Length == 0 ? GetReferenceBytes(document, reference.TransformChain, canonizeCarriageReturn) : !reference.Uri.StartsWith("#") ? GetReferenceBytes(GetReferencePath(path, reference.Uri)) : GetReferenceBytes(document, reference.Uri.Substring(1), new XmlDsigC14NTransform(), canonizeCarriageReturn);
					memoryStream.Write(bytes, 0, bytes.Length);
				}

				bytes = GetSignatureElementBytes(signature, "SignedInfo", transform, canonizeCarriageReturn);
				memoryStream.Write(bytes, 0, bytes.Length);

				bytes = GetSignatureElementBytes(signature, "SignatureValue", transform, canonizeCarriageReturn);
				memoryStream.Write(bytes, 0, bytes.Length);

				bytes = GetSignatureElementBytes(signature, "KeyInfo", transform, canonizeCarriageReturn);
				memoryStream.Write(bytes, 0, bytes.Length);

				// Unsigned properties are read from the signature's own XML, not from document.
				XmlNodeList unsignedSignaturePropertiesList = signature.GetXml().GetElementsByTagName("UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#");
				bool ignoreFirstArchiveTimeStamp = true;
				if (unsignedSignaturePropertiesList.Count > 0)
				{
                    for (int i = 0; i < unsignedSignaturePropertiesList[0].ChildNodes.Count; i++)
                    {
                        try
                        {
                            XmlElement item = (XmlElement) unsignedSignaturePropertiesList[0].ChildNodes[i];
                            if (item.LocalName == "ArchiveTimeStamp")
                            {
                                // Only the first ArchiveTimeStamp whose inner XML matches
                                // archiveTimeStamp is skipped; every other one, before or after
                                // it, is hashed. Example: with children SignatureTimeStamp,
                                // CompleteCertificateRefs and ArchiveTimeStamp A, checking A
                                // hashes only the first two.
                                if (ignoreFirstArchiveTimeStamp && item.InnerXml.Equals(archiveTimeStamp.InnerXml))
                                {
                                    ignoreFirstArchiveTimeStamp = false;
                                    continue;
                                }
                                bytes = GetElementBytes(item, new XmlDsigC14NTransform(), canonizeCarriageReturn);
                                memoryStream.Write(bytes, 0, bytes.Length);
                            }
                            else
                            {
                                bytes = GetElementBytes(item, new XmlDsigC14NTransform(), canonizeCarriageReturn);
                                memoryStream.Write(bytes, 0, bytes.Length);
                            }
                        }
                        catch
                        {
                            // Pomiń elementy, które nie są XML-ami
                        }
                    }
				}

				memoryStream.Position = 0;
				SHA1 sha1 = SHA1.Create();
				hash = sha1.ComputeHash(memoryStream);
				memoryStream.Close();
			}
			catch (CryptographicException)
			{
				if (memoryStream != null) memoryStream.Close();
				hash = null;
			}
			return hash;
		}

		/// <summary>
		/// Returns true only when the recomputed hash equals the message imprint of every
		/// encapsulated time stamp. With none, the loop never runs and the result is false. A null
		/// hash or an imprint shorter than 20 bytes throws, which ends in a message box and false.
		/// </summary>
		public bool Verify(string path, XmlDocument document, XAdESSignedXml signature, XmlElement archiveTimeStamp, Transform transform, bool canonizeCarriageReturn)
		{
			bool passed = false;
			try
			{
				byte[] archiveHash = ArchiveTimeStampHash(path, document, signature, archiveTimeStamp, transform, canonizeCarriageReturn);
				foreach (EncapsulatedTimeStamp timeStamp in EncapsulatedTimeStamps)
				{
					for (int i = 0; i < archiveHash.Length; i++)
					{
						// passed is reassigned for each byte, so after the inner loop it is true
						// only if all compared bytes matched. The outer break stops at the first
						// time stamp that fails.
						passed = (archiveHash[i] == timeStamp.Value.Response.tstInfo.messageImprint.hashedMessage[i]);
						if (!passed) break;
                    }
					if (!passed) break;
				}
			}
			catch (System.Exception exception)
			{
				MessageBox.Show(exception.Message);
				passed = false;
            }
			return passed;
		}
	}
}
