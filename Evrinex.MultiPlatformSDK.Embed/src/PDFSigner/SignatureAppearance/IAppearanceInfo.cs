namespace Evrinex.MultiPlatformSDK.Embed.PDFSigner.SignatureAppearance
{
    using System.Drawing;

    /// <summary>
    /// Configurable parameters for a user signature's visual appearance.
    /// </summary>
    public interface IAppearanceInfo
    {
        /// <summary>
        /// Gets or sets the signature image that will appear on the PDF where the signature will be embedded.
        /// </summary>
        Image SignatureImage { get; set;}

        /// <summary>
        /// Gets or sets the signature image in bytes that will appear on the PDF where the signature will be embedded.
        /// </summary>
        byte[] SignatureData { get; set;}

        /// <summary>
        /// Gets or sets the visual location or placement of an image signature. 
        /// </summary>
        SignatureImageOptions SignatureImageOption { get; set;}

        /// <summary>
        /// Gets or sets whether the signer name will display when the pDoc Designer signs a document.
        /// </summary>
        bool ShowSignerName { get; set;}

        /// <summary>
        /// Gets or sets whether the appearance of a signature on a PDF will be rendered by the pDoc Designer or by the PDF reader.
        /// </summary>
        bool EnablepDocAppearance { get; set;}

        /// <summary>
        /// Gets or sets whether the reason for the signing will display when the pDoc Designer signs a document.
        /// </summary>
        bool ShowReason { get; set;}

        /// <summary>
        /// Gets or sets whether the location of signing will display when the pDoc Designer signs a document.
        /// </summary>
        bool ShowLocation { get; set;}

        /// <summary>
        /// Gets or sets the additional information besides the signer name, reason for signing, location of signing that will display when the pDoc Designer signs a document.
        /// </summary>
        string CustomText { get; set;}
    }
}
