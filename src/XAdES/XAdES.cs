/*
 * Declares the value sets that describe a signature: its kind, its validation outcome, the state
 * of its attributes, the result of signing, document and schema checks, and its format level.
 * Members number from zero in declaration order unless a value is set explicitly.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace XAdES
{
    public enum SignatureType
    {
        Signature,
        Multisignature,
        CounterSignature,
        Unknown
    }
    public enum SignatureStatus
    {
        Valid,
        Incomplete,
        NotValid,
        BadFormat,
        ReferenceFileNotFound,
        ArchiveNotValid,
        CryptographyNotValid
    }
    public enum SignatureAttributesStatus
    {
        NotExist,
        BadStructure,
        BadFormat,
        Valid,
        Incomplete,
        NotValid
    }
    /// <summary>
    /// Valid is 0, and the remaining fourteen members follow in order as 1 to 14.
    /// </summary>
    public enum SignProcessStatus
    {
        Valid,
        CreateDocumentFailt,
        SetCspHandlerFailt,
        SignFailt,
        SignatureHashFailt,
        SignRequestFailt,
        GetResponseFailt,
        ResponseVerificationFailt,
        ResponseBadStatus,
        AddSignatureAttributeFailt,
        AddSignatureFailt,
        GetCspHandlerFailt,
        SaveDocumentFailt,
        GetSigningTimeFailt,
        NotQualifiedTimeStamp
    }
    public enum DocumentStatus
    {
        Valid,
        Incomplete,
        NotValid,
        BadFormat
    }
    public enum XmlSchemaValidationStatus
    {
        Valid,
        NotValid,
        SchemaNotAvailable
    }
    /// <summary>
    /// XAdESBES is set to 1, the value that follows Unknown's implicit 0, so XAdEST is 2 and XAdESA
    /// is 3.
    /// </summary>
    public enum XAdESSignatureFormat
    {
        Unknown,
        XAdESBES = 1,
        XAdEST,
        XAdESA
    }

}
