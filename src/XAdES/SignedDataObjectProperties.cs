/*
 * Holds the DataObjectFormat entries of a XAdES SignedDataObjectProperties element, read from XML
 * or added in code, and turns them back into XML. A loaded element is kept and returned unchanged
 * by GetXml until AddDataObjectFormat clears it. After that, GetXml builds a new element from the
 * collection.
 */
using System;
using System.Xml;

namespace XAdES
{
	public class SignedDataObjectProperties: SignedDataObjectProperty
	{
        private XmlElement element;

        private DataObjectFormatCollection dataObjectFormats;

				public DataObjectFormatCollection DataObjectFormats
        {
            // Each call returns a new read-only wrapper, which sees later additions but cannot be
            // used to add entries.
            get { return DataObjectFormatCollection.ReadOnly(this.dataObjectFormats); }
        }

        public SignedDataObjectProperties()
        {
            element = null;

            this.dataObjectFormats = new DataObjectFormatCollection();
        }

        public SignedDataObjectProperties(XmlElement value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            this.dataObjectFormats = new DataObjectFormatCollection();

            element = value;

            this.GetValue();
        }

        private void GetValue()
        {

            XmlNodeList nodeList;

            // GetElementsByTagName searches all descendants, not just direct children.
            nodeList = element.GetElementsByTagName("DataObjectFormat", "http://uri.etsi.org/01903/v1.3.2#");

            foreach (XmlElement node in nodeList)
            {
                this.dataObjectFormats.Add(new DataObjectFormat(node));
            }
            
        }

        /// <summary>
        /// Entries already held are kept, and the loaded ones are appended after them.
        /// </summary>
        public override void LoadXml(XmlElement value)
        {
            if(value == null)
            {
                throw new ArgumentNullException();
            }
            element = value;

            this.GetValue();
        }

        public override XmlElement GetXml()
        {
            XmlElement result = null;

            // The new element belongs to a fresh XmlDocument, so callers must import it before
            // inserting it into another document.
            if (this.element == null && this.dataObjectFormats.Count > 0)
            {
                XmlDocument xmlDocument = new XmlDocument();
																
                result = xmlDocument.CreateElement("xades", "SignedDataObjectProperties", "http://uri.etsi.org/01903/v1.3.2#");

				XmlElement dataObjectFormat;
				XmlAttribute objectReference;
				XmlElement mimeType;

				foreach(DataObjectFormat format in this.dataObjectFormats)
				{
					dataObjectFormat = xmlDocument.CreateElement("xades", "DataObjectFormat", "http://uri.etsi.org/01903/v1.3.2#");
										
					objectReference = xmlDocument.CreateAttribute(string.Empty	 , "ObjectReference"	, string.Empty);
					// The '#' prefix marks a same-document reference; DataObjectFormat strips it
					// when reading the element back.
					objectReference.Value = string.Format("#{0}", format.ObjectReference);
					dataObjectFormat.Attributes.Append(objectReference);

					mimeType = xmlDocument.CreateElement("xades", "MimeType", "http://uri.etsi.org/01903/v1.3.2#");
					mimeType.InnerText = format.MimeType;
					dataObjectFormat.AppendChild(mimeType);
					
					result.AppendChild(dataObjectFormat);
				}

            }
            else
            {
                // With no entries the result is null, even if an element was loaded.
                result = (this.dataObjectFormats.Count == 0) ? null : this.element;
            }
			



            return result;
        }

        public void AddDataObjectFormat(DataObjectFormat dataObjectFormat)
        {
            if(this.dataObjectFormats==null)
            {
                throw new ArgumentNullException();
            }

            this.dataObjectFormats.Add(dataObjectFormat);

            // Dropping the loaded element makes GetXml rebuild from the collection, which holds
            // the loaded entries plus the new one.
            element = null;
        }

		
	}

}
