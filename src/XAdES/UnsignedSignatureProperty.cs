/*
 * Models the XAdES RevocationValues unsigned property as one list holding CRL, OCSP and other
 * revocation values, with filtered read-only views of it. An instance is filled in one of two
 * ways: LoadXml keeps the given element and parses its descendants into the list, or a constructor
 * is followed by AddEncapsulatedCRLValue calls. GetXml follows the same split. A loaded instance
 * returns the element it was given, and only an unloaded one holding values builds new XML. That
 * split is why adding values is refused after loading.
 */
using System;
using System.Collections;
using System.Xml;

namespace XAdES
{
    /// <summary>
    /// Klasa bazowa dla niezależnych właściwości podpisu
    /// </summary>
    public abstract class UnsignedSignatureProperty
    {
        /// <summary>
        /// Wypełnia właściwość z XML
        /// </summary>
        public abstract void LoadXml(XmlElement value);
        /// <summary>
        /// Zwraca wartość w postaci XML
        /// </summary>
        public abstract XmlElement GetXml();
    }

    /// <summary>
    /// Klasa reprezentuje właściwość RevocationValue
    /// </summary>
    public class RevocationValuesProperty : UnsignedSignatureProperty
    {
        /// <summary>
        /// Only LoadXml sets this field. A non-null value marks the instance as loaded, which makes
        /// GetXml return it and makes AddEncapsulatedCRLValue throw.
        /// </summary>
        private XmlElement element;
        private string prefix;
        private string id;
        /// <summary>
        /// Holds EncapsulatedCRLValue, EncapsulatedOCSPValue and OtherValue objects mixed together.
        /// The properties below filter it by type.
        /// </summary>
        private ArrayList revocationValues;

        /// <summary>
        /// Prefiks z przestrzenią nazw XAdES 
        /// </summary>
        public string Prefix { get { return this.prefix; } }
        /// <summary>
        /// Indentyfikator właściwości RevocationValue
        /// </summary>
        public string Id { get { return this.id; } }
        /// <summary>
        /// Kolekcja wszystkich wartości RevocationValue
        /// </summary>
        public ArrayList RevocationValues { get { return ArrayList.ReadOnly(this.revocationValues); } }
        /// <summary>
        /// Kolekcja EncapsulatedCRLValue
        /// </summary>
        public EncapsulatedCRLValueCollection CRLValues
        {
            get
            {
                // A new collection is built and wrapped read-only on every read, so values added
                // to the list after the read do not appear in it.
                EncapsulatedCRLValueCollection collection = new EncapsulatedCRLValueCollection();
                foreach (object value in this.revocationValues)
                {
                    if (value is EncapsulatedCRLValue) collection.Add((EncapsulatedCRLValue)value);
                }
                return EncapsulatedCRLValueCollection.ReadOnly(collection);
            }
        }
        /// <summary>
        /// Kolekcja EncapsulatedOCSPValue
        /// </summary>
        public ArrayList OCSPValues
        {
            get
            {
                // Same type filter as CRLValues, returned as a read-only ArrayList that is rebuilt
                // on each read.
                ArrayList values = new ArrayList();
                foreach (object value in this.revocationValues)
                {
                    if (value is EncapsulatedOCSPValue) values.Add(value);
                }
                return ArrayList.ReadOnly(values);
            }
        }
        /// <summary>
        /// Kolekcja OtherValue
        /// </summary>
        public ArrayList OtherValues
        {
            get
            {
                ArrayList values = new ArrayList();
                foreach (object value in this.revocationValues)
                {
                    if (value is OtherValue) values.Add(value);
                }
                return ArrayList.ReadOnly(values);
            }
        }

        /// <summary>
        /// Konstruktor klasy
        /// </summary>
        public RevocationValuesProperty()
        {
            // The id stays null here. GetXml writes the Id attribute only when the id is neither
            // null nor empty.
            this.prefix = System.String.Empty;
            this.revocationValues = new ArrayList();
        }

        /// <summary>
        /// Konstruktor klasy
        /// </summary>
        /// <param name="prefix">Pole: Prefix</param>
        /// <param name="id">Pole: Id</param>
        public RevocationValuesProperty(string prefix, string id)
        {
            this.prefix = prefix;
            this.id = id;
            this.revocationValues = new ArrayList();
        }

        /// <summary>
        /// Pobiera wartości z elementu XML
        /// </summary>
        private void GetValue()
        {
            // A loaded instance takes the prefix of its element, so values read from
            // "xades:RevocationValues" report "xades".
            this.prefix = this.element.Prefix;
            XmlAttribute attr;
            attr = this.element.GetAttributeNode("Id");
            this.id = attr != null ? attr.InnerText : string.Empty;

            XmlNodeList nodeList;
            // GetElementsByTagName matches all descendants by local name and namespace, not only
            // direct children. The three passes append all CRLs first, then all OCSP values, then
            // all others, so a mixed order in the XML is not kept.
            nodeList = this.element.GetElementsByTagName("EncapsulatedCRLValue", "http://uri.etsi.org/01903/v1.3.2#");
            if (nodeList.Count > 0)
            {
                foreach (XmlElement element in nodeList)
                {
                    // The constructor decodes the element's Base64 text. Text that is not Base64
                    // throws FormatException out of LoadXml, and the values parsed before it stay
                    // in the list.
                    this.revocationValues.Add(new EncapsulatedCRLValue(element));
                }
            }

            nodeList = this.element.GetElementsByTagName("EncapsulatedOCSPValue", "http://uri.etsi.org/01903/v1.3.2#");
            if (nodeList.Count > 0)
            {
                foreach (XmlElement element in nodeList)
                {
                    this.revocationValues.Add(new EncapsulatedOCSPValue(element));
                }
            }

            nodeList = this.element.GetElementsByTagName("OtherValue", "http://uri.etsi.org/01903/v1.3.2#");
            if (nodeList.Count > 0)
            {
                foreach (XmlElement element in nodeList)
                {
                    this.revocationValues.Add(new OtherValue(element));
                }
            }
        }

        /// <summary>
        /// Odczytuje właściwość z pliku XML
        /// </summary>
        /// <param name="value">Element XML</param>
        public override void LoadXml(XmlElement value)
        {
            if (value == null)
            {
                throw new System.ArgumentNullException();
            }
            // The element is stored before parsing, so the instance counts as loaded even if
            // parsing throws. Parsed values are appended, so a second LoadXml call adds to the
            // values from the first.
            this.element = value;
            this.GetValue();
        }

        /// <summary>
        /// Zwraca wartości właściwości w postaci XML
        /// </summary>
        public override XmlElement GetXml()
        {
            XmlElement element = null;
            // XML is built only when nothing was loaded and at least one value was added.
            // Otherwise the stored element is returned, which is null when nothing was loaded, as
            // for a new instance with no values.
            if (this.element == null && this.RevocationValues.Count > 0)
            {
                XmlDocument document = new XmlDocument();
                // Each call creates a new XmlDocument, so the result belongs to that document and
                // must be imported before it is placed into another one.
                element = document.CreateElement(this.prefix, "RevocationValues", "http://uri.etsi.org/01903/v1.3.2#");
                XmlAttribute attr;

                if (!System.String.IsNullOrEmpty(this.id))
                {
                    // The Id attribute is created with no prefix and no namespace, so it is
                    // written as an unqualified attribute.
                    attr = document.CreateAttribute(System.String.Empty, "Id", System.String.Empty);
                    attr.Value = this.id;
                    element.Attributes.Append(attr);
                }
                foreach (object revocationValue in this.RevocationValues)
                {
                    if (revocationValue is EncapsulatedCRLValue)
                    {
                        EncapsulatedCRLValue crlValue = (EncapsulatedCRLValue)revocationValue;
                        XmlElement nodeCRL = document.CreateElement(this.prefix, "EncapsulatedCRLValue", "http://uri.etsi.org/01903/v1.3.2#");
                        if (!System.String.IsNullOrEmpty(crlValue.Id))
                        {
                            attr = document.CreateAttribute(System.String.Empty, "Id", System.String.Empty);
                            attr.Value = crlValue.Id;
                            nodeCRL.Attributes.Append(attr);
                        }
                        if (!System.String.IsNullOrEmpty(crlValue.Encoding))
                        {
                            attr = document.CreateAttribute(System.String.Empty, "Encoding", System.String.Empty);
                            attr.Value = crlValue.Encoding;
                            nodeCRL.Attributes.Append(attr);
                        }
                        nodeCRL.InnerText = Convert.ToBase64String(crlValue.Value.RawData);
                        element.AppendChild(nodeCRL);
                    }
                    else if (revocationValue is EncapsulatedOCSPValue)
                    {
                        EncapsulatedOCSPValue ocspValue = (EncapsulatedOCSPValue)revocationValue;
                        XmlElement nodeOCSP = document.CreateElement(this.prefix, "EncapsulatedOCSPValue", "http://uri.etsi.org/01903/v1.3.2#");
                        if (!System.String.IsNullOrEmpty(ocspValue.Id))
                        {
                            attr = document.CreateAttribute(System.String.Empty, "Id", System.String.Empty);
                            attr.Value = ocspValue.Id;
                            nodeOCSP.Attributes.Append(attr);
                        }
                        if (!System.String.IsNullOrEmpty(ocspValue.Encoding))
                        {
                            attr = document.CreateAttribute(System.String.Empty, "Encoding", System.String.Empty);
                            attr.Value = ocspValue.Encoding;
                            nodeOCSP.Attributes.Append(attr);
                        }
                        // The value is cast to byte[], which is what the XML constructor produces.
                        // A value passed to the other constructor must also be a byte array, or
                        // the cast throws.
                        nodeOCSP.InnerText = Convert.ToBase64String((byte[])ocspValue.Value);
                        element.AppendChild(nodeOCSP);
                    }
                    else
                    {
                        element.AppendChild((revocationValue as OtherValue).Value);
                    }
                }
            }
            else { element = this.element; }
            return element;
        }

        /// <summary>
        /// Dodaje wartość 
        /// </summary>
        /// <param name="crl">Dodawana wartość</param>
        public void AddEncapsulatedCRLValue(EncapsulatedCRLValue crl)
        {
            if (crl == null)
            {
                throw new System.ArgumentNullException();
            }
            // A loaded instance's GetXml returns the stored element, so a value added now would
            // never be written out. The call is refused instead.
            if (this.element != null)
            {
                throw new System.InvalidOperationException();
            }
            this.revocationValues.Add(crl);
        }

        /// <summary>
        /// Weryfikuje właściwość; zawsze zwraca true
        /// </summary>
        public bool Verify()
        {
            bool result=false;
            try
            {
                result = true;
            }
            catch { result = false; }
            return result;
        }

    }
}
