namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// Possible text alignments of an AcroForm textbox field.
    /// </summary>
    public enum TextAlignOptions : int
    {
        /// <summary>
        /// Text is aligned to the left.
        /// </summary>
        Left = 0,
        /// <summary>
        /// Text is centered.
        /// </summary>
        Center = 1,
        /// <summary>
        /// Text is aligned to the right.
        /// </summary>
        Right = 2
    }
}
