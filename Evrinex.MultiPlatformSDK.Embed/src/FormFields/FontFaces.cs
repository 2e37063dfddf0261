namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// Possible font faces of an AcroForm textbox field.
    /// </summary>
    public enum FontFaces : int
    {
        /// <summary>
        /// No font set.
        /// </summary>
        NotSupported = 0,
        /// <summary>
        /// Courier font.
        /// </summary>
        Courier = 1,
        /// <summary>
        /// Courier font oblique.
        /// </summary>
        CourierOblique = 2,
        /// <summary>
        /// Courier font bold.
        /// </summary>
        CourierBold = 3,
        /// <summary>
        /// Courier font bold oblique.
        /// </summary>
        CourierBoldOblique = 4,
        /// <summary>
        /// Helvetica font.
        /// </summary>
        Helvetica = 5,
        /// <summary>
        /// Helvetica font oblique.
        /// </summary>
        HelveticaOblique = 6,
        /// <summary>
        /// Helvetica font bold.
        /// </summary>
        HelveticaBold = 7,
        /// <summary>
        /// Helvetica font bold oblique.
        /// </summary>
        HelveticaBoldOblique = 8,
        /// <summary>
        /// Times Roman font.
        /// </summary>
        TimesRoman = 9,
        /// <summary>
        /// Times Roman font italic.
        /// </summary>
        TimesItalic = 10,
        /// <summary>
        /// Times Roman font bold.
        /// </summary>
        TimesBold = 11,
        /// <summary>
        /// Times Roman font bold italic.
        /// </summary>
        TimesBoldItalic = 12,
        /// <summary>
        /// Symbol font.
        /// </summary>
        Symbol = 13,
        /// <summary>
        /// Adobe Pi font.
        /// </summary>
        AdobePi = 14
    }
}
