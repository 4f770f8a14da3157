/*
 * Holds an XML time stamp element as given, without parsing it.
 */
using System.Xml;

namespace XAdES
{
	public class XMLTimeStamp
	{
		private XmlElement value;
		public XmlElement Value
		{
			get { return value; }
		}
		public XMLTimeStamp(XmlElement value)
		{
			this.value = value;
		}
	}
}
