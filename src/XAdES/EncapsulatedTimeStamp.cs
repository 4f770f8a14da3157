/*
 * Wraps one CMS time stamp token for XAdES, built either from parts or from an
 * EncapsulatedTimeStamp element. Its Id, Encoding and token are mirrored into the
 * EncapsulatedPKIData base so both views agree.
 */
using System.Security.Cryptography.Pkcs;
using System.Xml;
using Cryptography2.RFC3161;

namespace XAdES
{
	public class EncapsulatedTimeStamp : EncapsulatedPKIData
	{
		private string id;
		public string Id { get { return id; } }

		private string encoding;
		public string Encoding { get { return encoding; } }
		
		private TimeStamp value;
		public TimeStamp Value { get { return value; } }

		public EncapsulatedTimeStamp(string id, string encoding, TimeStamp value)
		{
			this.id = id;
			this.encoding = encoding;
			this.value = value;
			base.Id = this.id; base.Encoding = this.encoding; base.Value = this.value;
		}

		/// <summary>
		/// A missing Id or Encoding attribute becomes an empty string. The element text must be
		/// base64 of a CMS SignedData, which SignedCms.Decode parses before TimeStamp wraps it.
		/// </summary>
		public EncapsulatedTimeStamp(XmlElement value)
		{
			if (value == null) throw new System.ArgumentNullException();
			XmlAttribute attribute = value.GetAttributeNode("Id");
			id = attribute != null ? attribute.InnerText : string.Empty;
			attribute = value.GetAttributeNode("Encoding");
			encoding = attribute != null ? attribute.InnerText : string.Empty;
			SignedCms message = new SignedCms();
			message.Decode(System.Convert.FromBase64String(value.InnerText));
			this.value = new TimeStamp(message);
			base.Id = this.id; base.Encoding = this.encoding; base.Value = this.value;
		}
	}
}
