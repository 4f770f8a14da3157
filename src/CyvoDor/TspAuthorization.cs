namespace CyvoDor
{
    /// <summary>
    /// How a request to a TSA of the list is authorized; 0 is none.
    /// </summary>
    public enum TspAuthorization
    {
        UseCertificateDigitalSignature = 1,
        UseCertificateLocalStore = 2
    }
}
