/*
 * Holds the thirteen status URIs as string constants and turns a URI read from a trusted list into
 * a TrustServiceStatusType through one switch over those same constants. The class keeps no state,
 * so callers can compare against the constants directly or call GetStatus in any order.
 */
namespace Cryptography2.TSL
{
    /// <summary>
    /// Maps the ETSI service status URIs of a trusted list to TrustServiceStatusType, as
    /// TrustService.GetType maps the service type URIs.
    /// </summary>
    public static class TrustServiceStatus
    {
        /// <summary>
        /// Each constant is matched against the whole URI, so these values must stay exactly as a
        /// list writes them; a change of case or a trailing slash makes a URI miss its case.
        /// </summary>
        public const string UnderSupervision = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/undersupervision";
        public const string SupervisionOfServiceInCessation = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionincessation";
        public const string SupervisionCeased = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionceased";
        public const string SupervisionRevoked = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/supervisionrevoked";
        public const string Accredited = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accredited";
        public const string AccreditationCeased = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accreditationceased";
        public const string AccreditationRevoked = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/accreditationrevoked";
        public const string Granted = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/granted";
        /// <summary>
        /// Withdrawn has no case of its own in GetStatus; its URI falls to the default branch and
        /// still yields Withdrawn.
        /// </summary>
        public const string Withdrawn = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/withdrawn";
        public const string SetByNationalLaw = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/setbynationallaw";
        public const string RecognizedAtNationalLevel = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/recognisedatnationallevel";
        public const string DeprecatedByNationalLaw = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/deprecatedbynationallaw";
        public const string DeprecatedAtNationalLevel = "http://uri.etsi.org/TrstSvc/TrustedList/Svcstatus/deprecatedatnationallevel";

        /// <summary>
        /// Finds the status by exact string match. An unknown URI gives Withdrawn, a status that no
        /// check trusts.
        /// </summary>
        public static TrustServiceStatusType GetStatus(string uri)
        {
            // A C# switch on a string compares ordinally and case-sensitively, and a null uri
            // matches no case, so it also reaches default.
            switch (uri)
            {
                case UnderSupervision: return TrustServiceStatusType.UnderSupervision;
                case SupervisionOfServiceInCessation: return TrustServiceStatusType.SupervisionOfServiceInCessation;
                case SupervisionCeased: return TrustServiceStatusType.SupervisionCeased;
                case SupervisionRevoked: return TrustServiceStatusType.SupervisionRevoked;
                case Accredited: return TrustServiceStatusType.Accredited;
                case AccreditationCeased: return TrustServiceStatusType.AccreditationCeased;
                case AccreditationRevoked: return TrustServiceStatusType.AccreditationRevoked;
                case Granted: return TrustServiceStatusType.Granted;
                case SetByNationalLaw: return TrustServiceStatusType.SetByNationalLaw;
                case RecognizedAtNationalLevel: return TrustServiceStatusType.RecognizedAtNationalLevel;
                case DeprecatedByNationalLaw: return TrustServiceStatusType.DeprecatedByNationalLaw;
                case DeprecatedAtNationalLevel: return TrustServiceStatusType.DeprecatedAtNationalLevel;
                // This branch serves both the Withdrawn URI and every unmatched one, empty text
                // included, so a caller that must tell an unknown URI apart has to compare it with
                // the constants itself.
                default: return TrustServiceStatusType.Withdrawn;
            }
        }
    }
}
