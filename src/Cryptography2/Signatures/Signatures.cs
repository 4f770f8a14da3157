using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Cryptography2.TSL;

namespace Cryptography2.Signatures
{
    /// <summary>
    /// Values here overlap on purpose: each subindication group restarts at 0, so a subindication
    /// shares its number with a top-level result. For example, FORMAT_FAILURE,
    /// SIG_CONSTRAINTS_FAILURE and TOTAL_PASSED are all 0, and HASH_FAILURE equals TOTAL_FAILED
    /// (1). Equality tests and switch labels cannot tell these apart, so keep the result and its
    /// subindication in separate fields.
    /// </summary>
    public enum SignatureStatus
    {
        TOTAL_PASSED,
        TOTAL_FAILED,
        INDETERMINATE,

        /// <summary>
        /// Restarting at 0 keeps these ordinals equal to TotalFailedStatusSubIndication (0 to 3),
        /// so a cast between the two enums keeps the same name as long as both orders stay in step.
        /// </summary>
        FORMAT_FAILURE = 0,	     // subindication of TOTAL_FAILED
        HASH_FAILURE,            // subindication of TOTAL_FAILED
        SIG_CRYPTO_FAILURE,		 // subindication of TOTAL_FAILED
        REVOKED,                 // subindication of TOTAL_FAILED

        /// <summary>
        /// Restarting at 0 keeps these ordinals equal to IndeterminateStatusSubIndication (0 to 18,
        /// GENERIC = 18). Adding or moving a member here or there breaks casts between them.
        /// </summary>
        SIG_CONSTRAINTS_FAILURE = 0,       // subindication of INDETERMINATE
        CHAIN_CONSTRAINTS_FAILURE,         // subindication of INDETERMINATE
        CERTIFICATE_CHAIN_GENERAL_FAILURE, // subindication of INDETERMINATE
        CRYPTO_CONSTRAINTS_FAILURE,        // subindication of INDETERMINATE
        EXPIRED,			               // subindication of INDETERMINATE
        NOT_YET_VALID,                     // subindication of INDETERMINATE
        POLICY_PROCESSING_ERROR,           // subindication of INDETERMINATE
        SIGNATURE_POLICY_NOT_AVAILABLE,    // subindication of INDETERMINATE
        TIMESTAMP_ORDER_FAILURE,	       // subindication of INDETERMINATE
        NO_SIGNING_CERTIFICATE_FOUND,	   // subindication of INDETERMINATE
        NO_CERTIFICATE_CHAIN_FOUND,        // subindication of INDETERMINATE
        REVOKED_NO_POE,		               // subindication of INDETERMINATE
        REVOKED_CA_NO_POE,	               // subindication of INDETERMINATE
        OUT_OF_BOUNDS_NO_POE,	           // subindication of INDETERMINATE
        CRYPTO_CONSTRAINTS_FAILURE_NO_POE, // subindication of INDETERMINATE
        NO_POE,			                   // subindication of INDETERMINATE
        TRY_LATER,		                   // subindication of INDETERMINATE
        SIGNED_DATA_NOT_FOUND,             // subindication of INDETERMINATE
        GENERIC,			               // subindication of INDETERMINATE

        /// <summary>
        /// This continues from GENERIC, so its value is 19 and it collides with no other member.
        /// </summary>
        NOSUBINDICATION,
    }
    /// <summary>
    /// Mirrors the INDETERMINATE block of SignatureStatus member for member. Its values are also 0
    /// to 18, so the order must match.
    /// </summary>
    public enum IndeterminateStatusSubIndication
    {
        SIG_CONSTRAINTS_FAILURE,           // subindication of INDETERMINATE
        CHAIN_CONSTRAINTS_FAILURE,         // subindication of INDETERMINATE
        CERTIFICATE_CHAIN_GENERAL_FAILURE, // subindication of INDETERMINATE
        CRYPTO_CONSTRAINTS_FAILURE,        // subindication of INDETERMINATE
        EXPIRED,			               // subindication of INDETERMINATE
        NOT_YET_VALID,                     // subindication of INDETERMINATE
        POLICY_PROCESSING_ERROR,           // subindication of INDETERMINATE
        SIGNATURE_POLICY_NOT_AVAILABLE,    // subindication of INDETERMINATE
        TIMESTAMP_ORDER_FAILURE,	       // subindication of INDETERMINATE
        NO_SIGNING_CERTIFICATE_FOUND,	   // subindication of INDETERMINATE
        NO_CERTIFICATE_CHAIN_FOUND,        // subindication of INDETERMINATE
        REVOKED_NO_POE,		               // subindication of INDETERMINATE
        REVOKED_CA_NO_POE,	               // subindication of INDETERMINATE
        OUT_OF_BOUNDS_NO_POE,	           // subindication of INDETERMINATE
        CRYPTO_CONSTRAINTS_FAILURE_NO_POE, // subindication of INDETERMINATE
        NO_POE,			                   // subindication of INDETERMINATE
        TRY_LATER,		                   // subindication of INDETERMINATE
        SIGNED_DATA_NOT_FOUND,             // subindication of INDETERMINATE
        GENERIC,			               // subindication of INDETERMINATE
    }
    /// <summary>
    /// Mirrors the TOTAL_FAILED block of SignatureStatus. Its values are 0 to 3, with REVOKED = 3.
    /// </summary>
    public enum TotalFailedStatusSubIndication
    {
        FORMAT_FAILURE,		     // subindication of TOTAL_FAILED
        HASH_FAILURE,            // subindication of TOTAL_FAILED
        SIG_CRYPTO_FAILURE,		 // subindication of TOTAL_FAILED
        REVOKED,                 // subindication of TOTAL_FAILED
    }
}
