/*
 * Adds, removes, selects and reads radio button fields in the PDF held by a shared PDFDocument,
 * using iTextSharp's reader, stamper and AcroFields. The public methods ask the document for a
 * PdfReader, check their inputs, and report failure by returning false or null with the reason
 * left in ErrorMessage. Add and SetState write through a PdfStamper into a memory stream and pass
 * the resulting bytes to the document's UpdateBytes. When Add places a widget into an existing
 * radio field whose state names would clash, it renames the widgets' on-states to index names and
 * keeps an /Opt array of the real values; SetState, GetStates and GetValue read that layout back.
 * The export value, index, style, default check and Unison settings are reset to their defaults
 * after a successful Add or SetState.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;

namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// This class allows to create a PDF radio button field to be used within a PDF document.
    /// </summary>
    public class PDFRadioButtonField : PDFFormField
    {
        #region ERROR_CONSTANTS

        /// <summary>
        /// Messages stored in ErrorMessage when a public method refuses or fails. Several are
        /// shared across methods: the empty-name text is also reported by Delete, SetState and
        /// GetStates, and the missing-field text by Delete, SetState and GetStates.
        /// </summary>
        private const string ERROR_MSG_BAD_DOC = "PDF Document load failed, invalid document may have been provided.",
                     ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD = "Failed to add field, the field name specified is null or empty.",
                     ERROR_MSG_BAD_PAGE_NUMBER = "Invalid page number specified.",
                     ERROR_MSG_BAD_PARAMS1 = "Failed to add field, invalid field location OR size parameter(s) specified.",
                     ERROR_MSG_BAD_PARAMS2 = "Failed to add field, location OR size parameter(s) specified are larger than the PDF page coordinates.",
                     ERROR_MSG_SIGNED_DOC_DELETE = "Failed to delete the field, deleting field is not permitted on a signed document.",
                     ERROR_MSG_SIGNED_DOC_ADD = "Failed to add the field, adding field is not permitted on a signed document.",
                     ERROR_MSG_EXPORT_VALUE_NULL_EMPTY_ADD = "Failed to select the field, the specified export value is null or empty.",
                     ERROR_MSG_BAD_FIELD_NAME_ADD = "Failed to add field, field with same name which was created in other PDF creator already exist.",
                     ERROR_MSG_FIELD_NAME_NOT_EXIST = "The document does not contain the specified  field.",
                     ERROR_MSG_FIELD_DIMENDION_NULL_EMPTY_FILL = "Failed to select the field, specify the startingX and startingY.",
                     ERROR_MSG_FIELD_DIMENDION_NOT_MATCH = "Failed to select the field, provide correct dimensions.",
                     ERROR_MSG_FIELD_READ_ONLY_SET_STATE = "Failed to select the field, the specified field is read only.",
                     ERROR_MSG_RADIO_BUTTON_DOES_NOT_EXISTS_GET_VALUE = "Failed to get field value, the document does not contain the specified  field.",
                     ERROR_MSG_FIELD_NAME_NULL_EMPTY_GET_VALUE = "Failed to get field value, the specified field name is null or empty.",
                     ERROR_MSG_FIELD_NOT_FILL = "Changing state of an already selected single radio button is not permitted.",
                     ERROR_MSG_PERMISSIONS = "Failed to perform requested operation, the document does not have required permissions.",
                     ERROR_MSG_ADOBE_CLONE_FIELD_NOT_SUPPORTED = "Failed to add field, field with same name which was created in other PDF creator already exist.",
                     ERROR_MSG_INVALID_EXPORT_VALUE_SET_STATE = "Failed to select the field, the specified export value is invalid",
                     ERROR_MSG_EXPORT_OFF = "Failed to select the field, the specified export value is empty",
                     ERROR_MSG_EXPORT_INDEX_INVALID = "Failed to select the field, the specified export index value is invalid",
                     ERROR_MSG_FIELD_SELECTION_FAILED = "Failed to select the field, specify valid startingX & startingY or export index. ",
                     ERROR_MSG_BAD_FIELD_NAME_SET_STATE = "Failed to select the field, the field name specified is already in use with a different field type.";

        #endregion ERROR_CONSTANTS

        #region PRIVATE_VARIABLES

        /// <summary>
        /// Reason for the latest failure. Add, Delete, SetState and GetStates set it to null on
        /// entry. GetValue does not, so after a successful GetValue it can still hold a message
        /// from an earlier call.
        /// </summary>
        private string _errorMessage;
        /// <summary>
        /// Bytes produced by the latest stamper write in Add or SetState; the same array is passed
        /// to UpdateBytes, so both hold the same content.
        /// </summary>
        private byte[] _pdfdocument;
        /// <summary>
        /// Document shared with the caller. Every method reads it through GetReader and the writing
        /// methods hand their output back through UpdateBytes.
        /// </summary>
        private PDFDocument _pdfDocument;

        /// <summary>
        /// Name of the on appearance state given to the new widget in Add, and the group value set
        /// when CheckedByDefault is true. Add falls back to "Yes" when it is null or empty, and
        /// GetStates overwrites it with the field's current value or "Off".
        /// </summary>
        private string _exportValue = "Yes";
        /// <summary>
        /// Mark drawn in the widget when it is on; SetCheckType maps it to a RadioCheckField type.
        /// </summary>
        private CheckStyles _checkStyles = CheckStyles.Circle;
        /// <summary>
        /// When true, Add writes the new widget's value into the group's /V and /DV and turns the
        /// new widget on, turning the other widgets off unless Unison is set.
        /// </summary>
        private bool _checkedByDefault = false;
        /// <summary>
        /// Requests the radios-in-unison behavior in Add, where widgets that share a state name
        /// turn on and off together. GetValue overwrites it with the flag found in the document.
        /// </summary>
        private bool _unison = false;
        /// <summary>
        /// Position in the group's /Opt array used by SetState and GetValue; -1 means no index was
        /// given, and with it neither method picks a kid by index.
        /// </summary>
        private int _exportIndex = -1;

        #endregion PRIVATE_VARIABLES

        #region CONSTRUCTORS

        /// <summary>
        /// This is the constructor for the PDFRadioButtonField class.
        /// </summary>
        public PDFRadioButtonField(PDFDocument pdfDocument)
        {
            // Nothing is read from the document here; the reader is requested again by each public
            // method.
            _pdfDocument = pdfDocument;
        }

        #endregion CONSTRUCTORS

        #region PUBLIC_PROPERTIES

        /// <summary>
        /// The export value of the radio button.
        /// </summary>
        public string ExportValue
        {
            get { return this._exportValue; }
            set { this._exportValue = value; }
        }

        /// <summary>
        /// The export index of the radio button.
        /// </summary>
        public int ExportIndex
        {
            // SetState uses it only when the field has an /Opt array and accepts it only within
            // that array's bounds; GetValue uses it to read one kid's state.
            get { return this._exportIndex; }
            set { this._exportIndex = value; }
        }

        /// <summary>
        /// The checkbox style applied on the radio button field
        /// </summary>
        public CheckStyles CheckStyle
        {
            get { return this._checkStyles; }
            set { this._checkStyles = value; }
        }

        /// <summary>
        /// The radio button will be checked by default
        /// </summary>
        public bool CheckedByDefault
        {
            get { return this._checkedByDefault; }
            set { this._checkedByDefault = value; }
        }

        /// <summary>
        /// The radio button options will be synchronized
        /// </summary>
        public bool Unison
        {
            // Read by Add when it builds or rewrites the group flags. After GetValue it reflects
            // the flag stored in the document rather than the value the caller set.
            get { return this._unison; }
            set { this._unison = value; }
        }

        /// <summary>
        /// Used to retrieve error messages that were returned from the SDK.  The Method (aka: "Handle") will return
        /// true or false, depending on whether the action was performed, if any error is encountered, check this string for
        /// a description of the error as related to the value specified in the Method (aka: "Handle")
        /// </summary>
        public string ErrorMessage
        {
            // Read-only: only the methods of this class fill it, and it is null after a successful
            // call that cleared it.
            get { return _errorMessage; }
        }

        #endregion PUBLIC_PROPERTIES

        #region PRIVATE_FUNCTIONS

        /// <summary>
        /// Turns Metadata.Visibility into annotation flags using the PDF flag bits: Hidden gives
        /// HIDDEN plus PRINT (2 + 4 = 6), HiddenPrintEnabled gives NOVIEW plus PRINT (32 + 4 = 36),
        /// and any value not listed gives PRINT (4).
        /// </summary>
        private int SetFieldVisibility(int fieldVisibiltyC)
        {
            switch (this.Metadata.Visibility)
            {
                case VisibilityOptions.Hidden:
                    fieldVisibiltyC = PdfFormField.FLAGS_HIDDEN + PdfFormField.FLAGS_PRINT;
                    break;
                case VisibilityOptions.HiddenPrintEnabled:
                    fieldVisibiltyC = PdfFormField.FLAGS_NOVIEW + PdfFormField.FLAGS_PRINT;
                    break;
                case VisibilityOptions.VisiblePrintDisabled:
                    // The argument is returned unchanged; with the 0 that Add passes, no PRINT
                    // flag is set, so the widget shows on screen but is not printed.
                    break;
                default:
                    fieldVisibiltyC = PdfFormField.FLAGS_PRINT;
                    break;
            }

            return fieldVisibiltyC;
        }

        /// <summary>
        /// Sets the iTextSharp check type from _checkStyles; the default arm covers Circle and any
        /// value not listed, which matches the Circle default of the field.
        /// </summary>
        private void SetCheckType(RadioCheckField radioButton)
        {
            switch (this._checkStyles)
            {
                case CheckStyles.Check:
                    radioButton.CheckType = RadioCheckField.TYPE_CHECK;
                    break;
                case CheckStyles.Cross:
                    radioButton.CheckType = RadioCheckField.TYPE_CROSS;
                    break;
                case CheckStyles.Diamond:
                    radioButton.CheckType = RadioCheckField.TYPE_DIAMOND;
                    break;
                case CheckStyles.Square:
                    radioButton.CheckType = RadioCheckField.TYPE_SQUARE;
                    break;
                case CheckStyles.Star:
                    radioButton.CheckType = RadioCheckField.TYPE_STAR;
                    break;
                default:
                    radioButton.CheckType = RadioCheckField.TYPE_CIRCLE;
                    break;
            }
        }

        /// <summary>
        /// Writes a /BS border dictionary on the widget from Style.BorderStyle and
        /// Style.BorderWidth. A null radioField leaves everything unchanged.
        /// </summary>
        private void SetBorderStyles(PdfFormField radioField, RadioCheckField radioChkField)
        {
            if (radioField != null)
            {
                switch (this.Style.BorderStyle)
                {
                    case BorderStyles.Beveled:
                        // The int cast truncates the border width, so 1.9 becomes a border of
                        // width 1 and 0.5 becomes 0.
                        radioField.BorderStyle = new PdfBorderDictionary((int)this.Style.BorderWidth, PdfBorderDictionary.STYLE_BEVELED);
                        break;
                    case BorderStyles.Dashed:
                        radioField.BorderStyle = new PdfBorderDictionary((int)this.Style.BorderWidth, PdfBorderDictionary.STYLE_DASHED);
                        break;
                    case BorderStyles.Inset:
                        radioField.BorderStyle = new PdfBorderDictionary((int)this.Style.BorderWidth, PdfBorderDictionary.STYLE_INSET);
                        break;
                    case BorderStyles.Underlined:
                        radioField.BorderStyle = new PdfBorderDictionary((int)this.Style.BorderWidth, PdfBorderDictionary.STYLE_UNDERLINE);
                        break;
                    default:
                        // Solid also covers any BorderStyles value not listed above.
                        radioField.BorderStyle = new PdfBorderDictionary((int)this.Style.BorderWidth, PdfBorderDictionary.STYLE_SOLID);
                        break;
                }
            }
        }

        /// <summary>
        /// Builds the widget's default appearance string: a template the size of the field
        /// rectangle is created on the page's under-content, the font named by Style.FontFace is
        /// resolved through FontFactory, and a copy of the template receives the font and fill
        /// color before being stored as /DA.
        /// </summary>
        private void SetFontSize(PdfStamper stamper, Rectangle rect, PdfFormField radioField)
        {
            // The page number comes from Metadata and was checked with PageExists in Add before
            // this runs.
            PdfContentByte cb = stamper.GetUnderContent(this.Metadata.PageNumber);
            PdfAppearance tp = cb.CreateAppearance(rect.Width, rect.Height);
            string parsedFontName = GetFontFaceName(this.Style.FontFace);
            BaseFont baseFont = FontFactory.GetFont(parsedFontName).BaseFont;
            // The duplicate starts with empty content, so /DA receives only the font and color
            // operators written below.
            PdfAppearance da = (PdfAppearance)tp.Duplicate;
            // The cap writes into Style.FontSize itself, so a size of 400 is stored as 300 after
            // this call.
            if (this.Style.FontSize > 300)
            {
                this.Style.FontSize = 300;
            }
            // A font size of 0 in /DA is the PDF convention for a font sized automatically to the
            // field.
            da.SetFontAndSize(baseFont, 0);
            // Color.Empty means no color was chosen; the text then falls back to black, as in Add.
            if (this.Style.FontColor != System.Drawing.Color.Empty)
            {
                da.SetColorFill(new BaseColor(this.Style.FontColor));
            }
            else
            {
                da.SetColorFill(BaseColor.BLACK);
            }
            radioField.DefaultAppearanceString = da;
        }

        /// <summary>
        /// True when the reader's AcroFields hold a field of exactly this name whose type is radio
        /// button. The name comparison is ordinal and case-sensitive, and the loop keeps going
        /// after a match without changing the result.
        /// </summary>
        private bool CheckRadioGroupExists(string RadioFieldName, PdfReader reader)
        {
            bool FieldExists = false;
            try
            {
                AcroFields acroFields = reader.AcroFields;
                foreach (KeyValuePair<string, AcroFields.Item> kvp in acroFields.Fields)
                {
                    if (acroFields.GetFieldType(kvp.Key) == AcroFields.FIELD_TYPE_RADIOBUTTON && RadioFieldName == kvp.Key)
                    {
                        FieldExists = true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return FieldExists;
        }
        #endregion PRIVATE_FUNCTIONS
        #region PUBLIC_METHODS

        /// <summary>
        /// This method is being used to add a PDF radio button field to a PDF document.
        /// </summary>
        public override bool Add()
        {
            // Order of steps: signature check, name trim, reader, name, page, field type,
            // permissions and bounds; then the widget is built through a PdfStamper and either
            // placed in a new group or joined to the existing radio field of the same name, and
            // the stamped bytes replace the document's.
            _errorMessage = null;
            byte[] tempPDF = null;
            PdfReader reader = null;
            PdfStamper pdfStamper = null;
            // Any signed signature field blocks adding. The lookup runs before the try block, so
            // an exception thrown here leaves Add rather than becoming a false result.
            List<string> list = _pdfDocument.GetFieldList(FieldTypes.SignedSignature);

            try
            {
                if (list != null && list.Count > 0)
                {
                    _errorMessage = ERROR_MSG_SIGNED_DOC_ADD;
                    return false;
                }

                if (!string.IsNullOrEmpty(this.Metadata.FieldName))
                {
                    // Trimming writes back into Metadata, so the trimmed name is used by every
                    // lookup below and by later calls.
                    this.Metadata.FieldName = this.Metadata.FieldName.Trim();
                }

                // Positions are measured from the top-left corner of the page, as the flip into
                // PDF space below shows; the end values are the far corner. Example: StartingX 100
                // with Width 20 gives endPosX 120.
                float posX = this.Metadata.StartingX,
                    posY = this.Metadata.StartingY,
                    fldWidth = this.Metadata.Width,
                    fldHeight = this.Metadata.Height,
                    endPosX = (posX + fldWidth),
                    endPosY = (posY + fldHeight);

                float pdfHeightWithOrientation = 0F,
                    pdfWidthWithOrientation = 0F;

                // Orientation's integer value is kept for the widget rotation set further down.
                int fieldVisibiltyC = 0,
                    pdfOrientation = (int)Metadata.Orientation;
                try
                {
                    // Any exception from GetReader is reported as a bad document and its own
                    // message is discarded.
                    reader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }

                //validate the field name argument
                if (string.IsNullOrEmpty(this.Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD;
                    return false;
                }

                //validate page number
                bool pageExists = _pdfDocument.PageExists(this.Metadata.PageNumber);
                if (!pageExists)
                {
                    _errorMessage = ERROR_MSG_BAD_PAGE_NUMBER;
                    return false;
                }


                // None means no field has this name yet, so it is treated as a new radio field.
                // An existing field of another type rejects the add. An existing radio field means
                // a widget is appended to it.
                FieldTypesEx fieldType = _pdfDocument.GetFieldType(this.Metadata.FieldName);
                if (fieldType == FieldTypesEx.None)
                {
                    fieldType = FieldTypesEx.RadioButton;
                }

                // if Another field already exist with same name then this field will not add.
                if (fieldType != FieldTypesEx.RadioButton)
                {
                    _errorMessage = ERROR_MSG_BAD_FIELD_NAME_ADD;
                    return false;
                }

                // Permissions are checked after the name, page and type checks, so an unsuitable
                // name is reported before a permission problem.
                if (!_pdfDocument.DocumentChangesAllowed)
                {
                    _errorMessage = ERROR_MSG_PERMISSIONS;
                    return false;
                }

                // The rotated page size is used, so on a page rotated by 90 degrees width and
                // height swap and the bounds below match the page as displayed.
                Rectangle rotatedPageSize = reader.GetPageSizeWithRotation(this.Metadata.PageNumber);
                pdfHeightWithOrientation = rotatedPageSize.Top - rotatedPageSize.Bottom;
                pdfWidthWithOrientation = rotatedPageSize.Right - rotatedPageSize.Left;

                //validate position and size are within range of the PDF page sizing...
                if (posX < 0 || posY < 0 || fldHeight <= 0 || fldWidth <= 0)
                {
                    // Zero is allowed for the position but not for the size: StartingX 0 passes,
                    // while Width 0 or a negative Height fails here.
                    _errorMessage = ERROR_MSG_BAD_PARAMS1;
                    return false;
                }
                // The whole field must lie inside the page. On a 612-point-wide page, StartingX
                // 600 with Width 20 ends at 620 and is refused, while Width 12 ends exactly at 612
                // and passes.
                if (posX > pdfWidthWithOrientation || posY > pdfHeightWithOrientation ||
                    (posX + fldWidth) > pdfWidthWithOrientation || (posY + fldHeight) > pdfHeightWithOrientation)
                {
                    _errorMessage = ERROR_MSG_BAD_PARAMS2;
                    return false;
                }

                //validate the export value
                if (string.IsNullOrEmpty(this._exportValue))
                {
                    // The fallback is stored in the field, so the widget's on-state, the group's
                    // /V and any /Opt entry all use "Yes".
                    this._exportValue = "Yes";
                }

                RadioCheckField radioButton = null;
                // Widget field flags built from Metadata: read-only adds 1 and required adds 2,
                // the PDF field flag values, so both together give 3.
                int fieldFlags = 0;

                // The stamper writes the complete new document into this stream when closed; Close
                // runs inside the using block so the bytes are complete before the stream is
                // disposed.
                using (MemoryStream mStream = new MemoryStream())
                {
                    pdfStamper = new PdfStamper(reader, mStream);
                    // PDF space puts y at the bottom of the page, so top-down positions are
                    // subtracted from the page height. Example: height 792, StartingY 100 and
                    // Height 20 give y values 692 and 672.
                    Rectangle rFld = new Rectangle(posX, (pdfHeightWithOrientation - posY), endPosX, (pdfHeightWithOrientation - endPosY));

                    //create the radio field base field
                    radioButton = new RadioCheckField(pdfStamper.Writer, rFld, this.Metadata.FieldName, this._exportValue);

                    // Background and border default to white and black when Style leaves them as
                    // Color.Empty.
                    if (this.Style.FillColor != System.Drawing.Color.Empty)
                    {
                        radioButton.BackgroundColor = new BaseColor(this.Style.FillColor);
                    }
                    else
                    {
                        radioButton.BackgroundColor = iTextSharp.text.BaseColor.WHITE;
                    }

                    if (this.Style.BorderColor != System.Drawing.Color.Empty)
                    {
                        radioButton.BorderColor = new BaseColor(this.Style.BorderColor);
                    }
                    else
                    {
                        radioButton.BorderColor = BaseColor.BLACK;
                    }

                    // The orientation's integer value becomes the widget rotation used when
                    // iTextSharp draws its appearance.
                    radioButton.Rotation = pdfOrientation;
                    if (this.Style.FontColor != System.Drawing.Color.Empty)
                    {
                        radioButton.TextColor = new BaseColor(this.Style.FontColor);
                    }
                    else
                    {
                        radioButton.TextColor = BaseColor.BLACK;
                    }

                    //set the check style for the radio field
                    SetCheckType(radioButton);

                    //check if the radio button should be checked by default
                    if (this._checkedByDefault)
                    {
                        radioButton.Checked = true;
                    }

                    //check is radio field should be set to readonly
                    if (this.Metadata.ReadOnly)
                    {
                        fieldFlags += PdfFormField.FF_READ_ONLY;
                    }

                    //check if radio button field should be set to required
                    if (this.Metadata.Required)
                    {
                        fieldFlags += PdfFormField.FF_REQUIRED;
                    }

                    // RadioCheckField reads these option bits when it builds the widget, so
                    // read-only and required end up in the widget's field flags.
                    radioButton.Options = fieldFlags;

                    // The widget annotation with its appearances; from here on this dictionary is
                    // what is placed into a group.
                    PdfFormField radioField = radioButton.RadioField;
                    // fieldVisibiltyC is still 0 here, so the sum equals the returned flags; with
                    // Hidden it becomes 6.
                    fieldVisibiltyC += SetFieldVisibility(fieldVisibiltyC);

                    if (this.Metadata.Locked)
                    {
                        // Locked adds annotation flag 128, so a hidden and locked widget carries 6
                        // + 128 = 134.
                        fieldVisibiltyC += PdfFormField.FLAGS_LOCKED;
                    }

                    radioField.Flags = fieldVisibiltyC;

                    // Only the widget receives border settings; the RadioCheckField argument is
                    // passed as null.
                    SetBorderStyles(radioField, null);
                    // Runs after the stamper exists because the appearance template is created on
                    // the stamped page's content.
                    SetFontSize(pdfStamper, rFld, radioField);
                    // Set only when the existing field already has a parent, and read later when
                    // deciding whether widget states are renamed to indexes.
                    int currentFlag = 0;

                    //add radio button to the radio group
                    if (CheckRadioGroupExists(this.Metadata.FieldName, reader))
                    {
                        //Get the radio group field
                        AcroFields af = pdfStamper.AcroFields;
                        // The existing field's first widget, merged with its inherited keys,
                        // supplies the current /V, /DV, /FT, the parent link and the state names
                        // that decide how the new widget joins.
                        AcroFields.Item item = af.GetFieldItem(this.Metadata.FieldName);
                        PdfDictionary merged = item.GetMerged(0);
                        // If the first widget has no /AP or /N, the exception lands in the catch
                        // below and Add returns false with nothing written.
                        PdfDictionary appNButton = merged.GetAsDict(PdfName.AP).GetAsDict(PdfName.N);
                        PdfObject mergedDV = merged.Get(PdfName.DV);
                        PdfObject mergedV = merged.Get(PdfName.V);
                        PdfObject mergedFT = merged.Get(PdfName.FT);
                        // A null parent means the existing field is a single widget merged with
                        // its field dictionary, so a new parent is built; otherwise the widget is
                        // appended to the parent's kids further down.
                        PdfDictionary mergedParent = merged.GetAsDict(PdfName.PARENT);

                        if (mergedParent == null)
                        {
                            // Add radio group to PDF
                            PdfAnnotation radioGroup = new PdfAnnotation(pdfStamper.Writer, rFld);
                            // The group is made as an annotation so it gets a reference from the
                            // writer; its /Rect is removed below, leaving a field node that
                            // carries name, tooltip, value, flags and kids.
                            radioGroup.Put(PdfName.T, new PdfString(this.Metadata.FieldName, PdfObject.TEXT_UNICODE));
                            radioGroup.Put(PdfName.TU, new PdfString(this.Metadata.Tooltip, PdfObject.TEXT_UNICODE));

                            //Set radio button field default state.
                            if (_checkedByDefault)
                            {
                                // The new widget's export value becomes the group's current and
                                // default value; otherwise the existing field's /DV and /V are
                                // carried over when present.
                                radioGroup.Put(PdfName.V, new PdfName(_exportValue));
                                radioGroup.Put(PdfName.DV, new PdfName(_exportValue));
                            }
                            else
                            {
                                //Get the default radio group field
                                if (mergedDV != null)
                                {
                                    radioGroup.Put(PdfName.DV, mergedDV);
                                }

                                //Get the currently selected radio group field
                                if (mergedV != null)
                                {
                                    radioGroup.Put(PdfName.V, mergedV);
                                }
                            }

                            // Set the radio group flags
                            int radioGroupFlags = PdfFormField.FF_RADIO;

                            // Group flags use the PDF field flag bits: radio 32768, read-only 1
                            // (added by ++), required 2, and with Unison radios-in-unison 33554432
                            // plus no-toggle-to-off 16384. Example: read-only and required give
                            // 32768 + 1 + 2 = 32771.
                            if (Metadata.ReadOnly)
                            {
                                radioGroupFlags++;
                            }
                            if (Metadata.Required)
                            {
                                radioGroupFlags += PdfFormField.FF_REQUIRED;
                            }
                            if (Unison)
                            {
                                radioGroupFlags += PdfFormField.FF_RADIOSINUNISON + PdfFormField.FF_NO_TOGGLE_TO_OFF;
                            }
                            radioGroup.Put(PdfName.FF, new PdfNumber(radioGroupFlags));

                            // Set TYPE of field = RADIO BUTTON
                            radioGroup.Put(PdfName.FT, mergedFT);
                            // The field type is copied from the existing widget, and /Rect is
                            // dropped so the group has no position of its own.
                            radioGroup.Remove(PdfName.RECT);

                            // Add KIDS to the radio group
                            PdfArray kidsArray = new PdfArray();
                            // The existing widget comes first and the new one second; index names
                            // given later, 0 and 1, follow this order.
                            kidsArray.Add(item.GetWidgetRef(0));
                            kidsArray.Add(radioField.IndirectReference);
                            radioGroup.Put(PdfName.KIDS, kidsArray);

                            // Decides whether on-states are renamed to index names with an /Opt
                            // array listing the real values.
                            bool selectRadioButton = false;

                            // This is the existing radio group content...
                            PdfDictionary radioGroupDictionary = item.GetValue(0);

                            // The kid being renamed and its /AS; both stay null when no renaming
                            // runs.
                            PdfDictionary tmpKidDict = null;
                            PdfObject radioButtonStateObj = null;
                            PdfDictionary tmpButtonState = null;


                            PdfArray options = new PdfArray();
                            PdfArray currentKids = null;

                            // Last non-Off state name of the first widget, without the leading
                            // slash that PdfName.ToString adds. Example: keys /Off and /Yes give
                            // "Yes".
                            String lastAppName = null;
                            foreach (PdfName ky in appNButton.Keys)
                            {
                                if (ky.ToString() != "/Off")
                                {
                                    lastAppName = ky.ToString().Substring(1);
                                }
                            }

                            // Every branch below reduces to one rule: renaming is chosen only when
                            // the existing on-state equals the new export value and Unison is off,
                            // whatever the current values or CheckedByDefault.
                            if (lastAppName == _exportValue)
                            {

                                if (mergedV == null && mergedDV == null)
                                {
                                    if (CheckedByDefault)
                                    {
                                        if (!Unison)
                                        {
                                            selectRadioButton = true;
                                        }
                                    }
                                    else
                                    {
                                        if (!Unison)
                                        {
                                            selectRadioButton = true;
                                        }
                                    }
                                }
                                else
                                {
                                    if (!CheckedByDefault && !Unison)
                                    {
                                        selectRadioButton = true;
                                    }

                                    if (CheckedByDefault && !Unison)
                                    {
                                        selectRadioButton = true;
                                    }
                                }
                            }

                            // Renaming gives two widgets with the same state name distinct names.
                            // Example: both use Yes; /Opt becomes [(Yes)] here and [(Yes) (Yes)]
                            // after the append below, with the appearances renamed to /0 and /1.
                            if (selectRadioButton)
                            {
                                foreach (PdfName key in appNButton.Keys)
                                {
                                    if (key.ToString() != "/Off")
                                    {
                                        options.Add(new PdfString((key.ToString().Substring(1)), PdfObject.TEXT_UNICODE));
                                    }
                                }

                                // Renaming only runs when the existing widget has an /AS entry;
                                // without one, currentKids stays null and the plain branch below
                                // decides the states.
                                radioButtonStateObj = merged.Get(PdfName.AS);
                                if (radioButtonStateObj != null)
                                {
                                    // The group was created just above, so /Opt is absent and the
                                    // names collected here are stored.
                                    currentKids = radioGroup.GetAsArray(PdfName.OPT);
                                    if (currentKids == null)
                                    {
                                        radioGroup.Put(PdfName.OPT, options);
                                    }

                                    currentKids = radioGroup.GetAsArray(PdfName.OPT);
                                    if (currentKids != null)
                                    {

                                        tmpButtonState = radioField.GetAsDict(PdfName.AP);
                                        if (tmpButtonState != null)
                                        {
                                            // Bounded by both the option count and the kid count;
                                            // with one option only kid 0, the existing widget, is
                                            // renamed to /0.
                                            for (int i = 0; i < currentKids.Size && i < kidsArray.Size; ++i)
                                            {
                                                tmpKidDict = kidsArray.GetAsDict(i);
                                                tmpButtonState = tmpKidDict.GetAsDict(PdfName.AP);
                                                appNButton = tmpButtonState.GetAsDict(PdfName.N);

                                                foreach (PdfName appStateKey in appNButton.Keys)
                                                {
                                                    if (appStateKey.ToString() != "/Off")
                                                    {
                                                        PdfObject val = appNButton.Get(appStateKey);
                                                        if (val == null)
                                                        {
                                                            break;
                                                        }

                                                        // The key is removed and re-added under the index
                                                        // name, then the loop breaks at once, since a .NET
                                                        // key collection cannot be enumerated further after
                                                        // its dictionary changes.
                                                        appNButton.Remove(appStateKey);
                                                        appNButton.Put(new PdfName(i.ToString()), val);
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // The new widget's value is appended to /Opt and the first key of its
                            // /N dictionary, whatever its name, is renamed to the last index; with
                            // two options that is /1.
                            if (currentKids != null)
                            {
                                currentKids = radioGroup.GetAsArray(PdfName.OPT);
                                currentKids.Add(new PdfString(ExportValue, PdfObject.TEXT_UNICODE));

                                tmpButtonState = radioField.GetAsDict(PdfName.AP);
                                if (tmpButtonState != null)
                                {
                                    int n = currentKids.Size - 1;
                                    appNButton = tmpButtonState.GetAsDict(PdfName.N);
                                    foreach (PdfName appStateKey in appNButton.Keys)
                                    {
                                        PdfObject val = appNButton.Get(appStateKey);
                                        if (val == null)
                                        {
                                            break;
                                        }

                                        appNButton.Remove(appStateKey);
                                        appNButton.Put(new PdfName(n.ToString()), val);
                                        break;
                                    }
                                }
                            }

                            // The new widget's last non-Off appearance name with the slash
                            // stripped; after renaming this is its index name.
                            string state = null;
                            PdfDictionary radioGroupFieldAP = radioField.GetAsDict(PdfName.AP).GetAsDict(PdfName.N);
                            foreach (PdfName key in radioGroupFieldAP.Keys)
                            {
                                if (key.ToString() != "/Off")
                                {
                                    state = key.ToString();
                                }
                            }

                            state = state.Substring(state.IndexOf("/") + 1);

                            // With renamed states, checked by default makes the new widget the
                            // group value and, without Unison, turns the existing widget off; not
                            // checked leaves the new widget off.
                            if (currentKids != null)
                            {
                                if (_checkedByDefault)
                                {
                                    // In unison the existing widget's /AS is left as it is.
                                    if (_unison)
                                    {
                                        radioGroup.Put(PdfName.V, new PdfName(state));
                                        radioGroup.Put(PdfName.DV, new PdfName(state));
                                        radioField.Put(PdfName.AS, new PdfName(state));
                                    }
                                    if (!_unison)
                                    {
                                        radioGroupDictionary.Put(PdfName.AS, new PdfName("Off"));
                                        radioGroup.Put(PdfName.V, new PdfName(state));
                                        radioGroup.Put(PdfName.DV, new PdfName(state));
                                        radioField.Put(PdfName.AS, new PdfName(state));
                                    }
                                }
                                else
                                {
                                    if (_unison)
                                    {
                                        radioGroup.Remove(PdfName.DV);
                                        radioGroup.Remove(PdfName.V);
                                        // tmpKidDict was set only inside the renumbering loop. It
                                        // refers to the last kid processed there.
                                        tmpKidDict.Put(PdfName.AS, new PdfName("Off"));
                                        radioField.Put(PdfName.AS, new PdfName("Off"));
                                    }
                                    // Without Unison an existing widget that is on keeps its
                                    // on-state, and the group's /V and /DV follow it when the
                                    // existing widget's flags lack radios-in-unison.
                                    if (!_unison)
                                    {
                                        radioButtonStateObj = tmpKidDict.Get(PdfName.AS);
                                        if (radioButtonStateObj != null && radioButtonStateObj.ToString() != "/Off")
                                        {
                                            radioGroupFieldAP = tmpKidDict.GetAsDict(PdfName.AP).GetAsDict(PdfName.N);
                                            foreach (PdfName key in radioGroupFieldAP.Keys)
                                            {
                                                if (key.ToString() != "/Off")
                                                {
                                                    state = key.ToString();
                                                }
                                            }

                                            state = state.Substring(state.IndexOf("/") + 1);
                                            tmpKidDict.Put(PdfName.AS, new PdfName(state));

                                            if (((radioGroupDictionary.GetAsNumber(PdfName.FF).IntValue & PdfFormField.FF_RADIOSINUNISON) != PdfFormField.FF_RADIOSINUNISON))
                                            {
                                                radioGroup.Put(PdfName.V, new PdfName(state));
                                                radioGroup.Put(PdfName.DV, new PdfName(state));
                                            }
                                        }

                                        radioField.Put(PdfName.AS, new PdfName("Off"));
                                    }
                                }
                            }
                            else
                            {
                                // Without renamed states, checked by default sets the group to the
                                // export value and turns the new widget on; in unison the existing
                                // widget stays on only if its own state name equals the export
                                // value.
                                if (_checkedByDefault)
                                {
                                    if (_unison)
                                    {
                                        PdfDictionary ky = radioGroupDictionary.GetAsDict(PdfName.AP).GetAsDict(PdfName.N);
                                        foreach (PdfName key in ky.Keys)
                                        {
                                            if (key.ToString() != "/Off")
                                            {
                                                state = key.ToString();
                                            }
                                        }

                                        // state still has its slash, so Substring(1) drops it
                                        // before comparing. Example: /Yes against export value Yes
                                        // turns the existing widget on as well.
                                        if (state.Substring(1) == ExportValue)
                                        {
                                            radioGroupDictionary.Put(PdfName.AS, new PdfName(ExportValue));
                                        }
                                        else
                                        {
                                            radioGroupDictionary.Put(PdfName.AS, new PdfName("Off"));
                                        }

                                        radioGroup.Put(PdfName.V, new PdfName(ExportValue));
                                        radioGroup.Put(PdfName.DV, new PdfName(ExportValue));
                                        radioField.Put(PdfName.AS, new PdfName(ExportValue));
                                    }
                                    if (!_unison)
                                    {
                                        radioGroup.Put(PdfName.V, new PdfName(_exportValue));
                                        radioGroup.Put(PdfName.DV, new PdfName(_exportValue));
                                        radioGroupDictionary.Put(PdfName.AS, new PdfName("Off"));
                                        radioField.Put(PdfName.AS, new PdfName(_exportValue));
                                    }
                                }
                                // Not checked and in unison: when the names match or the group
                                // lacks /V or /DV, both widgets go on only if the existing field
                                // already had the unison flag and a /DV, otherwise both go off; a
                                // different name keeps the existing widget on its own state. Not
                                // checked without Unison changes no /AS here.
                                if (!_checkedByDefault)
                                {
                                    if (_unison)
                                    {
                                        if (lastAppName == _exportValue || mergedDV == null || mergedV == null)
                                        {
                                            if (((merged.GetAsNumber(PdfName.FF).IntValue & PdfFormField.FF_RADIOSINUNISON) == PdfFormField.FF_RADIOSINUNISON) && Unison && mergedDV != null)
                                            {
                                                radioGroup.Remove(PdfName.DV);
                                                radioGroup.Put(PdfName.V, new PdfName(_exportValue));
                                                radioGroupDictionary.Put(PdfName.AS, new PdfName(_exportValue));
                                                radioField.Put(PdfName.AS, new PdfName(_exportValue));
                                            }
                                            else
                                            {

                                                radioGroup.Remove(PdfName.DV);
                                                radioGroup.Remove(PdfName.V);
                                                radioGroupDictionary.Put(PdfName.AS, new PdfName("Off"));
                                                radioField.Put(PdfName.AS, new PdfName("Off"));

                                            }
                                        }
                                        else
                                        {
                                            radioGroupDictionary.Put(PdfName.AS, new PdfName(lastAppName));
                                            radioField.Put(PdfName.AS, new PdfName("Off"));
                                        }
                                    }
                                }

                            }

                            // The existing widget becomes a plain kid: the field keys now held by
                            // the group are removed from it, and it and the new widget point to
                            // the group through /Parent.
                            radioGroupDictionary.Remove(PdfName.V);
                            radioGroupDictionary.Remove(PdfName.DV);
                            radioGroupDictionary.Remove(PdfName.FF);
                            radioGroupDictionary.Remove(PdfName.T);
                            radioGroupDictionary.Remove(PdfName.TU);
                            radioGroupDictionary.Remove(PdfName.FT);
                            radioGroupDictionary.Put(PdfName.PARENT, radioGroup.IndirectReference);
                            radioField.Put(PdfName.PARENT, radioGroup.IndirectReference);
                            // The group is added after the widget, so it is the final entry of the
                            // page's /Annots array.
                            pdfStamper.AddAnnotation(radioField, Metadata.PageNumber);
                            pdfStamper.AddAnnotation(radioGroup, Metadata.PageNumber);

                            // retrieve the annotations array of the page
                            PdfDictionary catalog = reader.GetPageN(Metadata.PageNumber);
                            // The page dictionary comes from the reader whose objects the stamper
                            // writes out, so dropping the last /Annots entry keeps the group from
                            // being listed as a page annotation; the widgets still reach it
                            // through /Parent.
                            PdfArray formFields = catalog.GetAsArray(PdfName.ANNOTS);
                            // Remove the last entry from the annotations array
                            formFields.Remove((formFields.Size - 1));
                        }

                        // The parent's tooltip is replaced by Metadata.Tooltip here and set again
                        // further down.
                        if (mergedParent != null)
                        {
                            mergedParent.Put(PdfName.TU, new PdfString(Metadata.Tooltip, PdfObject.TEXT_UNICODE));
                        }

                        // Flags are rebuilt from this object's settings rather than merged with
                        // the old ones, so leaving Required false here removes it from the whole
                        // group.
                        if (mergedParent != null)
                        {
                            currentFlag = PdfFormField.FF_RADIO;

                            if (Metadata.ReadOnly)
                            {
                                currentFlag++;
                            }
                            if (Metadata.Required)
                            {
                                currentFlag += PdfFormField.FF_REQUIRED;
                            }
                            if (Unison)
                            {
                                currentFlag += PdfFormField.FF_RADIOSINUNISON + PdfFormField.FF_NO_TOGGLE_TO_OFF;
                            }
                            mergedParent.Put(PdfName.FF, new PdfNumber(currentFlag));
                        }

                        // The merged first widget's /Kids gives the group's widget list; when it
                        // is missing, this block is skipped and the new widget is not attached to
                        // the group.
                        PdfArray kidsArrayOutside = merged.GetAsArray(PdfName.KIDS);
                        if (kidsArrayOutside != null)
                        {
                            string state = null;
                            PdfDictionary tmpbutton = null;
                            PdfObject checkbtnvalue = null;
                            PdfArray stateNames = new PdfArray();

                            PdfDictionary tmpKidDict = null,
                                tmpButtonState = null;

                            // options is the parent's /Opt, present when an earlier Add renamed
                            // the kids' states to indexes.
                            PdfArray currentKids = null,
                                kidsArray = merged.GetAsArray(PdfName.KIDS),
                                options = mergedParent.GetAsArray(PdfName.OPT);

                            if (kidsArray != null)
                            {
                                // stateNames collects every kid's non-Off state names in kid
                                // order. It becomes /Opt if renumbering is needed.
                                for (int i = 0; i < kidsArray.Size; i++)
                                {
                                    tmpKidDict = kidsArray.GetAsDict(i);
                                    if (tmpKidDict != null)
                                    {
                                        tmpButtonState = tmpKidDict.GetAsDict(PdfName.AP).GetAsDict(PdfName.N);
                                        if (tmpButtonState != null)
                                        {
                                            foreach (PdfName key in tmpButtonState.Keys)
                                            {
                                                if (key.ToString() != "/Off")
                                                {
                                                    stateNames.Add(new PdfString((key.ToString().Substring(key.ToString().IndexOf("/") + 1)), PdfObject.TEXT_UNICODE));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (PdfString str in options)
                                {
                                    if (str.ToString() != "/Off")
                                    {
                                        stateNames.Add(new PdfString(str.ToString(), PdfObject.TEXT_UNICODE));
                                    }
                                }
                            }

                            // The first widget's tooltip is kept so it can be copied to the parent
                            // and the new widget when no tooltip is given.
                            PdfString mergedTU = merged.GetAsString(PdfName.TU);

                            if (mergedParent != null)
                            {
                                bool addFlag = false;

                                // Without /Opt, renumbering is needed only when a kid's value
                                // equals the new export value, or when a later kid repeats the
                                // first kid's value.
                                if (options == null)
                                {
                                    PdfString firstState = null;
                                    // Example: states [(Yes) (No)] with export value Maybe leave
                                    // addFlag false; export value No, or states [(Yes) (Yes)], set
                                    // it.
                                    for (int i = 0; i < stateNames.Count(); i++)
                                    {
                                        if (firstState == null)
                                        {
                                            firstState = (PdfString)stateNames[0];
                                        }

                                        PdfString kidState = (PdfString)stateNames[i];
                                        if (i > 0)
                                        {
                                            if (firstState.ToUnicodeString().Equals(kidState.ToUnicodeString()) || kidState.ToUnicodeString().Equals(ExportValue))
                                            {
                                                addFlag = true;
                                            }
                                        }
                                        else
                                        {
                                            if (firstState.ToUnicodeString().Equals(ExportValue))
                                            {
                                                addFlag = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    addFlag = true;
                                }

                                // Both arms give the same result, so a true addFlag survives only
                                // when Unison is off, whatever the group's flag bits.
                                if (addFlag)
                                {
                                    if ((currentFlag & PdfFormField.FF_RADIOSINUNISON) != PdfFormField.FF_RADIOSINUNISON)
                                    {
                                        if (Unison)
                                        {
                                            addFlag = false;
                                        }
                                        else
                                        {
                                            addFlag = true;
                                        }
                                    }
                                    else
                                    {
                                        if (Unison)
                                        {
                                            addFlag = false;
                                        }
                                        else
                                        {
                                            addFlag = true;
                                        }
                                    }
                                }

                                // Renaming checks /AS on tmpKidDict, the last kid seen while
                                // collecting state names; without one nothing is renamed and
                                // currentKids stays null.
                                if (addFlag)
                                {
                                    checkbtnvalue = tmpKidDict.Get(PdfName.AS);
                                    if (checkbtnvalue != null)
                                    {
                                        currentKids = mergedParent.GetAsArray(PdfName.OPT);
                                        if (currentKids == null)
                                        {
                                            // stateNames becomes /Opt only when the parent has
                                            // none; an /Opt from an earlier Add is kept as it is.
                                            mergedParent.Put(PdfName.OPT, stateNames);
                                        }

                                        currentKids = mergedParent.GetAsArray(PdfName.OPT);
                                        if (currentKids != null)
                                        {
                                            tmpButtonState = radioField.GetAsDict(PdfName.AP);
                                            if (tmpButtonState != null)
                                            {
                                                // Kids are renamed in array order to /0, /1 and so
                                                // on. Example: two kids with state Yes end as /0 and
                                                // /1 with /Opt [(Yes) (Yes)].
                                                for (int i = 0; i < currentKids.Size && i < kidsArray.Size; ++i)
                                                {
                                                    tmpKidDict = kidsArray.GetAsDict(i);
                                                    tmpButtonState = tmpKidDict.GetAsDict(PdfName.AP);
                                                    tmpbutton = tmpButtonState.GetAsDict(PdfName.N);

                                                    foreach (PdfName key in tmpbutton.Keys)
                                                    {
                                                        if (key.ToString() != "/Off")
                                                        {
                                                            PdfObject val = tmpbutton.Get(key);
                                                            if (val == null)
                                                            {
                                                                break;
                                                            }

                                                            tmpbutton.Remove(key);
                                                            tmpbutton.Put(new PdfName(i.ToString()), val);
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (mergedParent.GetAsArray(PdfName.OPT) != null)
                                {
                                    // No renaming wanted but /Opt exists: each kid's index name is
                                    // turned back into the /Opt text at the same position and /Opt
                                    // is removed. Example: /Opt [(A) (B)] turns kid 1's /1 into
                                    // /B.
                                    options = mergedParent.GetAsArray(PdfName.OPT);
                                    // options[i] is read for every kid, so /Opt needs at least as
                                    // many entries as there are kids.
                                    for (int i = 0; i < kidsArray.Size; ++i)
                                    {
                                        tmpKidDict = kidsArray.GetAsDict(i);
                                        tmpButtonState = tmpKidDict.GetAsDict(PdfName.AP);
                                        tmpbutton = tmpButtonState.GetAsDict(PdfName.N);
                                        string optionName = options[i].ToString();
                                        // PdfString text carries no slash, so IndexOf returns -1
                                        // and Substring(0) keeps the whole text.
                                        optionName = optionName.Substring(optionName.IndexOf("/") + 1);

                                        foreach (PdfName key in tmpbutton.Keys)
                                        {
                                            if (key.ToString() != "/Off")
                                            {
                                                PdfObject val = tmpbutton.Get(key);
                                                if (val == null)
                                                {
                                                    break;
                                                }

                                                tmpbutton.Remove(key);
                                                tmpbutton.Put(new PdfName(optionName), val);
                                                break;
                                            }
                                        }
                                    }

                                    mergedParent.Remove(PdfName.OPT);
                                }
                            }

                            // currentKids is set only when renaming ran. The new widget's value is
                            // appended when /Opt has one entry per existing kid, and its first
                            // appearance key becomes the last index. Example: three kids and three
                            // options give the new widget /3.
                            if (currentKids != null)
                            {
                                currentKids = mergedParent.GetAsArray(PdfName.OPT);
                                if (currentKids.Size == kidsArray.Size)
                                {
                                    currentKids.Add(new PdfString(ExportValue, PdfObject.TEXT_UNICODE));
                                }

                                tmpButtonState = radioField.GetAsDict(PdfName.AP);
                                if (tmpButtonState != null)
                                {
                                    int n = currentKids.Size - 1;
                                    tmpbutton = tmpButtonState.GetAsDict(PdfName.N);
                                    foreach (PdfName key in tmpbutton.Keys)
                                    {
                                        checkbtnvalue = tmpbutton.Get(key);
                                        if (checkbtnvalue == null)
                                        {
                                            break;
                                        }

                                        tmpbutton.Remove(key);
                                        tmpbutton.Put(new PdfName(n.ToString()), checkbtnvalue);
                                        break;
                                    }
                                }
                            }

                            // state again becomes the new widget's last non-Off appearance name,
                            // its index name when renaming ran.
                            PdfDictionary radioGroupFieldAP = radioField.GetAsDict(PdfName.AP).GetAsDict(PdfName.N);
                            foreach (PdfName key in radioGroupFieldAP.Keys)
                            {
                                if (key.ToString() != "/Off")
                                {
                                    state = key.ToString();
                                }
                            }

                            state = state.Substring(state.IndexOf("/") + 1);

                            // Renamed case: checked by default makes the new widget the group
                            // value and, without Unison, turns off every existing kid that has
                            // /AS; not checked leaves the new widget off.
                            if (currentKids != null)
                            {
                                if (_checkedByDefault)
                                {
                                    if (_unison)
                                    {
                                        mergedParent.Put(PdfName.V, new PdfName(state));
                                        mergedParent.Put(PdfName.DV, new PdfName(state));
                                        checkbtnvalue = tmpKidDict.Get(PdfName.AS);
                                        radioField.Put(PdfName.AS, new PdfName(state));
                                    }
                                    if (!_unison)
                                    {
                                        for (int i = 0; i < kidsArray.Size; ++i)
                                        {
                                            tmpKidDict = kidsArray.GetAsDict(i);
                                            checkbtnvalue = tmpKidDict.Get(PdfName.AS);
                                            if (checkbtnvalue != null)
                                            {
                                                tmpKidDict.Put(PdfName.AS, new PdfName("Off"));
                                            }
                                        }

                                        mergedParent.Put(PdfName.V, new PdfName(state));
                                        mergedParent.Put(PdfName.DV, new PdfName(state));
                                        radioField.Put(PdfName.AS, new PdfName(state));
                                    }
                                }
                                else
                                {
                                    // tmpKidDict here is the last kid renamed above, so only that
                                    // kid is turned off.
                                    if (_unison)
                                    {
                                        mergedParent.Remove(PdfName.DV);
                                        mergedParent.Remove(PdfName.V);
                                        tmpKidDict.Put(PdfName.AS, new PdfName("Off"));
                                        radioField.Put(PdfName.AS, new PdfName("Off"));
                                    }

                                    if (!_unison)
                                    {
                                        // Without Unison a last kid that is on is set to its last
                                        // non-Off name, and the parent's /V and /DV follow it when
                                        // the merged flags lack radios-in-unison.
                                        checkbtnvalue = tmpKidDict.Get(PdfName.AS);
                                        if (checkbtnvalue != null && checkbtnvalue.ToString() != "/Off")
                                        {
                                            radioGroupFieldAP = tmpKidDict.GetAsDict(PdfName.AP).GetAsDict(PdfName.N);
                                            foreach (PdfName key in radioGroupFieldAP.Keys)
                                            {
                                                if (key.ToString() != "/Off")
                                                {
                                                    state = key.ToString();
                                                }
                                            }

                                            state = state.Substring(state.IndexOf("/") + 1);
                                            tmpKidDict.Put(PdfName.AS, new PdfName(state));

                                            if ((merged.GetAsNumber(PdfName.FF).IntValue & PdfFormField.FF_RADIOSINUNISON) != PdfFormField.FF_RADIOSINUNISON)
                                            {
                                                mergedParent.Put(PdfName.V, new PdfName(state));
                                                mergedParent.Put(PdfName.DV, new PdfName(state));
                                            }
                                        }

                                        radioField.Put(PdfName.AS, new PdfName("Off"));
                                    }
                                }
                            }
                            else
                            {
                                // Plain case, checked by default and in unison: every kid whose
                                // on-state name equals ExportValue is turned on and the others
                                // off, so widgets sharing the value stay on together with the new
                                // one.
                                if (_checkedByDefault)
                                {
                                    if (_unison)
                                    {
                                        PdfDictionary kidDict = null,
                                            kidAppearances = null;

                                        for (int i = 0; i < kidsArray.Size; ++i)
                                        {
                                            kidDict = kidsArray.GetAsDict(i);
                                            kidAppearances = kidDict.GetAsDict(PdfName.AP).GetAsDict(PdfName.N);
                                            foreach (PdfName key in kidAppearances.Keys)
                                            {
                                                if (key.ToString() != "/Off")
                                                {
                                                    state = key.ToString();
                                                }
                                            }

                                            state = state.Substring(state.IndexOf("/") + 1);
                                            // state is stripped of its slash here. Example: kids
                                            // named Yes and No with export value Yes leave the Yes
                                            // kid on and turn the No kid off.
                                            if (state == ExportValue)
                                            {
                                                kidDict.Put(PdfName.AS, new PdfName(state));

                                            }
                                            else
                                            {
                                                kidDict.Put(PdfName.AS, new PdfName("Off"));
                                            }
                                        }

                                        mergedParent.Put(PdfName.V, new PdfName(ExportValue));
                                        mergedParent.Put(PdfName.DV, new PdfName(ExportValue));
                                        checkbtnvalue = tmpKidDict.Get(PdfName.AS);
                                        radioField.Put(PdfName.AS, new PdfName(ExportValue));
                                    }

                                    // Without Unison the new widget alone is on: each existing
                                    // kid's /AS is set to Off.
                                    if (!_unison)
                                    {
                                        mergedParent.Put(PdfName.V, new PdfName(_exportValue));
                                        mergedParent.Put(PdfName.DV, new PdfName(_exportValue));
                                        checkbtnvalue = tmpKidDict.Get(PdfName.AS);

                                        for (int i = 0; i < kidsArray.Size; ++i)
                                        {
                                            tmpKidDict = kidsArray.GetAsDict(i);
                                            tmpKidDict.Put(PdfName.AS, new PdfName("Off"));
                                        }

                                        radioField.Put(PdfName.AS, new PdfName(_exportValue));
                                    }
                                }

                                if (!_checkedByDefault)
                                {
                                    if (_unison)
                                    {
                                        // Each kid is compared by its last non-Off appearance
                                        // name; state keeps its slash here, so Substring(1) drops
                                        // it for the comparison.
                                        for (int i = 0; i < kidsArray.Size; ++i)
                                        {
                                            PdfDictionary kidDict = kidsArray.GetAsDict(i);
                                            PdfDictionary kidAppearances = kidDict.GetAsDict(PdfName.AP).GetAsDict(PdfName.N);

                                            //get the last appearance on the state key.
                                            foreach (PdfName key in kidAppearances.Keys)
                                            {
                                                if (key.ToString() != "/Off")
                                                {
                                                    state = key.ToString();
                                                }
                                            }

                                            if (state.Substring(1) == _exportValue || mergedDV == null || mergedV == null)
                                            {
                                                // Kids sharing the export value turn on with the new
                                                // widget only when the field already had the unison
                                                // flag and a /DV; in the other matched cases /V and
                                                // /DV are removed and the kid and new widget go off.
                                                if (((merged.GetAsNumber(PdfName.FF).IntValue & PdfFormField.FF_RADIOSINUNISON) == PdfFormField.FF_RADIOSINUNISON) && Unison && mergedDV != null)
                                                {
                                                    if (state.Substring(1) == _exportValue)
                                                    {
                                                        mergedParent.Remove(PdfName.DV);
                                                        mergedParent.Put(PdfName.V, new PdfName(_exportValue));
                                                        kidDict.Put(PdfName.AS, new PdfName(_exportValue));
                                                        radioField.Put(PdfName.AS, new PdfName(_exportValue));
                                                    }
                                                    else
                                                    {
                                                        kidDict.Put(PdfName.AS, new PdfName("Off"));
                                                        radioField.Put(PdfName.AS, new PdfName("Off"));
                                                    }
                                                }
                                                else
                                                {
                                                    mergedParent.Remove(PdfName.DV);
                                                    mergedParent.Remove(PdfName.V);
                                                    kidDict.Put(PdfName.AS, new PdfName("Off"));
                                                    radioField.Put(PdfName.AS, new PdfName("Off"));
                                                }
                                            }
                                            else if (kidDict.Get(PdfName.AS) != null && kidDict.Get(PdfName.AS).ToString() != "/Off")
                                            {
                                                // A kid with a different value that is on keeps its
                                                // state as /V. The new widget starts off.
                                                mergedParent.Put(PdfName.V, new PdfName(state.Substring(1)));
                                                kidDict.Put(PdfName.AS, new PdfName(state.Substring(1)));
                                                radioField.Put(PdfName.AS, new PdfName("Off"));
                                            }
                                        }
                                    }

                                    if (!_unison)
                                    {
                                        // The parent's /V and /DV are read before any change, so
                                        // the decision below reflects the stored values.
                                        PdfObject check = mergedParent.Get(PdfName.V);
                                        PdfObject checkv = mergedParent.Get(PdfName.DV);
                                        checkbtnvalue = tmpKidDict.Get(PdfName.AS);
                                        tmpbutton = tmpKidDict.GetAsDict(PdfName.AP).GetAsDict(PdfName.N);
                                        foreach (PdfName key in tmpbutton.Keys)
                                        {
                                            if (key.ToString() != "/Off")
                                            {
                                                state = key.ToString();
                                            }
                                        }

                                        state = state.Substring(state.IndexOf("/") + 1);

                                        // The last kid keeps its selection when it is on and the
                                        // parent had both /V and /DV. Otherwise it is cleared.
                                        if (check != null && checkv != null && checkbtnvalue != null && checkbtnvalue.ToString() != "/Off")
                                        {
                                            mergedParent.Put(PdfName.DV, new PdfName(state));
                                            mergedParent.Put(PdfName.V, new PdfName(state));
                                            tmpKidDict.Put(PdfName.AS, new PdfName(state));
                                        }
                                        else
                                        {
                                            tmpKidDict.Put(PdfName.AS, new PdfName("Off"));
                                        }

                                        radioField.Put(PdfName.AS, new PdfName("Off"));
                                    }
                                }
                            }

                            // Without a tooltip of its own, the first widget's /TU is copied to
                            // the parent and the new widget when one exists; otherwise the given
                            // tooltip replaces both.
                            if (string.IsNullOrEmpty(this.Metadata.Tooltip))
                            {
                                if (mergedParent != null && mergedTU != null)
                                {
                                    mergedParent.Put(PdfName.TU, new PdfString(mergedTU.ToString(), PdfObject.TEXT_UNICODE));
                                }

                                if (mergedTU != null)
                                {
                                    radioField.Put(PdfName.TU, new PdfString(mergedTU.ToString(), PdfObject.TEXT_UNICODE));
                                }
                            }
                            else
                            {
                                if (mergedParent != null)
                                {
                                    mergedParent.Put(PdfName.TU, new PdfString(this.Metadata.Tooltip, PdfObject.TEXT_UNICODE));
                                }

                                radioField.Put(PdfName.TU, new PdfString(this.Metadata.Tooltip, PdfObject.TEXT_UNICODE));
                            }

                            // The new widget is appended to the group's kids and given the same
                            // /Parent as kid 0, so it joins that group.
                            kidsArrayOutside.Add(radioField.IndirectReference);
                            PdfDictionary pdfdic = kidsArrayOutside.GetAsDict(0);
                            radioField.Put(PdfName.PARENT, pdfdic.Get(PdfName.PARENT));


                            pdfStamper.AddAnnotation(radioField, Metadata.PageNumber);
                            // The AcroForm dictionary is taken from the reader's catalog, whose
                            // objects the stamper writes out on Close.
                            PdfDictionary catalog = reader.Catalog;
                            PdfDictionary acro = (PdfDictionary)PdfReader.GetPdfObject(catalog.Get(PdfName.ACROFORM), catalog);
                            PdfArray arrFields = acro.GetAsArray(PdfName.FIELDS);
                            // The last entry of the AcroForm /Fields array is removed right after
                            // the widget was added to the page; the widget itself stays listed in
                            // the parent's /Kids.
                            arrFields.Remove(arrFields.Size - 1);
                        }
                    }
                    else
                    {
                        // No radio field of this name exists yet: iTextSharp builds the group with
                        // no-toggle-to-off false and radios-in-unison taken from Unison, and the
                        // widget becomes its kid.
                        PdfFormField group = radioButton.GetRadioGroup(false, _unison);
                        group.AddKid(radioField);

                        //Set tooltip
                        if (!string.IsNullOrEmpty(Metadata.Tooltip))
                        {
                            // The tooltip goes into the group's /TU; when none is given the group
                            // has no tooltip.
                            group.UserName = Metadata.Tooltip;
                        }

                        //Set radio button field default state.
                        if (_checkedByDefault)
                        {
                            group.Put(PdfName.V, new PdfName(this.ExportValue));
                            group.Put(PdfName.DV, new PdfName(this.ExportValue));
                        }

                        // The group is added on Metadata.PageNumber, the page checked with
                        // PageExists above.
                        pdfStamper.AddAnnotation(group, Metadata.PageNumber);
                    }

                    // The stamper writes the document on Close, so ToArray has to come after it to
                    // get complete bytes.
                    pdfStamper.Close();

                    tempPDF = mStream.ToArray();
                    _pdfdocument = tempPDF;
                    // The new bytes replace the document's content; _pdfdocument holds the same
                    // array.
                    _pdfDocument.UpdateBytes(tempPDF);
                }

                // Settings are reset only after success, so a failed Add leaves ExportValue,
                // Unison and the rest as the caller set them for a retry.
                ClearRadioButtonField();
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from any step inside the try end here, including missing dictionaries
                // in the existing field; one thrown before UpdateBytes leaves the document's bytes
                // unchanged.
                _errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// This method is being used to Remove a PDF radio button field to a PDF document.
        /// </summary>
        public override bool Delete()
        {
            // Checks run in this order: signatures, name trim, reader, empty name, permissions,
            // then the field type; a failure at any step returns false before anything is removed.
            _errorMessage = null;
            string[] fieldNames;
            PdfReader reader = null;
            AcroFields form = null;
            try
            {
                List<string> list = _pdfDocument.GetFieldList(FieldTypes.SignedSignature);

                if (list != null && list.Count > 0)
                {
                    _errorMessage = ERROR_MSG_SIGNED_DOC_DELETE;
                    return false;
                }

                if (!string.IsNullOrEmpty(this.Metadata.FieldName))
                {
                    this.Metadata.FieldName = this.Metadata.FieldName.Trim();
                }

                try
                {
                    reader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }

                if (string.IsNullOrEmpty(this.Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD;
                    return false;
                }

                if (!_pdfDocument.DocumentChangesAllowed)
                {
                    _errorMessage = ERROR_MSG_PERMISSIONS;
                    return false;
                }
                form = reader.AcroFields;

                // A name that no radio button field has, including one of a field of another
                // type, is refused, and nothing is removed.
                if (_pdfDocument.GetFieldType(this.Metadata.FieldName) != FieldTypesEx.RadioButton)
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NOT_EXIST;
                    return false;
                }

                IDictionary<string, AcroFields.Item> fields = form.Fields;
                // The names are copied into an array, so the loop runs over a fixed snapshot of
                // the field list.
                fieldNames = new string[fields.Count];
                fields.Keys.CopyTo(fieldNames, 0);

                foreach (string fldName in fieldNames)
                {
                    // Field names are unique keys, so DeleteFormField runs at most once. Delete
                    // returns true after the loop whatever DeleteFormField did, unless it threw.
                    if (fldName == this.Metadata.FieldName && FieldTypesEx.RadioButton == _pdfDocument.GetFieldType(this.Metadata.FieldName))
                    {
                        DeleteFormField(_pdfDocument);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// This method is being used to select a specific state of the radio button field widget.
        /// </summary>
        public bool SetState(string exportValue)
        {
            // Selects a state of an existing radio field: after the name, type, read-only and
            // fill-permission checks it sets the value through a stamper in append mode and writes
            // the bytes back. With /Opt the selection goes by ExportIndex or by the Metadata
            // position rather than by the exportValue argument.
            _errorMessage = null;
            byte[] tempPDF = null;
            PdfReader reader = null;
            AcroFields form = null;

            try
            {
                if (!string.IsNullOrEmpty(this.Metadata.FieldName))
                {
                    this.Metadata.FieldName = this.Metadata.FieldName.Trim();
                }

                try
                {
                    reader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }

                if (string.IsNullOrEmpty(this.Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD;
                    return false;
                }

                if (_pdfDocument.GetFieldType(this.Metadata.FieldName) == FieldTypesEx.None)
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NOT_EXIST;
                    return false;
                }

                FieldTypesEx fieldType = _pdfDocument.GetFieldType(this.Metadata.FieldName);
                if (fieldType != FieldTypesEx.RadioButton)
                {
                    this._errorMessage = ERROR_MSG_BAD_FIELD_NAME_SET_STATE;
                    return false;
                }

                // IsReadOnly checks the field in the document; Metadata.ReadOnly is used only at
                // the end to set the flag after selecting.
                bool readOnly = this.IsReadOnly(_pdfDocument);
                if (readOnly)
                {
                    _errorMessage = ERROR_MSG_FIELD_READ_ONLY_SET_STATE;
                    return false;
                }

                // Filling permission is checked rather than change permission, because only the
                // field value is set.
                if (!_pdfDocument.FormFieldFillingAllowed)
                {
                    _errorMessage = ERROR_MSG_PERMISSIONS;
                    return false;
                }

                PdfStamper pdfStamper = null;

                using (MemoryStream mStream = new MemoryStream())
                {
                    // The last two arguments keep the PDF version unchanged and open the stamper
                    // in append mode, so the change is written as an incremental update after the
                    // original bytes.
                    pdfStamper = new PdfStamper(reader, mStream, '\0', true);
                    form = pdfStamper.AcroFields;

                    // Even when the index or position decides the selection further down,
                    // exportValue must be one of these appearance state names, compared exactly
                    // and with case.
                    string[] states = form.GetAppearanceStates(this.Metadata.FieldName);

                    if (!states.Contains(exportValue))
                    {
                        _errorMessage = ERROR_MSG_INVALID_EXPORT_VALUE_SET_STATE;
                        return false;
                    }

                    AcroFields.Item item = form.GetFieldItem(this.Metadata.FieldName);
                    PdfDictionary merged = item.GetMerged(0);
                    PdfNumber currentFlag = merged.GetAsNumber(PdfName.FF);

                    // Unison is read from the merged /Ff of the first widget; a field without /Ff
                    // makes IntValue throw, which ends in the catch with false.
                    bool unison = ((currentFlag.IntValue & PdfFormField.FF_RADIOSINUNISON) == PdfFormField.FF_RADIOSINUNISON);

                    if (unison)
                    {
                        // With several widgets the value is set whatever is selected now; a single
                        // widget refuses to move away from another value that is already on.
                        if (item.Size > 1)
                        {
                            string state = form.GetField(this.Metadata.FieldName);

                            if (state == String.Empty)
                            {
                                form.SetField(this.Metadata.FieldName, exportValue);
                            }
                            else
                            {
                                form.SetField(this.Metadata.FieldName, exportValue);
                            }
                        }
                        else
                        {
                            string state = form.GetField(this.Metadata.FieldName);

                            if (state == String.Empty)
                            {
                                form.SetField(this.Metadata.FieldName, exportValue);
                            }
                            else if (state == "Off")
                            {
                                form.SetField(this.Metadata.FieldName, exportValue);
                            }
                            else if (state == exportValue)
                            {
                                form.SetField(this.Metadata.FieldName, exportValue);
                            }
                            else
                            {
                                // The refusal still closes the stamper and writes its output back,
                                // with no SetField call made, and false is returned.
                                _errorMessage = ERROR_MSG_FIELD_NOT_FILL;
                                pdfStamper.Close();
                                tempPDF = mStream.ToArray();
                                _pdfdocument = tempPDF;
                                _pdfDocument.UpdateBytes(_pdfdocument);
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // Without /Opt the state names are real values and the same rules as the
                        // unison case apply; with /Opt the states are index names and the
                        // selection goes by index or by position.
                        PdfObject fieldOpt = merged.Get(PdfName.OPT);

                        if (fieldOpt == null)
                        {
                            if (item.Size > 1)
                            {
                                string state = form.GetField(this.Metadata.FieldName);

                                if (state == String.Empty)
                                {
                                    form.SetField(this.Metadata.FieldName, exportValue);
                                }
                                else
                                {
                                    form.SetField(this.Metadata.FieldName, exportValue);
                                }
                            }
                            else
                            {
                                string state = form.GetField(this.Metadata.FieldName);

                                if (state == string.Empty)
                                {
                                    form.SetField(this.Metadata.FieldName, exportValue);
                                }
                                else if (state == "Off")
                                {
                                    form.SetField(this.Metadata.FieldName, exportValue);
                                }
                                else if (state == exportValue)
                                {
                                    form.SetField(this.Metadata.FieldName, exportValue);
                                }
                                else
                                {
                                    _errorMessage = ERROR_MSG_FIELD_NOT_FILL;
                                    pdfStamper.Close();
                                    tempPDF = mStream.ToArray();
                                    _pdfdocument = tempPDF;
                                    _pdfDocument.UpdateBytes(_pdfdocument);
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            bool indexfield = false;
                            // An explicit index is written directly when the field has no value;
                            // otherwise it must fall inside /Opt. Example: /Opt of three entries
                            // accepts 0 to 2, while index 5 falls through to position matching.
                            if (_exportIndex != -1)
                            {
                                string state = form.GetField(this.Metadata.FieldName);

                                if (state == String.Empty)
                                {
                                    // The index is written as the value, matching the index names
                                    // Add gives the widgets' states when it builds /Opt.
                                    form.SetField(this.Metadata.FieldName, _exportIndex.ToString());
                                    indexfield = true;
                                }
                                else
                                {
                                    PdfArray arrayOPT = merged.GetAsArray(PdfName.OPT);
                                    if (arrayOPT != null)
                                    {
                                        for (int _index = 0; _index < arrayOPT.Size; _index++)
                                        {
                                            if (_exportIndex == _index)
                                            {
                                                form.SetField(this.Metadata.FieldName, _exportIndex.ToString());
                                                indexfield = true;
                                            }
                                        }
                                    }
                                }

                            }
                            if (!indexfield)
                            {
                                // Position matching uses the kid rect's left edge and its top edge
                                // measured from the top of the page, as Add takes them, in points
                                // truncated to int. If several kids share the same corner, the last
                                // match is chosen.
                                int startX = (int)this.Metadata.StartingX;
                                int startY = (int)this.Metadata.StartingY;

                                int xlocation = 0, ylocation = 0;
                                PdfArray kids = merged.GetAsArray(PdfName.KIDS);
                                if (kids != null)
                                {
                                    bool matchFound = false;
                                    int matchIndex = 0;

                                    for (int i = 0; i < kids.Size; ++i)
                                    {
                                        PdfDictionary kid = kids.GetAsDict(i);
                                        // Example: on a page 792 points high, Rect [100 672 120
                                        // 692] gives x 100 and y 792 - 692 = 100, which matches
                                        // StartingX 100 and StartingY 100.
                                        PdfArray resources = kid.GetAsArray(PdfName.RECT);

                                        xlocation = new PdfNumber(Convert.ToString(resources[0])).IntValue;
                                        // item.GetPage(i) gives the page of the i-th widget, so
                                        // each widget is measured against the height of its own
                                        // page.
                                        ylocation = (int)(reader.GetPageSizeWithRotation(item.GetPage(i)).Height - new PdfNumber(Convert.ToString(resources[3])).FloatValue);
                                        if (startY == ylocation && startX == xlocation)
                                        {
                                            matchIndex = i;
                                            matchFound = true;
                                        }
                                    }

                                    if (matchFound)
                                    {
                                        // The matched kid's index is written as the value, as with
                                        // an explicit index.
                                        form.SetField(this.Metadata.FieldName, matchIndex.ToString());
                                    }
                                    else
                                    {
                                        // Reached when neither the index nor the position picks a
                                        // kid; the error is set and false returned.
                                        _errorMessage = ERROR_MSG_FIELD_SELECTION_FAILED;
                                        tempPDF = mStream.ToArray();
                                        _pdfdocument = tempPDF;
                                        _pdfDocument.UpdateBytes(_pdfdocument);
                                        return false;
                                    }
                                }
                            }
                        }
                    }

                    // Read-only is applied after the selection, so the chosen value is fixed;
                    // setfflags adds the bit to the flags already present.
                    if (this.Metadata.ReadOnly)
                    {
                        form.SetFieldProperty(this.Metadata.FieldName, "setfflags", PdfFormField.FF_READ_ONLY, null);
                    }

                    pdfStamper.Close();

                    tempPDF = mStream.ToArray();
                    _pdfdocument = tempPDF;
                    _pdfDocument.UpdateBytes(_pdfdocument);
                    // Settings are reset only on this success path; the failure paths return
                    // before it.
                    ClearRadioButtonField();
                }
                return true;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// This method is being used to enumerate all the states of a radio button field within the PDF document.
        /// </summary>
        public List<string> GetStates()
        {
            // Lists the selectable values of a field, leaving out Off: from the parent's /Opt when
            // present, because the appearance states are then index names, otherwise from the
            // appearance states. It also stores the current value, or Off when empty, in
            // ExportValue, and checks only that a field of this name exists, not its type.
            _errorMessage = null;
            PdfReader reader = null;
            AcroFields form = null;
            List<string> states = new List<string>();

            try
            {
                if (!string.IsNullOrEmpty(this.Metadata.FieldName))
                {
                    this.Metadata.FieldName = this.Metadata.FieldName.Trim();
                }

                try
                {
                    reader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }

                if (string.IsNullOrEmpty(this.Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD;
                    return null;
                }

                form = reader.AcroFields;
                if (_pdfDocument.GetFieldType(this.Metadata.FieldName) == FieldTypesEx.None)
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NOT_EXIST;
                    return null;
                }

                AcroFields.Item item = form.GetFieldItem(this.Metadata.FieldName);
                String currentexportvalue = form.GetField(this.Metadata.FieldName);
                if (!string.IsNullOrEmpty(currentexportvalue))
                {
                    _exportValue = currentexportvalue;
                }
                else
                {
                    _exportValue = "Off";
                }

                // The first widget decides the source; a parent without /Opt falls back to the
                // appearance states, as a field with no parent does.
                PdfDictionary widget = item.GetWidget(0);
                PdfDictionary parent = widget.GetAsDict(PdfName.PARENT);

                if (parent != null)
                {
                    PdfArray list1 = parent.GetAsArray(PdfName.OPT);
                    if (list1 != null)
                    {
                        foreach (PdfString value in list1)
                        {
                            if (value.ToString() != "/Off")
                            {
                                // ToUnicodeString returns the text decoded from the PDF string
                                // encoding, the same encoding Add uses when it writes /Opt
                                // entries.
                                states.Add(value.ToUnicodeString());
                            }
                        }
                    }
                    else
                    {
                        string[] fieldstates = form.GetAppearanceStates(Metadata.FieldName);
                        foreach (string fieldstate in fieldstates)
                        {
                            if (fieldstate != "Off")
                            {
                                states.Add(fieldstate);
                            }
                        }
                    }
                }
                else
                {
                    string[] fieldstates = form.GetAppearanceStates(Metadata.FieldName);
                    foreach (string fieldstate in fieldstates)
                    {
                        if (fieldstate != "Off")
                        {
                            states.Add(fieldstate);
                        }
                    }
                }

                // An empty list means the field has only the Off state; null is kept for errors.
                return states;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// This method is being used to get the selected value of a radio button field within the PDF document.
        /// </summary>
        public string GetValue()
        {
            // Returns the field's current value, or Off when it has none; when the parent has /Opt
            // and ExportIndex points into it, the value comes from that kid instead, translated
            // from its index name back to the /Opt text. It also refreshes Unison from the stored
            // flags, and unlike the other methods it neither clears ErrorMessage nor trims the
            // field name.
            PdfReader reader = null;
            string fieldvalue = null;
            try
            {
                try
                {
                    reader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }

                if (string.IsNullOrEmpty(this.Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_GET_VALUE;
                    return null;
                }
                if (_pdfDocument.GetFieldType(this.Metadata.FieldName) == FieldTypesEx.None)
                {
                    _errorMessage = ERROR_MSG_RADIO_BUTTON_DOES_NOT_EXISTS_GET_VALUE;
                    return null;
                }

                AcroFields form = reader.AcroFields;
                string currentexportvalue = form.GetField(this.Metadata.FieldName);
                if (!string.IsNullOrEmpty(currentexportvalue))
                {
                    fieldvalue = currentexportvalue;
                }
                else
                {
                    fieldvalue = "Off";
                }

                AcroFields.Item item = form.GetFieldItem(this.Metadata.FieldName);
                PdfDictionary merged = item.GetMerged(0);
                PdfDictionary parent = merged.GetAsDict(PdfName.PARENT);
                if (parent != null)
                {
                    PdfArray stringValue = parent.GetAsArray(PdfName.OPT);

                    if(stringValue != null)
                    {
                        PdfArray arr = merged.GetAsArray(PdfName.KIDS);
                        for (int i = 0; i < stringValue.Size; i++)
                        {
                            // Only the kid at ExportIndex is read; with the default -1 no kid
                            // matches and the GetField value stands. Example: /Opt [(A) (B) (C)],
                            // ExportIndex 1 and that kid's /AS /1 give B; if the kid is Off the
                            // result is Off.
                            if (_exportIndex == i)
                            {
                                PdfDictionary kid = arr.GetAsDict(i);
                                PdfObject obj = kid.Get(PdfName.AS);

                                if (obj != null && obj.ToString() != "/Off")
                                {
                                    String val = obj.ToString();
                                    val = val.Substring(val.IndexOf("/") + 1);
                                    // The on-state name must be a number within /Opt, as Add's
                                    // renaming produces; any other name makes int.Parse throw and
                                    // GetValue return null.
                                    fieldvalue = stringValue.GetAsString(int.Parse(val)).ToUnicodeString();
                                }
                                else
                                {
                                    fieldvalue = "Off";
                                }
                            }
                        }
                    }
                    
                }

                //Check if radio button is unison
                PdfNumber currentFlag = null;
                // Unison comes from the parent's /Ff when there is a parent, else from the merged
                // widget; a missing /Ff counts as not unison.
                if (parent != null)
                {
                    currentFlag = parent.GetAsNumber(PdfName.FF);
                }
                else
                {
                    currentFlag = merged.GetAsNumber(PdfName.FF);
                }


                if (currentFlag != null)
                {
                    if ((currentFlag.IntValue & PdfFormField.FF_RADIOSINUNISON) == PdfFormField.FF_RADIOSINUNISON)
                    {
                        this._unison = true;
                    }
                    else
                    {
                        this._unison = false;
                    }
                }
                else
                {
                    this._unison = false;
                }

                //return the current selected export value
                return fieldvalue;

            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return null;
            }
        }

        #endregion PUBLIC_METHODS

        /// <summary>
        /// This method is being used to clear the field values
        /// </summary>
        private void ClearRadioButtonField()
        {
            // Restores the same defaults as the field initializers, so the next Add or SetState
            // starts from them; ClearAll is called afterwards.
            this._exportValue = "Yes";
            this._checkStyles = CheckStyles.Circle;
            this._checkedByDefault = false;
            this._unison = false;
            this._exportIndex = -1;
            ClearAll();
        }
    }
}
