namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// Possible orientation option available for AcroForm fields.
    /// </summary>
    public enum OrientationOptions : int
    {
        /// <summary>
        /// No rotation (i.e. portrait).
        /// </summary>
        ZeroDegrees = 0,
        /// <summary>
        /// Rotate 90 degree (i.e. landscpe with the bottom toward the top of the document).
        /// </summary>
        NinetyDegrees = 90,
        /// <summary>
        /// Rotate 180 degrees.
        /// </summary>
        OneEightyDegrees = 180,
        /// <summary>
        /// Rotate 270 degrees (i.e. landscape with the bottom toward the right of the document).
        /// </summary>
        TwoSeventyDegrees = 270
    }
}
