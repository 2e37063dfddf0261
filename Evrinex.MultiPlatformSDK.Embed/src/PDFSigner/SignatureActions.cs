namespace Evrinex.MultiPlatformSDK.Embed.PDFSigner
{
    /// <summary>
    /// Possible actions for signing a PDF.
    /// </summary>
    public enum SignatureActions : ushort
    {
        /// <summary>
        /// Signing a PDF.
        /// </summary>
        Sign = 1,
        /// <summary>
        /// Adding initials to a PDF.
        /// </summary>
        Initial = 2
    }
}
