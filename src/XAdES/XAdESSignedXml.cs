/*
 * Extends SignedXml to build and inspect XAdES signatures whose XMLDSig elements carry the "ds"
 * prefix. So that the hashes match that prefixed XML, ComputeSignature repeats SignedXml's signing
 * steps through reflection into private SignedXml fields and internal System.Security types.
 * BuildDigestedReferences fills every reference digest from prefixed object and reference XML,
 * GetC14NDigest canonicalizes and hashes a prefixed SignedInfo, and the signing key signs that
 * hash. CheckSignature checks file references itself and leaves the rest to the base class, taking
 * those references out of SignedInfo for the duration. Type, Format and VerifyQualifyingProperties
 * classify a loaded signature by its elements and attributes, and the StatusFriendlyName overloads
 * turn status enums into Polish messages.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security.Permissions;
using System.Xml;

namespace XAdES
{
    /// <summary>
    /// Implements overriden SignedXml class to create XAdES signature
    /// </summary>
    public class XAdESSignedXml : SignedXml
    {
        #region Declarations

        /// <summary>
        /// XAdES URN
        /// </summary>
        public const string XAdESNamespaceUri = "http://uri.etsi.org/01903/v1.3.2#";

        /// <summary>
        /// XML DSig prefix
        /// </summary>
        public const string XmlDSigPrefix = "ds";

        /// <summary>
        /// XAdES prefix
        /// </summary>
        public const string XAdESPrefix = "xades";

        #region URI

        /// <summary>
        /// XAdES SignedProperties URL
        /// </summary>
        public const string XAdESSignedPropertiesUri = "http://uri.etsi.org/01903#SignedProperties";

        #endregion

        #region URL

        /// <summary>
        /// XML DSIg SHA256 URL
        /// </summary>
        public const string XmlDSigSHA256Url = "http://www.w3.org/2001/04/xmlenc#sha256";

        /// <summary>
        /// XML DSIg SHA384 URL
        /// </summary>
        public const string XmlDSigSHA384Url = "http://www.w3.org/2001/04/xmldsig-more#sha384";

        /// <summary>
        /// XML DSIg SHA512 URL
        /// </summary>
        public const string XmlDSigSHA512Url = "http://www.w3.org/2001/04/xmlenc#sha512";

        #endregion

        #region OID

        #region RSA

        /// <summary>
        /// RSA with SHA-1 signature message-digest algorithm OID
        /// </summary>
        public const string RSASha1Oid = "1.2.840.113549.1.1.5";

        /// <summary>
        /// RSA with SHA-1 signature message-digest algorithm URL
        /// </summary>
        public const string RSASha1 = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";

        /// <summary>
        /// RSA with SHA-256 signature message-digest algorithm OID
        /// </summary>
        public const string RSASha256Oid = "1.2.840.113549.1.1.11";

        /// <summary>
        /// RSA with SHA-256 signature message-digest algorithm URL
        /// </summary>
        public const string RSASha256 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

        /// <summary>
        /// RSA with SHA-384 signature message-digest algorithm OID
        /// </summary>
        public const string RSASha384Oid = "1.2.840.113549.1.1.12";

        /// <summary>
        /// RSA with SHA-384 signature message-digest algorithm URL
        /// </summary>
        public const string RSASha384 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";

        /// <summary>
        /// RSA with SHA-512 signature message-digest algorithm OID
        /// </summary>
        public const string RSASha512Oid = "1.2.840.113549.1.1.13";

        /// <summary>
        /// RSA with SHA-512 signature message-digest algorithm URL
        /// </summary>
        public const string RSASha512 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";

        #endregion

        #region DSA

        /// <summary>
        /// DSA signature message-digest algorithm OID
        /// </summary>
        public const string DSASha1Oid = "1.3.14.3.2.27";

        /// <summary>
        /// DSA signature message-digest algorithm URL
        /// </summary>
        public const string DSASha1 = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";

        #endregion

        #endregion

        #endregion

        #region Classes

        #endregion

        #region Enums

        #endregion

        #region Properties

        /// <summary>
        /// Retrieves type of this signature - Signature or CounterSignature
        /// </summary>
        public SignatureType Type
        {
            // Defaults to Signature and becomes CounterSignature as soon as one reference's Type
            // equals the countersigned-signature URI. Any exception while walking
            // SignedInfo.References gives Unknown.
            get
            {
                SignatureType status = SignatureType.Signature;
                try
                {
                    // szukanie elemenu Reference                    
                    foreach (Reference r in SignedInfo.References)
                    {
                        // References without a Type attribute have a null Type, hence the null
                        // check before Equals.
                        if (r.Type != null && r.Type.Equals("http://uri.etsi.org/01903#CountersignedSignature"))
                        {
                            status = SignatureType.CounterSignature;
                            break;
                        }
                    }
                }
                catch
                {
                    status = SignatureType.Unknown;
                }
                return status;
            }
        }

        /// <summary>
        /// Retrieves XAdES-x format of signature
        /// </summary>
        public XAdESSignatureFormat Format
        {
            // Levels are tested in order BES, then T, then A; the T stage runs only while the
            // status is not Unknown, so a failed BES check stops the later ones, and A only from T.
            get
            {
                // Starts at BES and drops to Unknown if SigningTime, SigningCertificate or Cert is
                // not found exactly once among the signature's descendants. For example, a
                // SigningCertificate listing two Cert entries fails this check.
                XAdESSignatureFormat status = XAdESSignatureFormat.XAdESBES;
                try
                {
                    // GetXml here is this class's prefixed version. GetElementsByTagName with a
                    // namespace matches by local name and namespace URI, so the prefix used in the
                    // document does not matter.
                    XmlNodeList xmlSigningTimeList = GetXml().GetElementsByTagName("SigningTime", XAdESNamespaceUri);
                    if (xmlSigningTimeList.Count != 1)
                        throw new Exception("NotXAdES-BES");

                    XmlNodeList xmlSigningCertificateList = GetXml().GetElementsByTagName("SigningCertificate", XAdESNamespaceUri);
                    if (xmlSigningCertificateList.Count != 1)
                        throw new Exception("NotXAdES-BES");

                    XmlNodeList xmlCertList = GetXml().GetElementsByTagName("Cert", XAdESNamespaceUri);
                    if (xmlCertList.Count != 1)
                        throw new Exception("NotXAdES-BES");
                }
                catch
                {
                    status = XAdESSignatureFormat.Unknown;
                }

                try
                {
                    if (status != XAdESSignatureFormat.Unknown)
                    {
                        XmlNodeList xmlSignatureTimeStampList = GetXml().GetElementsByTagName("SignatureTimeStamp", XAdESNamespaceUri);
                        if (xmlSignatureTimeStampList.Count != 1)
                            throw new Exception("NotXAdES-T");

                        status = XAdESSignatureFormat.XAdEST;
                    }
                }
                catch (Exception ex)
                {
                    // Only the deliberate "NotXAdES-T" message keeps BES. Any other exception
                    // means the XML could not be inspected and gives Unknown.
                    if (ex.Message != "NotXAdES-T")
                        status = XAdESSignatureFormat.Unknown;
                }

                try
                {
                    // XAdESA needs ArchiveTimeStamp, CertificateValues and RevocationValues once
                    // each. A missing or repeated one throws "NotXAdES-A", which leaves the result
                    // at XAdEST.
                    if (status == XAdESSignatureFormat.XAdEST)
                    {
                        XmlNodeList xmlArchiveTimeStampList = GetXml().GetElementsByTagName("ArchiveTimeStamp", XAdESNamespaceUri);
                        if (xmlArchiveTimeStampList.Count != 1)
                            throw new Exception("NotXAdES-A");

                        XmlNodeList xmlCertValuesList = GetXml().GetElementsByTagName("CertificateValues", XAdESNamespaceUri);
                        if (xmlCertValuesList.Count != 1)
                            throw new Exception("NotXAdES-A");

                        XmlNodeList xmlRevocationValuesList = GetXml().GetElementsByTagName("RevocationValues", XAdESNamespaceUri);
                        if (xmlRevocationValuesList.Count != 1)
                            throw new Exception("NotXAdES-A");

                        status = XAdESSignatureFormat.XAdESA;
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message != "NotXAdES-A")
                        status = XAdESSignatureFormat.Unknown;
                }
                return status;
            }
        }

        public string SignatureValueId
        {
            get
            {
                // Reads the Id of the first ds:SignatureValue, which is set by
                // AddSignatureValueId. GetAttribute gives an empty string when there is no Id.
                // With no SignatureValue at all, the indexer gives null and the call throws
                // NullReferenceException.
                return ((XmlElement)GetXml().GetElementsByTagName("SignatureValue", XmlDsigNamespaceUrl)[0]).GetAttribute("Id");
            }
        }

        #endregion

        #region Events

        #endregion

        #region Constructors
        public XAdESSignedXml()
        {
        }

        /// <summary>
        /// The base constructor only records element as the context for resolving references and
        /// namespaces; LoadXml is what reads the Signature itself from element. GetC14NDigest later
        /// uses that context to collect inherited namespace declarations.
        /// </summary>
        public XAdESSignedXml(XmlElement element)
            : base(element)
        {
            this.LoadXml(element);
        }

        /// <summary>
        /// The document becomes the containing document, which BuildDigestedReferences passes to
        /// every reference's hashing and GetC14NDigest uses for its base URI.
        /// </summary>
        public XAdESSignedXml(XmlDocument document)
            : base(document)
        {
        }

        #endregion

        #region Events Handlers

        #endregion

        #region Delegates

        #endregion

        #region Private methods

        /// <summary>
        /// Walks the subtree depth-first and sets the "ds" prefix on every child node in the
        /// XMLDSig namespace; attributes are not child nodes, so only elements change. XAdES
        /// elements keep their own prefix. Nodes are changed in place, so callers pass the very
        /// elements that are later hashed or returned.
        /// </summary>
        private void SetSignedXmlPrefix(XmlNode node)
        {
            if (node.NamespaceURI == XmlDsigNamespaceUrl)
            {
                node.Prefix = XmlDSigPrefix;
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                SetSignedXmlPrefix(child);
            }
        }

        /// <summary>
        /// Returns a private field of SignedXml by its .NET Framework name (m_refProcessed,
        /// bCacheValid) or, where the running framework is the corefx port (Mono), by its name there
        /// (_refProcessed, _bCacheValid).
        /// </summary>
        private static FieldInfo SignedXmlField(string name)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            // Falls back on a miss: "m_refProcessed" becomes "_refProcessed",
            // "m_containingDocument" becomes "_containingDocument" and "bCacheValid" becomes
            // "_bCacheValid". If neither name exists, null comes back and the caller's GetValue or
            // SetValue throws.
            return typeof(SignedXml).GetField(name, flags) ?? typeof(SignedXml).GetField("_" + name.Replace("m_", String.Empty), flags);
        }

        /// <summary>
        /// Does the reference-hashing part of signing. It resets SignedXml's per-reference
        /// bookkeeping, then sorts a copy of the references. Finally it fills each DigestValue
        /// while adding prefixed Object and Reference XML to the node list that references resolve
        /// against.
        /// </summary>
        private void BuildDigestedReferences()
        {
            ArrayList references = this.SignedInfo.References;

            FieldInfo refProcessedField = SignedXmlField("m_refProcessed");
            // The processed flags and level cache get fresh arrays with one slot per reference
            // (three references give three false flags and three zero levels). This keeps state
            // from an earlier computation out of the comparer used below.
            refProcessedField.SetValue(this, new bool[references.Count]);

            FieldInfo refLevelCacheField = SignedXmlField("m_refLevelCache");
            refLevelCacheField.SetValue(this, new int[references.Count]);

            // Internal types can only be reached by name from the assembly object, so
            // System.Security is loaded by its full display name.
            Assembly securityAssembly = Assembly.Load("System.Security, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");

            Type referenceLevelSortOrderType = securityAssembly.GetType("System.Security.Cryptography.Xml.SignedXml+ReferenceLevelSortOrder");
            ConstructorInfo sortOrderConstructor = referenceLevelSortOrderType.GetConstructor(new Type[] { });
            Object sortOrder = sortOrderConstructor.Invoke(null);
            PropertyInfo sortOrderReferencesProperty = referenceLevelSortOrderType.GetProperty("References", BindingFlags.Instance | BindingFlags.Public);
            // The comparer is SignedXml's internal ordering by reference level. It needs the
            // original list to look up each reference's position.
            sortOrderReferencesProperty.SetValue(sortOrder, references, null);

            // Sorting a copy leaves SignedInfo.References, and so the order written to the XML,
            // unchanged; only the processing order changes.
            ArrayList sortedReferences = new ArrayList();
            foreach (Reference reference in references)
            {
                sortedReferences.Add(reference);
            }
            sortedReferences.Sort((System.Collections.IComparer)sortOrder);

            Type canonicalXmlNodeListType = securityAssembly.GetType("System.Security.Cryptography.Xml.CanonicalXmlNodeList");
            ConstructorInfo nodeListConstructor = canonicalXmlNodeListType.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { }, null);
            Object nodeList = nodeListConstructor.Invoke(null);
            MethodInfo addMethod = canonicalXmlNodeListType.GetMethod("Add", BindingFlags.Instance | BindingFlags.Public);

            // Each Object element is prefixed before it is added, so a same-document reference
            // into an Object is hashed over the ds-prefixed form.
            foreach (DataObject dataObject in m_signature.ObjectList)
            {
                XmlElement dataObjectXml = dataObject.GetXml();
                SetSignedXmlPrefix(dataObjectXml);
                addMethod.Invoke(nodeList, new object[] { dataObjectXml });
            }

            FieldInfo containingDocumentField = SignedXmlField("m_containingDocument");
            Type refType = typeof(Reference);
            MethodInfo updateHashMethod = refType.GetMethod("UpdateHashValue", BindingFlags.Instance | BindingFlags.NonPublic);

            foreach (Reference reference in sortedReferences)
            {
                // References built without a digest method get SHA-1.
                if (reference.DigestMethod == null)
                {
                    reference.DigestMethod = XmlDsigSHA1Url;
                }

                Object containingDocument = containingDocumentField.GetValue(this);
                // UpdateHashValue is Reference's internal method that resolves, transforms and
                // hashes the target and stores DigestValue. nodeList supplies the Object and
                // earlier Reference elements it may point to.
                updateHashMethod.Invoke(reference, new object[] { containingDocument, nodeList });

                // A reference with an Id is added only after its own digest is set, so a later
                // reference to "#thatId" hashes the finished element. This is why the sort must
                // put referenced references first.
                if (reference.Id != null)
                {
                    XmlElement referenceXml = reference.GetXml();
                    SetSignedXmlPrefix(referenceXml);
                    addMethod.Invoke(nodeList, new object[] { referenceXml });
                }
            }
        }

        /// <summary>
        /// Computes SignedXml's SignedInfo digest, but over a ds-prefixed copy. The result is
        /// stored in SignedXml's _digestedSignedInfo and computed again only while the SignedXml or
        /// the SignedInfo cache flag is false.
        /// </summary>
        private byte[] GetC14NDigest(HashAlgorithm hash)
        {
            Type signedXmlType = typeof(SignedXml);
            FieldInfo cacheValidField = SignedXmlField("bCacheValid");
            bool cacheValid = (bool)cacheValidField.GetValue(this);

            Type signedInfoType = typeof(SignedInfo);
            PropertyInfo cacheValidProperty = signedInfoType.GetProperty("CacheValid", BindingFlags.NonPublic | BindingFlags.Instance);

            bool signedInfoCacheValid = (bool)cacheValidProperty.GetValue(this.SignedInfo, null);

            FieldInfo digestedSignedInfoField = signedXmlType.GetField("_digestedSignedInfo", BindingFlags.NonPublic | BindingFlags.Instance);
            if (!cacheValid || !signedInfoCacheValid)
            {
                FieldInfo containingDocumentField = SignedXmlField("m_containingDocument");
                XmlDocument containingDocument = (XmlDocument)containingDocumentField.GetValue(this);
                // Null when there is no containing document, as with the parameterless
                // constructor.
                string baseUri = (containingDocument == null) ? null : containingDocument.BaseURI;
                FieldInfo resolverSetField = SignedXmlField("m_bResolverSet");
                bool resolverSet = (bool)resolverSetField.GetValue(this);
                FieldInfo xmlResolverField = SignedXmlField("m_xmlResolver");
                XmlResolver xmlResolver = (XmlResolver)xmlResolverField.GetValue(this);
                // A resolver set through the XmlResolver property wins. Otherwise a secure URL
                // resolver bound to the document's base URI is used.
                XmlResolver resolver = resolverSet ? xmlResolver : new XmlSecureResolver(new XmlUrlResolver(), baseUri);
                Assembly securityAssembly = Assembly.Load("System.Security, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");
                Type utilsType = securityAssembly.GetType("System.Security.Cryptography.Xml.Utils");
                MethodInfo preProcessElementInputMethod = utilsType.GetMethod("PreProcessElementInput", BindingFlags.Static | BindingFlags.NonPublic);

                XmlElement signedInfoXml = this.SignedInfo.GetXml();
                SetSignedXmlPrefix(signedInfoXml);
                // PreProcessElementInput gives a standalone XmlDocument holding the prefixed
                // SignedInfo, so canonicalization works on it apart from the enclosing document.
                XmlDocument document = (XmlDocument)preProcessElementInputMethod.Invoke(null, new object[] { signedInfoXml, resolver, baseUri });

                FieldInfo contextField = SignedXmlField("m_context");
                MethodInfo propagatedAttributesMethod = utilsType.GetMethod("GetPropagatedAttributes", BindingFlags.Static | BindingFlags.NonPublic);


                Object context = contextField.GetValue(this);
                // With a context element, the namespace declarations in scope there are collected.
                // AddNamespaces puts them on the copied SignedInfo root so the canonical output
                // includes namespaces inherited from ancestors, such as an xmlns:xades declared
                // higher up.
                Object propagatedAttributes = (context == null) ? null : propagatedAttributesMethod.Invoke(null, new object[] { context });
                Type canonicalXmlNodeListType = securityAssembly.GetType("System.Security.Cryptography.Xml.CanonicalXmlNodeList");
                MethodInfo addNamespacesMethod = utilsType.GetMethod("AddNamespaces", BindingFlags.Static | BindingFlags.NonPublic, null, new Type[] { typeof(XmlElement), canonicalXmlNodeListType }, null);
                addNamespacesMethod.Invoke(null, new object[] { document.DocumentElement, propagatedAttributes });
                Transform canonicalizationMethodObject = this.SignedInfo.CanonicalizationMethodObject;
                canonicalizationMethodObject.Resolver = resolver;
                Type transformType = typeof(Transform);
                PropertyInfo baseUriProperty = transformType.GetProperty("BaseURI", BindingFlags.NonPublic | BindingFlags.Instance);
                baseUriProperty.SetValue(canonicalizationMethodObject, baseUri, null);
                canonicalizationMethodObject.LoadInput(document);
                // GetDigestedOutput canonicalizes the loaded SignedInfo and runs hash over the
                // result, so the same hash object then holds the digest, which ComputeSignature
                // relies on.
                digestedSignedInfoField.SetValue(this, canonicalizationMethodObject.GetDigestedOutput(hash));
                // Only SignedXml's flag is set here; SignedInfo's own CacheValid is left as it
                // was.
                cacheValidField.SetValue(this, true);
            }
            return (byte[])digestedSignedInfoField.GetValue(this);
        }
        #endregion
        #region Public methods

        /// <summary>
        /// Adds Id to SignatureValue element
        /// </summary>
        /// <param name="value">Id value</param>
        public void AddSignatureValueId(string value)
        {
            // make a copy of the region of xml
            XmlDocument copy = new XmlDocument();
            // Round-trips the whole prefixed signature through text into a separate document and
            // edits it there. LoadXml then replaces the parsed signature state with the edited
            // copy.
            copy.LoadXml(GetXml().OuterXml);

            XmlAttribute attr = copy.CreateAttribute("Id");
            attr.Value = value;

            XmlNodeList nodes = copy.GetElementsByTagName("SignatureValue", SignedXml.XmlDsigNamespaceUrl);

            // Append replaces an Id already present on the first SignatureValue instead of adding
            // a second one. Without any SignatureValue, nodes[0] is null and this line throws.
            nodes[0].Attributes.Append(attr);

            LoadXml(copy.DocumentElement);
        }


        /// <summary>
        /// Hides SignedXml.GetXml instead of overriding it, so only calls through an
        /// XAdESSignedXml-typed reference get the ds prefixes; code holding the object as SignedXml
        /// gets the base output.
        /// </summary>
        public XmlElement GetXml()
        {
            XmlElement node = base.GetXml();
            SetSignedXmlPrefix(node);
            return node;
        }

        /// <summary>
        /// Replacement for SignedXml.ComputeSignature method.
        /// It makes digest of <SignedInfo /> instead of <Signature />.
        /// </summary>
        public void ComputeSignature()
        {
            // Must come first: it fills every DigestValue, and SignedInfo, whose digest is signed
            // below, contains them.
            BuildDigestedReferences();
            AsymmetricAlgorithm key = SigningKey;

            if (key == null)
                throw new CryptographicException("Cryptography_Xml_LoadKeyFailed");

            // Applies only when no method was chosen: RSA keys default to RSA-SHA1 and DSA keys to
            // DSA-SHA1, and other key types are rejected. A caller wanting RSA-SHA256, say, sets
            // SignedInfo.SignatureMethod beforehand, and CryptoConfig must know that URL.
            if (String.IsNullOrEmpty(SignedInfo.SignatureMethod))
            {
                if (key is RSA)
                {
                    SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
                }
                else if (key is DSA)
                {
                    SignedInfo.SignatureMethod = SignedXml.XmlDsigDSAUrl;
                }
                else
                {
                    throw new CryptographicException("Cryptography_Xml_CreatedKeyFailed");
                }
            }

            // CryptoConfig maps the method URI to a SignatureDescription, which supplies both the
            // digest algorithm and the formatter, so hash and signature scheme match.
            SignatureDescription signatureDescription = CryptoConfig.CreateFromName(SignedInfo.SignatureMethod) as SignatureDescription;
            if (signatureDescription == null)
                throw new CryptographicException("Cryptography_Xml_SignatureDescriptionNotCreated");

            HashAlgorithm hashAlgorithm = signatureDescription.CreateDigest();
            if (hashAlgorithm == null)
                throw new CryptographicException("Cryptography_Xml_CreateHashAlgorithmFailed");

            // The return value is not needed, because CreateSignature(HashAlgorithm) signs the
            // hash value that GetDigestedOutput left in hashAlgorithm.
            GetC14NDigest(hashAlgorithm);
            m_signature.SignatureValue = signatureDescription.CreateFormatter(key).CreateSignature(hashAlgorithm);
        }

        /// <summary>
        /// Replacement for SignedXml.CheckSignature. The digests of the files that the references
        /// name (bare file names, resolved against the current directory, where the document lies)
        /// are checked here, since the corefx SignedXml resolves no such Uri; SignedXml checks the
        /// rest (an empty Uri, the whole document, and "#" ones) with those references left out of
        /// SignedInfo meanwhile (its XML stays as loaded).
        /// A missing file throws "ReferenceFileNotFound".
        /// </summary>
        public new bool CheckSignature(X509Certificate2 certificate, bool verifySignatureOnly)
        {
            // Snapshot taken before any removal. The finally block rebuilds SignedInfo.References
            // from it, so order and contents come back after a pass, a false result or an
            // exception.
            ArrayList references = new ArrayList(SignedInfo.References);
            try
            {
                foreach (Reference reference in references)
                {
                    // Same-document ("#id") and whole-document ("") references stay in SignedInfo
                    // for the base check. A Uri such as "report.pdf" is handled here.
                    if (reference.Uri.StartsWith("#") || reference.Uri.Length == 0)
                        continue;
                    if (!File.Exists(reference.Uri))
                        throw new Exception("ReferenceFileNotFound");
                    // Removed before hashing, so the base check never tries to resolve this Uri.
                    SignedInfo.References.Remove(reference);
                    // CryptoConfig turns the DigestMethod URI into a hash algorithm, which runs
                    // over the raw file bytes. The first mismatching file returns false without
                    // checking the signature value.
                    using (FileStream file = File.OpenRead(reference.Uri))
                        if (Convert.ToBase64String(((HashAlgorithm)CryptoConfig.CreateFromName(reference.DigestMethod)).ComputeHash(file)) != Convert.ToBase64String(reference.DigestValue))
                            return false;
                }
                // Reached only when all file digests match. SignedXml then checks the remaining
                // references and the SignatureValue against certificate.
                return base.CheckSignature(certificate, verifySignatureOnly);
            }
            finally
            {
                SignedInfo.References.Clear();
                SignedInfo.References.AddRange(references);
            }
        }

        /// <summary>
        /// Checks if all properties and fields are filled correctly
        /// </summary>
        /// <returns><b>Valid</b> - if all properties and fields are filled correct</returns>
        /// <returns><b>BadFormat</b> - if some required property or field is not correct</returns>
        /// <returns><b>NotValid</b> - if one of properties are not valid</returns>
        public SignatureAttributesStatus VerifyQualifyingProperties()
        {
            // Checks only the first QualifyingProperties element. It needs exactly two attributes,
            // and namespace declarations count, so Target plus one xmlns declaration makes two.
            // Target must be "#" plus Signature.Id, for example "#Sig1" for Id "Sig1". Any other
            // exception, such as no QualifyingProperties at all (the indexer gives null), is
            // reported as NotValid rather than BadFormat.
            SignatureAttributesStatus status = SignatureAttributesStatus.Valid;
            try
            {
                XmlElement xmlQualifyingProperties = (XmlElement)GetXml().GetElementsByTagName("QualifyingProperties", XAdESNamespaceUri)[0];

                if (xmlQualifyingProperties.Attributes.Count != 2)
                    throw new Exception("BadFormat");

                string targetValue = xmlQualifyingProperties.GetAttribute("Target");
                if (string.IsNullOrEmpty(targetValue) || !targetValue.Equals(string.Format("#{0}", Signature.Id)))
                    throw new Exception("BadFormat");
            }
            catch (Exception ex)
            {
                if (ex.Message == "BadFormat")
                    status = SignatureAttributesStatus.BadFormat;
                else
                    status = SignatureAttributesStatus.NotValid;
            }
            return status;
        }

        /// <summary>
        /// Return friendly name for SignatureStatus
        /// </summary>
        /// <param name="status">SignatureStatus</param>
        /// <returns>Friendly name</returns>
        public static string StatusFriendlyName(SignatureStatus status)
        {
            // Statuses without a case return an empty string. The four failure kinds all share one
            // negative message.
            string statusText = string.Empty;
            switch (status)
            {
                case SignatureStatus.Valid:
                    statusText = "Poprawnie zweryfikowany";
                    break;
                case SignatureStatus.Incomplete:
                    statusText = "Niekompletnie zweryfikowany";
                    break;
                case SignatureStatus.NotValid:
                case SignatureStatus.ReferenceFileNotFound:
                case SignatureStatus.ArchiveNotValid:
                case SignatureStatus.CryptographyNotValid:
                    statusText = "Negatywnie zweryfikowany";
                    break;
            }
            return statusText;
        }

        /// <summary>
        /// Return friendly name for SignatureAttributesStatus
        /// </summary>
        /// <param name="status">SignatureAttributesStatus</param>
        /// <returns>Friendly name</returns>
        public static string StatusFriendlyName(SignatureAttributesStatus status)
        {
            // BadFormat has no case here, so a status from VerifyQualifyingProperties of BadFormat
            // yields an empty string.
            string statusText = string.Empty;
            switch (status)
            {
                case SignatureAttributesStatus.Valid:
                    statusText = "Poprawnie zweryfikowany";
                    break;
                case SignatureAttributesStatus.Incomplete:
                    statusText = "Niekompletnie zweryfikowany";
                    break;
                case SignatureAttributesStatus.NotValid:
                    statusText = "Negatywnie zweryfikowany";
                    break;
            }
            return statusText;
        }

        /// <summary>
        /// Return friendly name for SignProcessStatus
        /// </summary>
        /// <param name="status">SignProcessStatus</param>
        /// <param name="documentName">Name of the signed document. If name is empty then a new document was to create</param>
        /// <returns>Friendly name</returns>
        public static string StatusFriendlyName(SignProcessStatus status, string documentName)
        {
            // Each failure message ends with a line saying signing was stopped; lines are
            // separated by CRLF.
            string statusText = string.Empty;
            switch (status)
            {
                case SignProcessStatus.Valid:
                    statusText = "Składanie podpisu zakończone poprawnie.";
                    break;
                case SignProcessStatus.CreateDocumentFailt:
                    // Exact comparison with string.Empty: an empty documentName gets the
                    // new-document text, while null or any name gets the read-error text.
                    if (documentName == string.Empty)
                        statusText = "Wystąpił błąd tworzenia nowego dokumentu.\r\nProces podpisywania został przerwany.";
                    else
                        statusText = "Wystąpił błąd odczytu dokumentu.\r\nProces podpisywania został przerwany.";
                    break;
                case SignProcessStatus.SetCspHandlerFailt:
                    statusText = "Wystąpił błąd dostępu do klucza prywatnego podpisującego.\r\nProces podpisywania został przerwany.";
                    break;
                case SignProcessStatus.SignFailt:
                    statusText = "Wystąpił błąd podpisywania.\r\nProces podpisywania został przerwany.";
                    break;
                case SignProcessStatus.SignatureHashFailt:
                    statusText = "Wystąpił błąd wyznaczania skrótu podpisu w celu złożenia znacznika czasu.\r\nProces podpisywania został przerwany.";
                    break;
                case SignProcessStatus.SignRequestFailt:
                    statusText = "Wystąpił błąd podpisywania żądania znacznika czasu.\r\nProces podpisywania został przerwany.";
                    break;
                case SignProcessStatus.GetResponseFailt:
                    statusText = "Wystąpił błąd pobierania znacznika czasu.\r\nSprawdź konfigurację urzędu znakowania czasem i konfigurację połączenia internetowego.\r\nProces podpisywania został przerwany.";
                    break;
                case SignProcessStatus.ResponseVerificationFailt:
                    statusText = "Wystąpił błąd weryfikacji znacznika czasu.\r\nProces podpisywania został przerwany.";
                    break;
                case SignProcessStatus.ResponseBadStatus:
                    statusText = "Odebrano znacznik czasu wygenerowany na podstawie błędnego żądania.\r\nSprawdź konfigurację urzędu znakowania czasem i konfigurację połączenia internetowego.\r\nProces podpisywania został przerwany.";
                    break;
                case SignProcessStatus.AddSignatureAttributeFailt:
                    statusText = "Wystąpił błąd w trakcie dodawania znacznika czasu do podpisu.\r\nProces podpisywania został przerwany.";
                    break;
                case SignProcessStatus.AddSignatureFailt:
                    statusText = "Wystąpił błąd w trakcie dodawania podpisu do dokumentu.\r\nProces podpisywania został przerwany.";
                    break;
                case SignProcessStatus.GetCspHandlerFailt:
                    statusText = "Wystąpił błąd inicjowania bezpiecznego środowiska.\r\nProces podpisywania został przerwany.";
                    break;
                case SignProcessStatus.SaveDocumentFailt:
                    statusText = "Wystąpił błąd zapisu dokumentu.\r\nProces podpisywania został przerwany.";
                    break;
                case SignProcessStatus.GetSigningTimeFailt:
                    statusText = "Wystąpił błąd pobierania czasu złożenia podpisu.\r\nSprawdź połączenie internetowe.\r\nProces podpisywania został przerwany.";
                    break;
                case SignProcessStatus.NotQualifiedTimeStamp:
                    statusText = "Urząd znakowania czasem nie jest lub nie udało się potwierdzić, że jest urzędem kwalifikowanym.\r\nSprawdź konfigurację środowiska do składania podpisu lub wybierz inny urząd znakowania czasem.\r\nProces podpisywania został przerwany.";
                    break;
            }
            return statusText;
        }

        #endregion
    }
}
