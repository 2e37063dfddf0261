namespace Evrinex.MultiPlatformSDK.Embed.PDFDocuments
{
    /// <summary>
    /// Possible AcroForm field types supported in PDFDesigner.
    /// </summary>
    internal enum FieldTypesEx : int
    {
        /// <summary>
        /// The AcroForm field is unknown.
        /// </summary>
        None = 0,
        /// <summary>
        /// The AcroForm field is a button.
        /// </summary>
        Button = 1,
        /// <summary>
        /// The AcroForm field is a checkbox.
        /// </summary>
        CheckBox = 2,
        /// <summary>
        /// The AcroForm field is a radio button.
        /// </summary>
        RadioButton = 3,
        /// <summary>
        /// The AcroForm field is a textbox.
        /// </summary>
        TextBox = 4,
        /// <summary>
        /// The AcroForm field is a listbox.
        /// </summary>
        ListBox = 5,
        /// <summary>
        /// The AcroForm field is a combobox (dropdown menu).
        /// </summary>
        ComboBox = 6,
        /// <summary>
        /// The AcroForm field is a signature field regardless of whether it is signed or unsigned.
        /// </summary>
        Signature = 7
    }
}
