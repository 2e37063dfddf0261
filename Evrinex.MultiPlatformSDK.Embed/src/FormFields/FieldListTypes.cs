namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// Possible field list types of AcroForm fields.
    /// </summary>
    public enum FieldListTypes : int
    {
        /// <summary>
        /// A valid field list has not been assigned.
        /// </summary>
        None = 0,
        /// <summary>
        /// The Include mode is invalid because this value is used to indicate that all form fields, including new fields, are included in the field list. 
        /// </summary>
        All = 1,
        /// <summary>
        /// Indicates that form fields specified in the field list will be excluded.
        /// </summary>
        Exclude = 2,
        /// <summary>
        /// Indicates that only form fields specified in the field list will be included.
        /// </summary>
        Include = 3
    }
}
