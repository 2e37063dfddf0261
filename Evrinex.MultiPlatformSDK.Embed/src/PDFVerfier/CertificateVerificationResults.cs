namespace Evrinex.MultiPlatformSDK.Embed.PDFVerfier
{
    /// <summary>
    /// Results after verifying the signatures in a PDF using the certificate verifier and revocation number.
    /// </summary>
    public enum CertificateVerificationResults : int
    {
        /// <summary>
        /// Verification of the certificate signature failed, i.e. no correspondence was found between the public key and the hash value provided. 
        /// </summary>
        VerificationFailed = 0,
        /// <summary>
        /// Verification of the certificate signature was successful. In other words, the signature was verified to make sure that the signature is legal and that a valid CA (certificate authority) trusts it.
        /// </summary>
        VerificationPassed = 1
    }

}
