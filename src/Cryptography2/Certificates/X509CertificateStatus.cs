namespace Cryptography2.Certificates
{
    /// <summary>
    /// Status of a certificate check. The order is the severity: the highest value wins, and each
    /// Chain... value is its plain form + 5.
    /// </summary>
    public enum X509CertificateStatus
    {
        Valid,
        SignatureNotValid,
        TimeNotValid,
        ChainNotBuild,
        CrlNotFound,
        CrlTimeNotValid,
        Revoked,
        Hold,
        CryptographyNotValid,
        ChainTimeNotValid,
        ChainCrlNotFound,
        ChainCrlTimeNotValid,
        ChainRevoked,
        ChainHold,
        ChaintCryptographyNotValid,
        TSLNotFound
    }
}
