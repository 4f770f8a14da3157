/*
 * Turns the elements of a trust-service status list XML document into read-only object trees. All
 * lookups use the TSL.XmlTSLNamespaceUrl namespace, apart from the mime type check, which uses
 * TSL.XmlTSLAdditionalTypes. Each node class has an XmlElement constructor that calls its LoadXml.
 * LoadXml finds children with GetElementsByTagName and builds nested nodes the same way, from
 * TSPService down through service information, history, digital identities and certificates, or
 * from OtherTSLPointer through identities, location and additional information. Every LoadXml
 * catches any failure and throws a new CryptographicException with no inner exception, so callers
 * see one exception type. TSPService.IsTrusted later reads the parsed service type and status to
 * classify a service.
 */
using System;
using System.Xml;
using System.Collections;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Cryptography2.TSL
{
#region TSLNodes

    /// <summary>
    /// Postal address.
    /// </summary>
    public class PostalAddress
    {
        /// <summary>
        /// Assigned only by LoadXml, and null on an instance made with the parameterless
        /// constructor.
        /// </summary>
        private string streetAddress;
        private string locality;
        private string stateOrProvince;
        private string postalCode;
        private string countryName;

        public string StreetAddress { get { return streetAddress; } }
        public string Locality { get { return locality; } }
        public string StateOrProvince { get { return stateOrProvince; } }
        public string PostalCode { get { return postalCode; } }
        public string CountryName { get { return countryName; } }

		public PostalAddress()
		{
		}
        /// <summary>
        /// Parses at once, so a bad element makes the constructor throw and no half-built object
        /// reaches the caller.
        /// </summary>
        public PostalAddress(XmlElement element)
        {
            LoadXml(element);
        }
        /// <summary>
        /// Each lookup uses GetElementsByTagName, which searches all descendants, and only the
        /// first match in document order is read. StreetAddress, Locality and CountryName are
        /// required. When one is missing, nodelist[0] yields null, reading InnerText throws, and
        /// the catch reports it as a CryptographicException.
        /// </summary>
        public void LoadXml(XmlElement value)
        {
            try
            {
                XmlNodeList nodelist = value.GetElementsByTagName("StreetAddress", TSL.XmlTSLNamespaceUrl);
                streetAddress = nodelist[0].InnerText;

                nodelist = value.GetElementsByTagName("Locality", TSL.XmlTSLNamespaceUrl);
                locality = nodelist[0].InnerText;

                nodelist = value.GetElementsByTagName("StateOrProvince", TSL.XmlTSLNamespaceUrl);
                // Optional, so it is assigned only when present. On an instance loaded twice, a
                // value from the earlier load survives when the new element lacks it.
                if (nodelist.Count > 0)  stateOrProvince = nodelist[0].InnerText;

                nodelist = value.GetElementsByTagName("PostalCode", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count > 0) postalCode = nodelist[0].InnerText;

                nodelist = value.GetElementsByTagName("CountryName", TSL.XmlTSLNamespaceUrl);
                countryName = nodelist[0].InnerText;
            }
            catch { throw new CryptographicException("Błąd parsowania PostalAddress"); }
        }
    }

    /// <summary>
    /// One URI of an electronic address, paired with its xml:lang value.
    /// </summary>
    public class ElectronicAddress
    {
        private string lang;
        private Uri uri;

        public string Lang { get { return lang; } }
        public Uri Uri { get { return uri; } }

        public ElectronicAddress()
		{
		}
        public ElectronicAddress(XmlElement element)
        {
            LoadXml(element);
        }
        /// <summary>
        /// Both parts are required. A missing xml:lang attribute makes the attribute indexer return
        /// null, so the InnerText access throws. Text that UriBuilder cannot parse also throws.
        /// Either case becomes a CryptographicException.
        /// </summary>
        public void LoadXml(XmlElement value)
        {
            try
            {
                // UriBuilder gives text without a scheme the http scheme instead of rejecting it.
                uri = new UriBuilder(value.InnerText).Uri;
                lang = value.Attributes["xml:lang"].InnerText;
            }
            catch { throw new CryptographicException("Błąd parsowania ElectronicAddress"); }
        }
	}

    /// <summary>
    /// PostalAddressesList
    /// </summary>
    public class PostalAddressesList : ArrayList
    {
        /// <summary>
        /// Hides ArrayList's object indexer with a typed one. The getter casts, so an item of
        /// another type stored through the base ArrayList API throws InvalidCastException when read
        /// here.
        /// </summary>
        public new PostalAddress this[int index]
        {
            get { return ((PostalAddress)base[index]); }
            set { base[index] = value; }
        }

        /// <summary>
        /// Returns the same instance it stored, so the caller can keep using it after adding.
        /// </summary>
        public PostalAddress Add(PostalAddress objectToAdd) { base.Add(objectToAdd); return objectToAdd; }
        /// <summary>
        /// The new entry has all fields null, since LoadXml has not run on it.
        /// </summary>
        public PostalAddress Add() { return this.Add(new PostalAddress()); }
    }

    /// <summary>
    /// ElectronicAddressesList
    /// </summary>
    public class ElectronicAddressesList : ArrayList
    {
        /// <summary>
        /// Typed view as in PostalAddressesList; reading an entry of another type throws
        /// InvalidCastException.
        /// </summary>
        public new ElectronicAddress this[int index]
        {
            get { return ((ElectronicAddress)base[index]); }
            set { base[index] = value; }
        }

        public ElectronicAddress Add(ElectronicAddress objectToAdd) { base.Add(objectToAdd); return objectToAdd; }
        public ElectronicAddress Add() { return this.Add(new ElectronicAddress()); }
    }

    /// <summary>
    /// Groups a provider's postal and electronic addresses. Both lists are created by LoadXml and
    /// stay null on an instance built with the parameterless constructor.
    /// </summary>
    public class Address
    {
        private PostalAddressesList postalAddresses;
        private ElectronicAddressesList electronicAddresses;

        public PostalAddressesList PostalAddresses { get { return postalAddresses; } }
        public ElectronicAddressesList ElectronicAddresses { get { return electronicAddresses; } }

		public Address()
		{
		}
        public Address(XmlElement element)
        {
            LoadXml(element);
        }
        /// <summary>
        /// The two halves run in separate try blocks, so the exception message names which half
        /// failed. When the postal half throws, the electronic half never runs.
        /// </summary>
        public void LoadXml(XmlElement value)
        {
            try
            {
                // Only the first PostalAddresses element is used. Every PostalAddress beneath it,
                // at any depth, becomes one entry. A missing container leaves the list empty
                // rather than null.
                XmlNodeList nodelist = value.GetElementsByTagName("PostalAddresses", TSL.XmlTSLNamespaceUrl);
                postalAddresses = new PostalAddressesList();
                if (nodelist.Count > 0)
                {
                    foreach (XmlElement xmlelement in (nodelist[0] as XmlElement).GetElementsByTagName("PostalAddress", TSL.XmlTSLNamespaceUrl))
                    {
                        // A PostalAddress lacking a required part throws here, so one bad address
                        // fails the whole Address load.
                        postalAddresses.Add(new PostalAddress(xmlelement));
                    }
                }
            }
            catch { throw new CryptographicException("Błąd parsowania PostalAddresses"); }

            try
            {
                // The container is found under the ElectronicAddress name, and its URI descendants
                // become the entries. Each URI needs an xml:lang attribute, because
                // ElectronicAddress.LoadXml requires one.
                XmlNodeList nodelist = value.GetElementsByTagName("ElectronicAddress", TSL.XmlTSLNamespaceUrl);
                electronicAddresses = new ElectronicAddressesList();
                if (nodelist.Count > 0)
                {
                    foreach (XmlElement xmlelement in (nodelist[0] as XmlElement).GetElementsByTagName("URI", TSL.XmlTSLNamespaceUrl))
                    {
                        electronicAddresses.Add(new ElectronicAddress(xmlelement));
                    }
                }
            }
            catch { throw new CryptographicException("Błąd parsowania ElectronicAddresses"); }
        }
    }

    /// <summary>
    /// A text value paired with its language. It is used for names and is the base of TSLPolicy and
    /// TSLLegalNotice.
    /// </summary>
    public class MultiLangNormString
    {
        private string lang;
        private string _base;

        public string Lang { get { return lang; } }
        public string Base { get { return _base; } }

        public MultiLangNormString()
		{
		}
        public MultiLangNormString(XmlElement element)
        {
            LoadXml(element);
        }
        /// <summary>
        /// xml:lang is required: without it the attribute lookup yields null and the load fails
        /// with a CryptographicException. The value is InnerText, which joins the text of all
        /// descendants.
        /// </summary>
        public void LoadXml(XmlElement value)
        {
            try
            {
                lang = value.Attributes["xml:lang"].InnerText;
                _base = value.InnerText;
            }
            catch { throw new CryptographicException("Błąd parsowania MultiLangNormString"); }
        }
    }

    /// <summary>
    /// InternationalNames
    /// </summary>
    public class InternationalNames : ArrayList
    {
        public new MultiLangNormString this[int index]
        {
            get { return ((MultiLangNormString)base[index]); }
            set { base[index] = value; }
        }

        /// <summary>
        /// Callers add entries while walking Name elements, so the list keeps document order.
        /// </summary>
        public MultiLangNormString Add(MultiLangNormString objectToAdd) { base.Add(objectToAdd); return objectToAdd; }
        public MultiLangNormString Add() { return this.Add(new MultiLangNormString()); }
    }

    /// <summary>
    /// Works like ElectronicAddress, except that the language is optional. MultiLangString derives
    /// from it and shares this parsing.
    /// </summary>
    public class NonEmptyMultiLangURI
    {
        private string lang;
        private Uri uri;

        public string Lang { get { return lang; } }
        public Uri Uri { get { return uri; } }

        public NonEmptyMultiLangURI()
        {
        }
        public NonEmptyMultiLangURI(XmlElement element)
        {
            LoadXml(element);
        }
        /// <summary>
        /// Lang is optional here. It is read only when the element carries xml:lang and otherwise
        /// stays null.
        /// </summary>
        public void LoadXml(XmlElement value)
		{
			try
			{
                // The URI is parsed before the language is read, so malformed URI text fails
                // first. Text without a scheme is given http by UriBuilder.
                uri = new UriBuilder(value.InnerText).Uri;
                if (value.Attributes["xml:lang"] != null) lang = value.Attributes["xml:lang"].InnerText;
			}
			catch { throw new CryptographicException("Błąd parsowania NonEmptyMultiLangURI"); }
		}
    }

    /// <summary>
    /// NonEmptyMultiLangURIList
    /// </summary>
    public class NonEmptyMultiLangURIList : ArrayList
    {
        public new NonEmptyMultiLangURI this[int index]
        {
            get { return ((NonEmptyMultiLangURI)base[index]); }
            set { base[index] = value; }
        }

        public NonEmptyMultiLangURI Add(NonEmptyMultiLangURI objectToAdd) { base.Add(objectToAdd); return objectToAdd; }
        public NonEmptyMultiLangURI Add() { return this.Add(new NonEmptyMultiLangURI()); }
    }

    /// <summary>
    /// Adds only a parameterless constructor. Instances are filled through the inherited LoadXml,
    /// which parses the element text as a URI with an optional language.
    /// </summary>
    public class MultiLangString : NonEmptyMultiLangURI
    {
        public MultiLangString() : base()
        {
        }
    }

    /// <summary>
    /// Parsing is inherited unchanged from MultiLangNormString, so a policy element must carry
    /// xml:lang.
    /// </summary>
    public class TSLPolicy : MultiLangNormString
    {
        public TSLPolicy() : base()
        {
        }
        public TSLPolicy(XmlElement element) : base(element)
        {
        }
    }

    /// <summary>
    /// Same parsing as TSLPolicy; only the type differs, so readers of a mixed list can tell
    /// notices apart.
    /// </summary>
    public class TSLLegalNotice : MultiLangNormString
    {
        public TSLLegalNotice() : base()
        {
        }
        public TSLLegalNotice(XmlElement element) : base(element)
        {
        }
    }

    /// <summary>
    /// Has no typed indexer, so items come back as object and readers must test whether each is a
    /// TSLPolicy or a TSLLegalNotice. The two Add overloads are chosen by the static type and store
    /// the item unchanged.
    /// </summary>
    public class PolicyOrLegalnotices : ArrayList
    {
        public TSLPolicy Add(TSLPolicy objectToAdd) { base.Add(objectToAdd); return objectToAdd; }
        public TSLLegalNotice Add(TSLLegalNotice objectToAdd) { base.Add(objectToAdd); return objectToAdd; }
    }
    

    /// <summary>
    /// One identity of a service: a certificate, a subject name, an SKI value or any mix of these.
    /// Each field stays null when its element is absent.
    /// </summary>
    public class DigitalId
    {
        private X509Certificate2 x509Certificate;
        private string x509SubjectName;
        private string x509SKI;

        public X509Certificate2 X509Certificate { get { return x509Certificate; } }
        public string X509SubjectName { get { return x509SubjectName; } }
        public string X509SKI { get { return x509SKI; } }

        public DigitalId()
		{
		}
        public DigitalId(XmlElement element)
        {
            LoadXml(element);
        }
        /// <summary>
        /// Three separate try blocks let the exception message name the part that failed. A failure
        /// in one part stops the load, so the later fields remain unset.
        /// </summary>
        public void LoadXml(XmlElement value)
        {
            try
            {
                XmlNodeList nodelist = value.GetElementsByTagName("X509Certificate", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count > 0)
                {
                    // The text is Base64-decoded into raw certificate bytes. Invalid Base64 and
                    // bytes that do not form a certificate both throw, and both are reported as a
                    // certificate parsing error.
                    x509Certificate = new X509Certificate2(Convert.FromBase64String(nodelist[0].InnerText));
                }
            }
            catch { throw new CryptographicException("Błąd parsowania X509Certificate"); }
            
            try
            {
                XmlNodeList nodelist = value.GetElementsByTagName("X509SubjectName", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count > 0)  x509SubjectName = nodelist[0].InnerText;
            }
            catch { throw new CryptographicException("Błąd parsowania X509SubjectName"); }
            
            try
            {
                XmlNodeList nodelist = value.GetElementsByTagName("X509SKI", TSL.XmlTSLNamespaceUrl);
                // Kept as the element text with no decoding, so a comparison against it must use
                // the same textual form as the list.
                if (nodelist.Count > 0)  x509SKI = nodelist[0].InnerText;
            }
            catch { throw new CryptographicException("Błąd parsowania X509SKI"); }
        }
    }

    /// <summary>
    /// Wraps the DigitalId of one service identity.
    /// </summary>
    public class ServiceDigitalIdentity
    {
        private DigitalId digitalId;

        public DigitalId DigitalId { get { return digitalId; } }

        public ServiceDigitalIdentity()
        {
        }
        public ServiceDigitalIdentity(XmlElement element)
        {
            LoadXml(element);
        }
        /// <summary>
        /// Only the first DigitalId descendant is kept and any further ones are ignored. With none,
        /// a null element reaches DigitalId.LoadXml, whose lookup then throws, and the caller gets
        /// a CryptographicException naming DigitalId.
        /// </summary>
        public void LoadXml(XmlElement value)
        {
            try
            {
                XmlNodeList nodelist = value.GetElementsByTagName("DigitalId", TSL.XmlTSLNamespaceUrl);
                digitalId = new DigitalId(nodelist[0] as XmlElement);
            }
            catch { throw new CryptographicException("Błąd parsowania DigitalId"); }
        }
    }

    /// <summary>
    /// List type used by OtherTSLPointer, TSPServiceInformation and ServiceHistoryInstance.
    /// </summary>
    public class ServiceDigitalIdentityList: ArrayList
    {
        public new ServiceDigitalIdentity this[int index]
        {
            get { return ((ServiceDigitalIdentity)base[index]); }
            set { base[index] = value; }
        }

        public ServiceDigitalIdentity Add(ServiceDigitalIdentity objectToAdd) { base.Add(objectToAdd); return objectToAdd; }
        /// <summary>
        /// The added identity has a null DigitalId until LoadXml runs on it.
        /// </summary>
        public ServiceDigitalIdentity Add() { return this.Add(new ServiceDigitalIdentity()); }
    }

    /// <summary>
    /// OtherTSLPointer
    /// </summary>
    public class OtherTSLPointer
    {
        /// <summary>
        /// Built by LoadXml. See the additional information step below for the mixed item types in
        /// AdditionalInformation.
        /// </summary>
        private ServiceDigitalIdentityList serviceDigitalIdentities;
        private NonEmptyMultiLangURI tslLocation;
        private ArrayList additionalInformation;

        public ServiceDigitalIdentityList ServiceDigitalIdentities { get { return serviceDigitalIdentities; } }
        public NonEmptyMultiLangURI TSLLocation { get { return tslLocation; } }
        public ArrayList AdditionalInformation { get { return additionalInformation; } }

        public OtherTSLPointer()
        {
        }
        public OtherTSLPointer(XmlElement element)
        {
            LoadXml(element);
        }
        /// <summary>
        /// Fills identities, location and additional information in that order, each in its own try
        /// block. A failure stops the load at that part and leaves the later parts unset.
        /// </summary>
        public void LoadXml(XmlElement value)
        {
            try
            {
                // The ServiceDigitalIdentities container is optional and gives an empty list when
                // absent. Each ServiceDigitalIdentity beneath it must hold a DigitalId, or the
                // whole pointer fails.
                XmlNodeList nodelist = value.GetElementsByTagName("ServiceDigitalIdentities", TSL.XmlTSLNamespaceUrl);
                serviceDigitalIdentities = new ServiceDigitalIdentityList();
                if (nodelist.Count > 0)
                {
                    foreach (XmlElement xmlelement in (nodelist[0] as XmlElement).GetElementsByTagName("ServiceDigitalIdentity", TSL.XmlTSLNamespaceUrl))
                    {
                        serviceDigitalIdentities.Add(new ServiceDigitalIdentity(xmlelement));
                    }
                }
            }
            catch { throw new CryptographicException("Błąd parsowania ServiceDigitalIdentities"); }

            try
            {
                // Required. With no TSLLocation, a null element reaches NonEmptyMultiLangURI, its
                // text lookup throws, and the load fails naming TSLLocation.
                XmlNodeList nodelist = value.GetElementsByTagName("TSLLocation", TSL.XmlTSLNamespaceUrl);
                tslLocation = new NonEmptyMultiLangURI((XmlElement)nodelist[0]);
            }
            catch { throw new CryptographicException("Błąd parsowania TSLLocation"); }

            /*additionalInformation*/
            try
            {
                // Entries have mixed types (TSLTypes values, strings and InternationalNames), so
                // readers must test the type of each item. The list is always created and is empty
                // when there is no OtherInformation.
                additionalInformation = new ArrayList();

                // Each OtherInformation element adds at most one entry. The first of TSLType,
                // SchemeTerritory, SchemeOperatorName or MimeType found in it, checked in that
                // order, decides the entry, and the other elements are ignored.
                foreach (XmlElement xmlelement in value.GetElementsByTagName("OtherInformation", TSL.XmlTSLNamespaceUrl))
                {
                    XmlNodeList nodelist = xmlelement.GetElementsByTagName(("TSLType"), TSL.XmlTSLNamespaceUrl);
                    if (nodelist.Count > 0)
                    {
                        // The comparison is exact and case-sensitive. Text equal to
                        // TSL.EUlistofthelistsUri gives EUlistofthelists, text equal to
                        // TSL.EUgenericUri gives EUCountry, and any other text, empty included,
                        // gives NonEUCountry.
                        if (((XmlElement)nodelist[0]).InnerText.Equals(TSL.EUlistofthelistsUri))
                            additionalInformation.Add(TSLTypes.EUlistofthelists);
                        else if (((XmlElement)nodelist[0]).InnerText.Equals(TSL.EUgenericUri))
                            additionalInformation.Add(TSLTypes.EUCountry);
                        else
                            additionalInformation.Add(TSLTypes.NonEUCountry);
                    }
                    else
                    {
                        nodelist = xmlelement.GetElementsByTagName(("SchemeTerritory"), TSL.XmlTSLNamespaceUrl);
                        if (nodelist.Count > 0)
                            additionalInformation.Add(((XmlElement)nodelist[0]).InnerText);
                        else
                        {
                            nodelist = xmlelement.GetElementsByTagName(("SchemeOperatorName"), TSL.XmlTSLNamespaceUrl);
                            if (nodelist.Count > 0)
                            {
                                // All Name elements under the first SchemeOperatorName form one
                                // InternationalNames entry, and each must carry xml:lang.
                                InternationalNames names = new InternationalNames();
                                foreach (XmlElement nameElement in (nodelist[0] as XmlElement).GetElementsByTagName("Name", TSL.XmlTSLNamespaceUrl))
                                {
                                    names.Add(new MultiLangNormString(nameElement));
                                }
                                additionalInformation.Add(names);
                            }
                            else
                            {
                                // Only a value exactly equal to TSL.TSLXmlMimeType is added. Any
                                // other mime type leaves no entry for this OtherInformation
                                // element.
                                nodelist = xmlelement.GetElementsByTagName(("MimeType"), TSL.XmlTSLAdditionalTypes);
                                if (nodelist.Count > 0)
                                {
                                    if((nodelist[0] as XmlElement).InnerText.Equals(TSL.TSLXmlMimeType))
                                        additionalInformation.Add((nodelist[0] as XmlElement).InnerText);
                                }
                            }
                        }
                    }
                }
            }
            catch { throw new CryptographicException("Błąd parsowania AdditionalInformation"); }
        }
    }

    /// <summary>
    /// OtherTSLPointers
    /// </summary>
    public class OtherTSLPointers : ArrayList
    {
        public new OtherTSLPointer this[int index]
        {
            get { return ((OtherTSLPointer)base[index]); }
            set { base[index] = value; }
        }

        /// <summary>
        /// Returns the stored pointer so the caller can load it afterwards.
        /// </summary>
        public OtherTSLPointer Add(OtherTSLPointer objectToAdd) { base.Add(objectToAdd); return objectToAdd; }
        public OtherTSLPointer Add() { return this.Add(new OtherTSLPointer()); }
    }

    /// <summary>
    /// NonEmptyURIList
    /// </summary>
    public class NonEmptyURIList: ArrayList
    {
        public new Uri this[int index]
        {
            get { return ((Uri)base[index]); }
            set { base[index] = value; }
        }

        public Uri Add(Uri objectToAdd) { base.Add(objectToAdd); return objectToAdd; }
        public Uri Add() { return this.Add(new Uri(string.Empty, UriKind.Relative)); }
    }

    /// <summary>
    /// Describes a trust service provider: names, trade names, address and information URIs.
    /// </summary>
    public class TSPInformation
    {
        private InternationalNames tSPName;
        private InternationalNames tSPTradeName;
        private Address tSPAddress;
        private NonEmptyMultiLangURIList tSPInformationURI;

        public InternationalNames TSPName { get { return tSPName; } }
        public InternationalNames TSPTradeName { get { return tSPTradeName; } }
        public Address TSPAddress { get { return tSPAddress; } }
        public NonEmptyMultiLangURIList TSPInformationURI { get { return tSPInformationURI; } }

        public TSPInformation()
        {
        }
        public TSPInformation(XmlElement element)
        {
            LoadXml(element);
        }
        /// <summary>
        /// TSPName, TSPAddress and TSPInformationURI are required, and TSPTradeName is optional.
        /// The catch below also intercepts the missing-element exceptions thrown inside the try, so
        /// callers only ever see the general TSPInformation message.
        /// </summary>
        public void LoadXml(XmlElement value)
        {
            try
            {
                XmlNodeList nodelist = value.GetElementsByTagName("TSPName", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count == 0) throw new CryptographicException("Brak elementu TSPName");
                tSPName = new InternationalNames();
                // Only the first TSPName element is read, and every Name beneath it must have
                // xml:lang.
                foreach (XmlElement xmlelement in (nodelist[0] as XmlElement).GetElementsByTagName("Name", TSL.XmlTSLNamespaceUrl))
                {
                    tSPName.Add(new MultiLangNormString(xmlelement));
                }

                nodelist = value.GetElementsByTagName("TSPTradeName", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count > 0)
                {
                    // Created only when the trade name element exists, so TSPTradeName is null
                    // rather than empty when absent.
                    tSPTradeName = new InternationalNames();
                    foreach (XmlElement xmlelement in (nodelist[0] as XmlElement).GetElementsByTagName("Name", TSL.XmlTSLNamespaceUrl))
                    {
                        tSPTradeName.Add(new MultiLangNormString(xmlelement));
                    }
                }

                nodelist = value.GetElementsByTagName("TSPAddress", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count == 0) throw new CryptographicException("Brak elementu TSPAddress");
                tSPAddress = new Address((XmlElement)nodelist[0]);

                nodelist = value.GetElementsByTagName("TSPInformationURI", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count == 0) throw new CryptographicException("Brak elementu TSPInformationURI");
                tSPInformationURI = new NonEmptyMultiLangURIList();
                // Each URI under the first TSPInformationURI becomes an entry; xml:lang is
                // optional for these.
                foreach (XmlElement xmlelement in (nodelist[0] as XmlElement).GetElementsByTagName("URI", TSL.XmlTSLNamespaceUrl))
                {
                    tSPInformationURI.Add(new NonEmptyMultiLangURI(xmlelement));
                }
            }
            catch { throw new CryptographicException("Błąd parsowania TSPInformation"); }
        }
    }

    /// <summary>
    /// ServiceSupplyPointsList
    /// </summary>
    public class ServiceSupplyPointsList : ArrayList
    {
        public new Uri this[int index]
        {
            get { return ((Uri)base[index]); }
            set { base[index] = value; }
        }

        public Uri Add(Uri objectToAdd) { base.Add(objectToAdd); return objectToAdd; }
        public Uri Add() { return this.Add(new Uri(string.Empty, UriKind.Relative)); }
    }

    /// <summary>
    /// ExtensionsList
    /// </summary>
    public class ExtensionsList : ArrayList
    {
        public new Uri this[int index]
        {
            get { return ((Uri)base[index]); }
            set { base[index] = value; }
        }

        public Uri Add(Uri objectToAdd) { base.Add(objectToAdd); return objectToAdd; }
        public Uri Add() { return this.Add(new Uri(string.Empty, UriKind.Relative)); }
    }

    /// <summary>
    /// Current state of one trust service: its type, names, identities, status, status start time
    /// and supply points.
    /// </summary>
    public class TSPServiceInformation
    {
        private TrustServiceType serviceTypeIdentifier;
        private InternationalNames serviceName;
        private ServiceDigitalIdentityList serviceDigitalIdentities;
        private TrustServiceStatusType serviceStatus;
        /// <summary>
        /// DateTime.MinValue marks a time not yet loaded, as on instances made with the
        /// parameterless constructor.
        /// </summary>
        private DateTime statusStartingTime = DateTime.MinValue;
        private ServiceSupplyPointsList serviceSupplyPoints;
        
        public TrustServiceType ServiceTypeIdentifier { get { return serviceTypeIdentifier; } }
        public InternationalNames ServiceName { get { return serviceName; } }
        public ServiceDigitalIdentityList ServiceDigitalIdentities { get { return serviceDigitalIdentities; } }
        public TrustServiceStatusType ServiceStatus { get { return serviceStatus; } }
        public DateTime StatusStartingTime { get { return statusStartingTime; } }
        public ServiceSupplyPointsList ServiceSupplyPoints { get { return serviceSupplyPoints; } }

        public TSPServiceInformation()
        {
        }
        public TSPServiceInformation(XmlElement element)
        {
            LoadXml(element);
        }
        /// <summary>
        /// Every element except ServiceSupplyPoints is required. As in TSPInformation, the specific
        /// missing-element exceptions are replaced by the catch's general message.
        /// </summary>
        public void LoadXml(XmlElement value)
        {
            try
            {
                XmlNodeList nodelist = value.GetElementsByTagName("ServiceTypeIdentifier", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count == 0) throw new CryptographicException("Brak elementu ServiceTypeIdentifier");
                // TrustService.GetType maps the identifier text to a TrustServiceType.
                // TSPService.IsTrusted later compares the result with QCCA and QTSTTSA.
                serviceTypeIdentifier = TrustService.GetType((nodelist[0] as XmlElement).InnerText);

                nodelist = value.GetElementsByTagName("ServiceName", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count == 0) throw new CryptographicException("Brak elementu ServiceName");

                serviceName = new InternationalNames();
                foreach (XmlElement xmlelement in (nodelist[0] as XmlElement).GetElementsByTagName("Name", TSL.XmlTSLNamespaceUrl))
                {
                    serviceName.Add(new MultiLangNormString(xmlelement));
                }

                // Unlike the other lookups, this takes all ServiceDigitalIdentity descendants
                // rather than only those under one container, and at least one must exist.
                nodelist = value.GetElementsByTagName("ServiceDigitalIdentity", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count == 0) throw new CryptographicException("Brak elementu ServiceDigitalIdentity");
                
                serviceDigitalIdentities = new ServiceDigitalIdentityList();
                foreach (XmlElement xmlelement in nodelist)
                {
                    serviceDigitalIdentities.Add(new ServiceDigitalIdentity(xmlelement));
                }

                nodelist = value.GetElementsByTagName("ServiceStatus", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count == 0) throw new CryptographicException("Brak elementu ServiceStatus");
                // TrustServiceStatus.GetStatus maps the status text; TSPService.IsTrusted accepts
                // only four of its values.
                serviceStatus = TrustServiceStatus.GetStatus((nodelist[0] as XmlElement).InnerText);

                nodelist = value.GetElementsByTagName("StatusStartingTime", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count == 0) throw new CryptographicException("Brak elementu StatusStartingTime");
                // XmlDateTimeSerializationMode.Utc converts the parsed time to UTC. For example,
                // 10:00 with offset +02:00 is stored as 08:00 with Kind Utc.
                statusStartingTime = XmlConvert.ToDateTime(nodelist[0].InnerText,XmlDateTimeSerializationMode.Utc);

                nodelist = value.GetElementsByTagName("ServiceSupplyPoints", TSL.XmlTSLNamespaceUrl);
                serviceSupplyPoints = new ServiceSupplyPointsList();
                if (nodelist.Count > 0)
                {
                    foreach (XmlElement xmlelement in (nodelist[0] as XmlElement).GetElementsByTagName("ServiceSupplyPoint", TSL.XmlTSLNamespaceUrl))
                    {
                        // Each ServiceSupplyPoint goes through UriBuilder, so scheme-less text
                        // gains http, and text that cannot be parsed fails the whole service.
                        serviceSupplyPoints.Add(new UriBuilder(xmlelement.InnerText).Uri);
                    }
                }
            }
            catch { throw new CryptographicException("Błąd parsowania ServiceInformation"); }
        }
    }

    /// <summary>
    /// ServiceHistoryInstance
    /// </summary>
    public class ServiceHistoryInstance
    {
        /// <summary>
        /// Same fields as TSPServiceInformation, without supply points.
        /// </summary>
        private TrustServiceType serviceTypeIdentifier;
        private InternationalNames serviceName;
        private ServiceDigitalIdentityList serviceDigitalIdentities;
        private TrustServiceStatusType serviceStatus;
        private DateTime statusStartingTime = DateTime.MinValue;

        public TrustServiceType ServiceTypeIdentifier { get { return serviceTypeIdentifier; } }
        public InternationalNames ServiceName { get { return serviceName; } }
        public ServiceDigitalIdentityList ServiceDigitalIdentities { get { return serviceDigitalIdentities; } }
        public TrustServiceStatusType ServiceStatus { get { return serviceStatus; } }
        public DateTime StatusStartingTime { get { return statusStartingTime; } }

        public ServiceHistoryInstance()
        {
        }
        public ServiceHistoryInstance(XmlElement element)
        {
            LoadXml(element);
        }
        /// <summary>
        /// Same steps as TSPServiceInformation.LoadXml, except that ServiceDigitalIdentity is
        /// optional here and there are no supply points. Failures carry the same ServiceInformation
        /// message as the current-status parser.
        /// </summary>
        public void LoadXml(XmlElement value)
        {
            try
            {
                XmlNodeList nodelist = value.GetElementsByTagName("ServiceTypeIdentifier", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count == 0) throw new CryptographicException("Brak elementu ServiceTypeIdentifier");
                serviceTypeIdentifier = TrustService.GetType((nodelist[0] as XmlElement).InnerText);

                nodelist = value.GetElementsByTagName("ServiceName", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count == 0) throw new CryptographicException("Brak elementu ServiceName");
                
                serviceName = new InternationalNames();
                foreach (XmlElement xmlelement in (nodelist[0] as XmlElement).GetElementsByTagName("Name", TSL.XmlTSLNamespaceUrl))
                {
                    serviceName.Add(new MultiLangNormString(xmlelement));
                }

                nodelist = value.GetElementsByTagName("ServiceDigitalIdentity", TSL.XmlTSLNamespaceUrl);
                // Always created, so an instance with no identities gets an empty list, not null.
                serviceDigitalIdentities = new ServiceDigitalIdentityList();
                foreach (XmlElement xmlelement in nodelist)
                {
                    serviceDigitalIdentities.Add(new ServiceDigitalIdentity(xmlelement));
                }

                nodelist = value.GetElementsByTagName("ServiceStatus", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count == 0) throw new CryptographicException("Brak elementu ServiceStatus");
                serviceStatus = TrustServiceStatus.GetStatus((nodelist[0] as XmlElement).InnerText);

                nodelist = value.GetElementsByTagName("StatusStartingTime", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count == 0) throw new CryptographicException("Brak elementu StatusStartingTime");
                statusStartingTime = XmlConvert.ToDateTime(nodelist[0].InnerText,XmlDateTimeSerializationMode.Utc);
            }
            catch { throw new CryptographicException("Błąd parsowania ServiceInformation"); }
        }
    }

    public class ServiceHistoryList : ArrayList
    {
        public new ServiceHistoryInstance this[int index]
        {
            get { return ((ServiceHistoryInstance)base[index]); }
            set { base[index] = value; }
        }

        public ServiceHistoryInstance Add(ServiceHistoryInstance objectToAdd) { base.Add(objectToAdd); return objectToAdd; }
        public ServiceHistoryInstance Add() { return this.Add(new ServiceHistoryInstance()); }
    }

    /// <summary>
    /// A service with its current record, its history and a flag derived from the current type.
    /// </summary>
    public class TSPService
    {
        private TSPServiceInformation serviceInformation;
        private ServiceHistoryList serviceHistory;
        private bool qualified;

        public TSPServiceInformation ServiceInformation { get { return serviceInformation; } }
        public ServiceHistoryList ServiceHistory{ get { return serviceHistory; } }
        public bool Qualified { get { return qualified; } }

        public TSPService()
        {
        }
        /// <summary>
        /// Parses at once, so a service that fails to parse is never returned to the caller.
        /// </summary>
        public TSPService(XmlElement element)
        {
            LoadXml(element);
        }
        /// <summary>
        /// The current record and the history are parsed in separate try blocks. The history block
        /// runs only after the current record and the qualified flag are set.
        /// </summary>
        public void LoadXml(XmlElement value)
        {
            try
            {
                XmlNodeList nodelist = value.GetElementsByTagName("ServiceInformation", TSL.XmlTSLNamespaceUrl);
                if (nodelist.Count == 0) throw new CryptographicException("Brak elementu ServiceInformation");
                serviceInformation = new TSPServiceInformation((XmlElement)nodelist[0]);
                // Must follow the parse above, since it reads ServiceTypeIdentifier.
                // TrustService.GetType maps that type to a ServiceType, and qualified is true only
                // when the result equals ServiceType.Qualified.
                qualified = TrustService.GetType(serviceInformation.ServiceTypeIdentifier).Equals(ServiceType.Qualified);
            }
            catch { throw new CryptographicException("Błąd parsowania ServiceInformation"); }

            try
            {
                // The history container is optional, and without it ServiceHistory is an empty
                // list. Every ServiceHistoryInstance beneath the first one must parse, or the
                // whole service fails.
                XmlNodeList nodelist = value.GetElementsByTagName("ServiceHistory", TSL.XmlTSLNamespaceUrl);
                serviceHistory = new ServiceHistoryList();
                if (nodelist.Count > 0)
                {
                    foreach (XmlElement xmlelement in (nodelist[0] as XmlElement).GetElementsByTagName("ServiceHistoryInstance", TSL.XmlTSLNamespaceUrl))
                    {
                        serviceHistory.Add(new ServiceHistoryInstance(xmlelement));
                    }
                }
            }
            catch { throw new CryptographicException("Błąd parsowania ServiceHistory"); }
        }
        /// <summary>
        /// Uses only the current record, not the history. The result is Trusted when the type is
        /// QCCA or QTSTTSA and the status is one of the four listed, and UnTrusted for any other
        /// type or status. For example, a QTSTTSA service with status Accredited is Trusted, while
        /// a QCCA service with any unlisted status stays UnTrusted.
        /// </summary>
        public   TSPServiceStatus IsTrusted()
        {
            TSPServiceStatus tspServiceStatus = TSPServiceStatus.UnTrusted;
            // When reading the record throws, as it does when serviceInformation is null on an
            // instance never loaded, the method returns UnReconized instead of an exception.
            try
            {
                if (serviceInformation.ServiceTypeIdentifier == TrustServiceType.QCCA || serviceInformation.ServiceTypeIdentifier == TrustServiceType.QTSTTSA)
                {
                    switch (serviceInformation.ServiceStatus)
                    {
                        case TrustServiceStatusType.UnderSupervision:
                        case TrustServiceStatusType.SupervisionOfServiceInCessation:
                        case TrustServiceStatusType.Accredited:
                        case TrustServiceStatusType.Granted:
                            tspServiceStatus = TSPServiceStatus.Trusted;
                            break;
                    }
                }
            }
            catch { tspServiceStatus = TSPServiceStatus.UnReconized; }
            return tspServiceStatus;
        }
        public TSPServiceStatus IsTrusted(DateTime validationTime)
        {
            return TSPServiceStatus.UnTrusted;
        }
    }

    /// <summary>
    /// TSPServicesList
    /// </summary>
    public class TSPServicesList : ArrayList
    {
        public new TSPService this[int index]
        {
            get { return ((TSPService)base[index]); }
            set { base[index] = value; }
        }

        public TSPService Add(TSPService objectToAdd) { base.Add(objectToAdd); return objectToAdd; }
        public TSPService Add() { return this.Add(new TSPService()); }
    }
#endregion
}
