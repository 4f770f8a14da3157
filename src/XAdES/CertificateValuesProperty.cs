using System;
using System.Xml;

namespace XAdES
{
    /// <summary>
    /// Klasa reprezentuje właściwość CertificateValues
    /// </summary>
    public class CertificateValuesProperty : UnsignedSignatureProperty
    {
        private XmlElement element;
        private string prefix;
        private string id;
        private EncapsulatedX509CertificateCollection encapsulatedX509Certificates;

        /// <summary>
        /// Prefiks z przestrzenią nazw XAdES
        /// </summary>
        public string Prefix { get { return this.prefix; } }
        /// <summary>
        /// Indentyfikator właściwości CertificateValues
        /// </summary>
        public string Id { get { return this.id; } }
        /// <summary>
        /// Kolekcja EncapsulatedX509Certificate
        /// </summary>
        public EncapsulatedX509CertificateCollection EncapsulatedX509Certificates { get { return EncapsulatedX509CertificateCollection.ReadOnly(this.encapsulatedX509Certificates); } }

        /// <summary>
        /// Konstruktor klasy
        /// </summary>
        public CertificateValuesProperty()
        {
            this.prefix = String.Empty;
            this.encapsulatedX509Certificates = new EncapsulatedX509CertificateCollection();
        }

        /// <summary>
        /// Odczytuje właściwość z pliku XML
        /// </summary>
        /// <param name="value">Element XML</param>
        public override void LoadXml(XmlElement value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }
            this.element = value;
            this.prefix = value.Prefix;
            XmlAttribute attr = value.GetAttributeNode("Id");
            this.id = attr != null ? attr.InnerText : string.Empty;
            foreach (XmlElement certificate in value.GetElementsByTagName("EncapsulatedX509Certificate", "http://uri.etsi.org/01903/v1.3.2#"))
            {
                this.encapsulatedX509Certificates.Add(new EncapsulatedX509Certificate(certificate));
            }
        }

        /// <summary>
        /// Zwraca wartości właściwości w postaci XML
        /// </summary>
        public override XmlElement GetXml()
        {
            return this.element;
        }
    }
}
