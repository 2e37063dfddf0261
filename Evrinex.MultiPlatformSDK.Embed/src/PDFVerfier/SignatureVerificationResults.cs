namespace Evrinex.MultiPlatformSDK.Embed.PDFVerfier
{
    /// <summary>
    /// Possible results after verifying the signatures in a PDF using the pDoc signature verifier.
    /// </summary>
    public enum SignatureVerificationResults : int
    {
        /// <summary>
        /// The signature verification was successful and payload of the signature hasn’t been tampered with.
        /// </summary>
        SignatureValidDocumentNotChanged = 1,
        /// <summary>
        /// The signature verification was successful and payload of the signature hasn’t been tampered with, however, the document has since been altered.
        /// </summary>
        SignatureValidDocumentChanged = 2,
        /// <summary>
        /// The signature verification has failed either mathematically and / or the public key of the effected certificate has been revoked.
        /// </summary>
        SignatureInvalid = 3
    }
}
