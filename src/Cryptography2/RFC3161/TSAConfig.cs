/*
 * Holds the settings of one time-stamping authority as read-only values: where to send requests,
 * whether to go through a proxy, which policy and imprint algorithm to ask for, and how requests
 * are authorized, with the certificate used for that. The constructor stores its arguments without
 * checks, and the getters return them unchanged.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Cryptography2.RFC3161
{
    /// <summary>
    /// How a time-stamping authority wants its requests authorized (tags 0, 1, 2 of the TSA list).
    /// </summary>
    public enum TSAAuthorizationMode
    {
        /// <summary>
        /// The values 0, 1 and 2 follow the tag order of the list, so the members must keep this
        /// order.
        /// </summary>
        NotRequired,
        BySigner,
        ByOther
    }

    /// <summary>
    /// A time-stamping authority as the program calls it.
    /// </summary>
    public class TSAConfig
    {
        private Uri uri;
        private bool useProxy;
        private string policy;
        private string messageImprintAlgorithmOid;
        private TSAAuthorizationMode authorizationMode;
        private X509Certificate2 authorizingX509Certificate;

        public TSAConfig(Uri uri, bool useProxy, string policy, string messageImprintAlgorithmOid, TSAAuthorizationMode authorizationMode, X509Certificate2 authorizingX509Certificate)
        {
            this.uri = uri;
            this.useProxy = useProxy;
            this.policy = policy;
            this.messageImprintAlgorithmOid = messageImprintAlgorithmOid;
            this.authorizationMode = authorizationMode;
            this.authorizingX509Certificate = authorizingX509Certificate;
        }

        public Uri Uri { get { return uri; } }
        public bool UseProxy { get { return useProxy; } }
        public string Policy { get { return policy; } }
        public string MessageImprintAlgorithmOid { get { return messageImprintAlgorithmOid; } }
        public TSAAuthorizationMode AuthorizationMode { get { return authorizationMode; } }
        public X509Certificate2 AuthorizingX509Certificate { get { return authorizingX509Certificate; } }
    }
}
