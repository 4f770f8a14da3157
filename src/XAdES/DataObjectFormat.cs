/*
 * Holds one XAdES DataObjectFormat entry, an object reference and its MIME type, either set
 * directly or read from an XML element in the XAdES 1.3.2 namespace.
 */
using System;
using System.Xml;

namespace XAdES
{
	public class DataObjectFormat
	{
        private XmlElement element;

        private string mimeType;
        private string objectReference;

				/// <summary>
				/// Gets or sets the MIME type.
				/// </summary>
        public string MimeType
        {
            get { return this.mimeType; }
            set { this.mimeType = value; }
        }

				public string ObjectReference
        {
            get { return this.objectReference; }
            set { this.objectReference = value; }
        }

        public DataObjectFormat(string objectReference , string mimeType)
        {
            element = null;

            this.objectReference = objectReference;
            this.mimeType = mimeType;
        }

        public DataObjectFormat(XmlElement value)
        {

            if (value == null)
            {
                throw new ArgumentNullException();
            }

            element = value;

            this.GetValue();
        }

        private void GetValue()
        { 
			// Drops the first character, the '#' that SignedDataObjectProperties.GetXml adds. A
			// missing attribute reads as an empty string, and Substring(1) then throws.
			this.objectReference = element.GetAttribute("ObjectReference").Substring(1);

            XmlElement mimeType = element["MimeType", "http://uri.etsi.org/01903/v1.3.2#"];
            // A missing MimeType child gives an empty string.
            this.mimeType = mimeType != null ? mimeType.InnerText : string.Empty;
        }

	}
}
