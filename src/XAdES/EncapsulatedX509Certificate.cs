/*
 * Wraps one X.509 certificate for XAdES, built from parts or from an element whose text is the
 * base64 certificate. Id, Encoding and the value are copied into the EncapsulatedPKIData base.
 */
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Cryptography2.Certificates;

namespace XAdES
{
	public class EncapsulatedX509Certificate : EncapsulatedPKIData
	{
		private string id;
		public string Id { get { return id; } }

		private string encoding;
		public string Encoding { get { return encoding; } }
		
		private Certificate value;
		public Certificate Value { get { return value; } }

		public EncapsulatedX509Certificate(string id, string encoding, Certificate value)
		{
			this.id = id;
			this.encoding = encoding;
			this.value = value;
			base.Id = this.id; base.Encoding = this.encoding; base.Value = this.value;
		}

		/// <summary>
		/// An absent Id or Encoding attribute becomes an empty string. The decoded bytes are loaded
		/// into an X509Certificate2, which is then wrapped in a Certificate.
		/// </summary>
		public EncapsulatedX509Certificate(XmlElement value)
		{
			if (value == null) throw new System.ArgumentNullException();
			XmlAttribute attribute = value.GetAttributeNode("Id");
			id = attribute != null ? attribute.InnerText : string.Empty;
			attribute = value.GetAttributeNode("Encoding");
			encoding = attribute != null ? attribute.InnerText : string.Empty;
			this.value = new Certificate(new X509Certificate2(System.Convert.FromBase64String(value.InnerText)));
			base.Id = this.id; base.Encoding = this.encoding; base.Value = this.value;
		}
	}
}
