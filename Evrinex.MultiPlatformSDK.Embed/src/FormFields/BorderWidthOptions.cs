namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// Possible border thicknesses of an AcroForm field.
    /// </summary>
    public enum BorderWidthOptions : int
    {
        /// <summary>
        /// A thin border.
        /// </summary>
        Thin = 1,
        /// <summary>
        /// A medium border.
        /// </summary>
        Medium = 2,
        /// <summary>
        /// A thick border.
        /// </summary>
        Thick = 3
    }
}
