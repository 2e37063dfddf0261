namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// Possible visibility option for an AcroForm field.
    /// </summary>
    public enum VisibilityOptions : int
    {
        /// <summary>
        /// Display the AcroForm field onscreen and when printed.
        /// </summary>
        Visible = 0,
        /// <summary>
        /// Do not process, display, or print the AcroForm field.
        /// </summary>
        Hidden = 1,
        /// <summary>
        /// Display the AcroForm field onscreen but do not have it print.
        /// </summary>
        VisiblePrintDisabled = 2,
        /// <summary>
        ///  Do not display the AcroForm field onscreen, and do have it print.
        /// </summary>
        HiddenPrintEnabled = 3
    }
}
