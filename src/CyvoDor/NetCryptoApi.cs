/*
 * Creates and checks XAdES signatures over external files held in an XML document. CreateSignature
 * adds signed properties and one SHA-256 reference per file, plus one to the SignedProperties. It
 * signs with RSA-SHA256, can attach an RFC 3161 timestamp over the signature value, and appends
 * the signature to the document root. The two VerifySignature overloads check key info, qualifying
 * properties, signing certificate, signing time, timestamps and the signer certificate; the second
 * uses certificates and CRLs embedded in the signature and also checks the archive timestamp. Each
 * stage fails by throwing an Exception whose message a catch block maps to a status, so callers
 * get statuses rather than exceptions.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Net;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

using Cryptography2.Certificates;
using Cryptography2.CRLs;
using Cryptography2.RFC3161;
using Cryptography2.eIDAS;
using Cryptography2.TSL;

using XAdES;

namespace CyvoDor
{
  /// <summary>
  /// Stateless static helpers; the only shared value is the SHA-1 cut-off below, and results of the
  /// verify methods flow back through ref parameters and the caller's SignatureInfo.
  /// </summary>
  internal class NetCryptoApi
  {
    /// <summary>
    /// Signatures whose SigningTime is at or after this UTC instant are rejected by the first
    /// VerifySignature overload if they use RSA-SHA1 as signature method or SHA-1 as any reference
    /// digest.
    /// </summary>
    public static DateTime DeprecationSha1DateTime = new DateTime(2018, 7, 2, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Reads the first SignatureTimeStamp, checks the token's PKI status and its message imprint
    /// against the signature, then checks the TSA certificate at the token's genTime. The outputs
    /// are assigned step by step, so an early failure leaves the ref values as the caller passed
    /// them. A null chain means the TSA certificate is checked against the CurrentUser intermediate
    /// CA store; otherwise the chain's extra store and crlStore are used. The result is Valid,
    /// NotExist, NotValid or Incomplete.
    /// </summary>
    public static SignatureAttributesStatus VerifySignatureTimeStamp(eIDAS eidas, XAdESSignedXml signature, X509Chain chain, CRLCollection crlStore, string digestAlgorithm, Transform transform, ref DateTime timestampDateTimeUTC, ref X509Certificate2 x509TSA, ref X509CertificateStatus x509TSAStatus)
    {
      SignatureAttributesStatus signatureAttributesStatus = SignatureAttributesStatus.Valid;
      try
      {
        // Only the first matching element is used; any further SignatureTimeStamp elements are
        // ignored.
        XmlNodeList listSignatureTimeStamp = signature.GetXml().GetElementsByTagName("SignatureTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");
        if (listSignatureTimeStamp.Count == 0)
        {
          throw new Exception("NotExist");
        }
        SignatureTimeStampProperty signatureTimeStampProperty = new SignatureTimeStampProperty();
        signatureTimeStampProperty.LoadXml((XmlElement)listSignatureTimeStamp[0]);
        // PKI status values are compared numerically: granted is 0 and grantedWithMods is 1, so
        // rejection (2) or any higher status gives NotValid.
        if ((byte)(signatureTimeStampProperty.EncapsulatedTimeStamps[0] as EncapsulatedTimeStamp).Value.Response.status.status > (byte)PkiStatus.GrantedWithMods)
        {
          throw new Exception("NotValid");
        }
        // The digest algorithm comes from the token's own message imprint OID. The imprint is
        // accepted if it matches under either exclusive canonicalization, with or without
        // comments.
        if (!(signatureTimeStampProperty.Verify(signature, TimeStamp.SHAOidToXmlDSigSHAUrl((signatureTimeStampProperty.EncapsulatedTimeStamps[0] as EncapsulatedTimeStamp).Value.Response.tstInfo.messageImprint.pszObjId), new XmlDsigExcC14NTransform()) || signatureTimeStampProperty.Verify(signature, TimeStamp.SHAOidToXmlDSigSHAUrl((signatureTimeStampProperty.EncapsulatedTimeStamps[0] as EncapsulatedTimeStamp).Value.Response.tstInfo.messageImprint.pszObjId), new XmlDsigExcC14NWithCommentsTransform())))
        {
          throw new Exception("NotValid");
        }
        // genTime is stored before the TSA certificate check, so the caller sees the time even
        // when that check fails.
        timestampDateTimeUTC = (signatureTimeStampProperty.EncapsulatedTimeStamps[0] as EncapsulatedTimeStamp).Value.Response.tstInfo.genTime;
        x509TSA = (signatureTimeStampProperty.EncapsulatedTimeStamps[0] as EncapsulatedTimeStamp).Value.X509Tsa;
        Certificate certificate = new Certificate(x509TSA);
        // The first VerifySignature overload passes a null chain and so checks against the local
        // store; the archive overload passes a chain built from the embedded CertificateValues.
        if (chain == null)
        {
          x509TSAStatus = certificate.Verify(eidas, StoreName.CertificateAuthority, StoreLocation.CurrentUser, timestampDateTimeUTC);
        }
        else
        {
          x509TSAStatus = certificate.Verify(eidas, chain.ChainPolicy.ExtraStore, crlStore, timestampDateTimeUTC);
        }
        if (x509TSAStatus == X509CertificateStatus.TimeNotValid)
        {
          throw new Exception("TimeNotValid");
        }
        if (x509TSAStatus == X509CertificateStatus.Revoked)
        {
          throw new Exception("Revoked");
        }
        // Any remaining status other than Valid, for example an unknown issuer, is reported as
        // Incomplete rather than NotValid.
        if (x509TSAStatus != X509CertificateStatus.Valid)
        {
          throw new Exception("Incomplete");
        }
      }
      catch (Exception e)
      {
        // Unexpected exceptions, such as a failed cast or a missing encapsulated token, have other
        // messages and fall to the default NotValid.
        switch (e.Message)
        {
          case "NotExist":
            signatureAttributesStatus = SignatureAttributesStatus.NotExist;
            break;
          case "NotValid":
          case "TimeNotValid":
          case "Revoked":
            signatureAttributesStatus = SignatureAttributesStatus.NotValid;
            break;
          case "Incomplete":
            signatureAttributesStatus = SignatureAttributesStatus.Incomplete;
            break;
          default:
            signatureAttributesStatus = SignatureAttributesStatus.NotValid;
            break;
        }
      }
      return signatureAttributesStatus;
    }

    /// <summary>
    /// Returns the certificates encapsulated in the first CertificateValues element. Returns null
    /// if reading throws anywhere, including when the element is absent; the archive
    /// VerifySignature overload turns null into BadFormat.
    /// </summary>
    public static X509Certificate2Collection GetCertificateValues(XAdESSignedXml signature)
    {
      X509Certificate2Collection certificates = new X509Certificate2Collection();
      try
      {
        CertificateValuesProperty certificateValues = new CertificateValuesProperty();
        certificateValues.LoadXml((XmlElement)signature.GetXml().GetElementsByTagName("CertificateValues", "http://uri.etsi.org/01903/v1.3.2#")[0]);
        foreach (EncapsulatedX509Certificate encapsulatedX509Certificate in certificateValues.EncapsulatedX509Certificates)
        {
          // The certificates are added in document order; duplicates are not filtered.
          certificates.Add(encapsulatedX509Certificate.Value.X509Certificate2);
        }
      }
      catch
      {
        certificates = null;
      }
      return certificates;
    }

    /// <summary>
    /// Same pattern as GetCertificateValues, for the CRLs in the first RevocationValues element: a
    /// collection on success, null on any exception.
    /// </summary>
    public static CRLCollection GetRevocationValues(XAdESSignedXml signature)
    {
      CRLCollection crls = new CRLCollection();
      try
      {
        RevocationValuesProperty revocationValues = new RevocationValuesProperty();
        revocationValues.LoadXml((XmlElement)signature.GetXml().GetElementsByTagName("RevocationValues", "http://uri.etsi.org/01903/v1.3.2#")[0]);
        foreach (EncapsulatedCRLValue encapsulatedCRLValue in revocationValues.CRLValues)
        {
          crls.Add(encapsulatedCRLValue.Value);
        }
      }
      catch
      {
        crls = null;
      }
      return crls;
    }

    /// <summary>
    /// Builds an X509Chain that is used here only as a carrier for its policy's ExtraStore, which
    /// Certificate.Verify and VerifyArchiveTimeStamp read. The policy allows an unknown root and
    /// does no online revocation check. Callers in this class pass null as the first argument.
    /// </summary>
    public static X509Chain ExtraStoreX509Chain(X509Certificate2 certificate, X509Certificate2Collection certificates)
    {
      X509Chain x509Chain = new X509Chain
      {
        ChainPolicy =
        {
          VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority,
          RevocationMode = X509RevocationMode.NoCheck
        }
      };
      // A null certificates collection would throw here; the archive overload calls this only
      // after checking GetCertificateValues for null.
      foreach (X509Certificate x509Certificate in certificates)
      {
        x509Chain.ChainPolicy.ExtraStore.Add(x509Certificate);
      }
      return x509Chain;
    }

    /// <summary>
    /// Requires exactly one ArchiveTimeStamp: none gives NotExist and more than one gives
    /// BadFormat. The token must have a granted status, and its imprint must verify over the file
    /// at path, the document and the signature under either exclusive canonicalization. The TSA
    /// certificate is then checked at genTime against chain's extra store and crlStore, so chain
    /// must not be null; a null chain throws inside the try and ends as NotValid.
    /// </summary>
    public static SignatureAttributesStatus VerifyArchiveTimeStamp(eIDAS eidas, String path, XmlDocument document, XAdESSignedXml signature, X509Chain chain, CRLCollection crlStore, ref DateTime timestampDateTime, ref DateTime timestampDateTimeUtc, ref X509Certificate2 x509TSA, ref X509CertificateStatus x509TSAStatus)
    {
      SignatureAttributesStatus signatureAttributesStatus = SignatureAttributesStatus.Valid;

      try
      {
        XmlNodeList listArchiveTimeStamp = signature.GetXml().GetElementsByTagName("ArchiveTimeStamp", "http://uri.etsi.org/01903/v1.3.2#");

        if (listArchiveTimeStamp.Count == 0)
        {
          throw new Exception("NotExist");
        }
        if (listArchiveTimeStamp.Count > 1)
        {
          throw new Exception("BadFormat");
        }

        ArchiveTimeStampProperty archiveTimeStamp = new ArchiveTimeStampProperty();

        archiveTimeStamp.LoadXml((XmlElement)listArchiveTimeStamp[0]);

        if ((byte)(archiveTimeStamp.EncapsulatedTimeStamps[0] as EncapsulatedTimeStamp).Value.Response.status.status > (byte)PkiStatus.GrantedWithMods)
        {
          throw new Exception("NotValid");
        }
        else if (!(archiveTimeStamp.Verify(path, document, signature, (XmlElement)listArchiveTimeStamp[0], new XmlDsigExcC14NTransform(), true) || archiveTimeStamp.Verify(path, document, signature, (XmlElement)listArchiveTimeStamp[0], new XmlDsigExcC14NWithCommentsTransform(), true)))
        {
          throw new Exception("NotValid");
        }

        // genTime is written to timestampDateTimeUtc; the timestampDateTime parameter is not
        // assigned here.
        timestampDateTimeUtc = (archiveTimeStamp.EncapsulatedTimeStamps[0] as EncapsulatedTimeStamp).Value.Response.tstInfo.genTime;
        x509TSA = (archiveTimeStamp.EncapsulatedTimeStamps[0] as EncapsulatedTimeStamp).Value.X509Tsa;

        Certificate certificate = new Certificate(x509TSA);

        x509TSAStatus = certificate.Verify(eidas, chain.ChainPolicy.ExtraStore, crlStore, timestampDateTimeUtc);
        // An expired or revoked TSA certificate is NotValid; any other non-Valid status is
        // Incomplete.
        if (x509TSAStatus == X509CertificateStatus.TimeNotValid || x509TSAStatus == X509CertificateStatus.Revoked)
        {
          throw new Exception("NotValid");
        }
        if (x509TSAStatus != X509CertificateStatus.Valid)
        {
          throw new Exception("Incomplete");
        }

      }
      catch (Exception e)
      {
        // Any exception with another message, such as a parse or cast failure, maps to NotValid.
        switch (e.Message)
        {
          case "NotExist":
            signatureAttributesStatus = SignatureAttributesStatus.NotExist;
            break;

          case "BadFormat":
            signatureAttributesStatus = SignatureAttributesStatus.BadFormat;
            break;

          case "NotValid":
            signatureAttributesStatus = SignatureAttributesStatus.NotValid;
            break;

          case "Incomplete":
            signatureAttributesStatus = SignatureAttributesStatus.Incomplete;
            break;

          default:
            signatureAttributesStatus = SignatureAttributesStatus.NotValid;
            break;
        }
      }

      return signatureAttributesStatus;
    }

    /// <summary>
    /// Builds QualifyingProperties, with SignedProperties holding SigningTime and
    /// SigningCertificate, targeting the signature Id. Returns false instead of throwing on any
    /// error.
    /// </summary>
    private static bool AddXAdESSignedProperties(XAdESXmlDocument document, XAdESSignedXml signature, DateTime signingTimeUTC, X509Certificate2 x509, ArrayList references)
    {
      bool result = true;

      try
      {
        XmlElement qualifyingPropertiesElement = document.CreateElement("xades", "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#");
        XmlAttribute targetAttribute = document.CreateAttribute(string.Empty, "Target", string.Empty);
        // Target must point at the Signature Id, so signature.Signature.Id has to be set before
        // this call.
        targetAttribute.Value = String.Format("#{0}", signature.Signature.Id);
        qualifyingPropertiesElement.Attributes.Append(targetAttribute);

        DataObject dataObject = new DataObject();

        XmlElement signedPropertiesElement = document.CreateElement("xades", "SignedProperties", "http://uri.etsi.org/01903/v1.3.2#");
        XmlAttribute idAttribute = document.CreateAttribute(string.Empty, "Id", string.Empty);
        // Substring(5) drops the five-character "s-id-" prefix. For example, Id "s-id-ab12" gives
        // "sp-id-ab12", which is the Id that CreateSignature's SignedProperties reference points
        // to with "#sp-id-ab12".
        idAttribute.Value = String.Format("sp-id-{0}", signature.Signature.Id.Substring(5));
        signedPropertiesElement.Attributes.Append(idAttribute);

        XmlElement signedSignaturePropertiesElement = document.CreateElement("xades", "SignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#");
        signedPropertiesElement.AppendChild(signedSignaturePropertiesElement);

        SigningTimeProperty signingTimeProperty = new SigningTimeProperty(signingTimeUTC);
        signedSignaturePropertiesElement.AppendChild(document.ImportNode(signingTimeProperty.GetXml(), true));

        SigningCertificateProperty signingCertificateProperty = new SigningCertificateProperty();
        // The CertID is built from the signer certificate, so VerifySignature can later compare it
        // with the certificate in KeyInfo.
        signingCertificateProperty.AddCertID(new CertID(new Certificate(x509)));
        signedSignaturePropertiesElement.AppendChild(document.ImportNode(signingCertificateProperty.GetXml(), true));

        qualifyingPropertiesElement.AppendChild(signedPropertiesElement);

        // The element is also placed under the document root; CreateSignature removes it again as
        // LastChild after computing the signature.
        document.DocumentElement.AppendChild(qualifyingPropertiesElement);

        // SelectNodes(".") yields a node list containing just this element, so the signature's
        // Object wraps QualifyingProperties itself.
        dataObject.Data = qualifyingPropertiesElement.SelectNodes(".");

        signature.AddObject(dataObject);
      }
      catch
      {
        result = false;
      }

      return result;
    }

    /// <summary>
    /// Wraps the raw timestamp token in
    /// UnsignedProperties/UnsignedSignatureProperties/SignatureTimeStamp and inserts it into the
    /// signature's first QualifyingProperties. It must run after ComputeSignature, because the
    /// token covers the signature value. Returns false instead of throwing.
    /// </summary>
    private static Boolean AddXAdESTimeStampObject(XAdESXmlDocument document, XAdESSignedXml signature, byte[] timeStamp)
    {
      Boolean result = true;

      try
      {
        XmlElement unsignedPropertiesElement = document.CreateElement("xades", "UnsignedProperties", "http://uri.etsi.org/01903/v1.3.2#");
        XmlElement unsignedSignaturePropertiesElement = document.CreateElement("xades", "UnsignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#");
        unsignedPropertiesElement.AppendChild(unsignedSignaturePropertiesElement);

        SignatureTimeStampProperty signatureTimeStampProperty = new SignatureTimeStampProperty();
        signatureTimeStampProperty.AddEncapsulatedTimeStamp(new EncapsulatedTimeStamp(String.Empty, String.Empty, new TimeStamp(timeStamp)));
        unsignedSignaturePropertiesElement.AppendChild(document.ImportNode(signatureTimeStampProperty.GetXml(), true));

        XmlElement signatureElement = signature.GetXml();
        XmlNodeList qualifyingPropertiesNodes = signatureElement.GetElementsByTagName("QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#");
        // Appended after SignedProperties, so SignedProperties stays the first child of
        // QualifyingProperties.
        qualifyingPropertiesNodes[0].AppendChild(unsignedPropertiesElement);
        // FirstChild here is SignedProperties, the first child appended when the properties were
        // built; its "xmlns" attribute is removed.
        qualifyingPropertiesNodes[0].FirstChild.Attributes.RemoveNamedItem("xmlns");
        // Reloading from the edited element makes the signature object carry the unsigned
        // properties when GetXml is called later.
        signature.LoadXml(signatureElement);
      }
      catch
      {
        result = false;
      }

      return result;
    }

    /// <summary>
    /// Formats each byte as two uppercase hex digits separated by spaces, then trims the trailing
    /// space; { 0x0A, 0xFF } gives "0A FF" and an empty array gives "". A null array throws.
    /// </summary>
    public static string ByteArrayToHexString(Byte[] array)
    {
      StringBuilder stringBuilder = new StringBuilder();

      foreach (Byte value in array)
      {
        stringBuilder.Append(String.Format("{0:X2} ", value));
      }

      return stringBuilder.ToString().Trim();
    }

    /// <summary>
    /// Builds an enveloping XAdES signature in this order: Id, NTP signing time, signed properties,
    /// file references, SignedProperties reference, KeyInfo, RSA-SHA256 signature, optional
    /// timestamp, and finally insertion into the document root. The order matters: the
    /// SignedProperties must exist before the reference to them is digested, and the timestamp
    /// needs the finished signature value. Failures map to a SignProcessStatus; any message not
    /// listed becomes SignFailt.
    /// </summary>
    public static SignProcessStatus CreateSignature(XAdESXmlDocument document, eIDAS eidas, X509Certificate2 x509, RSACryptoServiceProvider signerRSACryptoServiceProvider, ArrayList references, ArrayList ntpServers, TSAConfig tsaConfig, WebProxy proxy)
    {
      SignProcessStatus signProcessStatus = SignProcessStatus.Valid;
      // The referenced files are read when the signature is computed, and are closed whatever the
      // outcome.
      ArrayList files = new ArrayList();

      try
      {
        XAdESSignedXml xadesSignedXml = new XAdESSignedXml(document);
        xadesSignedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;

        // The same hyphen-free value is reused via Substring(5) for the sp-id-, r-sp-id- and
        // sv-id- Ids, tying all of them to one signature.
        String signatureId = document.UniqGuidString().Replace("-", String.Empty);
        xadesSignedXml.Signature.Id = String.Format("s-id-{0}", signatureId);
        DateTime serverNow = SigningTimeProperty.GetNTPServerTimeValue(ntpServers);
        // GetNTPServerTimeValue returns DateTime.MinValue when no time could be obtained, and
        // signing stops.
        if (serverNow == DateTime.MinValue)
        {
          throw new Exception("GetSigningTimeFailt");
        }
        // Signed properties must exist before references are added, because the SignedProperties
        // reference below points at their Id. The NTP time is Central European time
        // (TimeZoneConverter), so the same converter gives it back in UTC.
        if (!AddXAdESSignedProperties(document, xadesSignedXml, new Cryptography2.TimeZone.TimeZoneConverter().ToUniversalTime(serverNow), x509, references))
        {
          throw new Exception("AddSignatureAttributeFailt");
        }

        foreach (string path in references)
        {
          // Opening a missing or locked file throws an IO exception whose message is not in the
          // switch, so it ends as SignFailt; streams opened so far are still closed in finally.
          FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
          files.Add(file);
          Reference reference = new Reference(file);

          reference.Id = String.Format("r-id-{0}", document.UniqGuidString().Replace("-", String.Empty));
          // Uri is set to the file name only, so a verifier must locate the file by name.
          reference.Type = FileIO.FileMimeType(path);
          reference.Uri = FileIO.FileName(path);
          reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";

          xadesSignedXml.AddReference(reference);
        }

        // This reference covers the SignedProperties by Id, canonicalized with exclusive C14N and
        // digested with SHA-256, so the signing time and signing certificate are protected by the
        // signature.
        Reference newReference = new Reference();
        newReference.Id = String.Format("r-sp-id-{0}", xadesSignedXml.Signature.Id.Substring(5));
        newReference.Uri = String.Format("#sp-id-{0}", xadesSignedXml.Signature.Id.Substring(5));
        newReference.Type = "http://uri.etsi.org/01903#SignedProperties";
        newReference.AddTransform(new XmlDsigExcC14NTransform());
        newReference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";

        xadesSignedXml.AddReference(newReference);

        xadesSignedXml.KeyInfo = new KeyInfo();
        // EndCertOnly embeds just the signer certificate, not its chain; VerifySignature requires
        // exactly one certificate here.
        xadesSignedXml.KeyInfo.AddClause(new KeyInfoX509Data(x509, X509IncludeOption.EndCertOnly));

        try
        {
          xadesSignedXml.SigningKey = signerRSACryptoServiceProvider;
        }
        catch
        {
          throw new Exception("SetCspHandlerFailt");
        }

        try
        {
          xadesSignedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
          xadesSignedXml.ComputeSignature();
          // LastChild is the QualifyingProperties element that AddXAdESSignedProperties appended
          // to the root, since nothing else is appended in between. Removing it leaves the
          // properties only inside the signature's Object.
          document.DocumentElement.RemoveChild(document.DocumentElement.LastChild);
          xadesSignedXml.AddSignatureValueId(String.Format("sv-id-{0}", xadesSignedXml.Signature.Id.Substring(5)));
        }
        catch
        {
          throw new Exception("SignFailt");
        }

        // If timeStamp is activated

        if (tsaConfig != null)
        {
          // The hash covers the SignatureValue, using the algorithm named by the TSA config's
          // imprint OID; null means it could not be computed.
          byte[] hash = SignatureTimeStampProperty.SignatureValueHash(xadesSignedXml, TimeStamp.SHAOidToXmlDSigSHAUrl(tsaConfig.MessageImprintAlgorithmOid), new XmlDsigExcC14NTransform());

          if (hash == null)
          {
            throw new Exception("SignatureHashFailt");
          }

          // Local clock ticks serve as the nonce; the response must echo it so it can be matched
          // to this request.
          Int64 nonce = DateTime.Now.Ticks;

          TimeStamp timeStamp = new TimeStamp(
            tsaConfig.MessageImprintAlgorithmOid, // Hash alghoritm
            hash, // Hash byte array
            tsaConfig.Policy, // Policy
            nonce, // Nonce
            true // TrustServicesEvidenceRecords
          );

          // When the TSA requires authorization, the request is signed with the signer's RSA key
          // and the configured authorizing certificate.
          if (tsaConfig.AuthorizationMode != TSAAuthorizationMode.NotRequired)
          {
            if (!timeStamp.SignRequest(tsaConfig.AuthorizingX509Certificate, "1.3.14.3.2.26", signerRSACryptoServiceProvider))
            {
              throw new Exception("SignRequestFailt");
            }
          }

          // The proxy is passed only when the TSA config asks for it; otherwise the request goes
          // direct.
          if (!timeStamp.GetResponse(tsaConfig.Uri.AbsoluteUri, tsaConfig.UseProxy ? proxy : null))
          {
            throw new Exception("GetResponseFailt");
          }

          if (!timeStamp.VerifyResponse())
          {
            throw new Exception("ResponseVerificationFailt");
          }
          else if (timeStamp.Response.status.status != PkiStatus.Granted && timeStamp.Response.status.status != PkiStatus.GrantedWithMods || nonce != timeStamp.Response.tstInfo.nonce)
          {
            throw new Exception("ResponseBadStatus");
          }

          // Both certificates are classified through the eIDAS trust data; ServiceType.Qualified
          // marks a qualified service.
          Boolean validCertificate = TrustService.GetType(eidas.GetX509CertificateType(new Certificate(x509))).Equals(ServiceType.Qualified);
          Boolean validTimeStamp = TrustService.GetType(eidas.GetX509CertificateType(new Certificate(timeStamp.X509Tsa))).Equals(ServiceType.Qualified);

          // Only a qualified signer certificate demands a qualified TSA; a non-qualified signer
          // accepts a timestamp from any TSA that passed the checks above.
          if (validCertificate == true && validTimeStamp == false)
          {
            throw new Exception("NotQualifiedTimeStamp");
          }

          if (!AddXAdESTimeStampObject(document, xadesSignedXml, timeStamp.Response.rawData))
          {
            throw new Exception("AddSignatureAttributeFailt");
          }
        }

        try
        {
          // The signature is imported into the document and appended as the last child of the
          // root; until then the document holds no Signature element.
          document.DocumentElement.AppendChild(document.ImportNode(xadesSignedXml.GetXml(), true));
        }
        catch
        {
          throw new Exception("AddSignatureFailt");
        }
      }
      catch (Exception e)
      {
        // The message strings must match those thrown above exactly; an unmatched one, including a
        // library exception, becomes SignFailt.
        switch (e.Message)
        {
          case "GetSigningTimeFailt":
            signProcessStatus = SignProcessStatus.GetSigningTimeFailt;
            break;
          case "AddSignatureAttributeFailt":
            signProcessStatus = SignProcessStatus.AddSignatureAttributeFailt;
            break;
          case "SetCspHandlerFailt":
            signProcessStatus = SignProcessStatus.SetCspHandlerFailt;
            break;
          case "SignatureHashFailt":
            signProcessStatus = SignProcessStatus.SignatureHashFailt;
            break;
          case "SignRequestFailt":
            signProcessStatus = SignProcessStatus.SignRequestFailt;
            break;
          case "GetResponseFailt":
            signProcessStatus = SignProcessStatus.GetResponseFailt;
            break;
          case "ResponseVerificationFailt":
            signProcessStatus = SignProcessStatus.ResponseVerificationFailt;
            break;
          case "ResponseBadStatus":
            signProcessStatus = SignProcessStatus.ResponseBadStatus;
            break;
          case "NotQualifiedTimeStamp":
            signProcessStatus = SignProcessStatus.NotQualifiedTimeStamp;
            break;
          case "AddSignatureFailt":
            signProcessStatus = SignProcessStatus.AddSignatureFailt;
            break;
          default:
            signProcessStatus = SignProcessStatus.SignFailt;
            break;
        }

      }
      finally
      {
        // Runs on success and failure alike; the streams stay open until here because the
        // references read them during ComputeSignature.
        foreach (FileStream file in files)
        {
          file.Close();
        }
      }

      return signProcessStatus;
    }

    // Verify signatures without ArchiveTimestamp

    public static SignatureStatus VerifySignature(eIDAS eidas, XAdESSignedXml signature, ref FormMain.SignatureInfo signatureInfo)
    {

      // Checks run in this order: KeyInfo, Object, qualifying properties, SigningCertificate,
      // SigningTime, signature timestamp, cryptographic signature, signer certificate, and the
      // SHA-1 cut-off. The first failure decides the status; if none fails, the finally block
      // derives the status from the signer certificate's status.
      SignatureStatus signatureStatus = SignatureStatus.Valid;

      // Resets both times, so a missing or failed timestamp leaves timestampDateTimeUtc at
      // MinValue rather than a value from an earlier call.
      signatureInfo.signingTimeUtc = signatureInfo.timestampDateTimeUtc = DateTime.MinValue;

      try
      {
        signatureInfo.references = signature.SignedInfo.References;

        // KeyInfo must hold exactly one clause with exactly one certificate. A clause that is not
        // X509Data makes the cast null, so the next line throws a NullReferenceException and the
        // result is NotValid rather than BadFormat.
        if (signature.KeyInfo.Count != 1)
        {
          throw new Exception("BadFormat");
        }
        else
        {
          foreach (var keyInfoItem in signature.KeyInfo)
          {
            KeyInfoX509Data keyInfoX509Data = keyInfoItem as KeyInfoX509Data;

            if (keyInfoX509Data.Certificates.Count != 1)
            {
              throw new Exception("BadFormat");
            }

            signatureInfo.x509 = (X509Certificate2)keyInfoX509Data.Certificates[0];

            break;
          }
        }

        // Exactly one ds:Object is allowed, the one carrying QualifyingProperties; any other count
        // is recorded as BadStructure.
        if (signature.Signature.ObjectList.Count != 1)
        {
          signatureInfo.objectStatus = SignatureAttributesStatus.BadStructure;
          throw new Exception("BadFormat");
        }

        signatureInfo.objectStatus = signature.VerifyQualifyingProperties();

        if (signatureInfo.objectStatus != SignatureAttributesStatus.Valid)
        {
          throw new Exception("BadFormat");
        }

        // Verify Signing Certificate Attribute

        try
        {

          SigningCertificateProperty signingCertificateProperty = new SigningCertificateProperty();

          XmlNodeList signingCertificateNodeList = signature.GetXml().GetElementsByTagName("SigningCertificate", "http://uri.etsi.org/01903/v1.3.2#");

          if (signingCertificateNodeList.Count != 1)
          {
            throw new Exception("BadFormat");
          }

          signingCertificateProperty.LoadXml((XmlElement)signingCertificateNodeList[0]);

          if (signingCertificateProperty.CertIds.Count != 1)
          {
            throw new Exception("BadFormat");
          }

          // The digest method and value are stored before verification, so the caller can display
          // them even when they do not match the certificate.
          signatureInfo.signingCertificateHashAlgorithm = signingCertificateProperty.CertIds[0].CertDigest.DigestMethod;
          signatureInfo.signingCertificateHash = signingCertificateProperty.CertIds[0].CertDigest.DigestValue;

          CertificateCollection certs = new CertificateCollection();
          certs.Add(new Certificate(signatureInfo.x509));

          if (!signingCertificateProperty.Verify(certs))
          {
            throw new Exception("NotValid");
          }
        }
        catch
        {
          // Every failure in the block above, including its own BadFormat throws, is rethrown as
          // NotValid; a missing or repeated SigningCertificate therefore reports NotValid.
          throw new Exception("NotValid");
        }

        // Verify Signing Time Attribute

        SigningTimeProperty signingTimeProperty = new SigningTimeProperty();
        // Only the first SigningTime element is read.
        signingTimeProperty.LoadXml((XmlElement)signature.GetXml().GetElementsByTagName("SigningTime", "http://uri.etsi.org/01903/v1.3.2#")[0]);
        signatureInfo.verificationOnSigningTime = signingTimeProperty.Verify(true);
        signatureInfo.signingTimeStatus = signatureInfo.verificationOnSigningTime ? SignatureAttributesStatus.Valid : SignatureAttributesStatus.NotValid;

        // A SigningTime that fails its check is reported as BadFormat, with signingTimeStatus set
        // to NotValid.
        if (!signatureInfo.verificationOnSigningTime)
        {
          throw new Exception("BadFormat");
        }

        signatureInfo.signingTimeUtc = signingTimeProperty.Value;

        // Verify timestamp

        signatureInfo.timeStampStatus = VerifySignatureTimeStamp(eidas, signature, null, null, SignedXml.XmlDsigSHA1Url, new XmlDsigExcC14NTransform(), ref signatureInfo.timestampDateTimeUtc, ref signatureInfo.x509TSA, ref signatureInfo.x509TSAStatus);

        // When the timestamp is missing, invalid or incomplete, this flag becomes true and the
        // certificate is checked at the claimed SigningTime. A Valid timestamp makes the
        // certificate check use genTime instead. The timestamp status itself does not change the
        // returned status.
        signatureInfo.verificationOnSigningTime = signatureInfo.timeStampStatus != SignatureAttributesStatus.Valid;

        //Verify X509 Cryptograpy
        if (!signature.CheckSignature(signatureInfo.x509, true))
        {
          // CheckSignature with true checks the signature value and reference digests only;
          // certificate trust is checked separately below.
          throw new Exception("NotValid");
        }

        // Verify X509 Certificate with Trusted Service List
        Certificate x509 = new Certificate(signatureInfo.x509);
        // The signer certificate is checked against the CurrentUser intermediate CA store and the
        // eIDAS data at the time chosen above.
        signatureInfo.x509Status = x509.Verify(eidas, StoreName.CertificateAuthority, StoreLocation.CurrentUser, signatureInfo.verificationOnSigningTime ? signatureInfo.signingTimeUtc : signatureInfo.timestampDateTimeUtc);

        // The SHA-1 rule uses the claimed SigningTime, not the timestamp, and compares the
        // algorithm URIs case-insensitively.
        if (signatureInfo.signingTimeUtc >= DeprecationSha1DateTime)
        {
          //Verify SignatureMethod
          if (signature.SignatureMethod.ToLower().Equals(SignedXml.XmlDsigRSASHA1Url.ToLower()))
          {
            throw new Exception("CryptographyNotValid");
          }
          //Verify Algorithms
          foreach (Reference reference in signature.SignedInfo.References)
          {
            if (reference.DigestMethod.ToLower().Equals(SignedXml.XmlDsigSHA1Url.ToLower()))
            {
              throw new Exception("CryptographyNotValid");
            }
          }
        }
      }
      catch (Exception e)
      {
        // Messages other than those listed, including library exceptions, map to NotValid.
        switch (e.Message)
        {
          case "BadFormat":
            signatureStatus = SignatureStatus.BadFormat;
            break;
          case "CryptographyNotValid":
            signatureStatus = SignatureStatus.CryptographyNotValid;
            break;
          case "ReferenceFileNotFound":
            signatureStatus = SignatureStatus.ReferenceFileNotFound;
            break;
          default:
            signatureStatus = SignatureStatus.NotValid;
            break;
        }
      }
      finally
      {
        // The certificate status is applied only when no check threw. For example, Revoked gives
        // NotValid, and an unlisted status such as an untrusted issuer gives Incomplete.
        if (signatureStatus == SignatureStatus.Valid)
        {
          switch (signatureInfo.x509Status)
          {
            case X509CertificateStatus.SignatureNotValid:
              signatureStatus = SignatureStatus.NotValid;
              break;
            case X509CertificateStatus.ChainTimeNotValid:
              signatureStatus = SignatureStatus.NotValid;
              break;
            case X509CertificateStatus.Valid:
              signatureStatus = SignatureStatus.Valid;
              break;
            case X509CertificateStatus.CryptographyNotValid:
              signatureStatus = SignatureStatus.CryptographyNotValid;
              break;
            case X509CertificateStatus.TimeNotValid:
              signatureStatus = SignatureStatus.NotValid;
              break;
            case X509CertificateStatus.Revoked:
              signatureStatus = SignatureStatus.NotValid;
              break;
            default:
              signatureStatus = SignatureStatus.Incomplete;
              break;
          }
        }
      }

      return signatureStatus;
    }

    public static SignatureStatus VerifySignature(eIDAS eidas, String path, XAdESXmlDocument document, XAdESSignedXml signature, ref FormMain.SignatureInfo signatureInfo)
    {
      // Archive-form check. It requires embedded CertificateValues and RevocationValues and a
      // present SignatureTimeStamp, all checked against the embedded certificates and CRLs. The
      // signer and TSA certificates must come out Valid, or the result is ArchiveNotValid. The
      // archive timestamp is checked last, and only when everything before it passed.
      SignatureStatus signatureStatus = SignatureStatus.Valid;

      // The certificate statuses are not reset here; x509TSAStatus is set only when
      // VerifySignatureTimeStamp reaches its TSA certificate check.
      signatureInfo.signingTimeUtc = signatureInfo.timestampDateTimeUtc = signatureInfo.archiveTimeStampDateTimeUtc = DateTime.MinValue;

      try
      {
        signatureInfo.references = signature.SignedInfo.References;

        if (signature.KeyInfo.Count != 1)
        {
          throw new Exception("BadFormat");
        }
        else
        {
          foreach (var keyInfoItem in signature.KeyInfo)
          {
            KeyInfoX509Data keyInfoX509Data = keyInfoItem as KeyInfoX509Data;

            if (keyInfoX509Data.Certificates.Count != 1)
            {
              throw new Exception("BadFormat");
            }

            signatureInfo.x509 = (X509Certificate2)keyInfoX509Data.Certificates[0];

            break;
          }
        }

        if (signature.Signature.ObjectList.Count != 1)
        {
          signatureInfo.objectStatus = SignatureAttributesStatus.BadStructure;
          throw new Exception("BadFormat");
        }

        signatureInfo.objectStatus = signature.VerifyQualifyingProperties();

        if (signatureInfo.objectStatus != SignatureAttributesStatus.Valid)
        {
          throw new Exception("BadFormat");
        }

        // Verify Signing Certificate Attribute

        try
        {

          SigningCertificateProperty signingCertificateProperty = new SigningCertificateProperty();

          XmlNodeList signingCertificateNodeList = signature.GetXml().GetElementsByTagName("SigningCertificate", "http://uri.etsi.org/01903/v1.3.2#");

          if (signingCertificateNodeList.Count != 1)
          {
            throw new Exception("BadFormat");
          }

          signingCertificateProperty.LoadXml((XmlElement)signingCertificateNodeList[0]);

          if (signingCertificateProperty.CertIds.Count != 1)
          {
            throw new Exception("BadFormat");
          }

          signatureInfo.signingCertificateHashAlgorithm = signingCertificateProperty.CertIds[0].CertDigest.DigestMethod;
          signatureInfo.signingCertificateHash = signingCertificateProperty.CertIds[0].CertDigest.DigestValue;

          CertificateCollection certs = new CertificateCollection();
          certs.Add(new Certificate(signatureInfo.x509));

          if (!signingCertificateProperty.Verify(certs))
          {
            throw new Exception("NotValid");
          }
        }
        catch
        {
          // As in the other overload, every failure here, including its BadFormat throws, surfaces
          // as NotValid.
          throw new Exception("NotValid");
        }

        // Read X509Certificate Values

        X509Certificate2Collection certificates = GetCertificateValues(signature);
        // A missing or unreadable CertificateValues element makes the signature BadFormat in this
        // form.
        if (certificates == null)
        {
          throw new Exception("BadFormat");
        }
        // The chain only carries the embedded certificates as an extra store for later certificate
        // checks.
        signatureInfo.x509Chain = ExtraStoreX509Chain(null, certificates);

        signatureInfo.crlStore = GetRevocationValues(signature);
        // A missing or unreadable RevocationValues element is BadFormat; the CRLs read here serve
        // both the signer and TSA checks.
        if (signatureInfo.crlStore == null)
        {
          throw new Exception("BadFormat");
        }

        // Verify Signing Time Attribute

        SigningTimeProperty signingTimeProperty = new SigningTimeProperty();
        signingTimeProperty.LoadXml((XmlElement)signature.GetXml().GetElementsByTagName("SigningTime", "http://uri.etsi.org/01903/v1.3.2#")[0]);
        // The same property check as the other overload, called with false instead of true.
        signatureInfo.verificationOnSigningTime = signingTimeProperty.Verify(false);
        signatureInfo.signingTimeStatus = signatureInfo.verificationOnSigningTime ? SignatureAttributesStatus.Valid : SignatureAttributesStatus.NotValid;

        if (!signatureInfo.verificationOnSigningTime)
        {
          throw new Exception("BadFormat");
        }

        signatureInfo.signingTimeUtc = signingTimeProperty.Value;

        // Verify timestamp

        signatureInfo.x509ChainTSA = ExtraStoreX509Chain(null, certificates);

        // The TSA certificate is checked against the embedded certificates and CRLs rather than
        // the local store.
        signatureInfo.timeStampStatus = VerifySignatureTimeStamp(eidas, signature, signatureInfo.x509ChainTSA, signatureInfo.crlStore, SignedXml.XmlDsigSHA1Url, new XmlDsigExcC14NTransform(), ref signatureInfo.timestampDateTimeUtc, ref signatureInfo.x509TSA, ref signatureInfo.x509TSAStatus);

        signatureInfo.verificationOnSigningTime = signatureInfo.timeStampStatus != SignatureAttributesStatus.Valid;
        // A signature timestamp is mandatory in this form; its absence is BadFormat, while other
        // timestamp failures are caught later through x509TSAStatus.
        if (signatureInfo.timeStampStatus == SignatureAttributesStatus.NotExist)
        {
          throw new Exception("BadFormat");
        }

        //Verify X509 Cryptograpy
        if (!signature.CheckSignature(signatureInfo.x509, true))
        {
          // Only the signature value and references are checked; certificate trust follows from
          // the embedded certificates and CRLs.
          throw new Exception("NotValid");
        }

        // Verify X509 Certificate with Trusted Service List
        Certificate x509 = new Certificate(signatureInfo.x509);
        // The signer certificate is checked at SigningTime when the timestamp is not Valid,
        // otherwise at the timestamp's genTime.
        signatureInfo.x509Status = x509.Verify(eidas, signatureInfo.x509Chain.ChainPolicy.ExtraStore, signatureInfo.crlStore, signatureInfo.verificationOnSigningTime ? signatureInfo.signingTimeUtc : signatureInfo.timestampDateTimeUtc);

        // Verify ArchiveTimeStamp Attribute 

        signatureInfo.archiveTimeStampStatus = VerifyArchiveTimeStamp(eidas, path, document, signature, signatureInfo.x509Chain, signatureInfo.crlStore, ref signatureInfo.archiveTimeStampDateTime, ref signatureInfo.archiveTimeStampDateTimeUtc, ref signatureInfo.x509ArchiveTimeStampTSA, ref signatureInfo.x509ArchiveTimeStampTSAStatus);

        // Rebuilds the TSA chain from the same embedded certificates, so it holds the same extra
        // store as before.
        signatureInfo.x509ChainTSA = ExtraStoreX509Chain(null, certificates);

        signatureInfo.verificationOnSigningTime = signatureInfo.timeStampStatus != SignatureAttributesStatus.Valid;
        if (signatureInfo.timeStampStatus == SignatureAttributesStatus.NotExist)
        {
          throw new Exception("BadFormat");
        }

      }
      catch (Exception e)
      {
        // This overload distinguishes only BadFormat and a missing referenced file. Every other
        // failure is NotValid.
        if (e.Message == "BadFormat")
        {
          signatureStatus = SignatureStatus.BadFormat;
        }
        else if (e.Message == "ReferenceFileNotFound")
        {
          signatureStatus = SignatureStatus.ReferenceFileNotFound;
        }
        else
        {
          signatureStatus = SignatureStatus.NotValid;
        }
      }
      finally
      {
        // Runs only when no check threw; any signer certificate status other than Valid turns the
        // result into ArchiveNotValid.
        if (signatureStatus == SignatureStatus.Valid)
        {
          switch (signatureInfo.x509Status)
          {
            case X509CertificateStatus.Valid:
              break;
            default:
              signatureStatus = SignatureStatus.ArchiveNotValid;
              break;
          }
        }

        if (signatureStatus == SignatureStatus.Valid)
        {
          // The TSA certificate of the signature timestamp must also be Valid, or the result
          // becomes ArchiveNotValid.
          switch (signatureInfo.x509TSAStatus)
          {
            case X509CertificateStatus.Valid:
              break;
            default:
              signatureStatus = SignatureStatus.ArchiveNotValid;
              break;
          }
        }
      }

      // Verify ArchiveTimeStamp Attribute

      if (signatureStatus == SignatureStatus.Valid || signatureStatus == SignatureStatus.Incomplete)
      {
        // The archive timestamp is verified again here, after the finally block, and its result is
        // stored in signatureInfo.
        signatureInfo.archiveTimeStampStatus = VerifyArchiveTimeStamp(eidas, path, document, signature, signatureInfo.x509Chain, signatureInfo.crlStore, ref signatureInfo.archiveTimeStampDateTime, ref signatureInfo.archiveTimeStampDateTimeUtc, ref signatureInfo.x509ArchiveTimeStampTSA, ref signatureInfo.x509ArchiveTimeStampTSAStatus);

        // NotExist, BadFormat or NotValid from the archive timestamp gives ArchiveNotValid, while
        // Incomplete keeps the current status. For example, a missing ArchiveTimeStamp on an
        // otherwise valid signature returns ArchiveNotValid.
        if (signatureInfo.archiveTimeStampStatus != SignatureAttributesStatus.Valid && signatureInfo.archiveTimeStampStatus != SignatureAttributesStatus.Incomplete && signatureStatus != SignatureStatus.BadFormat)
        {
          signatureStatus = SignatureStatus.ArchiveNotValid;
        }
      }

      return signatureStatus;
    }
  }
}
