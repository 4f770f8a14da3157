/*
 * Lets .NET cryptography make and check RSA PKCS#1 v1.5 signatures over SHA-256, so that SignedXml
 * can resolve the rsa-sha256 method URL once Register has run. The constructor names the key,
 * digest and formatter types, and the two factory overrides return formatters fixed to SHA-256.
 */
using System.Security.Cryptography;

namespace Cryptography2.CSP
{
    /// <summary>
    /// The RSA PKCS#1 v1.5 signature with SHA-256 (xmldsig-more#rsa-sha256) for SignedXml.
    /// </summary>
    public class RSAPKCS1SHA256SignatureDescription : SignatureDescription
    {
        public const string XmlDsigRSASHA256Url = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";

        public RSAPKCS1SHA256SignatureDescription()
        {
            KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
            DigestAlgorithm = typeof(SHA256Managed).FullName;
            FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
            DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
        }

        public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
        {
            RSAPKCS1SignatureDeformatter deformatter = new RSAPKCS1SignatureDeformatter(key);
            // The deformatter must be told the hash algorithm before it can verify a signature.
            deformatter.SetHashAlgorithm("SHA256");
            return deformatter;
        }

        public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
        {
            RSAPKCS1SignatureFormatter formatter = new RSAPKCS1SignatureFormatter(key);
            formatter.SetHashAlgorithm("SHA256");
            return formatter;
        }

        /// <summary>
        /// Registers this description for the rsa-sha256 signature method.
        /// </summary>
        public static void Register()
        {
            // Maps the URL to this type in CryptoConfig, which SignedXml consults, so this must
            // run before signing or checking.
            CryptoConfig.AddAlgorithm(typeof(RSAPKCS1SHA256SignatureDescription), XmlDsigRSASHA256Url);
        }
    }
}
