/*
 * Wraps an XmlDocument as the container for XAdES signatures. It is either built as an empty
 * Envelope root or loaded from a file with external resolution turned off and whitespace
 * preserved. It finds xmldsig Signature elements at any depth and reads the data reference URIs of
 * the first plain signature. It also makes random identifiers that do not occur in the text,
 * checks the document against embedded XML-DSig and XAdES schemas, and maps verification statuses
 * to display text.
 */
using System.Collections;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System;

namespace XAdES
{
	public class XAdESXmlDocument : XmlDocument
	{
		#region constructors
		public XAdESXmlDocument () : base ()
		{
			// Whitespace is kept so that signed content keeps its exact bytes when the document is
			// saved.
			this.PreserveWhitespace = true;
			
			XmlDeclaration xmlDeclaration = this.CreateXmlDeclaration("1.0","UTF-8",null);
			this.AppendChild(xmlDeclaration);
			
			XmlElement eEnvelope = this.CreateElement("Envelope");
			this.AppendChild(eEnvelope);
		}
		
		public XAdESXmlDocument (string uri) : base ()
		{
			XmlTextReader reader = null;
			this.PreserveWhitespace = true;
			try
			{
				reader = new XmlTextReader(uri);
				// With no resolver, loading does not fetch external DTDs or entities.
				reader.XmlResolver = null;
				this.Load(reader);
			}
			catch{}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}
		#endregion
		#region private static XmlSchemaValidationStatus schemaValidationStatus;
		public bool IsSigned
		{
			get
			{
				return this.Signatures.Count > 0;
			}
		}
		
		public XmlNodeList Signatures
		{
			get
			{
				// Matches Signature elements in the xmldsig namespace at any depth, including
				// countersignatures nested inside other signatures.
				return this.GetElementsByTagName("Signature","http://www.w3.org/2000/09/xmldsig#");
			}
		}
		
		/// <summary>
		/// Shared by every document: ValidateAgainstSchema resets it and the validation handler
		/// lowers it, so overlapping validations affect each other's result.
		/// </summary>
		private static XmlSchemaValidationStatus schemaValidationStatus;
		
		
		#endregion
		#region public System.Collections.ArrayList DataReferences
		public System.Collections.ArrayList DataReferences
		{
			get
			{
				System.Collections.ArrayList dataReferences = new System.Collections.ArrayList();
				try
				{
					foreach (XmlElement xmlSignature in this.Signatures)
					{
						XAdESSignedXml signedXml = new XAdES.XAdESSignedXml(xmlSignature);
						if (signedXml.Type == SignatureType.Signature)
						{
							foreach (System.Security.Cryptography.Xml.Reference reference in signedXml.SignedInfo.References)
							{
								// Skips the reference that covers the signature's own
								// SignedProperties, leaving only the references to signed data.
								if (reference.Type == null || (reference.Type != null && !reference.Type.Equals("http://uri.etsi.org/01903#SignedProperties")))
									dataReferences.Add(reference.Uri);
							}
							// Only the first signature of type Signature is read; the ones after
							// it are ignored.
							break;
						}
					}
				}
				catch
				{
					// On any error, an empty list is returned instead of a partial one.
					dataReferences = new System.Collections.ArrayList();
				}
				return dataReferences;
			}
		}
		#endregion
		#region public static XmlSchemaValidationStatus ValidateAgainstSchema(XAdESXmlDocument document)
		private static void ValidationEventHandler(object sender, System.Xml.Schema.ValidationEventArgs e)
		{
			// Errors whose exception message mentions ENVELOPE, in any letter case, are not shown
			// and do not change the status.
			if (!e.Exception.Message.ToUpper().Contains("ENVELOPE"))
			{
				MessageBox.Show(e.Message,"Weryfikacja formatu i składni dokumentu", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				XAdESXmlDocument.schemaValidationStatus = XmlSchemaValidationStatus.NotValid;
			}
		}
		#endregion
		#region public string UniqGuidString()
		public string UniqGuidString()
		{
			// A GUID is 36 characters; after its 4 hyphens are removed, 32 lowercase hex digits
			// remain. The loop draws again until the digits do not appear in the document text.
			string guidString = Guid.NewGuid().ToString().ToLower().Replace("-",String.Empty);
			while (this.InnerText.ToLower().Contains(guidString))
				guidString = Guid.NewGuid().ToString().ToLower().Replace("-",String.Empty);
			return guidString;
		}
		#endregion
		#region Validate against schema
		public static XmlSchemaValidationStatus ValidateAgainstSchema(XAdESXmlDocument document)
		{
			XAdESXmlDocument.schemaValidationStatus = XmlSchemaValidationStatus.Valid;
				
			XmlTextReader xmlTextReader = new XmlTextReader(document.OuterXml,XmlNodeType.Document,null);
			XmlValidatingReader xmlTextValidator = new XmlValidatingReader(xmlTextReader);
			xmlTextValidator.ValidationType = ValidationType.Schema;
			try
			{
				xmlTextValidator.Schemas.Add(System.Xml.Schema.XmlSchema.Read(new StringReader(CyvoDor.Properties.Resources.XmlDSigCoreSchema), new System.Xml.Schema.ValidationEventHandler(ValidationEventHandler)));
				xmlTextValidator.Schemas.Add(System.Xml.Schema.XmlSchema.Read(new StringReader(CyvoDor.Properties.Resources.XAdESSchema), new System.Xml.Schema.ValidationEventHandler(ValidationEventHandler)));
				xmlTextValidator.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(ValidationEventHandler);
				while (xmlTextValidator.Read()){}
			}
			catch (Exception){}	
			finally
			{
				xmlTextValidator.Close();
			}
			return schemaValidationStatus;
		}
		#endregion
		#region public static string StatusFriendlyName(DocumentStatus status)
		public static string StatusFriendlyName(DocumentStatus status)
		{
			string statusName = String.Empty;
			switch (status)
			{
				case DocumentStatus.Valid:
					statusName = "Poprawnie zweryfikowany";
					break;
				case DocumentStatus.Incomplete:
					statusName = "Niekompletnie zweryfikowany";
					break;
				case DocumentStatus.NotValid:
					statusName = "Negatywnie zweryfikowany";
					break;
			}
			return statusName;
		}
		#endregion
	}
}
