/*
 * Translates trusted-list service-type URIs into the program's TrustServiceType values, then into
 * a coarse ServiceType category, and supplies a Polish-language description for each
 * TrustServiceType. Callers pass a URI to GetType(string) and feed the result into
 * GetType(TrustServiceType) to learn whether the service counts as qualified, not qualified or
 * locally not qualified. ServiceDescription can then supply display text. The class holds no
 * state: every member is a constant or a static lookup with no side effects, so calls may come in
 * any order. Each URI constant doubles as a case label in the first lookup.
 */
using System.Collections.Generic;

namespace Cryptography2.TSL
{
    /// <summary>
    /// The two GetType overloads differ only by argument type. Passing a string picks the URI
    /// lookup, and passing an enum value picks the category lookup.
    /// </summary>
    public static class TrustService
    {
        /// <summary>
        /// The nine constants from QCCA to QRemoteQSCDManagement map, through
        /// GetType(TrustServiceType), to ServiceType.Qualified. NationalRootCAQC further down is
        /// the only other URI that does.
        /// </summary>
        public const string QCCA = "http://uri.etsi.org/TrstSvc/Svctype/CA/QC";
        public const string QCOCSP = "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/OCSP/QC";
        public const string QCCRL = "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/CRL/QC";
        public const string QTSTTSA = "http://uri.etsi.org/TrstSvc/Svctype/TSA/QTST";
        public const string QEDS = "http://uri.etsi.org/TrstSvc/Svctype/EDS/Q";
        public const string QREMEDS = "http://uri.etsi.org/TrstSvc/Svctype/EDS/REM/Q";
        public const string QPSES = "http://uri.etsi.org/TrstSvc/Svctype/PSES/Q";
        public const string QQESValidation = "http://uri.etsi.org/TrstSvc/Svctype/QESValidation/Q";
        public const string QRemoteQSCDManagement = "http://uri.etsi.org/TrstSvc/Svctype/RemoteQSCDManagement/Q";
        /// <summary>
        /// PCKCA through AdESGeneration map to ServiceType.NotQualified. This group includes the
        /// two time-stamping variants QCTSSTSA and AdESQCandQESTSSTSA despite the QC and QES in
        /// their names.
        /// </summary>
        public const string PCKCA = "http://uri.etsi.org/TrstSvc/Svctype/CA/PKC";
        public const string OCSP = "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/OCSP";
        public const string CRL = "http://uri.etsi.org/TrstSvc/Svctype/Certstatus/CRL";
        public const string TSA = "http://uri.etsi.org/TrstSvc/Svctype/TSA";
        public const string QCTSSTSA = "http://uri.etsi.org/TrstSvc/Svctype/TSA/TSS-QC";
        public const string AdESQCandQESTSSTSA = "http://uri.etsi.org/TrstSvc/Svctype/TSA/TSS-AdESQCandQES";
        public const string EDS = "http://uri.etsi.org/TrstSvc/Svctype/EDS";
        public const string REMEDS = "http://uri.etsi.org/TrstSvc/Svctype/EDS/REM";
        public const string PSES = "http://uri.etsi.org/TrstSvc/Svctype/PSES";
        public const string AdESValidation = "http://uri.etsi.org/TrstSvc/Svctype/AdESValidation";
        public const string AdESGeneration = "http://uri.etsi.org/TrstSvc/Svctype/AdESGeneration";
        /// <summary>
        /// RA through TLIssuer, together with unspecified at the end, map to
        /// ServiceType.NotQualifiedLocal.
        /// </summary>
        public const string RA = "http://uri.etsi.org/TrstSvc/Svctype/RA";
        public const string nothavingPKIidRA = "http://uri.etsi.org/TrstSvc/Svctype/RA/nothavingPKIid";
        public const string ACA = "http://uri.etsi.org/TrstSvc/Svctype/ACA";
        public const string SignaturePolicyAuthority = "http://uri.etsi.org/TrstSvc/Svctype/SignaturePolicyAuthority";
        public const string Archiv = "http://uri.etsi.org/TrstSvc/Svctype/Archiv";
        public const string nothavingPKIidArchiv = "http://uri.etsi.org/TrstSvc/Svctype/Archiv/nothavingPKIid";
        public const string nothavingPKIidIdV = "http://uri.etsi.org/TrstSvc/Svctype/IdV/nothavingPKIid";
        public const string KEscrow = "http://uri.etsi.org/TrstSvc/Svctype/KEscrow";
        public const string nothavingPKIidKEscrow = "http://uri.etsi.org/TrstSvc/Svctype/KEscrow/nothavingPKIid";
        public const string PPwd = "http://uri.etsi.org/TrstSvc/Svctype/PPwd";
        public const string nothavingPKIidPPwd = "http://uri.etsi.org/TrstSvc/Svctype/PPwd/nothavingPKIid";
        public const string TLIssuer = "http://uri.etsi.org/TrstSvc/Svctype/TLIssuer";
        /// <summary>
        /// Listed among the local services but grouped as Qualified by GetType(TrustServiceType).
        /// </summary>
        public const string NationalRootCAQC = "http://uri.etsi.org/TrstSvc/Svctype/NationalRootCA-QC";
        /// <summary>
        /// A recognised URI in its own right, distinct from the UnreconizedService result given to
        /// URIs that match nothing.
        /// </summary>
        public const string unspecified = "http://uri.etsi.org/TrstSvc/Svctype/unspecified";

        /// <summary>
        /// Maps a URI to its TrustServiceType by exact, case-sensitive ordinal comparison against
        /// each constant. There is no trimming or normalisation, so a trailing slash, different
        /// letter case or surrounding whitespace yields UnreconizedService. A null uri matches no
        /// case and also yields UnreconizedService rather than throwing.
        /// </summary>
        public static TrustServiceType GetType(string uri)
        {
            // This default stays in place when no case matches; each case below only overwrites
            // it.
            TrustServiceType result = TrustServiceType.UnreconizedService;
            // Example: passing the QCOCSP constant selects TrustServiceType.QCOCSP. Passing the
            // OCSP constant, the same text without the final path segment, selects
            // TrustServiceType.OCSP. Neither matches the other because only whole strings are
            // compared.
            switch (uri)
            {
                case QCCA:
                    result = TrustServiceType.QCCA;
                    break;
                case QCOCSP:
                    result = TrustServiceType.QCOCSP;
                    break;
                case QCCRL:
                    result = TrustServiceType.QCCRL;
                    break;
                case QTSTTSA:
                    result = TrustServiceType.QTSTTSA;
                    break;
                case QEDS:
                    result = TrustServiceType.QEDS;
                    break;
                case QREMEDS:
                    result = TrustServiceType.QREMEDS;
                    break;
                case QPSES:
                    result = TrustServiceType.QPSES;
                    break;
                case QQESValidation:
                    result = TrustServiceType.QQESValidation;
                    break;
                case QRemoteQSCDManagement:
                    result = TrustServiceType.QRemoteQSCDManagement;
                    break;
                case PCKCA:
                    result = TrustServiceType.PCKCA;
                    break;
                case OCSP:
                    result = TrustServiceType.OCSP;
                    break;
                case CRL:
                    result = TrustServiceType.CRL;
                    break;
                case TSA:
                    result = TrustServiceType.TSA;
                    break;
                case QCTSSTSA:
                    result = TrustServiceType.QCTSSTSA;
                    break;
                case AdESQCandQESTSSTSA:
                    result = TrustServiceType.AdESQCandQESTSSTSA;
                    break;
                case EDS:
                    result = TrustServiceType.EDS;
                    break;
                case REMEDS:
                    result = TrustServiceType.REMEDS;
                    break;
                case PSES:
                    result = TrustServiceType.PSES;
                    break;
                case AdESValidation:
                    result = TrustServiceType.AdESValidation;
                    break;
                case AdESGeneration:
                    result = TrustServiceType.AdESGeneration;
                    break;
                case RA:
                    result = TrustServiceType.RA;
                    break;
                case nothavingPKIidRA:
                    result = TrustServiceType.nothavingPKIidRA;
                    break;
                case ACA:
                    result = TrustServiceType.ACA;
                    break;
                case SignaturePolicyAuthority:
                    result = TrustServiceType.SignaturePolicyAuthority;
                    break;
                case Archiv:
                    result = TrustServiceType.Archiv;
                    break;
                case nothavingPKIidArchiv:
                    result = TrustServiceType.nothavingPKIidArchiv;
                    break;
                case nothavingPKIidIdV:
                    result = TrustServiceType.nothavingPKIidIdV;
                    break;
                case KEscrow:
                    result = TrustServiceType.KEscrow;
                    break;
                case nothavingPKIidKEscrow:
                    result = TrustServiceType.nothavingPKIidKEscrow;
                    break;
                case PPwd:
                    result = TrustServiceType.PPwd;
                    break;
                case nothavingPKIidPPwd:
                    result = TrustServiceType.nothavingPKIidPPwd;
                    break;
                case TLIssuer:
                    result = TrustServiceType.TLIssuer;
                    break;
                case NationalRootCAQC:
                    result = TrustServiceType.NationalRootCAQC;
                    break;
                // This is the last recognised URI. QualifiedCertificate, NotQualifiedCertificate
                // and NotTrustedCertificate have no URI here, so this method never returns them.
                case unspecified:
                    result = TrustServiceType.unspecified;
                    break;
            }
            // Computed fresh on each call; nothing is cached between calls.
            return result;
        }


        /// <summary>
        /// Groups a TrustServiceType into Qualified, NotQualified or NotQualifiedLocal. Unlike the
        /// URI lookup, it also accepts QualifiedCertificate and counts it as Qualified. Values with
        /// no case fall through to UnknownStatus: NotQualifiedCertificate, NotTrustedCertificate,
        /// UnreconizedService, or a number cast to the enum.
        /// </summary>
        public static ServiceType GetType(TrustServiceType serviceType)
        {
            ServiceType result = ServiceType.UnknownStatus;
            switch (serviceType)
            {
                // Example: GetType(TrustServiceType.QCOCSP) lands in this group and returns
                // Qualified. Chaining from a URI, GetType(GetType(TrustService.QCOCSP)) gives the
                // same result.
                case TrustServiceType.QCCA:
                case TrustServiceType.QCOCSP:
                case TrustServiceType.QCCRL:
                case TrustServiceType.QTSTTSA:
                case TrustServiceType.QEDS:
                case TrustServiceType.QREMEDS:
                case TrustServiceType.QPSES:
                case TrustServiceType.QQESValidation:
                case TrustServiceType.QRemoteQSCDManagement:
                case TrustServiceType.NationalRootCAQC:
                // GetType(string) never produces QualifiedCertificate, so this case is reached
                // only when a caller supplies that value itself.
                case TrustServiceType.QualifiedCertificate:
                    result = ServiceType.Qualified;
                    break;
                case TrustServiceType.PCKCA:
                case TrustServiceType.OCSP:
                case TrustServiceType.CRL:
                case TrustServiceType.TSA:
                // Both time-stamping variants here are grouped as NotQualified, unlike QTSTTSA,
                // which is Qualified.
                case TrustServiceType.QCTSSTSA:
                case TrustServiceType.AdESQCandQESTSSTSA:
                case TrustServiceType.EDS:
                case TrustServiceType.REMEDS:
                case TrustServiceType.PSES:
                case TrustServiceType.AdESValidation:
                case TrustServiceType.AdESGeneration:
                    result = ServiceType.NotQualified;
                    break;
                // UnreconizedService, the URI lookup's fallback, is not among these cases. An
                // unknown URI chained through both overloads therefore ends as UnknownStatus, not
                // NotQualifiedLocal.
                case TrustServiceType.RA:
                case TrustServiceType.nothavingPKIidRA:
                case TrustServiceType.ACA:
                case TrustServiceType.SignaturePolicyAuthority:
                case TrustServiceType.Archiv:
                case TrustServiceType.nothavingPKIidArchiv:
                case TrustServiceType.nothavingPKIidIdV:
                case TrustServiceType.KEscrow:
                case TrustServiceType.nothavingPKIidKEscrow:
                case TrustServiceType.PPwd:
                case TrustServiceType.nothavingPKIidPPwd:
                case TrustServiceType.TLIssuer:
                // unspecified is classified with the local services rather than as unknown. Only
                // values with no case at all reach UnknownStatus.
                case TrustServiceType.unspecified:
                    result = ServiceType.NotQualifiedLocal;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns Polish display text for a TrustServiceType. It covers every value the URI lookup
        /// can produce, plus QualifiedCertificate, NotQualifiedCertificate, NotTrustedCertificate
        /// and the UnreconizedService fallback. A value outside these cases returns string.Empty,
        /// never null, so callers can show the result without a null check but should treat empty
        /// text as unknown.
        /// </summary>
        public static string ServiceDescription(TrustServiceType serviceType)
        {
            string result = string.Empty;
            switch (serviceType)
            {
                // This is the same TrustServiceType enum used unqualified in the methods above;
                // the namespace prefix on each label changes nothing.
                case Cryptography2.TSL.TrustServiceType.QCCA:
                    result = "Kwalifikowana usługa wydawania i podpisywania elektronicznych certyfikatów";
                    break;
                case Cryptography2.TSL.TrustServiceType.QCOCSP:
                    result = "Kwalifikowana usługa OCSP (Online Certificate Status Protocol)";
                    break;
                case Cryptography2.TSL.TrustServiceType.QCCRL:
                    result = "Kwalifikowana usługa wydawania i podpisywania list CRL (Certificate Revocation List)";
                    break;
                case Cryptography2.TSL.TrustServiceType.QTSTTSA:
                    result = "Kwalifikowana usługa znakowania czasem";
                    break;
                case Cryptography2.TSL.TrustServiceType.QEDS:
                    result = "Kwalifikowana usługa doręczeń elektronicznych";
                    break;
                case Cryptography2.TSL.TrustServiceType.QREMEDS:
                    result = "Kwalifikowana usługa rejestrowanych doręczeń elektronicznych";
                    break;
                case Cryptography2.TSL.TrustServiceType.QPSES:
                    result = "Kwalifikowana usługa konserwacji podpisów i pieczęci elektronicznych";
                    break;
                case Cryptography2.TSL.TrustServiceType.QQESValidation:
                    result = "Kwalifikowana usługa walidacji podpisów i pieczęci elektronicznych";
                    break;
                case Cryptography2.TSL.TrustServiceType.QRemoteQSCDManagement:
                    result = "Kwalifikowana usługa zdalnego udostępniania danych do składania podpisów i pieczęci elektronicznych";
                    break;
                case Cryptography2.TSL.TrustServiceType.PCKCA:
                    result = "Niekwalifikowana usługa wydawania i podpisywania elektronicznych certyfikatów";
                    break;
                case Cryptography2.TSL.TrustServiceType.OCSP:
                    result = "Niekwalifikowana usługa OCSP (Online Certificate Status Protocol)";
                    break;
                case Cryptography2.TSL.TrustServiceType.CRL:
                    result = "Niekwalifikowana usługa wydawania i podpisywania list CRL (Certificate Revocation List)";
                    break;
                case Cryptography2.TSL.TrustServiceType.TSA:
                    result = "Niekwalifikowana usługa znakowania czasem";
                    break;
                // Both time-stamping texts in this stretch describe not-qualified services,
                // matching their NotQualified grouping in GetType(TrustServiceType).
                case Cryptography2.TSL.TrustServiceType.QCTSSTSA:
                    result = "Niekwalifikowana usługa znakowania czasem wydawcy kwalifikowanych certyfikatów elektronicznych do konserwacji zaawansowanych i kwalifikowanych podpisów i pieczęci elektronicznych zaświadczonych kwalifikowanym certyfikatem";
                    break;
                case Cryptography2.TSL.TrustServiceType.AdESQCandQESTSSTSA:
                    result = "Niekwalifikowana usługa znakowania czasem do konserwacji zaawansowanych i kwalifikowanych podpisów i pieczęci elektronicznych zaświadczonych kwalifikowanym certyfikatem";
                    break;
                case Cryptography2.TSL.TrustServiceType.EDS:
                    result = "Niekwalifikowana usługa doręczeń elektronicznych";
                    break;
                case Cryptography2.TSL.TrustServiceType.REMEDS:
                    result = "Niekwalifikowana usługa rejestrowanych doręczeń elektronicznych";
                    break;
                case Cryptography2.TSL.TrustServiceType.PSES:
                    result = "Niewalifikowana usługa konserwacji podpisów i pieczęci elektronicznych";
                    break;
                case Cryptography2.TSL.TrustServiceType.AdESValidation:
                    result = "Niekwalifikowana usługa walidacji podpisów i pieczęci elektronicznych";
                    break;
                case Cryptography2.TSL.TrustServiceType.AdESGeneration:
                    result = "Niekwalifikowana usługa składania i walidacji zaawansowanych podpisów i pieczęci elektronicznych";
                    break;
                case Cryptography2.TSL.TrustServiceType.RA:
                    result = "Usługa walidacji tożsamości dla usługi wydawania i podpisywania certyfikatów elektronicznych";
                    break;
                case Cryptography2.TSL.TrustServiceType.nothavingPKIidRA:
                    result = "Usługa walidacji tożsamości która nie może być potwierdzona kluczem publicznym PKI dla usługi wydawania i podpisywania certyfikatów elektronicznych";
                    break;
                case Cryptography2.TSL.TrustServiceType.ACA:
                    result = "Usługa wydawania i podpisywania elektronicznych certyfikatów atrybutów";
                    break;
                case Cryptography2.TSL.TrustServiceType.SignaturePolicyAuthority:
                    result = "Usługa wydawania i podpisywania polityk podpisu elektronicznego";
                    break;
                case Cryptography2.TSL.TrustServiceType.Archiv:
                    result = "Usługa archiwum elektronicznego";
                    break;
                case Cryptography2.TSL.TrustServiceType.nothavingPKIidArchiv:
                    result = "Usługa archiwum elektronicznego która nie może być potwierdzona kluczem publicznym PKI";
                    break;
                case Cryptography2.TSL.TrustServiceType.nothavingPKIidIdV:
                    result = "Usługa weryfikacji która nie może być potwierdzona kluczem publicznym PKI";
                    break;
                case Cryptography2.TSL.TrustServiceType.KEscrow:
                    result = "Usługa depozytu kluczy elektronicznych";
                    break;
                case Cryptography2.TSL.TrustServiceType.nothavingPKIidKEscrow:
                    result = "Usługa depozytu kluczy elektronicznych która nie może być potwierdzona kluczem publicznym PKI";
                    break;
                case Cryptography2.TSL.TrustServiceType.PPwd:
                    result = "Usługa wystawiania poświadczeń tożsamości opartych o PIN lub hasło";
                    break;
                // PPwd and nothavingPKIidPPwd return identical text, so the description alone
                // cannot tell the two apart; compare the enum values instead.
                case Cryptography2.TSL.TrustServiceType.nothavingPKIidPPwd:
                    result = "Usługa wystawiania poświadczeń tożsamości opartych o PIN lub hasło";
                    break;
                case Cryptography2.TSL.TrustServiceType.TLIssuer:
                    result = "Usługa wystawiania list TSL";
                    break;
                case Cryptography2.TSL.TrustServiceType.NationalRootCAQC:
                    result = "Usługa wystawiania certyfikatów dla krajowego głównego wydawcy (root ca) i krajowych dostawców kwalifkowanych usług zaufania";
                    break;
                case Cryptography2.TSL.TrustServiceType.unspecified:
                    result = "Usługa niezdefiniowana";
                    break;
                // The remaining cases describe values that no URI maps to: certificate-level
                // results and the unrecognised-service fallback.
                case Cryptography2.TSL.TrustServiceType.QualifiedCertificate:
                    result = "Kwalifikowany certyfikat podpisu elektronicznego";
                    break;
                case Cryptography2.TSL.TrustServiceType.NotQualifiedCertificate:
                    result = "Zaufany niekwalifikowany certyfikat podpisu elektronicznego";
                    break;
                case Cryptography2.TSL.TrustServiceType.NotTrustedCertificate:
                    result = "Niezaufany certyfikat podpisu elektronicznego";
                    break;
                // UnreconizedService, the URI lookup's default, has its own text, so a failed
                // lookup still gets a non-empty description.
                case Cryptography2.TSL.TrustServiceType.UnreconizedService:
                    result = "Nierozpoznana usługa zaufania";
                    break;
            }
            return result;
        }
    }
}
