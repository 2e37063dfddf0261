namespace Evrinex.MultiPlatformSDK.Embed.PDFSigner
{
    /// <summary>
    /// Interface to certificate used to sign a PDF.
    /// </summary>
    public interface ICertificateInfo
    {
        /// <summary>
        /// Gets or sets the certificate data. Certificate data must be in PFX format.
        /// </summary>
        byte[] CertificateData
        {
            // The signer expects PFX bytes; any other format is not read as a certificate.
            get;
            set;
        }
    }
}
