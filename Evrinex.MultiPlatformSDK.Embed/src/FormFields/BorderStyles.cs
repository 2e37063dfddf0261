namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// Possible border styles of an AcroForm field.
    /// </summary>
    public enum BorderStyles : int
    {
        /// <summary>
        /// A solid border that just surrounds the rectangle of the widget annotation.
        /// </summary>
        Solid = 0,
        /// <summary>
        /// A dashed border drawn in the dash pattern. 
        /// </summary>
        Dashed = 1,
        /// <summary>
        /// A beveled border, which inside color parameter is ignored.
        /// </summary>
        Beveled = 2,
        /// <summary>
        /// An inset border, which inside color parameter is ignored.
        /// </summary>
        Inset = 3,
        /// <summary>
        /// An underline, which just draws a line at the bottom of the widget annotation.
        /// </summary>
        Underlined = 4
    }
}
