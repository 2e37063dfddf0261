namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    using System.Drawing;
    /// <summary>
    /// Interface for the editable style properties of a PDF AcroForm.
    /// </summary>
    public interface IFormFieldStyle
    {
        /// <summary>
        /// Gets or sets the form field border color.
        /// </summary>
        Color BorderColor { get; set; }

        /// <summary>
        /// Gets or sets the thickness of the form field border.
        /// </summary>
        BorderWidthOptions BorderWidth { get; set; }
        
        /// <summary>
        /// Gets or sets the border style of the form field. Pdf supports several border styles.
        /// </summary>
        BorderStyles BorderStyle { get; set; }

        /// <summary>
        /// Gets or sets the background color in which the form field will be filled.
        /// </summary>
        Color FillColor { get; set; }

        /// <summary>
        /// Gets or sets the font size of the form field if the field is a textbox.
        /// </summary>
        ushort FontSize { get; set; }

        /// <summary>
        /// Gets or sets the font color of the form field if the field is a textbox.
        /// </summary>
        Color FontColor { get; set; }

        /// <summary>
        /// Gets or sets the font face of the form field if the field is a text box.
        /// </summary>
        FontFaces FontFace { get; set; }
    }
}
