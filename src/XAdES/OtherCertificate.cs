/*
 * Holds an arbitrary XML element as an other-certificate entry, without parsing it.
 */
using System.Xml;

namespace XAdES
{
	public class OtherCertificate
	{
		private XmlElement value;
		public XmlElement Value
		{
			get { return value; }
		}
		public OtherCertificate(XmlElement value)
		{
			this.value = value;
		}
	}
}
