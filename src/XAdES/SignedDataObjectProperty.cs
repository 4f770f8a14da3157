/*
 * Abstract base for properties that load from and return XML elements.
 */
using System.Xml;

namespace XAdES
{
    public abstract class SignedDataObjectProperty
    {
        public abstract void LoadXml(XmlElement value);

        public abstract XmlElement GetXml();
    }
}
