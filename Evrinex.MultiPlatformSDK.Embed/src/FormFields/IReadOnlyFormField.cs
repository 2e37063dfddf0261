namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    using System.Collections.Generic;

    /// <summary>
    /// Interface to the AcroForm approval settings and FieldLists. 
    /// </summary>
    public interface IReadOnlyFormField
    {
        /// <summary>
        /// Gets or sets the list of fields that should be included or excluded during the signing process.
        /// </summary>
        FieldListTypes FieldListType { get; set; }

        /// <summary>
        /// Gets a list of fields that should be excluded or included during the signing process.
        /// </summary>
        List<string> FieldList { get; }

        /// <summary>
        /// Gets the error message of the AddField or RemoveField function.
        /// </summary>
        string ErrorMessage { get;}

        /// <summary>
        /// Adds an AcroForm field to the field list that will be either included or excluded when the pDoc Designer signs a document.
        /// </summary>
        /// <param name="name">The AcroForm field name to be added to the flat list.</param>
        /// <returns>Indicating whether the field was successfully added to the list or not.</returns>
        bool AddField(string name);

        /// <summary>
        /// Removes an AcroForm field from the field list.
        /// </summary>
        /// <param name="name">The field name to remove from the list.</param>
        /// <returns>Indicating whether the field was removed from the list or not.</returns>
        bool RemoveField(string name);
    }
}
