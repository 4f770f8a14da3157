/*
 * Declares the value sets for classifying trust lists, the services they list and the supervision
 * status of a service, and for reporting the outcome of checking a list. Every member takes its
 * number implicitly from its position, starting at zero, so inserting or reordering members shifts
 * the numbers of all the members that follow.
 */
using Cryptography2;
using System.Xml.Serialization;
using Cryptography2.Signatures;

namespace Cryptography2.TSL
{
    public enum TSLTypes
    {
        EUlistofthelists,
        EUCountry,
        NonEUCountry
    }

    public enum TSPServiceStatus
    {
        Trusted,
        UnReconized,
        UnTrusted
    }

    /// <summary>
    /// Five outcomes for a service, numbered 0 to 4; UnknownStatus is last, with value 4.
    /// </summary>
    public enum ServiceType
    {
        Qualified,
        NotQualified,
        NotQualifiedLocal,
        NotRecognized,
        UnknownStatus
    }

    /// <summary>
    /// Chooses where a service lookup reads from: the current service information, its history
    /// instances, or both together.
    /// </summary>
    public enum ServiceSearchSpace
    {
        ServiceInformation,
        HistoryInstance,
        ServiceInformationAndHistoryInstance
    }

    public enum TrustServiceStatusType
    {
        UnderSupervision,
        SupervisionOfServiceInCessation,
        SupervisionCeased,
        SupervisionRevoked,
        Accredited,
        AccreditationCeased,
        AccreditationRevoked,
        Granted,
        Withdrawn,
        SetByNationalLaw,
        RecognizedAtNationalLevel,
        DeprecatedByNationalLaw,
        DeprecatedAtNationalLevel
    }

    public enum TSLVerificationStatus
    {
        Valid,
        Incomplete,
        NotValid,
        BadFormat,
        UnknownSchemeOperator,
        NotYetValid,
        Expired
    }

    /// <summary>
    /// Members run from QCCA at 0 to UnreconizedService at 37, so any stored numeric value depends
    /// on this order.
    /// </summary>
    public enum TrustServiceType
    {
        QCCA,
        QCOCSP,
        QCCRL,
        QTSTTSA,
        QEDS,
        QREMEDS,
        QPSES,
        QQESValidation,
        QRemoteQSCDManagement,
        PCKCA,
        OCSP,
        CRL,
        TSA,
        QCTSSTSA,
        AdESQCandQESTSSTSA,
        EDS,
        REMEDS,
        PSES,
        AdESValidation,
        AdESGeneration,
        RA,
        nothavingPKIidRA,
        ACA,
        SignaturePolicyAuthority,
        Archiv,
        nothavingPKIidArchiv,
        nothavingPKIidIdV,
        KEscrow,
        nothavingPKIidKEscrow,
        PPwd,
        nothavingPKIidPPwd,
        TLIssuer,
        NationalRootCAQC,
        unspecified,
        QualifiedCertificate,
        NotQualifiedCertificate,
        NotTrustedCertificate,
        UnreconizedService
    }
}
