using System;
using System.Xml;
namespace XAdES
{
    /// <summary>
    /// Base type for the encapsulated values; its public fields are hidden, not overridden, by the
    /// same-named read-only properties in the derived classes, so the derived constructors set
    /// these fields too, for code holding the base type.
    /// </summary>
    public abstract class EncapsulatedPKIData
    {
        public string Id;
        public string Encoding;
        public object Value;
    }
    /// <summary>
    /// Klasa reprezentująca EncapsulatedCRLValue
    /// </summary>
    public class EncapsulatedCRLValue : EncapsulatedPKIData
    {
        private string id;
        private string encoding;
        private Cryptography2.CRLs.CRL value;

        /// <summary>
        /// Identyfikator wartości listy CRL - struktury EncapsulatedCRLValue
        /// </summary>
        public string Id { get { return this.id; } }
        /// <summary>
        /// Sposób kodowania listy CRL - struktury EncapsulatedCRLValue
        /// </summary>
        public string Encoding { get { return this.encoding; } }
        /// <summary>
        /// Wartość listy CRL - struktury EncapsulatedCRLValue
        /// </summary>
        public Cryptography2.CRLs.CRL Value { get { return this.value; } }

        /// <summary>
        /// Konstruktor klasy EncapsulatedCRLValue
        /// </summary>
        /// <param name="id">Identyfikator wartości listy CRL - struktury EncapsulatedCRLValue</param>
        /// <param name="encoding">Sposób kodowania listy CRL - struktury EncapsulatedCRLValue</param>
        /// <param name="value">Wartość listy CRL - struktury EncapsulatedCRLValue</param>
        public EncapsulatedCRLValue(string id, string encoding, Cryptography2.CRLs.CRL value)
        {
            // Values are stored as given; no null or format check is made here.
            this.id = id;
            this.encoding = encoding;
            this.value = value;
            base.Id = this.id; base.Encoding = this.encoding; base.Value = this.value;
        }

        /// <summary>
        /// Konstruktor klasy EncapsulatedCRLValue
        /// </summary>
        /// <param name="value">Element XML do załadowania</param>
        public EncapsulatedCRLValue(XmlElement value)
        {
            // Fails before any attribute is read, so a missing element never yields a half-built
            // value.
            if (value == null)
            {
                throw new ArgumentNullException();
            }
            XmlAttribute attr;
            attr = value.GetAttributeNode("Id");
            // A missing Id attribute becomes an empty string, not null, so writers can test it
            // with IsNullOrEmpty.
            this.id = attr != null ? attr.InnerText : string.Empty;
            attr = value.GetAttributeNode("Encoding");
            this.encoding = attr != null ? attr.InnerText : string.Empty;
            // The element text must be valid Base64, otherwise Convert.FromBase64String throws
            // FormatException and no object is built.
            this.value = new Cryptography2.CRLs.CRL(Convert.FromBase64String(value.InnerText));
            base.Id = this.id; base.Encoding = this.encoding; base.Value = this.value;
        }
    }

    /// <summary>
    /// Kolekcja klas EncapsulatedCRLValue
    /// </summary>
    public class EncapsulatedCRLValueCollection : System.Collections.ICollection
    {
        /// <summary>
        /// Holds EncapsulatedCRLValue items; CopyTo and the enumerator cast or hand out items
        /// assuming that type.
        /// </summary>
        private System.Collections.ArrayList crls;

        /// <summary>
        /// Zwraca kolekcję tylko do odczytu
        /// </summary>
        public static EncapsulatedCRLValueCollection ReadOnly(EncapsulatedCRLValueCollection crls)
        {
            // The returned collection wraps the same list rather than a copy, so changes made to
            // the source list through another reference still show through the read-only view.
            EncapsulatedCRLValueCollection collection=new EncapsulatedCRLValueCollection();
            if(crls.crls!=null)
            {
                collection.crls = System.Collections.ArrayList.ReadOnly(crls.crls);
            }
            else
            {
                // A null source list still gives an empty read-only collection, so callers never
                // receive a null list.
                collection.crls = System.Collections.ArrayList.ReadOnly(new System.Collections.ArrayList());
            }
            return collection;
        }

        /// <summary>
        /// Konstruktor klasy EncapsulatedCRLValueCollection
        /// </summary>
        public EncapsulatedCRLValueCollection()
        {
            this.crls = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Dodaje klasę EncapsulatedCRLValue
        /// </summary>
        /// <param name="crl">Dodawana klasa</param>
        /// <returns></returns>
        public virtual int Add(EncapsulatedCRLValue crl)
        {
            return this.crls.Add(crl);
        }

        /// <summary>
        /// Zwraca element z kolekcji o podanym indeksie
        /// </summary>
        public object this[int index]
        {
            get { return this.crls[index]; }
            // The setter takes any object, so it can place a non-CRL item that CopyTo will then
            // fail to cast; on a read-only collection it throws NotSupportedException.
            set { this.crls[index] = value; }
        }

        /// <summary>
        /// Copies in list order starting at the given index; the target array must have room for
        /// Count items from that index.
        /// </summary>
        public virtual void CopyTo(Array crls, int index)
        {
            foreach (EncapsulatedCRLValue crl in this.crls)
            {
                crls.SetValue(crl, index);
                index++;
            }
        }

        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return new EncapsulatedCRLValueCollection.Enumerator(this.crls);
        }

        public virtual bool IsSynchronized { get { return false; } }
        public virtual object SyncRoot { get { return this; } }
        public virtual int Count { get { return this.crls.Count; } }


        /// <summary>
        /// Walks the list with a cursor that starts at -1, before the first item, as IEnumerator
        /// requires.
        /// </summary>
        public class Enumerator : System.Collections.IEnumerator
        {
            private System.Collections.ArrayList crls;
            private int Cursor;

            public Enumerator(System.Collections.ArrayList crls)
            {
                this.crls = crls;
                this.Cursor = -1;
            }
            void System.Collections.IEnumerator.Reset()
            {
                this.Cursor = -1;
            }

            bool System.Collections.IEnumerator.MoveNext()
            {
                // The cursor stops at Count, so extra MoveNext calls after the end keep returning
                // false instead of running past it.
                if (Cursor < this.crls.Count) this.Cursor++;
                return this.Cursor != this.crls.Count;
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    // Reading Current before the first MoveNext or after the end throws, matching
                    // the IEnumerator contract.
                    if (this.Cursor < 0 ||this. Cursor == this.crls.Count) throw new System.InvalidOperationException();
                    return this.crls[Cursor];
                }
            }
        }
    }

    /// <summary>
    /// Klasa reprezentująca EncapsulatedOCSPValue
    /// </summary>
    public class EncapsulatedOCSPValue : EncapsulatedPKIData
    {
        private string id;
        private string encoding;
        private System.Object value;

        /// <summary>
        /// Identyfikator wartości OCSP - struktury EncapsulatedOCSPValue
        /// </summary>
        public string Id { get { return this.id; } }
        /// <summary>
        /// Sposób kodowania OCSP - struktury EncapsulatedOCSPValue
        /// </summary>
        public string Encoding { get { return this.encoding; } }
        /// <summary>
        /// Wartość klasy OCSP - struktury EncapsulatedOCSPValue
        /// </summary>
        public object Value { get { return this.value; } }

        /// <summary>
        /// Konstruktor klasy EncapsulatedOCSPValue
        /// </summary>
        /// <param name="id">Identyfikator wartości OCSP - struktury EncapsulatedOCSPValue</param>
        /// <param name="encoding">Sposób kodowania OCSP - struktury EncapsulatedOCSPValue</param>
        /// <param name="value">Wartość OCSP - struktury EncapsulatedOCSPValue</param>
        public EncapsulatedOCSPValue(string id, string encoding, System.Object value)
        {
            this.id = id;
            this.encoding = encoding;
            this.value = value;
            base.Id = this.id; base.Encoding = this.encoding; base.Value = this.value;
        }

        /// <summary>
        /// Konstruktor klasy EncapsulatedOCSPValue
        /// </summary>
        /// <param name="value">Element XML do załadowania</param>
        public EncapsulatedOCSPValue(System.Xml.XmlElement value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }
            XmlAttribute attr;
            attr = value.GetAttributeNode("Id");
            this.id = attr != null ? attr.InnerText : string.Empty;
            attr = value.GetAttributeNode("Encoding");
            this.encoding = attr != null ? attr.InnerText : string.Empty;
            // The OCSP value is kept as raw decoded bytes, and the XML writer casts Value back to
            // byte[]; invalid Base64 throws FormatException.
            this.value = Convert.FromBase64String(value.InnerText);
            base.Id = this.id; base.Encoding = this.encoding; base.Value = this.value;
        }
    }
}
