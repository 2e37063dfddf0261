namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// Interface for the editable metadata properties of an AcroForm
    /// </summary>
    public interface IFormFieldMetadata
    {
        /// <summary>
        /// Gets or sets the unique name of the form field.
        /// </summary>
        string FieldName { get; set; }

        /// <summary>
        /// Gets or sets the page number of the PDF in which the field appears.
        /// </summary>
        int PageNumber { get; set; }

        /// <summary>
        /// Gets or sets the starting X coordinate of the form field. Requires that coordinates are in pdf unit of measurement.
        /// </summary>
        float StartingX { get; set; }

        /// <summary>
        /// Gets or sets the starting Y coordinate of the form field. Requires that coordinates are in pdf unit of measurement.
        /// </summary>
        float StartingY { get; set; }

        /// <summary>
        /// Gets or sets the width of the form field.
        /// </summary>
        float Width { get; set; }

        /// <summary>
        /// Gets or sets the Height of the field.
        /// </summary>
        float Height { get; set; }

        /// <summary>
        /// Gets or sets the tooltip that will be displayed when the mouse hovers over a AcroForm field.
        /// </summary>
        string Tooltip { get; set; }

        /// <summary>
        /// Gets or sets the visibility options for the AcroForm field.
        /// </summary>
        VisibilityOptions Visibility { get; set; }

        /// <summary>
        /// Gets or sets the orientation options for the AcroForm field.
        /// </summary>
        OrientationOptions Orientation { get; set; }

        /// <summary>
        /// Gets or sets whether a field is read-only.
        /// </summary>
        bool ReadOnly { get; set; }

        /// <summary>
        /// Gets or sets whether a field is required when submitted.
        /// </summary>
        bool Required { get; set; }

        /// <summary>
        /// Gets or sets whether any modification (move, rotate, fill data, etc.) of the AcroForm field is not permitted.
        /// </summary>
        bool Locked { get; set; }
    }
}
