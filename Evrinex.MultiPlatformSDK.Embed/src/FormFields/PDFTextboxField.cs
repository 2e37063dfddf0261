/*
 * Adds, removes, fills and reads text-box form fields in a PDF held by a PDFDocument, using
 * iTextSharp's reader, stamper and AcroFields. Callers set this class's properties and the
 * Metadata and Style settings, then call a public method. That method clears ErrorMessage and runs
 * its checks in a fixed order; on the first failure it stores a message and returns false, or null
 * from GetValue. Each write goes through a PdfStamper into a MemoryStream whose bytes are handed
 * back with UpdateBytes. Private helpers build flags, styles and appearance streams, and
 * SetFieldFlags copies a stored field's settings into the shared instance fields.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;

namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// One instance is tied to the PDFDocument given to the constructor and can be reused. Settings
    /// stay on the object between calls, and Add and Fill reset them through ClearTextField only
    /// when they succeed.
    /// </summary>
    public class PDFTextBoxField : PDFFormField
    {
        #region *** Class Error Messages ***

        /// <summary>
        /// These messages are stored in _errorMessage when a check fails, and callers read them
        /// through ErrorMessage; the public methods report failures this way instead of throwing.
        /// </summary>
        private const string ERROR_MSG_BAD_DOC = "PDF Document load failed, invalid document may have been provided.";
        private const string ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD = "Failed to add field, the field name specified is null or empty.";
        private const string ERROR_MSG_FIELD_NAME_NULL_EMPTY_DELETE = "Failed to delete field, the field name specified is null or empty.";
        private const string ERROR_MSG_FIELD_NAME_NULL_EMPTY_FILL = "Failed to fill the field, the field name specified is null or empty.";
        private const string ERROR_MSG_FIELD_VALUE_NULL_EMPTY_ADD = "Failed to fill the field, the field value specified is null or empty.";
        private const string ERROR_MSG_BAD_PAGE_NUMBER = "Invalid page number specified.";
        private const string ERROR_MSG_BAD_PARAMS1 = "Failed to add field,invalid field location OR size parameter(s) specified.";
        private const string ERROR_MSG_BAD_PARAMS2 = "Failed to add field,location OR size parameter(s) specified are larger than the PDF page coordinates.";
        private const string ERROR_MSG_SIGNED_DOC_DELETE = "Failed to delete the field,deleting field is not permitted on a signed document.";
        private const string ERROR_MSG_SIGNED_DOC_ADD = "Failed to add the field, adding field is not permitted on a signed document.";
        private const string ERROR_MSG_BAD_FIELD_NAME_ADD = "Failed to add the field, the field name specified is already in use with a different field type.";
        private const string ERROR_MSG_FIELD_NAME_NOT_EXIST = "The document does not contain the specified  field.";
        private const string ERROR_MSG_FIELD_READ_ONLY_SET_STATE = "Failed to fill the field, the specified field is read only.";
        private const string ERROR_MSG_PERMISSIONS = "Failed to perform requested operation, the document does not have required permissions.";
        private const string ERROR_MSG_LIMIT_EXCEEDED = "Specified value has exceeded the allowed character limit value";
        private const string ERROR_MSG_ADOBE_CLONE_FIELD_NOT_SUPPORTED = "Failed to add field, field with same name which was created in other PDF creator already exist.";
        /// <summary>
        /// The comb range 1 to 999 and the character-limit range 1 to 1000000000 are the bounds Add
        /// tests for a limit that was assigned through its property.
        /// </summary>
        private const string ERROR_MSG_TEXT_COMB_LIMIT = "Failed to add field, the value entered must be between 1 and 999.";
        private const string ERROR_MSG_TEXT_CHAR_LIMIT = "Failed to add field, the value entered must be between 1 to 1000000000.";
        private const string ERROR_MSG_BAD_FIELD_NAME_FILL = "Failed to fill the field, the field name specified is already in use with a different field type.";


        #endregion

        #region*** Local Class Variables ***

        /// <summary>
        /// Set to null at the start of every public method and filled on the first failed check or
        /// caught exception, so it only describes the most recent call.
        /// </summary>
        private string _errorMessage;
        /// <summary>
        /// Holds the bytes from the last stamper close; the same array is passed to UpdateBytes, so
        /// it matches what the PDFDocument now contains.
        /// </summary>
        private byte[] _pdfdocument;
        /// <summary>
        /// Text used as the field's DV and V when adding. SetFieldFlags overwrites it with the
        /// value read from the document, and GetValue then returns that value.
        /// </summary>
        private string _defaultValue;
        /// <summary>
        /// Its integer value is written straight into Q and TextField.Alignment in several places,
        /// and SetFieldFlags maps Q values 1 and 2 back to Center and Right.
        /// </summary>
        private TextAlignOptions _textAlignOpttions;
        /// <summary>
        /// Zero means no comb. SetFieldFlags loads both this field and _characterLimit from the
        /// same MaxLen entry.
        /// </summary>
        private uint _combCharacters;
        /// <summary>
        /// Zero means no limit; a nonzero value becomes the field's MaxLen and caps the length of
        /// the default and filled text.
        /// </summary>
        private uint _characterLimit;
        /// <summary>
        /// When false, Add sets the DoNotScroll flag. SetFieldFlags sets it to true when a loaded
        /// field lacks that flag.
        /// </summary>
        private bool _scrollText;
        private bool _passwordField;
        private bool _multiline;
        /// <summary>
        /// Source of every PdfReader these methods use and the target of UpdateBytes after each
        /// write.
        /// </summary>
        private PDFDocument _pdfDocument;
        /// <summary>
        /// Turned on by the CharacterLimit setter whatever value is assigned. Assigning 0 therefore
        /// makes Add fail with the character-limit range message; it does not mean no limit.
        /// </summary>
        private bool _applyCharLimit;
        /// <summary>
        /// Turned on by the CombCharacters setter. Add range-checks the comb count only when no
        /// character limit was assigned, because the limit check runs first.
        /// </summary>
        private bool _applyCombLimit;


        #endregion

        #region*** Default Constructor / Destructors ***

        /// <summary>
        /// Override the default constructor
        /// <param name="pdfDocument">Current loaded PDF document</param>
        /// </summary>
        public PDFTextBoxField(PDFDocument pdfDocument)
        {
            // Resetting first gives this class's settings their defaults, including an empty
            // default value rather than null, before the document is attached.
            ClearTextField();
            _pdfDocument = pdfDocument;
        }
        #endregion

        #region*** Class Properties ***

        /// <summary>
        /// Set the DefaultValue Texbox control property.
        /// Descritption:
        /// Represents the default value of the control.
        /// </summary>
        public string DefaultValue { get { return _defaultValue; } set { _defaultValue = value; } }

        /// <summary>
        /// Set the TextAlign Texbox control property.
        /// Descritption:
        /// Represents how the control text is aligned.
        /// </summary>
        public TextAlignOptions TextAlign { get { return _textAlignOpttions; } set { _textAlignOpttions = value; } }

        /// <summary>
        /// Set the IsPasswordField Texbox control property.
        /// Descritption:
        /// Specifies if user will see the text typed for this control.
        /// </summary>
        public bool IsPasswordField { get { return _passwordField; } set { _passwordField = value; } }

        /// <summary>
        /// Set the IsMultiline Texbox control property.
        /// Descritption:
        /// Specifies if the control is multiline.
        /// </summary>
        public bool IsMultiline { get { return _multiline; } set { _multiline = value; } }

        /// <summary>
        /// Set the CharacterLimit Texbox control property.
        /// Descritption:
        /// Represents how many characters the user can enter into the control.
        /// </summary>
        public uint CharacterLimit { get { return _characterLimit; } set { _applyCharLimit = true; _characterLimit = value; } }

        /// <summary>
        /// Set the ScrollText Texbox control property.
        /// Descritption:
        /// Represents if the text entered in the control will scroll past the width of the control.
        /// </summary>
        public bool ScrollText { get { return _scrollText; } set { _scrollText = value; } }

        /// <summary>
        /// Set the CombCharacters Texbox control property.
        /// Descritption:
        /// Represents if the text entered will be spaced apart by given USI.
        /// </summary>
        public uint CombCharacters { get { return _combCharacters; } set { _applyCombLimit = true; _combCharacters = value; } }

        /// <summary>
        /// Gets the latest error message.
        /// </summary>
        public string ErrorMessage { get { return _errorMessage; } }


        #endregion

        #region*** Public Methods ***

        /// <summary>
        /// Add a TextField type form-field to the PDF document.
        /// </summary>
        /// <returns>True if the field was added to the document.</returns>
        public override bool Add()
        {
            // Clearing here means a successful call leaves ErrorMessage null.
            _errorMessage = null;
            byte[] newDoc = null;
            // Declared outside the try so both the precondition checks and the stamping block can
            // use them.
            iTextSharp.text.pdf.PdfReader pdfReader = null;
            iTextSharp.text.pdf.PdfStamper pdfStamper = null;

            try
            {
                // Metadata positions are in PDF units with y counted down from the top of the
                // page; the rectangle built for the widget flips y using the page height.
                float x = Metadata.StartingX;
                float y = Metadata.StartingY;
                float w = Metadata.Width;
                float h = Metadata.Height;
                // The far corner of the field, used both in the bounds check and as the second
                // corner of the widget rectangle.
                float endingX = x + w;
                float endingY = y + h;
                float pageH = 0;
                float pageW = 0;
                // The orientation's numeric value is treated as degrees, since the page rotation
                // in degrees is added to it further down.
                int rotation = (int)Metadata.Orientation;
                // Sum of form-field (Ff) flag bits for a new field. It is written as the field's
                // Ff entry and passed to the appearance builder.
                int fieldProperiesVal = 0;
                // Annotation flag bits for the widget, computed by SetFieldVisibility from Locked
                // and Visibility.
                int fieldVisibiltyC = 0;

                // A document with any signed signature field is refused before anything else is
                // checked; a null or empty list lets the add continue.
                List<string> acroFields = _pdfDocument.GetFieldList(FieldTypes.SignedSignature);
                if (acroFields != null && acroFields.Count != 0)
                {
                    _errorMessage = ERROR_MSG_SIGNED_DOC_ADD;
                    return false;
                }

                // Trimming happens before the empty check, so a name made only of spaces trims to
                // empty and is refused as a missing name.
                if (!string.IsNullOrEmpty(Metadata.FieldName))
                {
                    Metadata.FieldName = Metadata.FieldName.Trim();
                }

                try
                {
                    // Any exception from GetReader is mapped to the bad-document message rather
                    // than to the exception text the outer catch would store.
                    pdfReader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }

                if (string.IsNullOrEmpty(Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD;
                    return false;
                }

                // Checked before the field type and geometry, because the page size and rotation
                // below are read from this page number.
                bool pageExists = _pdfDocument.PageExists(Metadata.PageNumber);
                if (!pageExists)
                {
                    _errorMessage = ERROR_MSG_BAD_PAGE_NUMBER;
                    return false;
                }

                // The type comes from the PDFDocument's own classification of the name. It decides
                // between creating a new field and adding a widget to an existing text box.
                FieldTypesEx fType = _pdfDocument.GetFieldType(Metadata.FieldName);
                // None is an unused name, so a new text box may take it. Any
                // other existing type blocks the add.
                if (fType == FieldTypesEx.None)
                {
                    fType = FieldTypesEx.TextBox;
                }

                if (fType != FieldTypesEx.TextBox)
                {
                    _errorMessage = ERROR_MSG_BAD_FIELD_NAME_ADD;
                    return false;
                }

                // The rotated page size is used, so on a page rotated 90 or 270 degrees width and
                // height swap, and the bounds check uses the page as displayed.
                iTextSharp.text.Rectangle rec = pdfReader.GetPageSizeWithRotation(Metadata.PageNumber);
                pageH = rec.Top - rec.Bottom;
                pageW = rec.Right - rec.Left;
                // Example: x 10, y 20, w 0, h 15 fails here because a zero width gives no area.
                if (x < 0 || y < 0 || h <= 0 || w <= 0)
                {
                    _errorMessage = ERROR_MSG_BAD_PARAMS1;
                    return false;
                }

                // Example: on a page 612 wide, x 500 with width 150 ends at 650 and is refused; x
                // 400 with width 150 ends at 550 and passes.
                if (x > pageW || y > pageH || (x + w) > pageW || (y + h) > pageH)
                {
                    _errorMessage = ERROR_MSG_BAD_PARAMS2;
                    return false;
                }

                // Permission is tested only after the inputs are valid, so bad input reports its
                // own message even on a document that forbids changes.
                if (!_pdfDocument.DocumentChangesAllowed)
                {
                    _errorMessage = ERROR_MSG_PERMISSIONS;
                    return false;
                }

                // Only limits assigned through their properties are range-checked, and the
                // character limit takes precedence: when both were assigned, the comb count is not
                // checked here.
                if (_applyCharLimit)
                {
                    if (_characterLimit == 0 || _characterLimit > 1000000000)
                    {
                        _errorMessage = ERROR_MSG_TEXT_CHAR_LIMIT;
                        return false;
                    }
                }
                else if (_applyCombLimit)
                {
                    if (_combCharacters == 0 || _combCharacters > 999)
                    {
                        _errorMessage = ERROR_MSG_TEXT_COMB_LIMIT;
                        return false;
                    }
                }

                // defaultVal is the text stored as V. For a single-line field each
                // Environment.NewLine becomes a space, so "A", NewLine, "B" becomes "A B", while
                // DV keeps _defaultValue unchanged.
                string defaultVal = _defaultValue;
                if (!IsMultiline)
                {
                    defaultVal = _defaultValue.Replace(System.Environment.NewLine, " ");
                }
                else
                {
                    defaultVal = _defaultValue;
                }

                // The length test uses the flattened text, and a zero limit skips it. Example:
                // limit 5 with default "Hello!" (6 characters) fails; limit 0 never fails.
                if (!string.IsNullOrEmpty(_defaultValue))
                {
                    if (_characterLimit < defaultVal.Length && _characterLimit > 0)
                    {
                        _errorMessage = ERROR_MSG_LIMIT_EXCEEDED;
                        return false;
                    }
                    else if (_combCharacters < defaultVal.Length && _combCharacters > 0)
                    {
                        _errorMessage = ERROR_MSG_LIMIT_EXCEEDED;
                        return false;
                    }
                }

                // The widget rotation is the requested orientation plus the page's own rotation,
                // so the text stays upright on a rotated page. Example: orientation 90 on a page
                // rotated 270 gives 360, which is kept. Only totals above 360 drop a full turn, so
                // orientation 180 on a page rotated 270 gives 90.
                rotation += pdfReader.GetPageRotation(Metadata.PageNumber);
                if (rotation > 360)
                {
                    rotation -= 360;
                }

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // The two-argument stamper rewrites the whole document into the stream, unlike
                    // the append-mode stamper that Fill uses.
                    pdfStamper = new iTextSharp.text.pdf.PdfStamper(pdfReader, memoryStream);
                    iTextSharp.text.pdf.AcroFields form = pdfStamper.AcroFields;
                    // A null item means the name is new. Otherwise the name already belongs to a
                    // text box, as checked above, and another widget is attached to it.
                    iTextSharp.text.pdf.AcroFields.Item fieldItem = form.GetFieldItem(Metadata.FieldName);
                    // The rectangle's y values are the page height minus the top and bottom edges.
                    // Example: page height 792, y 100 and h 20 give 692 and 672, a box 20 units
                    // tall that starts 100 units below the top.
                    iTextSharp.text.Rectangle rect = new iTextSharp.text.Rectangle(x, pageH - y, endingX, pageH - endingY);

                    // Created up front for all branches; each branch that uses it writes its own
                    // Ff entry afterwards, replacing the flags this call sets.
                    iTextSharp.text.pdf.PdfFormField field = iTextSharp.text.pdf.PdfFormField.CreateTextField(pdfStamper.Writer, false, true, 0);
                    if (fieldItem == null)
                    {
                        // DV keeps the raw default text, while V below gets the flattened
                        // defaultVal, so the two can differ by line breaks.
                        field.Put(iTextSharp.text.pdf.PdfName.T, new iTextSharp.text.pdf.PdfString(Metadata.FieldName, iTextSharp.text.pdf.PdfObject.TEXT_UNICODE));
                        field.Put(iTextSharp.text.pdf.PdfName.DV, new iTextSharp.text.pdf.PdfString(_defaultValue, iTextSharp.text.pdf.PdfObject.TEXT_UNICODE));

                        // TU is written only when a tooltip was given, so a new field without one
                        // has no TU entry.
                        if (!string.IsNullOrEmpty(Metadata.Tooltip))
                        {
                            field.Put(iTextSharp.text.pdf.PdfName.TU, new iTextSharp.text.pdf.PdfString(Metadata.Tooltip, iTextSharp.text.pdf.PdfObject.TEXT_UNICODE));
                        }

                        field.ValueAsString = defaultVal;
                        // The widget is a separate annotation that points to the field through
                        // Parent. The field later lists it in Kids, giving a parent field with one
                        // kid widget.
                        iTextSharp.text.pdf.PdfAnnotation widget = new iTextSharp.text.pdf.PdfAnnotation(pdfStamper.Writer, rect);

                        // Type and Subtype mark the annotation as a form widget.
                        widget.Put(iTextSharp.text.pdf.PdfName.TYPE, iTextSharp.text.pdf.PdfName.ANNOT);
                        widget.Put(iTextSharp.text.pdf.PdfName.SUBTYPE, iTextSharp.text.pdf.PdfName.WIDGET);
                        widget.Put(iTextSharp.text.pdf.PdfName.PARENT, field.IndirectReference);

                        // Color.Empty means the color was not set, so the MK background and border
                        // entries are left out rather than written as a color.
                        if (Style.FillColor != Color.Empty)
                        {
                            widget.MKBackgroundColor = new iTextSharp.text.BaseColor(Style.FillColor);
                        }

                        if (Style.BorderColor != Color.Empty)
                        {
                            widget.MKBorderColor = new iTextSharp.text.BaseColor(Style.BorderColor);
                        }

                        // The widget uses the summed orientation plus page rotation, whereas
                        // SetFieldAppearance draws with the orientation alone.
                        widget.MKRotation = rotation;

                        // Left writes no Q entry, leaving the default of 0; Center and Right write
                        // 1 and 2.
                        switch (_textAlignOpttions)
                        {
                            case TextAlignOptions.Center:
                                widget.Put(iTextSharp.text.pdf.PdfName.Q, new iTextSharp.text.pdf.PdfNumber(1));
                                break;
                            case TextAlignOptions.Right:
                                widget.Put(iTextSharp.text.pdf.PdfName.Q, new iTextSharp.text.pdf.PdfNumber(2));
                                break;
                        }

                        // Border, visibility flags and default appearance are set before the Ff
                        // flags are summed. SetFontSize also caps Style.FontSize at 300 before
                        // SetFieldAppearance reads it.
                        SetBorderStyles(ref widget);
                        fieldVisibiltyC = SetFieldVisibility(fieldVisibiltyC);
                        SetFontSize(ref widget, pdfStamper, rect);

                        // MaxLen comes from the character limit first. The comb block below writes
                        // MaxLen only when the character limit is 0, so the two never both write
                        // it.
                        if (_characterLimit > 0)
                        {
                            field.Put(iTextSharp.text.pdf.PdfName.MAXLEN, new iTextSharp.text.pdf.PdfNumber(_characterLimit));
                        }

                        // Example: a single-line, non-scrolling, read-only field sums DoNotScroll
                        // (8388608) and ReadOnly (1) to 8388609.
                        if (!_scrollText) { fieldProperiesVal += iTextSharp.text.pdf.PdfFormField.FF_DONOTSCROLL; }
                        if (Metadata.ReadOnly) { fieldProperiesVal += iTextSharp.text.pdf.PdfFormField.FF_READ_ONLY; }
                        if (Metadata.Required) { fieldProperiesVal += iTextSharp.text.pdf.PdfFormField.FF_REQUIRED; }
                        if (_multiline) { fieldProperiesVal += iTextSharp.text.pdf.PdfFormField.FF_MULTILINE; }
                        // Password is applied only to single-line fields, and DoNotSpellCheck is
                        // turned on with it.
                        if (_passwordField && !_multiline) { fieldProperiesVal += iTextSharp.text.pdf.PdfFormField.FF_PASSWORD + iTextSharp.text.pdf.PdfFormField.FF_DONOTSPELLCHECK; }
                        // Comb needs a single-line, non-scrolling field with a comb count from 1
                        // to 999 and no character limit. Example: comb 6 writes MaxLen 6, so the
                        // text spreads over six equal cells.
                        if (!_multiline && !_scrollText && _combCharacters > 0 &&
                            _combCharacters <= 999 && _characterLimit == 0)
                        {
                            fieldProperiesVal += iTextSharp.text.pdf.PdfFormField.FF_COMB + iTextSharp.text.pdf.PdfFormField.FF_DONOTSPELLCHECK;
                            field.Put(iTextSharp.text.pdf.PdfName.MAXLEN, new iTextSharp.text.pdf.PdfNumber(_combCharacters));
                        }

                        // Annotation flags go on the widget and field flags on the parent field.
                        widget.Flags = fieldVisibiltyC;
                        field.Put(iTextSharp.text.pdf.PdfName.FF, new iTextSharp.text.pdf.PdfNumber(fieldProperiesVal));
                        // The normal appearance is drawn from _defaultValue. SetFieldAppearance
                        // flattens CR LF itself for single-line fields, and the same flag sum
                        // decides comb, password or multiline drawing.
                        iTextSharp.text.pdf.PdfAppearance fieldAppearnace = SetFieldAppearance(pdfStamper, rect, fieldProperiesVal, _defaultValue);
                        widget.SetAppearance(iTextSharp.text.pdf.PdfName.N, fieldAppearnace);

                        // The widget is placed on the page first. Its reference is then put in the
                        // field's Kids before the field is added on the same page.
                        pdfStamper.AddAnnotation(widget, Metadata.PageNumber);

                        iTextSharp.text.pdf.PdfArray pdfarr = new iTextSharp.text.pdf.PdfArray();
                        pdfarr.Add(widget.IndirectReference);
                        field.Put(iTextSharp.text.pdf.PdfName.KIDS, pdfarr);
                        // The parent field is added after its Kids entry is complete.
                        pdfStamper.AddAnnotation(field, Metadata.PageNumber);
                    }
                    else
                    {
                        FieldTypesEx fieldType = _pdfDocument.GetFieldType(Metadata.FieldName);
                        iTextSharp.text.pdf.PdfAnnotation newWidget = new iTextSharp.text.pdf.PdfAnnotation(pdfStamper.Writer, rect);

                        newWidget.Put(iTextSharp.text.pdf.PdfName.TYPE, iTextSharp.text.pdf.PdfName.ANNOT);
                        // Type and Subtype mark this as a widget; its Parent is set later, in a
                        // different way in each path.
                        newWidget.Put(iTextSharp.text.pdf.PdfName.SUBTYPE, iTextSharp.text.pdf.PdfName.WIDGET);

                        // GetMerged(0) combines the first widget's dictionary with entries
                        // inherited from its parents. Keys such as Parent, Kids, MaxLen, Ff and V
                        // can then be read whether they sit on the widget or on a parent.
                        iTextSharp.text.pdf.PdfDictionary fieldValue = fieldItem.GetMerged(0);

                        // A non-null Parent means the field is already a parent with separate
                        // widgets. Without one, the field and its only widget share a dictionary,
                        // and the later branch splits them into a new parent and two kids.
                        iTextSharp.text.pdf.PdfDictionary parentDict = fieldValue.GetAsDict(iTextSharp.text.pdf.PdfName.PARENT);

                        // The Kids array, when present, is used after both branches to redraw
                        // every existing widget and to receive the new one.
                        iTextSharp.text.pdf.PdfArray kids = fieldValue.GetAsArray(iTextSharp.text.pdf.PdfName.KIDS);

                        iTextSharp.text.pdf.PdfString val = null;
                        iTextSharp.text.pdf.PdfString previousVal = null;
                        iTextSharp.text.pdf.PdfString fieldTUVal = null;
                        string strTU = null;
                        // Flag sum for the parent-based path. It is written as the parent's Ff and
                        // also drives the appearances of the new and existing widgets.
                        int properties = 0;

                        if (parentDict != null)
                        {
                            if (!_scrollText) { properties += iTextSharp.text.pdf.PdfFormField.FF_DONOTSCROLL; }
                            // Comb uses the same conditions as for a new field. The comb handling
                            // below ORs the same bit, which leaves it set.
                            if (!_multiline && !_scrollText && _combCharacters > 0 && _combCharacters <= 999 && _characterLimit == 0)
                            {
                                properties += iTextSharp.text.pdf.PdfFormField.FF_COMB;
                            }
                            if (_multiline)
                            {
                                // In the multiline case, read-only and required are added here and
                                // password is not applied.
                                if (Metadata.ReadOnly) { properties += iTextSharp.text.pdf.PdfFormField.FF_READ_ONLY; }
                                if (Metadata.Required) {properties += iTextSharp.text.pdf.PdfFormField.FF_REQUIRED; }
                                properties += iTextSharp.text.pdf.PdfFormField.FF_MULTILINE;
                            }
                            else
                            {
                                // With single line on, each of ReadOnly and Required adds only its
                                // own bit.
                                if (Metadata.ReadOnly && Metadata.Required) { properties = properties + iTextSharp.text.pdf.PdfFormField.FF_READ_ONLY + iTextSharp.text.pdf.PdfFormField.FF_REQUIRED; }
                                else if (Metadata.ReadOnly) { properties += iTextSharp.text.pdf.PdfFormField.FF_READ_ONLY; }
                                else if (Metadata.Required) { properties += iTextSharp.text.pdf.PdfFormField.FF_REQUIRED; }
                                // Password, together with DoNotSpellCheck, applies only to
                                // single-line fields, as in the new-field path.
                                if (_passwordField) { properties = properties + iTextSharp.text.pdf.PdfFormField.FF_PASSWORD + iTextSharp.text.pdf.PdfFormField.FF_DONOTSPELLCHECK; }
                            }

                            iTextSharp.text.pdf.PdfNumber fMaxLengthCheck = fieldValue.GetAsNumber(iTextSharp.text.pdf.PdfName.MAXLEN);
                            // On a limit failure the stamper is still closed and its output
                            // replaces the document bytes before false is returned. Example: limit
                            // 4 with default "abcde" fails here.
                            if (_applyCharLimit)
                            {
                                if (defaultVal.Length > _characterLimit)
                                {
                                    _errorMessage = ERROR_MSG_LIMIT_EXCEEDED;
                                    pdfStamper.Close();
                                    newDoc = memoryStream.ToArray();
                                    _pdfdocument = newDoc;
                                    _pdfDocument.UpdateBytes(_pdfdocument);
                                    return false;
                                }

                                // The character limit wins over comb: MaxLen gets the limit and
                                // the comb count is set to 0.
                                parentDict.Put(iTextSharp.text.pdf.PdfName.MAXLEN, new iTextSharp.text.pdf.PdfNumber(_characterLimit));
                                _combCharacters = 0;
                            }
                            else if (_combCharacters > 0)
                            {

                                if (defaultVal.Length > _combCharacters)
                                {
                                    _errorMessage = ERROR_MSG_LIMIT_EXCEEDED;
                                    pdfStamper.Close();
                                    newDoc = memoryStream.ToArray();
                                    _pdfdocument = newDoc;
                                    _pdfDocument.UpdateBytes(_pdfdocument);
                                    return false;
                                }

                                // The Comb bit joins the flags built above, so ReadOnly, Required,
                                // Password and DoNotScroll are kept in this branch too.
                                properties |= iTextSharp.text.pdf.PdfFormField.FF_COMB;
                                // MaxLen holds the comb cell count. Example: comb 8 with default
                                // "1234" passes and writes MaxLen 8.
                                parentDict.Put(iTextSharp.text.pdf.PdfName.MAXLEN, new iTextSharp.text.pdf.PdfNumber(_combCharacters));
                            }

                            else
                            {
                                int properyVal = fieldValue.GetAsNumber(iTextSharp.text.pdf.PdfName.FF)?.IntValue ?? 0;

                                if (_applyCharLimit)
                                {
                                    parentDict.Put(iTextSharp.text.pdf.PdfName.MAXLEN, new iTextSharp.text.pdf.PdfNumber(_characterLimit));
                                    _combCharacters = 0;
                                }
                                else if (_combCharacters > 0)
                                {
                                    properties = iTextSharp.text.pdf.PdfFormField.FF_COMB;
                                    parentDict.Put(iTextSharp.text.pdf.PdfName.MAXLEN, new iTextSharp.text.pdf.PdfNumber(_combCharacters));
                                }
                                else
                                {
                                    // With neither limit set, MaxLen is written as 0, replacing
                                    // any limit the parent had before.
                                    parentDict.Put(iTextSharp.text.pdf.PdfName.MAXLEN, new iTextSharp.text.pdf.PdfNumber(0));
                                }
                            }

                            // The widget gets annotation flags from Locked and Visibility;
                            // SetFieldVisibility does not read the starting 0.
                            fieldVisibiltyC = 0;
                            newWidget.Flags = SetFieldVisibility(fieldVisibiltyC);
                            iTextSharp.text.pdf.PdfNumber fflags = new iTextSharp.text.pdf.PdfNumber(properties);
                            parentDict.Put(iTextSharp.text.pdf.PdfName.FF, new iTextSharp.text.pdf.PdfNumber(0));
                            // Ff is replaced with the newly built flag sum, not merged with the
                            // flags the parent had.
                            parentDict.Put(iTextSharp.text.pdf.PdfName.FF, new iTextSharp.text.pdf.PdfNumber(properties));
                            // The old DV and the current V are read before DV is overwritten,
                            // because the choice of whether to replace V compares against the old
                            // DV.
                            previousVal = (iTextSharp.text.pdf.PdfString)parentDict.Get(iTextSharp.text.pdf.PdfName.DV);//previousDVValue
                            val = (iTextSharp.text.pdf.PdfString)parentDict.Get(iTextSharp.text.pdf.PdfName.V);

                            parentDict.Put(iTextSharp.text.pdf.PdfName.DV, new iTextSharp.text.pdf.PdfString(_defaultValue, iTextSharp.text.pdf.PdfObject.TEXT_UNICODE));
                            // V follows the new default when it was missing or still equal to the
                            // old default, and it is also replaced when the old default differs
                            // from the new one. Example: old DV "a", V "b" and new default "a"
                            // keep "b"; a new default "c" makes V "c".
                            if (val == null || val.ToUnicodeString() == previousVal?.ToUnicodeString())
                            {
                                parentDict.Put(iTextSharp.text.pdf.PdfName.V, new iTextSharp.text.pdf.PdfString(defaultVal, iTextSharp.text.pdf.PdfObject.TEXT_UNICODE));
                            }
                            else if (previousVal?.ToUnicodeString() != _defaultValue)
                            {
                                parentDict.Put(iTextSharp.text.pdf.PdfName.V, new iTextSharp.text.pdf.PdfString(defaultVal, iTextSharp.text.pdf.PdfObject.TEXT_UNICODE));
                            }
                            // V is read again so that the appearances below show the value
                            // actually stored.
                            val = (iTextSharp.text.pdf.PdfString)parentDict.Get(iTextSharp.text.pdf.PdfName.V);
                            // Without a new tooltip the parent's existing TU is kept; strTU stays
                            // null only when neither exists.
                            if (string.IsNullOrEmpty(Metadata.Tooltip))
                            {
                                fieldTUVal = (iTextSharp.text.pdf.PdfString)parentDict.Get(iTextSharp.text.pdf.PdfName.TU);
                                if (fieldTUVal != null)
                                {
                                    strTU = fieldTUVal.ToUnicodeString();
                                }
                            }
                            else
                            {
                                strTU = Metadata.Tooltip;
                            }

                            // TU is written back each time, holding either the new tooltip or the
                            // kept one.
                            parentDict.Put(iTextSharp.text.pdf.PdfName.TU, new iTextSharp.text.pdf.PdfString(strTU, iTextSharp.text.pdf.PdfObject.TEXT_UNICODE));
                            // Font, colors and border are styled the same way as for a new widget.
                            SetFontSize(ref newWidget, pdfStamper, rect);

                            if (Style.FillColor != Color.Empty)
                            {
                                newWidget.MKBackgroundColor = new iTextSharp.text.BaseColor(Style.FillColor);
                            }
                            if (Style.BorderColor != Color.Empty)
                            {
                                newWidget.MKBorderColor = new iTextSharp.text.BaseColor(Style.BorderColor);
                            }

                            SetBorderStyles(ref newWidget);

                            // Q is always written here, including 0 for Left, unlike the new-field
                            // path, which leaves Q out.
                            newWidget.Put(iTextSharp.text.pdf.PdfName.Q, new iTextSharp.text.pdf.PdfNumber((int)_textAlignOpttions));
                            // This widget's rotation is the page rotation only; the requested
                            // orientation is not added here.
                            newWidget.MKRotation = pdfReader.GetPageRotation(Metadata.PageNumber);
                            // The new widget's appearance shows the stored V and the parent's new
                            // flag sum.
                            iTextSharp.text.pdf.PdfAppearance ap = SetFieldAppearance(pdfStamper, rect, properties, val.ToUnicodeString());
                            newWidget.SetAppearance(iTextSharp.text.pdf.PdfName.N, ap);
                        }
                        else
                        {
                            // Flag sum for the split path. It is rebuilt from scratch and kept in
                            // step with the bits set on field.
                            fieldProperiesVal = 0;
                            if (_characterLimit > 0)
                            {
                                field.Put(iTextSharp.text.pdf.PdfName.MAXLEN, new iTextSharp.text.pdf.PdfNumber(_characterLimit));
                            }

                            // Ff is reset to 0 before the flags are set one by one, so no flags
                            // from an earlier value remain. SetFieldFlags ORs each bit in, and
                            // fieldProperiesVal keeps the same total for the appearance.
                            field.Put(iTextSharp.text.pdf.PdfName.FF, new iTextSharp.text.pdf.PdfNumber(0));
                            // The new parent takes the field name. The existing dictionary loses
                            // its T further down, so the name is kept only on the parent.
                            field.Put(iTextSharp.text.pdf.PdfName.T, new iTextSharp.text.pdf.PdfString(Metadata.FieldName, iTextSharp.text.pdf.PdfObject.TEXT_UNICODE));

                            if (!_scrollText)
                            {
                                field.SetFieldFlags(iTextSharp.text.pdf.PdfFormField.FF_DONOTSCROLL);
                                fieldProperiesVal += iTextSharp.text.pdf.PdfFormField.FF_DONOTSCROLL;
                            }
                            if (Metadata.ReadOnly)
                            {
                                field.SetFieldFlags(iTextSharp.text.pdf.PdfFormField.FF_READ_ONLY);
                                fieldProperiesVal += iTextSharp.text.pdf.PdfFormField.FF_READ_ONLY;
                            }
                            if (Metadata.Required)
                            {
                                field.SetFieldFlags(iTextSharp.text.pdf.PdfFormField.FF_REQUIRED);
                                fieldProperiesVal += iTextSharp.text.pdf.PdfFormField.FF_REQUIRED;
                            }
                            if (_multiline)
                            {
                                field.SetFieldFlags(iTextSharp.text.pdf.PdfFormField.FF_MULTILINE);
                                fieldProperiesVal += iTextSharp.text.pdf.PdfFormField.FF_MULTILINE;
                            }
                            if (_passwordField && !_multiline)
                            {
                                field.SetFieldFlags(iTextSharp.text.pdf.PdfFormField.FF_PASSWORD + iTextSharp.text.pdf.PdfFormField.FF_DONOTSPELLCHECK);
                                fieldProperiesVal += iTextSharp.text.pdf.PdfFormField.FF_PASSWORD + iTextSharp.text.pdf.PdfFormField.FF_DONOTSPELLCHECK;
                            }

                            // Same comb rule as for a new field; MaxLen is overwritten with the
                            // comb count only when no character limit was set.
                            if (!_multiline && !_scrollText && _combCharacters > 0 && _combCharacters <= 999 && _characterLimit == 0)
                            {
                                field.SetFieldFlags(iTextSharp.text.pdf.PdfFormField.FF_COMB + iTextSharp.text.pdf.PdfFormField.FF_DONOTSPELLCHECK);
                                field.Put(iTextSharp.text.pdf.PdfName.MAXLEN, new iTextSharp.text.pdf.PdfNumber(_combCharacters));
                                fieldProperiesVal += iTextSharp.text.pdf.PdfFormField.FF_COMB + iTextSharp.text.pdf.PdfFormField.FF_DONOTSPELLCHECK;
                            }

                            // For single-line text each Environment.NewLine becomes a space in V,
                            // while DV keeps the raw text.
                            string defaultValue = null;
                            if (!_multiline)
                            {
                                defaultValue = _defaultValue.Replace(System.Environment.NewLine, " ");
                            }
                            else
                            {
                                defaultValue = _defaultValue;
                            }

                            // GetValue(0) is the existing combined field-and-widget dictionary,
                            // which becomes the first kid of the new parent.
                            iTextSharp.text.pdf.PdfDictionary values = fieldItem.GetValue(0);

                            field.DefaultValueAsString = _defaultValue;
                            field.ValueAsString = defaultValue;
                            field.Put(iTextSharp.text.pdf.PdfName.TU, new iTextSharp.text.pdf.PdfString(Metadata.Tooltip, iTextSharp.text.pdf.PdfObject.TEXT_UNICODE));

                            //remove  annotation properties
                            iTextSharp.text.pdf.PdfString valueVal = values.GetAsString(iTextSharp.text.pdf.PdfName.V);
                            iTextSharp.text.pdf.PdfString valueDefVal = values.GetAsString(iTextSharp.text.pdf.PdfName.DV);
                            // MaxLen and Ff are looked up in the merged view, and V and DV just
                            // above in the widget dictionary. Each is removed from the widget
                            // dictionary below only if it was found.
                            iTextSharp.text.pdf.PdfNumber maxLen = fieldValue.GetAsNumber(iTextSharp.text.pdf.PdfName.MAXLEN);
                            iTextSharp.text.pdf.PdfNumber fFlags = fieldValue.GetAsNumber(iTextSharp.text.pdf.PdfName.FF);

                            // The split path uses the same visibility and default-appearance
                            // helpers as the other paths.
                            newWidget.Flags = SetFieldVisibility(fieldVisibiltyC);
                            SetFontSize(ref newWidget, pdfStamper, rect);
                            if (Style.FillColor != Color.Empty)
                            {
                                newWidget.MKBackgroundColor = new iTextSharp.text.BaseColor(Style.FillColor);
                            }
                            if (Style.BorderColor != Color.Empty)
                            {
                                newWidget.MKBorderColor = new iTextSharp.text.BaseColor(Style.BorderColor);
                            }

                            SetBorderStyles(ref newWidget);
                            newWidget.Put(iTextSharp.text.pdf.PdfName.Q, new iTextSharp.text.pdf.PdfNumber((int)_textAlignOpttions));

                            // As in the parent path, the new widget's rotation is the page
                            // rotation alone.
                            newWidget.MKRotation = pdfReader.GetPageRotation(Metadata.PageNumber);
                            // The new widget's appearance uses the raw _defaultValue;
                            // SetFieldAppearance flattens CR LF itself when the field is
                            // single-line.
                            iTextSharp.text.pdf.PdfAppearance ap = SetFieldAppearance(pdfStamper, rect, fieldProperiesVal, _defaultValue);
                            // Assign the appearance
                            newWidget.SetAppearance(iTextSharp.text.pdf.PdfName.N, ap);

                            // Kids lists the existing widget first, then the new one.
                            iTextSharp.text.pdf.PdfArray pdfarr = new iTextSharp.text.pdf.PdfArray();
                            pdfarr.Add(fieldItem.GetWidgetRef(0));
                            pdfarr.Add(newWidget.IndirectReference);

                            // Add the widget Kids
                            field.Put(iTextSharp.text.pdf.PdfName.KIDS, pdfarr);

                            // The new parent is added as an annotation on the target page, in the
                            // same way as a new field.
                            pdfStamper.AddAnnotation(field, Metadata.PageNumber);

                            // The existing widget's Rect entries are parsed with the invariant
                            // culture, so a decimal point reads the same under any locale.
                            iTextSharp.text.pdf.PdfArray pdfarrRect = values.GetAsArray(iTextSharp.text.pdf.PdfName.RECT);
                            iTextSharp.text.Rectangle txtFieldRect = new iTextSharp.text.Rectangle(float.Parse(pdfarrRect[0].ToString(), CultureInfo.InvariantCulture),
                                float.Parse(pdfarrRect[1].ToString(), CultureInfo.InvariantCulture), float.Parse(pdfarrRect[2].ToString(), CultureInfo.InvariantCulture), float.Parse(pdfarrRect[3].ToString(), CultureInfo.InvariantCulture));

                            // A temporary TextField regenerates the existing widget's appearance.
                            // It copies that widget's border, font, colors, rotation and
                            // alignment, then draws the new default with the new flags.
                            iTextSharp.text.pdf.TextField txtFld = new iTextSharp.text.pdf.TextField(pdfStamper.Writer, txtFieldRect, Metadata.FieldName);
                            SetChildAppearance(ref txtFld, values);
                            txtFld.Text = _defaultValue;
                            txtFld.Options = fieldProperiesVal;
                            iTextSharp.text.pdf.PdfFormField fieldAppearance = txtFld.GetTextField();
                            iTextSharp.text.pdf.PdfObject ap1 = fieldAppearance.Get(iTextSharp.text.pdf.PdfName.AP);

                            // Only the AP entry of the temporary field is copied over; the
                            // temporary field itself is not added to the document.
                            values.Put(iTextSharp.text.pdf.PdfName.AP, ap1);
                            // From here the old dictionary becomes a plain widget. It points to
                            // the new parent and loses T, TU, FT and any MaxLen, Ff, V and DV, so
                            // those come from the parent instead.
                            values.Put(iTextSharp.text.pdf.PdfName.PARENT, field.IndirectReference);
                            values.Remove(iTextSharp.text.pdf.PdfName.T);
                            values.Remove(iTextSharp.text.pdf.PdfName.TU);
                            values.Remove(iTextSharp.text.pdf.PdfName.FT);
                            if (maxLen != null)
                            {
                                values.Remove(iTextSharp.text.pdf.PdfName.MAXLEN);
                            }
                            if (fFlags != null)
                            {
                                values.Remove(iTextSharp.text.pdf.PdfName.FF);
                            }
                            if (valueVal != null)
                            {
                                values.Remove(iTextSharp.text.pdf.PdfName.V);
                            }
                            if (valueDefVal != null)
                            {
                                values.Remove(iTextSharp.text.pdf.PdfName.DV);
                            }

                            // The new widget also points to the parent, matching the Kids array
                            // set above.
                            newWidget.Put(iTextSharp.text.pdf.PdfName.PARENT, field.IndirectReference);
                        }

                        // Each existing kid that resolves to a dictionary is redrawn with the
                        // current value and flags, so the field's widgets show the same text.
                        if (kids != null)
                        {
                            for (int i = 0; i < kids.Size; i++)
                            {
                                iTextSharp.text.pdf.PdfDictionary kidsValue = kids.GetAsDict(i);
                                if (kidsValue != null)
                                {
                                    // The kid's Rect is parsed with the invariant culture, as in
                                    // the split path.
                                    iTextSharp.text.pdf.PdfArray pdfRectArr = kidsValue.GetAsArray(iTextSharp.text.pdf.PdfName.RECT);
                                    iTextSharp.text.pdf.PdfDictionary kidsMKDict = kidsValue.GetAsDict(iTextSharp.text.pdf.PdfName.MK);
                                    iTextSharp.text.Rectangle kidsRect =
                                        new iTextSharp.text.Rectangle(float.Parse(pdfRectArr[0].ToString(), CultureInfo.InvariantCulture),
                                        float.Parse(pdfRectArr[1].ToString(), CultureInfo.InvariantCulture), float.Parse(pdfRectArr[2].ToString(), CultureInfo.InvariantCulture), float.Parse(pdfRectArr[3].ToString(), CultureInfo.InvariantCulture));

                                    iTextSharp.text.pdf.TextField txtFld = new iTextSharp.text.pdf.TextField(pdfStamper.Writer, kidsRect, Metadata.FieldName);

                                    //-- set annotaion properties
                                    SetChildAppearance(ref txtFld, kidsValue);
                                    // Text and options come from the stored V and the flag sum
                                    // built for the parent, so the redraw matches the new
                                    // settings.
                                    txtFld.Text = val.ToUnicodeString();
                                    txtFld.Options = properties;
                                    iTextSharp.text.pdf.PdfFormField fieldAppearance = txtFld.GetTextField();
                                    iTextSharp.text.pdf.PdfDictionary fieldAp = fieldAppearance.GetAsDict(iTextSharp.text.pdf.PdfName.AP);
                                    // Only the AP dictionary is copied into the kid; its other
                                    // entries stay as they were.
                                    kidsValue.Put(iTextSharp.text.pdf.PdfName.AP, fieldAp);
                                }
                            }

                            // The new widget is appended last and given the same Parent reference
                            // as the first kid.
                            kids.Add(newWidget.IndirectReference);
                            iTextSharp.text.pdf.PdfDictionary obj = kids.GetAsDict(0);
                            newWidget.Put(iTextSharp.text.pdf.PdfName.PARENT, obj.Get(iTextSharp.text.pdf.PdfName.PARENT));
                        }

                        // Added on the requested page in both existing-field paths.
                        pdfStamper.AddAnnotation(newWidget, Metadata.PageNumber);
                    }

                    // Closing the stamper finishes writing to the stream, and the bytes are taken
                    // only after that.
                    pdfStamper.Close();
                    newDoc = memoryStream.ToArray();
                    _pdfdocument = newDoc;
                    // The PDFDocument now holds the stamped bytes, so later reads see the added
                    // field.
                    _pdfDocument.UpdateBytes(newDoc);
                }

                // Settings are reset only on success; every failure path returns with the caller's
                // settings still in place.
                ClearTextField();
                return true;
            }
            catch (System.Exception ex)
            {
                // Any unexpected exception, including a stamping error, is reported through
                // ErrorMessage and a false result.
                _errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes a TextField type form-field from the PDF document.
        /// </summary>
        /// <returns>True if the field was deleted from the document.</returns>
        public override bool Delete()
        {
            // Same error pattern as Add: null on entry, then a message and false on the first
            // failed check.
            _errorMessage = null;
            string[] names = null;
            iTextSharp.text.pdf.PdfReader pdfReader = null;
            iTextSharp.text.pdf.AcroFields pdfFormFields = null;
            try
            {
                // Deleting from a document with any signed signature is refused.
                List<string> acroFields = _pdfDocument.GetFieldList(FieldTypes.SignedSignature);
                if (acroFields != null && acroFields.Count != 0)
                {
                    _errorMessage = ERROR_MSG_SIGNED_DOC_DELETE;
                    return false;
                }

                // Trimmed as in Add, so surrounding spaces do not affect the name match below.
                if (!string.IsNullOrEmpty(Metadata.FieldName))
                {
                    Metadata.FieldName = Metadata.FieldName.Trim();
                }

                try
                {
                    pdfReader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }

                // Checked after the reader opens, so a broken document reports the bad-document
                // message even when the name is empty.
                if (string.IsNullOrEmpty(Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_DELETE;
                    return false;
                }

                pdfFormFields = pdfReader.AcroFields;
                if (_pdfDocument.GetFieldType(Metadata.FieldName) != FieldTypesEx.TextBox)
                {
                    // A name that no text box has, including one of a field of another type, is
                    // refused, and nothing is removed.
                    _errorMessage = ERROR_MSG_FIELD_NAME_NOT_EXIST;
                    return false;
                }
                // Permission is checked after the name and type, so an unknown field reports that
                // first.
                if (!_pdfDocument.DocumentChangesAllowed)
                {
                    _errorMessage = ERROR_MSG_PERMISSIONS;
                    return false;
                }

                // Keys are copied into an array before looping. Since dictionary keys are unique,
                // an exact match can occur at most once, and so DeleteFormField runs at most once.
                IDictionary<string, iTextSharp.text.pdf.AcroFields.Item> fields = pdfFormFields.Fields;
                names = new string[fields.Count];
                fields.Keys.CopyTo(names, 0);
                foreach (string key in names)
                {
                    // Names must match exactly after trimming, with the same letter case.
                    if (key == Metadata.FieldName)
                    {
                        FieldTypesEx fieldType = _pdfDocument.GetFieldType(Metadata.FieldName);
                        if (FieldTypesEx.TextBox == fieldType)
                        {
                            DeleteFormField(_pdfDocument);
                        }
                    }
                }
                // True is returned after the loop whenever no exception escaped.
                return true;
            }
            catch (System.Exception ex)
            {
                _errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Fill a TextField type form-field with a given value.
        /// </summary>
        /// <param name="fieldValue">The value to place in the field.</param>
        /// <returns>True if the field was filled.</returns>
        public bool Fill(string fieldValue)
        {
            // Fill checks name, existence, type, read-only state and fill permission in that order
            // before writing anything.
            _errorMessage = null;
            byte[] newDoc = null;
            string[] names = null;
            iTextSharp.text.pdf.PdfReader pdfReader = null;
            iTextSharp.text.pdf.PdfStamper pdfStamper = null;
            iTextSharp.text.pdf.AcroFields pdfFormFields = null;
            try
            {
                // Trimmed before the checks, as in Add and Delete.
                if (!string.IsNullOrEmpty(Metadata.FieldName))
                {
                    Metadata.FieldName = Metadata.FieldName.Trim();
                }

                try
                {
                    pdfReader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }

                if (string.IsNullOrEmpty(Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_FILL;
                    return false;
                }

                // A null value is treated as empty, so filling with null writes empty text.
                if (string.IsNullOrEmpty(fieldValue))
                {
                    fieldValue = string.Empty;
                }

                pdfFormFields = pdfReader.AcroFields;
                // A name that no field has is refused here. A name used by another field type
                // passes this test and is refused by the type test below.
                if (_pdfDocument.GetFieldType(Metadata.FieldName) == FieldTypesEx.None)
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NOT_EXIST;
                    return false;
                }

                // Key names are copied before the stamper is opened inside the loop.
                IDictionary<string, iTextSharp.text.pdf.AcroFields.Item> fields = pdfFormFields.Fields;
                names = new string[fields.Count];
                fields.Keys.CopyTo(names, 0);

                if (string.IsNullOrEmpty(Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD;
                    return false;
                }

                if (_pdfDocument.GetFieldType(Metadata.FieldName) == FieldTypesEx.None)
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NOT_EXIST;
                    return false;
                }

                // Only text boxes can be filled through this class; any other field type with this
                // name gets its own message.
                FieldTypesEx fType = _pdfDocument.GetFieldType(Metadata.FieldName);
                if (fType != FieldTypesEx.TextBox)
                {
                    _errorMessage = ERROR_MSG_BAD_FIELD_NAME_FILL;
                    return false;
                }

                // The document's field is tested with IsReadOnly; a true result stops the fill.
                bool isReadOnly = IsReadOnly(_pdfDocument);
                if (isReadOnly)
                {
                    _errorMessage = ERROR_MSG_FIELD_READ_ONLY_SET_STATE;
                    return false;
                }

                // Filling uses FormFieldFillingAllowed, not the DocumentChangesAllowed permission
                // that Add and Delete require.
                if (!_pdfDocument.FormFieldFillingAllowed)
                {
                    _errorMessage = ERROR_MSG_PERMISSIONS;
                    return false;
                }

                foreach (string key in names)
                {
                    // The iTextSharp field type must also be text, in addition to the document's
                    // own type check.
                    if (key == Metadata.FieldName && pdfFormFields.GetFieldType(key) == iTextSharp.text.pdf.AcroFields.FIELD_TYPE_TEXT)
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            // Append mode writes the change as an incremental update after the
                            // existing bytes instead of rewriting the file, and the zero character
                            // keeps the file's PDF version.
                            pdfStamper = new iTextSharp.text.pdf.PdfStamper(pdfReader, memoryStream, '\0', true);
                            iTextSharp.text.pdf.AcroFields acroFields = pdfStamper.AcroFields;
                            // Loading the stored settings first gives _characterLimit the field's
                            // MaxLen, which the length check below uses. Example: MaxLen 10 with
                            // the value "Hello world!" (12 characters) fails.
                            SetFieldFlags(acroFields);

                            string val = null;
                            if (!string.IsNullOrEmpty(fieldValue))
                            {
                                val = fieldValue;
                                // Line breaks become spaces only for the length test; the text
                                // written below is fieldValue as passed. Example: where NewLine is
                                // CR LF, "ab", CR LF, "cd" counts as "ab cd", 5 characters.
                                val = val.Replace(System.Environment.NewLine, " ");
                                if (_characterLimit < val.Length && _characterLimit > 0)
                                {
                                    _errorMessage = ERROR_MSG_LIMIT_EXCEEDED;
                                    // On a length failure the stamper is still closed and its
                                    // output replaces the document bytes before false is returned.
                                    pdfStamper.Close();
                                    newDoc = memoryStream.ToArray();
                                    _pdfdocument = newDoc;
                                    _pdfDocument.UpdateBytes(newDoc);
                                    return false;
                                }
                            }

                            // The rich value is set first, then the plain value.
                            acroFields.SetFieldRichValue(Metadata.FieldName, fieldValue);
                            acroFields.SetField(Metadata.FieldName, fieldValue);
                            // With Metadata.ReadOnly set, the field is made read-only after the
                            // value is written.
                            if (Metadata.ReadOnly)
                            {
                                acroFields.SetFieldProperty(Metadata.FieldName, "setfflags",
                                    iTextSharp.text.pdf.PdfFormField.FF_READ_ONLY, null);
                            }

                            // The incremental update is taken from the stream only after Close and
                            // is then handed to the document.
                            pdfStamper.Close();
                            newDoc = memoryStream.ToArray();
                            _pdfdocument = newDoc;
                            _pdfDocument.UpdateBytes(newDoc);

                        }
                    }
                }

                // Settings, including those loaded by SetFieldFlags, are reset only after a
                // successful fill.
                ClearTextField();
                return true;
            }
            catch (System.Exception ex)
            {
                _errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Get the DefaultVaue member variable that represents the text area value. 
        /// </summary>
        /// <returns>The value of the field.</returns>
        public string GetValue()
        {
            // Returns null, not an empty string, on every failure, with the reason in
            // ErrorMessage.
            _errorMessage = null;
            iTextSharp.text.pdf.PdfReader pdfReader = null;
            iTextSharp.text.pdf.AcroFields pdfFormFields = null;
            try
            {
                try
                {
                    pdfReader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }

                pdfFormFields = pdfReader.AcroFields;
                // Only existence is checked here; a field of any type with this name goes on to
                // SetFieldFlags.
                if (_pdfDocument.GetFieldType(Metadata.FieldName) == FieldTypesEx.None)
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NOT_EXIST;
                    return null;
                }

                // SetFieldFlags reads the field's current value into _defaultValue and loads
                // multiline and the other settings. These stay on the object because GetValue does
                // not reset them.
                SetFieldFlags(pdfFormFields);
                // For a multiline field only carriage returns become spaces, so "a", CR LF, "b"
                // comes back as "a ", then LF, then "b".
                if (_multiline)
                {
                    return _defaultValue.Replace("\r", " ");
                }
                return _defaultValue;
            }
            catch (System.Exception ex)
            {
                _errorMessage = ex.Message;
                return null;
            }
        }

        #endregion

        #region*** Private methods ***

        /// <summary>
        /// Set TextBox field appearance.
        /// </summary>
        /// <param name="stamper">The PDfStamper</param>
        /// <param name="rect">The rect Rectangle shape</param>
        /// <param name="fieldProperiesVal">The field properties value</param>
        /// <param name="fieldVal">The field value</param>
        /// <returns>The PdfAppearance object of the field added.</returns>
        private iTextSharp.text.pdf.PdfAppearance SetFieldAppearance(iTextSharp.text.pdf.PdfStamper stamper, iTextSharp.text.Rectangle rect, int fieldProperiesVal, string fieldVal)
        {
            // ff is the font name derived from Style.FontFace; the font is created with WinAnsi
            // encoding and the embed flag set.
            string ff = GetFontFaceName(Style.FontFace);
            iTextSharp.text.pdf.BaseFont baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(ff, "winansi", true);
            // The TextField is only a drawing helper. Its appearance stream is returned, and the
            // helper itself is not added to the document.
            iTextSharp.text.pdf.TextField fieldProperties = new iTextSharp.text.pdf.TextField(stamper.Writer, rect, Metadata.FieldName);
            // Single-line text has each CR LF replaced by a space and its ends trimmed. Example:
            // "Line1", CR LF, "Line2", CR LF becomes "Line1 Line2".
            if (!IsMultiline && fieldVal.Contains("\r\n") && fieldVal.Contains("\r"))
            {
                fieldVal = fieldVal.Replace("\r\n", " ").Trim();
            }
            fieldProperties.Text = fieldVal;
            // The flag sum passed in decides comb, password and multiline drawing in the generated
            // appearance.
            fieldProperties.Options = fieldProperiesVal;

            if (Style.FontColor == Color.Empty)
            {
                // An unset font color draws black, matching SetFontSize.
                fieldProperties.TextColor = iTextSharp.text.BaseColor.BLACK;
            }
            else
            {
                fieldProperties.TextColor = new iTextSharp.text.BaseColor(Style.FontColor);
            }

            fieldProperties.Font = baseFont;
            fieldProperties.FontSize = Style.FontSize;
            fieldProperties.Alignment = (int)_textAlignOpttions;
            // The appearance is rotated by the orientation alone, not by the page rotation.
            fieldProperties.Rotation = (int)Metadata.Orientation;

            if (Style.FillColor != Color.Empty)
            {
                fieldProperties.BackgroundColor = new iTextSharp.text.BaseColor(Style.FillColor);
            }
            if (Style.BorderColor != Color.Empty)
            {
                fieldProperties.BorderColor = new iTextSharp.text.BaseColor(Style.BorderColor);
            }
            fieldProperties.BorderWidth = (int)Style.BorderWidth;

            #region Set the border style for the field
            // Any style not listed, including an unset one, draws solid, the same mapping
            // SetBorderStyles uses for the widget.
            switch (Style.BorderStyle)
            {
                case BorderStyles.Beveled:
                    fieldProperties.BorderStyle = iTextSharp.text.pdf.PdfBorderDictionary.STYLE_BEVELED;
                    break;
                case BorderStyles.Dashed:
                    fieldProperties.BorderStyle = iTextSharp.text.pdf.PdfBorderDictionary.STYLE_DASHED;
                    break;
                case BorderStyles.Inset:
                    fieldProperties.BorderStyle = iTextSharp.text.pdf.PdfBorderDictionary.STYLE_INSET;
                    break;
                case BorderStyles.Underlined:
                    fieldProperties.BorderStyle = iTextSharp.text.pdf.PdfBorderDictionary.STYLE_UNDERLINE;
                    break;
                default:
                    fieldProperties.BorderStyle = iTextSharp.text.pdf.PdfBorderDictionary.STYLE_SOLID;
                    break;
            }
            #endregion

            iTextSharp.text.pdf.PdfAppearance fieldAppearnace = fieldProperties.GetAppearance();
            return fieldAppearnace;
        }

        /// <summary>
        /// Set the Border Style for teh annotation object.
        /// </summary>
        /// <param name="annot">The current PdfAnnotation</param>
        private void SetBorderStyles(ref iTextSharp.text.pdf.PdfAnnotation annot)
        {
            // The widget's BS dictionary gets the style's width and border style. Unlisted styles
            // fall back to solid, matching the appearance drawn by SetFieldAppearance.
            switch (Style.BorderStyle)
            {
                case BorderStyles.Beveled:
                    annot.BorderStyle = new iTextSharp.text.pdf.PdfBorderDictionary((float)Style.BorderWidth, iTextSharp.text.pdf.PdfBorderDictionary.STYLE_BEVELED);
                    break;
                case BorderStyles.Dashed:
                    annot.BorderStyle = new iTextSharp.text.pdf.PdfBorderDictionary((float)Style.BorderWidth, iTextSharp.text.pdf.PdfBorderDictionary.STYLE_DASHED);
                    break;
                case BorderStyles.Inset:
                    annot.BorderStyle = new iTextSharp.text.pdf.PdfBorderDictionary((float)Style.BorderWidth, iTextSharp.text.pdf.PdfBorderDictionary.STYLE_INSET);
                    break;
                case BorderStyles.Underlined:
                    annot.BorderStyle = new iTextSharp.text.pdf.PdfBorderDictionary((float)Style.BorderWidth, iTextSharp.text.pdf.PdfBorderDictionary.STYLE_UNDERLINE);
                    break;
                default:
                    annot.BorderStyle = new iTextSharp.text.pdf.PdfBorderDictionary((float)Style.BorderWidth, iTextSharp.text.pdf.PdfBorderDictionary.STYLE_SOLID);
                    break;
            }
        }

        /// <summary>
        /// Set the field visibilty.
        /// </summary>
        /// <param name="fieldVisibiltyC">The field visibilty value for field</param>
        /// <returns>The fields visibilty value.</returns>
        private int SetFieldVisibility(int fieldVisibiltyC)
        {
            // The parameter is overwritten in every case, so the result depends only on Locked and
            // Visibility; Locked adds 128 to each result.
            int val = 0;
            if (Metadata.Locked)
            {
                val = iTextSharp.text.pdf.PdfAnnotation.FLAGS_LOCKED;
            }
            switch (Metadata.Visibility)
            {
                case VisibilityOptions.Hidden:
                    // + binds tighter than |, so this is (lock + Print) | Hidden. Example: locked
                    // and Hidden gives (128 + 4) | 2 = 134.
                    fieldVisibiltyC = val + iTextSharp.text.pdf.PdfAnnotation.FLAGS_PRINT | iTextSharp.text.pdf.PdfAnnotation.FLAGS_HIDDEN;
                    break;
                case VisibilityOptions.HiddenPrintEnabled:
                    // Example: unlocked gives NoView (32) + Print (4) = 36, hidden on screen but
                    // printed.
                    fieldVisibiltyC = val + iTextSharp.text.pdf.PdfAnnotation.FLAGS_NOVIEW | iTextSharp.text.pdf.PdfAnnotation.FLAGS_PRINT;
                    break;
                case VisibilityOptions.VisiblePrintDisabled:
                    // Visible but not printed: only the lock bit, or 0.
                    fieldVisibiltyC = val;
                    break;
                default:
                    // Any other option, Visible included, prints: the result is 4, or 132 when
                    // locked.
                    fieldVisibiltyC = val + iTextSharp.text.pdf.PdfAnnotation.FLAGS_PRINT;
                    break;
            }
            return fieldVisibiltyC;
        }

        /// <summary>
        /// Set the field font size.
        /// </summary>
        /// <param name="annot">The PdfAnnotation.</param>
        /// <param name="stamper">The PDfStamper</param>
        /// <param name="rect">The Rectangle rect.</param>
        private void SetFontSize(ref iTextSharp.text.pdf.PdfAnnotation annot, iTextSharp.text.pdf.PdfStamper stamper, iTextSharp.text.Rectangle rect)
        {
            // The page's under-content serves only to create a PdfAppearance of the field's size,
            // which carries the default-appearance operators.
            iTextSharp.text.pdf.PdfContentByte canvas = stamper.GetUnderContent(Metadata.PageNumber);
            iTextSharp.text.pdf.PdfAppearance app = canvas.CreateAppearance(rect.Width, rect.Height);
            // Duplicate gives a fresh template tied to the same writer, on which the font and
            // color operators are recorded.
            iTextSharp.text.pdf.PdfAppearance tp = (iTextSharp.text.pdf.PdfAppearance)app.Duplicate;

            string ff = GetFontFaceName(Style.FontFace);
            // FontFactory resolves the same derived font name that SetFieldAppearance uses.
            iTextSharp.text.pdf.BaseFont font = iTextSharp.text.FontFactory.GetFont(ff).BaseFont;
            // Font size is capped at 300 and written back to Style, so SetFieldAppearance, which
            // each Add path calls after this, also draws with the capped size. Example: 500
            // becomes 300.
            if (Style.FontSize > 300)
            {
                Style.FontSize = 300;
            }
            tp.SetFontAndSize(font, Style.FontSize);

            if (Style.FontColor != Color.Empty)
            {
                tp.SetColorFill(new iTextSharp.text.BaseColor(Style.FontColor));
            }
            else
            {
                tp.SetColorFill(iTextSharp.text.BaseColor.BLACK);
            }

            // The recorded font and color operators become the widget's DA string.
            annot.DefaultAppearanceString = tp;
        }

        /// <summary>
        /// Set the field flags value on field.
        /// </summary>
        /// <param name="acroFields">The AcroFields.</param>
        private void SetFieldFlags(iTextSharp.text.pdf.AcroFields acroFields)
        {
            // _defaultValue receives the field's current value as GetField returns it, so GetValue
            // reports the filled value, not DV.
            _defaultValue = acroFields.GetField(Metadata.FieldName);
            iTextSharp.text.pdf.AcroFields.Item fldValue = acroFields.GetFieldItem(Metadata.FieldName);
            if (fldValue != null)
            {
                // The first widget is tried first. If it has no Ff entry, the merged view, which
                // includes entries inherited from parents, is used instead.
                iTextSharp.text.pdf.PdfDictionary fields = fldValue.GetWidget(0);
                if (fields == null)
                {
                    fields = fldValue.GetMerged(0);
                }

                if (fields != null)
                {
                    if (fields.GetAsNumber(iTextSharp.text.pdf.PdfName.FF) == null)
                    {
                        fields = fldValue.GetMerged(0);
                    }

                    // Flags only turn settings on. A cleared bit leaves an earlier true value in
                    // place until ClearTextField runs.
                    if (fields.GetAsNumber(iTextSharp.text.pdf.PdfName.FF) != null)
                    {
                        int fieldFlags = fields.GetAsNumber(iTextSharp.text.pdf.PdfName.FF).IntValue;

                        if ((fieldFlags & iTextSharp.text.pdf.PdfFormField.FF_MULTILINE) == iTextSharp.text.pdf.PdfFormField.FF_MULTILINE)
                        {
                            _multiline = true;
                        }

                        if ((fieldFlags & iTextSharp.text.pdf.PdfFormField.FF_PASSWORD) == iTextSharp.text.pdf.PdfFormField.FF_PASSWORD)
                        {
                            _passwordField = true;
                        }

                        // Scrolling is on when DoNotScroll is clear. Example: Ff 4096, multiline
                        // only, sets both multiline and scroll.
                        if ((fieldFlags & iTextSharp.text.pdf.PdfFormField.FF_DONOTSCROLL) != iTextSharp.text.pdf.PdfFormField.FF_DONOTSCROLL)
                        {
                            _scrollText = true;
                        }

                        // Alignment is read only when an Ff entry was found, because this block
                        // sits inside that test.
                        iTextSharp.text.pdf.PdfNumber alignment = fields.GetAsNumber(iTextSharp.text.pdf.PdfName.Q);
                        if (alignment != null)
                        {
                            // Q of 1 means centered and 2 means right. Any other value, 0
                            // included, is Left, as a missing Q is.
                            if (alignment.IntValue == 1)
                            {
                                _textAlignOpttions = TextAlignOptions.Center;
                            }
                            else
                            {
                                _textAlignOpttions = alignment.IntValue == 2 ? TextAlignOptions.Right : TextAlignOptions.Left;
                            }
                        }
                        else
                        {
                            _textAlignOpttions = TextAlignOptions.Left;
                        }
                    }

                    // Both limits take the same MaxLen, so a loaded MaxLen of 10 acts as a
                    // character limit of 10 in Fill. Without MaxLen both become 0.
                    iTextSharp.text.pdf.PdfNumber limit = fields.GetAsNumber(iTextSharp.text.pdf.PdfName.MAXLEN);
                    if (limit != null)
                    {
                        _characterLimit = uint.Parse(limit.IntValue.ToString());
                        _combCharacters = uint.Parse(limit.IntValue.ToString());
                    }
                    else
                    {
                        _characterLimit = 0;
                        _combCharacters = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the Fontface name enum.
        /// </summary>
        /// <param name="fontName">The font name.</param>
        /// <returns>The Fontface enum value</returns>
        private FontFaces GetFontFaceName(string fontName)
        {
            // Maps the short font resource names found at the start of a DA string to FontFaces.
            // The match is case-sensitive, so "/CoBo" and "/CoBO" are different faces.
            FontFaces retVal = FontFaces.NotSupported;
            try
            {
                switch (fontName)
                {
                    case "/Cour":
                        retVal = FontFaces.Courier;
                        break;
                    case "/CoBo":
                        retVal = FontFaces.CourierBold;
                        break;
                    case "/CoBO":
                        retVal = FontFaces.CourierBoldOblique;
                        break;
                    case "/CoOb":
                        retVal = FontFaces.CourierOblique;
                        break;
                    case "/Helv":
                        retVal = FontFaces.Helvetica;
                        break;
                    case "/HeBo":
                        retVal = FontFaces.HelveticaBold;
                        break;
                    case "/HeBO":
                        retVal = FontFaces.HelveticaBoldOblique;
                        break;
                    case "/HeOb":
                        retVal = FontFaces.HelveticaOblique;
                        break;
                    case "/TiBo":
                        retVal = FontFaces.TimesBold;
                        break;
                    case "/TiBI":
                        retVal = FontFaces.TimesBoldItalic;
                        break;
                    case "/TiIt":
                        retVal = FontFaces.TimesItalic;
                        break;
                    case "/TiRo":
                        retVal = FontFaces.TimesRoman;
                        break;
                    case "/Symb":
                        retVal = FontFaces.Symbol;
                        break;
                    case "/ZaDb":
                        retVal = FontFaces.AdobePi;
                        break;
                    // Any other name, including an empty one, gives NotSupported.
                    default:
                        retVal = FontFaces.NotSupported;
                        break;
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
            return retVal;
        }

        /// <summary>
        /// Sets the child appearance.
        /// </summary>
        /// <param name="txtField">The TextField object.</param>
        /// <param name="txtDic">The TextField dictionary object.</param>
        private void SetChildAppearance(ref iTextSharp.text.pdf.TextField txtField, iTextSharp.text.pdf.PdfDictionary txtDic)
        {
            // A null dictionary leaves the TextField unchanged.
            if (txtDic == null)
            {
                return;
            }

            #region *** Set border style and width ***

            // Reads the widget's own border dictionary so that the regenerated appearance keeps
            // its look.
            if (txtDic.GetAsDict(iTextSharp.text.pdf.PdfName.BS) != null)
            {
                // A border dictionary without a style is solid.
                iTextSharp.text.pdf.PdfObject pdfObj = txtDic.GetAsDict(iTextSharp.text.pdf.PdfName.BS).Get(iTextSharp.text.pdf.PdfName.S) ?? iTextSharp.text.pdf.PdfName.S;

                // A PdfName prints with a leading slash, so Substring(1) turns "/D" into "D" for
                // dashed. The fallback name S becomes "S", which matches no case.
                string borderStyle = pdfObj.ToString().Substring(1);
                int borderStyleLength = pdfObj.Length;

                switch (borderStyle)
                {
                    case "B":
                        txtField.BorderStyle = iTextSharp.text.pdf.PdfBorderDictionary.STYLE_BEVELED;
                        break;
                    case "D":
                        txtField.BorderStyle = iTextSharp.text.pdf.PdfBorderDictionary.STYLE_DASHED;
                        break;
                    case "I":
                        txtField.BorderStyle = iTextSharp.text.pdf.PdfBorderDictionary.STYLE_INSET;
                        break;
                    case "U":
                        txtField.BorderStyle = iTextSharp.text.pdf.PdfBorderDictionary.STYLE_UNDERLINE;
                        break;
                    default:
                        txtField.BorderStyle = iTextSharp.text.pdf.PdfBorderDictionary.STYLE_SOLID;
                        break;
                }

                // Widths 2 and 3 are kept; any other width, 0 or 4 included, draws as 1.
                if (txtDic.GetAsDict(iTextSharp.text.pdf.PdfName.BS).GetAsNumber(iTextSharp.text.pdf.PdfName.W) != null)
                {
                    int borderWidthVal = txtDic.GetAsDict(iTextSharp.text.pdf.PdfName.BS).GetAsNumber(iTextSharp.text.pdf.PdfName.W).IntValue;

                    switch (borderWidthVal)
                    {
                        case 2:
                            txtField.BorderWidth = 2f;
                            break;
                        case 3:
                            txtField.BorderWidth = 3f;
                            break;
                        default:
                            txtField.BorderWidth = 1f;
                            break;
                    }
                }
            }

            #endregion

            // The DA string is split on spaces: font name, size and the Tf operator come first,
            // then any color operands. Example: "/Helv 12 Tf 0 g".
            iTextSharp.text.pdf.PdfString fieldString = txtDic.GetAsString(iTextSharp.text.pdf.PdfName.DA);
            if (fieldString != null)
            {
                #region *** Set Font Face ***

                string strValue = fieldString.ToString();
                string[] arr = strValue.Split(' ');
                int totalItem = arr.Count();
                string fontSymbol = arr[0];
                string fontSize = arr[1];
                string fontOperator = arr[2];

                // Six or more tokens are read as an RGB color. Example: "/Helv 12 Tf 1 0 0 rg"
                // gives 255, 0, 0, which is red. A gray "/Helv 12 Tf 0 g" has only five tokens and
                // sets no color.
                if (totalItem > 5)
                {
                    float number;
                    bool red = float.TryParse(arr[3], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                    bool green = float.TryParse(arr[4], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                    bool blue = float.TryParse(arr[5], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
                    if (red && green && blue)
                    {
                        // Each component in the 0 to 1 range is scaled to 0 to 255. Example: 0.5
                        // gives 127.5, which Convert.ToInt32 rounds to the even value 128.
                        int r = Convert.ToInt32((float.Parse(arr[3], CultureInfo.InvariantCulture) * 255));
                        int g = Convert.ToInt32((float.Parse(arr[4], CultureInfo.InvariantCulture) * 255));
                        int b = Convert.ToInt32((float.Parse(arr[5], CultureInfo.InvariantCulture) * 255));
                        Color color = Color.FromArgb(r, g, b);
                        txtField.TextColor = new iTextSharp.text.BaseColor(color);
                    }
                }

                // Style.FontFace is changed to the widget's font, so this shared style setting
                // also affects later appearance work in the same call.
                Style.FontFace = this.GetFontFaceName(fontSymbol);
                #endregion
            }
            else
            {
                // A widget without a DA string is drawn in Helvetica.
                Style.FontFace = this.GetFontFaceName("/Helv");
            }


            string ff = GetFontFaceName(Style.FontFace);
            iTextSharp.text.pdf.BaseFont baseFont = iTextSharp.text.pdf.BaseFont.CreateFont(ff, "winansi", true);
            txtField.Font = baseFont;


            // MK supplies background (BG), border color (BC) and rotation (R); each is copied only
            // when present.
            iTextSharp.text.pdf.PdfDictionary pdfMDict = txtDic.GetAsDict(iTextSharp.text.pdf.PdfName.MK);
            if (pdfMDict != null)
            {
                #region *** Get/Set Background and border color ***

                iTextSharp.text.pdf.PdfArray pdfBGColor = pdfMDict.GetAsArray(iTextSharp.text.pdf.PdfName.BG);
                if (pdfBGColor != null)
                {
                    txtField.BackgroundColor = this.GetBaseColor(pdfBGColor);
                }

                iTextSharp.text.pdf.PdfArray pdfBorderColor = pdfMDict.GetAsArray(iTextSharp.text.pdf.PdfName.BC);
                if (pdfBorderColor != null)
                {
                    txtField.BorderColor = this.GetBaseColor(pdfBorderColor);
                }

                #endregion

                #region *** Rotation ***

                iTextSharp.text.pdf.PdfNumber pdfNoRotation = pdfMDict.GetAsNumber(iTextSharp.text.pdf.PdfName.R);
                if (pdfNoRotation != null)
                {
                    txtField.Rotation = pdfNoRotation.IntValue;
                }

                #endregion
            }

            //--- Set Alignment ---
            if (txtDic.GetAsNumber(iTextSharp.text.pdf.PdfName.Q) != null)
            {
                // Q is copied as its raw number.
                txtField.Alignment = txtDic.GetAsNumber(iTextSharp.text.pdf.PdfName.Q).IntValue;
            }
        }

        /// <summary>
        /// Gets the pdf array base color.
        /// </summary>
        /// <param name="arr">The pdf array.</param>
        /// <returns>The base color.</returns>
        private iTextSharp.text.BaseColor GetBaseColor(iTextSharp.text.pdf.PdfArray arr)
        {
            // One- or two-entry arrays are read as gray, the first entry repeated for red, green
            // and blue. Longer arrays take their first three entries as red, green and blue.
            // Example: [0.5] gives 0.5, 0.5, 0.5.
            iTextSharp.text.pdf.PdfObject[] collection = arr.ToArray();

            float[] colorValues = new float[4];
            // Components are parsed with the invariant culture from each PdfObject's text.
            colorValues[0] = Convert.ToSingle(collection[0].ToString(), CultureInfo.InvariantCulture);

            iTextSharp.text.BaseColor retBaseColor = null;
            if (collection.Length > 2)
            {
                colorValues[1] = Convert.ToSingle(collection[1].ToString(), CultureInfo.InvariantCulture);
                colorValues[2] = Convert.ToSingle(collection[2].ToString(), CultureInfo.InvariantCulture);
                retBaseColor = new iTextSharp.text.BaseColor(colorValues[0], colorValues[1], colorValues[2]);
            }
            else
            {
                retBaseColor = new iTextSharp.text.BaseColor(colorValues[0], colorValues[0], colorValues[0]);
            }

            return retBaseColor;
        }

        /// <summary>
        /// Clears the textbox field member variables
        /// </summary>
        private void ClearTextField()
        {
            // An empty string rather than null gives Add's Replace and length calls a string to
            // work on when no default was set.
            _defaultValue = string.Empty;
            _textAlignOpttions = TextAlignOptions.Left;
            _combCharacters = 0;
            _characterLimit = 0;
            _scrollText = false;
            _passwordField = false;
            _multiline = false;
            _applyCharLimit = false;
            _applyCombLimit = false;
            ClearAll();
        }

        #endregion
    }
}
