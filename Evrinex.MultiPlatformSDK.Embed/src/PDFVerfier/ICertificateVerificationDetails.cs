namespace Evrinex.MultiPlatformSDK.Embed.PDFVerfier
{
    /// <summary>
    /// Results after verifying a certificate in a signature in a PDF using the certificate verifier and the revocation number.
    /// </summary>
    public interface ICertificateVerificationDetails
    {
        /// <summary>
        /// Gets the result of the verification of the valid file, trust, and certificate correspondence, mathematically speaking.
        /// </summary>
        CertificateVerificationResults Result { get;}

        /// <summary>
        /// Gets any potential message provided on the results of the certificate verification.
        /// </summary>
        string Message { get;}
    }
}
