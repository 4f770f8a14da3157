using System.Xml;
namespace XAdES
{
    /// <summary>
    /// Klasa reprezentująca OtherValue
    /// </summary>
    public class OtherValue
    {
        private XmlElement value;

        /// <summary>
        /// XML przechowujący wartość OtherValue
        /// </summary>
        public XmlElement Value { get { return this.value; } }

        /// <summary>
        /// Konstruktor klasy OtherValue
        /// </summary>
        /// <param name="value">XML przechowujący wartość OtherValue</param>
        public OtherValue(XmlElement value)
        {
            // The element is kept by reference and later appended as is when revocation values are
            // written to XML.
            this.value = value;
        }
    }
}
