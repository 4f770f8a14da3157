namespace Cryptography2.Certificates
{
    /// <summary>
    /// Status of a certificate check. The order is the severity: the highest value wins, and each
    /// Chain... value of the CRL and cryptography checks is its plain form + 5
    /// (Certificate.Verify maps TimeNotValid to ChainTimeNotValid by name).
    /// </summary>
    public enum X509CertificateStatus
    {
        Valid,
        SignatureNotValid,
        TimeNotValid,
        ChainNotBuild,
        ChainTimeNotValid,
        CrlNotFound,
        CrlTimeNotValid,
        Revoked,
        Hold,
        CryptographyNotValid,
        ChainCrlNotFound,
        ChainCrlTimeNotValid,
        ChainRevoked,
        ChainHold,
        ChaintCryptographyNotValid,
        TSLNotFound
    }
}
