namespace Evrinex.MultiPlatformSDK.Embed.PDFSigner
{
    /// <summary>
    /// Interface to helper info on signing a PDF.
    /// </summary>
    public interface IStoreInfo
    {
        /// <summary>
        /// Gets or sets the store type of signing key on a Window's machine (WINDOWS_CC property in the configuration settings).
        /// </summary>
        StoreTypes StoreType
        {
            // PFX is the only store type defined, so this value decides how PFXData is read.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the PFX data containing the certificate used to sign a PDF.
        /// </summary>
        byte[] PFXData
        {
            // These bytes only matter when StoreType is PFX, and Password must open them.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the password for the certificate.
        /// </summary>
        string Password
        {
            get;
            set;
        }
    }
}
