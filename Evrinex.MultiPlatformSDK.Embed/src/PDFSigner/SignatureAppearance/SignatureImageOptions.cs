namespace Evrinex.MultiPlatformSDK.Embed.PDFSigner.SignatureAppearance
{
    /// <summary>
    /// Visual placement of a signature for a PDF when signing a document.
    /// </summary>
    public enum SignatureImageOptions : int
    {
        /// <summary>
        /// Place the signature image beside the note with the signer name, signer logo, signature timestamp, etc.
        /// </summary>
        ImageBesideDetails = 1,
        /// <summary>
        /// Place the signature image behind the note with the signer name, signer logo, signature timestamp, etc.
        /// </summary>
        ImageBehindDetails = 2,
        /// <summary>
        /// Show only the image when signing a PDF.
        /// </summary>
        ImageOnly = 3,
        /// <summary>
        /// The pDoc Designer will attempt to determine where to place the signature on the signature AcroForm.
        /// </summary>
        Automatic = 4
    }
}
