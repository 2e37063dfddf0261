namespace Evrinex.MultiPlatformSDK.Embed.PDFVerfier
{
    /// <summary>
    /// Results after verifying the signatures in a PDF using the pDoc signature verifier.
    /// </summary>
    public interface ISignatureVerificationDetails
    {
        /// <summary>
        /// Gets the results after verifying a PDF document's signature and integrity.
        /// </summary>
        SignatureVerificationResults Result { get;}

        /// <summary>
        /// Gets any potential message provided on the results of a signature verification.
        /// </summary>
        string Message { get;}

        /// <summary>
        /// Gets the revision of the signature verified.
        /// </summary>
        int Revision { get;}

        /// <summary>
        /// Gets the total number of signatures on a PDF.
        /// </summary>
        int TotalRevisions { get;}
    }
}
