namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// Possible check mark styles of an AcroForm checkbox or radio button field.
    /// </summary>
    public enum CheckStyles : int
    {
        /// <summary>
        /// A check mark.
        /// </summary>
        Check = 0,
        /// <summary>
        /// A circle.
        /// </summary>
        Circle = 1,
        /// <summary>
        /// A cross.
        /// </summary>
        Cross = 2,
        /// <summary>
        /// A diamond.
        /// </summary>
        Diamond = 3,
        /// <summary>
        /// A square.
        /// </summary>
        Square = 4,
        /// <summary>
        /// A star.
        /// </summary>
        Star = 5
    }
}
