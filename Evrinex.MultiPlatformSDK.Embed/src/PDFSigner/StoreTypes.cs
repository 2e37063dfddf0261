namespace Evrinex.MultiPlatformSDK.Embed.PDFSigner
{
    /// <summary>
    /// There is no zero member, so default(StoreTypes) is not a named store type.
    /// </summary>
    public enum StoreTypes : int
    {
        /// <summary>
        /// Indicates that the certificate store is a PKCS12 file.
        /// </summary>
        PFX = 1
    }
}
