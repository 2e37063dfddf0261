using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;
using Rectangle = iTextSharp.text.Rectangle;

namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// One instance describes one checkbox at a time. The order of checks in each method matters,
    /// because the first check that fails decides which message the caller sees.
    /// </summary>
    public class PDFCheckBoxField : PDFFormField
    {
        #region members

        /// <summary>
        /// Validation failures store one of these messages before any bytes are written; otherwise
        /// ErrorMessage carries an exception's own message.
        /// </summary>
        private const string ERROR_MSG_BAD_DOC = "PDF Document load failed, Invalid document may have been provided.";
        private const string ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD = "Failed to add field, the field name specified is null or empty.";
        private const string ERROR_MSG_BAD_PAGE_NUMBER = "Invalid page number specified.";
        private const string ERROR_MSG_BAD_PARAMS1 = "Failed to add field, invalid field location OR size parameter(s) specified.";
        private const string ERROR_MSG_BAD_PARAMS2 = "Failed to add field, location OR size parameter(s) specified are larger than the PDF page coordinates.";
        private const string ERROR_MSG_FIELD_NAME_EXISTS_IN_OTHER_FIELDTYPE = "Failed to add field, the field name specified is already in use with a different field type.";
        private const string ERROR_MSG_CHECK_FIELD_DOES_NOT_EXISTS_DELETE = "Failed to delete field, the document does not contain specified field.";
        private const string ERROR_MSG_SIGNED_DOC_DELETE = "Failed to delete field, deletion of field is not permitted on a signed document.";
        private const string ERROR_MSG_SIGNED_DOC_ADD = "Failed to add field, Adding field is not permitted on a signed document.";
        private const string ERROR_MSG_FIELD_NAME_NULL_EMPTY_DELETE = "Failed to delete field, the field name specified is null or empty.";
        private const string ERROR_MSG_CHECK_FIELD_EXPORT_VALUE_NULL_EMPTY_SET_STATE = "Failed to set the field state, the export value specified is null or empty.";
        private const string ERROR_MSG_CHECK_FIELD_DOES_NOT_EXISTS_SET_STATE = "Failed to set the field state, the document does not contain specified field.";
        private const string ERROR_MSG_CHECK_FIELD_DOES_NOT_EXISTS_GET_STATE = "Failed to get the field state, the document does not contain specified field.";
        private const string ERROR_MSG_FIELD_NAME_NULL_EMPTY_SET_STATE = "Failed to set the field state, the field name specified is null or empty.";
        private const string ERROR_MSG_FIELD_NAME_NULL_EMPTY_GET_STATE = "Failed to get the field state, the field name specified is null or empty.";
        private const string ERROR_MSG_FIELD_READ_ONLY_SET_STATE = "Failed to set the field state,the specified field is read only.";
        private const string ERROR_MSG_FIELD_LOCKED_DELETE = "Failed to delete field,the specified field is locked.";
        private const string ERROR_MSG_FIELD_NAME_NULL_EMPTY_GET_VALUE = "Failed to get the field value,the specified field name is null or empty.";
        private const string ERROR_MSG_CHECK_FIELD_DOES_NOT_EXISTS_GET_VALUE = "Failed to get the field value, the document does not contain the specified field.";
        private const string ERROR_MSG_PERMISSIONS = "Failed to perform requested operation,the document does not have required permissions.";
        private const string ERROR_MSG_INVALID_EXPORT_VALUE_SET_STATE = "Failed to set the field state,the export value specified is empty or invalid";
        private const string ERROR_MSG_ADOBE_CLONE_FIELD_NOT_SUPPORTED = "Failed to add field, field with same name which was created in other PDF creator already exist.";
        private const string ERROR_MSG_BAD_FIELD_NAME_SET_STATE = "Failed to select the field, the field name specified is already in use with a different field type.";
        private const string ERROR_MSG_BAD_FIELD_NAME_GET_STATES = "Failed to get the states of the field,the field name specified is already in use with a different field type.";
        private const string ERROR_MSG_BAD_FIELD_NAME_GET_VALUE = "Failed to get the value of the field,the field name specified is already in use with a different field type.";
        private const string ERROR_MSG_BAD_FIELD_NAME_DELETE = "Failed to delete field, the field name specified is already in use with a different field type.";

        /// <summary>
        /// The document every operation reads from and writes back to. It is set once by the
        /// constructor, and this class changes its content only through UpdateBytes.
        /// </summary>
        private PDFDocument _pdfDocument;
        /// <summary>
        /// Name of the checkbox's on state, written as the /AS, /V and /DV name; Add replaces a
        /// null or empty value with "Yes".
        /// </summary>
        private string _exportValue;
        /// <summary>
        /// Selects both the glyph RadioCheckField draws for the on appearance in Add and the
        /// caption character SetAppearance stores in the widget's MK dictionary.
        /// </summary>
        private CheckStyles _checkStyle;
        /// <summary>
        /// When true, Add writes the export value as both the default and the current value, so the
        /// widget starts checked.
        /// </summary>
        private bool _checkByDefault;

        /// <summary>
        /// Message of the most recent failure. The code here writes it only on failure and never
        /// clears it, so after a success it may still hold an older message.
        /// </summary>
        private string _errorMessage;

        #endregion

        #region constructor

        public PDFCheckBoxField(PDFDocument pdfDocument)
        {
            // Starts from the same checkbox defaults that a successful Add or SetState leaves
            // behind: no export value, Check style, unchecked.
            ClearCheckBoxField();
            _pdfDocument = pdfDocument;
        }

        #endregion

        #region properties

        /// <summary>
        /// Read when Add runs. SetState takes its value as a parameter and does not read this
        /// property.
        /// </summary>
        public string ExportValue
        {
            get { return _exportValue; }
            set
            {
                _exportValue = value;
            }
        }

        /// <summary>
        /// Any value outside the listed styles falls back to the check glyph, both in Add and in
        /// SetAppearance.
        /// </summary>
        public CheckStyles CheckStyle
        {
            get { return _checkStyle; }
            set
            {
                _checkStyle = value;
            }
        }

        /// <summary>
        /// Only Add reads this. When the field already exists, true also overwrites the field's
        /// current value through SetField.
        /// </summary>
        public bool CheckedByDefault
        {
            get { return _checkByDefault; }
            set
            {
                _checkByDefault = value;
            }
        }

        /// <summary>
        /// Check this after a false or null return, because the public methods catch their
        /// exceptions and copy the message here.
        /// </summary>
        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        #endregion


        #region public methods

        /// <summary>
        /// Adds a new checkbox field to the PDF document. 
        /// Field is added at specified coordinates on specified page 
        /// </summary>
        /// <returns></returns>
        public override bool Add()
        {
            // Validates the request, then either creates a new checkbox field with one widget or
            // adds a second widget to an existing checkbox of the same name. A third-party field
            // that is a single dictionary is first rewritten into a parent with kids. The whole
            // document is rewritten into memory rather than appended, the new bytes replace the
            // document's, and the model is reset.
            PdfReader pdfReader = null;
            PdfStamper pdfStamper = null;
            try
            {
                if (!String.IsNullOrEmpty(Metadata.FieldName))
                {
                    // Trimming happens first, so the name checks and the lookups below all use the
                    // trimmed name. A name made only of spaces becomes empty and is rejected.
                    Metadata.FieldName = Metadata.FieldName.Trim();
                }
                float px = Metadata.StartingX;
                float py = Metadata.StartingY;
                float pw = Metadata.Width;
                float ph = Metadata.Height;
                // Far corner in the caller's coordinates, where y grows downward from the top of
                // the page; for example py 100 and ph 20 give uy2 120.
                float ux2 = px + pw;
                float uy2 = py + ph;
                float pageHeight = 0;
                float pageWidth = 0;
                byte[] docbytes = null;

                MemoryStream ms = null;
                Rectangle myrect;
                AcroFields af;
                AcroFields.Item item;

                RadioCheckField newfield;
                var pageRot = 0;
                PdfAppearance normal;
                PdfAppearance rollover;

                PdfFormField pff;
                PdfAnnotation widget;
                PdfArray pdfArray;
                PdfAnnotation widget1;
                PdfDictionary wdic;
                PdfObject tempDictValue;
                PdfObject ftValue;
                PdfDictionary parentDict;
                string value;
                int fflags;
                PdfArray pdfArray1;
                PdfDictionary kidsDict;
                PdfAnnotation widget2;
                int fflags1;
                PdfArray kidArray;
                PdfDictionary kidDic;
                PdfArray fieldsArray;
                // The inner try reports exceptions from the work below; the outer one also covers
                // the Metadata reads and the trimming above it.
                try
                {
                    // trying to open the existing pdf file
                    try
                    {
                        // GetReader failures are reported as a bad document rather than with the
                        // exception's own message.
                        pdfReader = _pdfDocument.GetReader();
                    }
                    catch
                    {
                        _errorMessage = ERROR_MSG_BAD_DOC;
                        return false;
                    }

                    // Any signed signature field stops the add before anything is written; Delete
                    // applies the same rule.
                    List<string> names = _pdfDocument.GetFieldList(FieldTypes.SignedSignature);
                    if (names != null && names.Count > 0)
                    {
                        _errorMessage = ERROR_MSG_SIGNED_DOC_ADD;
                        return false;
                    }
                    // checking if the field name is null or empty
                    if (String.IsNullOrEmpty(Metadata.FieldName))
                    {
                        _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD;
                        return false;
                    }
                    // checking if the specified page number is valid or not
                    bool ispageavailable = _pdfDocument.PageExists(Metadata.PageNumber);
                    if (!ispageavailable)
                    {
                        _errorMessage = ERROR_MSG_BAD_PAGE_NUMBER;
                        return false;
                    }
                    // checking if the field name specified is already in use with a different field type
                    FieldTypesEx fte = _pdfDocument.GetFieldType(Metadata.FieldName);
                    // A name not yet in the document counts as a checkbox, so only a name already
                    // used by another field type is rejected. An existing checkbox with that name
                    // goes on to the add-a-widget branch below.
                    if (fte == FieldTypesEx.None)
                    {
                        fte = FieldTypesEx.CheckBox;
                    }
                    if (fte != FieldTypesEx.CheckBox)
                    {
                        _errorMessage = ERROR_MSG_FIELD_NAME_EXISTS_IN_OTHER_FIELDTYPE;
                        return false;
                    }
                    //checking if the document changes are allowed or not
                    if (!_pdfDocument.DocumentChangesAllowed)
                    {
                        _errorMessage = ERROR_MSG_PERMISSIONS;
                        return false;
                    }
                    //getting the height and width of specified pdf page
                    Rectangle pageSize = pdfReader.GetPageSizeWithRotation(Metadata.PageNumber);
                    // GetPageSizeWithRotation gives the page as displayed, so on a page rotated 90
                    // or 270 degrees width and height are swapped. The bounds below are therefore
                    // checked in the displayed orientation.
                    pageHeight = (pageSize.Top - pageSize.Bottom);
                    pageWidth = (pageSize.Right - pageSize.Left);
                    //checking if the location parameters and size parameters specified are valid or not
                    if (px < 0 || py < 0 || ph <= 0 || pw <= 0)
                    {
                        _errorMessage = ERROR_MSG_BAD_PARAMS1;
                        return false;
                    }
                    // The first check rejects negative positions and zero or negative sizes; this
                    // one requires both corners to lie on the page. For example, on a 612 by 792
                    // page, px 600 with pw 20 reaches 620 and is rejected, while px 50 with pw 20
                    // ends at 70 and passes.
                    if (px > pageWidth || py > pageHeight || (px + pw) > pageWidth || (py + ph) > pageHeight)
                    {
                        _errorMessage = ERROR_MSG_BAD_PARAMS2;
                        return false;
                    }

                    ms = new MemoryStream();
                    try
                    {
                        // The null version character keeps the source PDF version. The false
                        // argument makes a full rewrite rather than the incremental update used by
                        // SetState.
                        pdfStamper = new PdfStamper(pdfReader, ms, '\0', false);
                        // Flips y into PDF space, whose origin is at the bottom left. On a
                        // 792-high page, py 100 and ph 20 give a box from y 692 down to 672, with
                        // x running from px to ux2.
                        myrect = new iTextSharp.text.Rectangle(px, pageHeight - py, ux2, pageHeight - uy2);
                        af = pdfStamper.AcroFields;
                        // A non-null item means a field of this name already exists, which selects
                        // the branch that adds another widget to it.
                        item = af.GetFieldItem(Metadata.FieldName);

                        if (String.IsNullOrEmpty(_exportValue))
                        {
                            _exportValue = "Yes";
                        }
                        // RadioCheckField is used only to render the on and off appearance
                        // streams; the field and widget dictionaries themselves are built by hand
                        // below.
                        newfield = new iTextSharp.text.pdf.RadioCheckField(pdfStamper.Writer, myrect, Metadata.FieldName, _exportValue);

                        pageRot = pdfReader.GetPageRotation(Metadata.PageNumber);
                        // Page rotation plus the integer value of the requested orientation.
                        // SetAppearance stores the same sum as the MK rotation.
                        newfield.Rotation = pageRot + ((int)Metadata.Orientation);
                        // An empty fill colour means white; SetAppearance applies the same rule to
                        // the MK background.
                        if (Style.FillColor != Color.Empty)
                        {
                            newfield.BackgroundColor = new BaseColor(Style.FillColor);
                        }
                        else
                        {
                            newfield.BackgroundColor = iTextSharp.text.BaseColor.WHITE;
                        }
                        newfield.BorderColor = new BaseColor(Style.BorderColor);

                        switch (_checkStyle)
                        {
                            case CheckStyles.Check:
                                newfield.CheckType = RadioCheckField.TYPE_CHECK;
                                break;
                            case CheckStyles.Circle:
                                newfield.CheckType = RadioCheckField.TYPE_CIRCLE;
                                break;
                            case CheckStyles.Cross:
                                newfield.CheckType = RadioCheckField.TYPE_CROSS;
                                break;
                            case CheckStyles.Diamond:
                                newfield.CheckType = RadioCheckField.TYPE_DIAMOND;
                                break;
                            case CheckStyles.Square:
                                newfield.CheckType = RadioCheckField.TYPE_SQUARE;
                                break;
                            case CheckStyles.Star:
                                newfield.CheckType = RadioCheckField.TYPE_STAR;
                                break;
                            default:
                                newfield.CheckType = RadioCheckField.TYPE_CHECK;
                                break;
                        }

                        switch (Style.BorderStyle)
                        {
                            case BorderStyles.Dashed:
                                newfield.BorderStyle = PdfBorderDictionary.STYLE_DASHED;
                                break;
                            case BorderStyles.Beveled:
                                newfield.BorderStyle = PdfBorderDictionary.STYLE_BEVELED;
                                break;
                            case BorderStyles.Inset:
                                newfield.BorderStyle = PdfBorderDictionary.STYLE_INSET;
                                break;
                            case BorderStyles.Underlined:
                                newfield.BorderStyle = PdfBorderDictionary.STYLE_UNDERLINE;
                                break;
                            default:
                                newfield.BorderStyle = PdfBorderDictionary.STYLE_SOLID;
                                break;
                        }

                        newfield.TextColor = new BaseColor(Style.FontColor);
                        newfield.FontSize = Style.FontSize;
                        // Border width is truncated to a whole number; for example 1.8 becomes 1.
                        newfield.BorderWidth = (int)Style.BorderWidth;

                        // The first argument false asks for checkbox drawing rather than radio
                        // drawing; the second picks the on state (true) or the off state (false).
                        // So rollover holds the off appearance, and it is stored under the normal
                        // /N key, not under a rollover key.
                        normal = newfield.GetAppearance(false, true);
                        rollover = newfield.GetAppearance(false, false);

                        if (item == null)
                        {
                            // New field: a parent field dictionary carries the name, tooltip,
                            // flags and value, with one widget annotation as its only kid.
                            pff = PdfFormField.CreateCheckBox(pdfStamper.Writer);
                            pff.FieldName = Metadata.FieldName.Trim();
                            if (!String.IsNullOrEmpty(Metadata.Tooltip))
                            {
                                pff.UserName = Metadata.Tooltip.Trim();
                            }
                            // Type, subtype and parent are set by hand because this widget is a
                            // plain PdfAnnotation. It is joined to pff only through /Parent here
                            // and /Kids below.
                            widget = new PdfAnnotation(pdfStamper.Writer, myrect);

                            widget.Put(iTextSharp.text.pdf.PdfName.TYPE, iTextSharp.text.pdf.PdfName.ANNOT);
                            widget.Put(iTextSharp.text.pdf.PdfName.SUBTYPE, iTextSharp.text.pdf.PdfName.WIDGET);
                            widget.Put(iTextSharp.text.pdf.PdfName.PARENT, pff.IndirectReference);
                            //setting fields as read only if required is specified
                            if (Metadata.ReadOnly)
                            {
                                // SetFieldFlags ORs its bit into /Ff, so read-only and required
                                // can both be set on the same field.
                                pff.SetFieldFlags(PdfFormField.FF_READ_ONLY);
                            }
                            //setting the fields as required if is specified
                            if (Metadata.Required)
                            {
                                pff.SetFieldFlags(PdfFormField.FF_REQUIRED);
                            }
                            //setting the field check by default option, if specified
                            if (_checkByDefault)
                            {
                                // Checkbox values are PDF names, not strings. /AS must match the
                                // export-value key of the /AP /N dictionary for the box to show as
                                // checked.
                                pff.Put(PdfName.DV, new PdfName(_exportValue));
                                pff.Put(PdfName.V, new PdfName(_exportValue));
                                widget.AppearanceState = _exportValue;
                            }
                            else
                            {
                                widget.AppearanceState = "Off";
                            }

                            // SetAppearance fills in the MK, border, DA and annotation flags. The
                            // two calls after it add the on and off streams under /AP /N, keyed by
                            // the export value and by "Off".
                            SetAppearance(ref widget, pdfStamper, myrect);
                            widget.SetAppearance(PdfName.N, _exportValue, normal);
                            widget.SetAppearance(PdfName.N, "Off", rollover);

                            // The widget goes onto the page's annotations and its reference
                            // becomes pff's only kid; pff is added last, once /Kids is in place.
                            pdfStamper.AddAnnotation(widget, Metadata.PageNumber);
                            pdfArray = new PdfArray();
                            pdfArray.Add(widget.IndirectReference);

                            pff.Put(PdfName.KIDS, pdfArray);
                            pdfStamper.AddAnnotation(pff, Metadata.PageNumber);
                        }
                        else
                        {
                            #region modifying an existing checkbox field
                            // Existing field: a new widget with the same name is placed at myrect.
                            // The checkbox then appears in one more spot and shares the field's
                            // value.
                            widget1 = new PdfAnnotation(pdfStamper.Writer, myrect);
                            widget1.Put(PdfName.TYPE, PdfName.ANNOT);
                            widget1.Put(PdfName.SUBTYPE, PdfName.WIDGET);
                            SetAppearance(ref widget1, pdfStamper, myrect);
                            widget1.SetAppearance(PdfName.N, _exportValue, normal);
                            widget1.SetAppearance(PdfName.N, "Off", rollover);

                            // Merged dictionary of the first widget together with its inherited
                            // field keys. DV, FT and Parent are read from it before anything is
                            // changed.
                            wdic = item.GetMerged(0);

                            tempDictValue = wdic.Get(PdfName.DV);
                            ftValue = wdic.Get(PdfName.FT);
                            parentDict = wdic.GetAsDict(PdfName.PARENT);
                            // Current value as a name without the leading slash, such as "Yes",
                            // compared below with the export value to pick the new widget's look.
                            value = pdfStamper.AcroFields.GetField(Metadata.FieldName);

                            // A /Parent entry means the field is already split into a parent and
                            // widget kids, as fields made by this class are, so the new widget
                            // only needs to join the kids.
                            if (parentDict != null)
                            {
                                #region checkbox field created by ITextSharp instance
                                //convert a field to check by default, if specified
                                if (_checkByDefault)
                                {
                                    widget1.AppearanceState = _exportValue;
                                    parentDict.Put(PdfName.DV, new PdfName(_exportValue));
                                    // SetField sets the field's value through AcroFields, so the
                                    // existing widgets and the new one agree on the checked state.
                                    pdfStamper.AcroFields.SetField(Metadata.FieldName, _exportValue);
                                }
                                else
                                {
                                    // Not checked by default: when the box is currently on with
                                    // this export value, the parent's default value is dropped and
                                    // the new widget shows on; otherwise the new widget shows off.
                                    if (value == _exportValue)
                                    {
                                        parentDict.Remove(PdfName.DV);
                                        widget1.AppearanceState = _exportValue;
                                    }
                                    else
                                    {
                                        widget1.AppearanceState = "Off";

                                    }
                                }

                                // Re-applies the on look whenever the current value already equals
                                // the export value.
                                if (value == _exportValue)
                                {
                                    widget1.AppearanceState = _exportValue;
                                }

                                // Without a tooltip, the field keeps the one it has.
                                if (!String.IsNullOrEmpty(Metadata.Tooltip))
                                {
                                    // TU is the field's tooltip; text-Unicode encoding lets it
                                    // hold any Unicode text.
                                    parentDict.Put(PdfName.TU, new PdfString(Metadata.Tooltip, PdfObject.TEXT_UNICODE));
                                }

                                // Flags are rebuilt from zero and replace the parent's /Ff, so a
                                // flag not requested here is cleared; read-only plus required
                                // gives 1 + 2 = 3.
                                fflags = 0;
                                if (Metadata.ReadOnly)
                                {
                                    fflags += PdfFormField.FF_READ_ONLY;
                                }
                                if (Metadata.Required)
                                {
                                    fflags += PdfFormField.FF_REQUIRED;
                                }
                                parentDict.Put(PdfName.FF, new PdfNumber(fflags));

                                // The new widget is appended to the kids array. The first kid then
                                // supplies the parent reference the new widget copies, so every
                                // kid points to the same parent.
                                pdfArray1 = wdic.GetAsArray(PdfName.KIDS);
                                pdfArray1.Add(widget1.IndirectReference);
                                kidsDict = pdfArray1.GetAsDict(0);

                                widget1.Put(PdfName.PARENT, kidsDict.Get(PdfName.PARENT));
                                pdfStamper.AddAnnotation(widget1, Metadata.PageNumber);
                                #endregion
                            }
                            else
                            {
                                #region checkbox field created by third party instance like adobe, pdftron, foxit

                                // Third-party single-dictionary field: one dictionary is both
                                // field and widget. A new parent, widget2, takes over the
                                // field-level keys, and both the old widget and the new one become
                                // its kids.
                                widget2 = PdfFormField.CreateEmpty(pdfStamper.Writer);
                       
                                widget2.Put(PdfName.T, new PdfString(Metadata.FieldName, PdfObject.TEXT_UNICODE));
                                // Without a new tooltip the old one is carried over to the parent;
                                // it is removed from the old widget further down.
                                widget2.Put(PdfName.TU, String.IsNullOrEmpty(Metadata.Tooltip) ? wdic.Get(PdfName.TU) : new PdfString(Metadata.Tooltip, PdfObject.TEXT_UNICODE));

                                if (_checkByDefault)
                                {
                                    widget2.Put(PdfName.DV, new PdfName(_exportValue));
                                    widget2.Put(PdfName.V, new PdfName(_exportValue));
                                    widget1.AppearanceState = _exportValue;
                                    pdfStamper.AcroFields.SetField(Metadata.FieldName, _exportValue);
                                }
                                else
                                {
                                    // tempDictValue is a PdfName whose text starts with a slash,
                                    // so Substring(1) turns "/Yes" into "Yes". An old default
                                    // equal to this export value is not copied, so a request that
                                    // is not checked by default drops it.
                                    if (tempDictValue != null && (tempDictValue.ToString().Substring(1) != _exportValue))
                                    {
                                        widget2.Put(PdfName.DV, tempDictValue);
                                    }
                                    // The current value moves to the parent and decides whether
                                    // the new widget starts on or off; with no value it starts
                                    // off.
                                    if (!String.IsNullOrEmpty(value))
                                    {
                                        widget2.Put(PdfName.V, new PdfName(value));
                                        if (value == _exportValue)
                                        {
                                            widget1.AppearanceState = _exportValue;
                                        }
                                        else
                                        {
                                            widget1.AppearanceState = "Off";
                                        }
                                    }
                                    else
                                    {
                                        widget1.AppearanceState = "Off";   
                                    }
                                }
                            
                                fflags1 = 0;

                                if (Metadata.ReadOnly)
                                {
                                    fflags1 += PdfFormField.FF_READ_ONLY;
                                }
                                if (Metadata.Required)
                                {
                                    fflags1 += PdfFormField.FF_REQUIRED;
                                }
                                widget2.Put(PdfName.FF, new PdfNumber(fflags1));
                                // The parent keeps the original field type and carries no
                                // rectangle, because it is never drawn.
                                widget2.Put(PdfName.FT, ftValue);
                                widget2.Remove(PdfName.RECT);
                               
                                // The original widget is listed first and the new one second.
                                kidArray = new PdfArray();
                                kidArray.Add(item.GetWidgetRef(0));
                                kidArray.Add(widget1.IndirectReference);

                                widget2.Put(PdfName.KIDS, kidArray);
                                // The old dictionary becomes a pure widget: each field-level key
                                // now held by widget2 is removed from it, and its /Parent points
                                // to widget2.
                                kidDic = item.GetValue(0);
                                kidDic.Remove(PdfName.V);
                                kidDic.Remove(PdfName.DV);
                                kidDic.Remove(PdfName.FF);
                                kidDic.Remove(PdfName.T);
                                kidDic.Remove(PdfName.TU);
                                kidDic.Remove(PdfName.FT);
                                kidDic.Put(PdfName.PARENT, widget2.IndirectReference);
                                widget1.Put(PdfName.PARENT, widget2.IndirectReference);
                                // Both are added only after their links are complete; see the note
                                // below on where widget2 ends up.
                                pdfStamper.AddAnnotation(widget1, Metadata.PageNumber);
                                pdfStamper.AddAnnotation(widget2, Metadata.PageNumber);
                                // widget2 is a field without a widget, so AddAnnotation listed it
                                // in AcroForm /Fields and not on the page. The original widget is
                                // now its kid, so its own entry leaves /Fields.
                                fieldsArray = ((PdfDictionary)PdfReader.GetPdfObject(pdfReader.Catalog.Get(PdfName.ACROFORM))).GetAsArray(PdfName.FIELDS);
                                // Matches the original widget's reference by object number. If the
                                // widget is not a top-level entry, the index is -1 and nothing is
                                // removed.
                                int originalIndex = fieldsArray.ArrayList.ToList().FindIndex(entry => entry is PdfIndirectReference && ((PdfIndirectReference)entry).Number == item.GetWidgetRef(0).Number);
                                if (originalIndex >= 0)
                                {
                                    fieldsArray.Remove(originalIndex);
                                }
                                #endregion
                            }
                            #endregion
                        }

                        // Closing the stamper writes the finished PDF into ms, and ToArray still
                        // works after a MemoryStream is closed.
                        pdfStamper.Close();
                        //revert the document bytes with the new document bytes with field
                        docbytes = ms.ToArray();
                        // From here the document holds the new bytes, and the checkbox settings
                        // are reset so the next call starts from the defaults.
                        _pdfDocument.UpdateBytes(docbytes);

                        ClearCheckBoxField();
                        return true;
                    }
                    finally
                    {
                        // Disposal runs on success, on early return and on exception alike; the
                        // reader is not disposed here.
                        if (ms != null)
                        {
                            ms.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Library and runtime exceptions are reported by their message, and the method
                    // returns false.
                    _errorMessage = ex.Message;
                    return false;
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Deletes the specified checkbox field from the document
        /// </summary>
        /// <returns></returns>
        public override bool Delete()
        {
            // Runs the same signature, name, type and permission checks as Add, then hands the
            // removal to the inherited DeleteFormField and returns its result. No reader is opened
            // here, and the model is not reset afterwards.
            try
            {
                List<string> signedSignatures = _pdfDocument.GetFieldList(FieldTypes.SignedSignature);
                if (signedSignatures != null && signedSignatures.Count > 0)
                {
                    _errorMessage = ERROR_MSG_SIGNED_DOC_DELETE;
                    return false;
                }
                //validating the parameters
                if (String.IsNullOrEmpty(Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_DELETE;
                    return false;
                }
                // Two lookups split the errors: an unknown name reports a missing field, and a
                // name of another type reports a type clash.
                if (_pdfDocument.GetFieldType(Metadata.FieldName) == FieldTypesEx.None)
                {
                    _errorMessage = ERROR_MSG_CHECK_FIELD_DOES_NOT_EXISTS_DELETE;
                    return false;
                }
                FieldTypesEx fte = _pdfDocument.GetFieldType(Metadata.FieldName);
                if (fte != FieldTypesEx.CheckBox)
                {
                    _errorMessage = ERROR_MSG_BAD_FIELD_NAME_DELETE;
                    return false;
                }

                if (_pdfDocument == null)
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }
                if (!_pdfDocument.DocumentChangesAllowed)
                {
                    _errorMessage = ERROR_MSG_PERMISSIONS;
                    return false;
                }
                //deleting the checkbox field
                var res = DeleteFormField(_pdfDocument);
                return res;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Checks/unchecks the checkbox field
        /// with the specified value 
        /// </summary>
        /// <param name="exportValue"></param>
        /// <returns></returns>
        public bool SetState(string exportValue)
        {
            // Checks or unchecks an existing checkbox by setting its value to one of its
            // appearance state names: the export value checks it and "Off" clears it. It needs
            // form-filling permission instead of change permission, refuses read-only fields, and
            // writes an incremental update.
            PdfReader pdfReader = null;
            try
            {
                try
                {
                    pdfReader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }
                // checking if the field name is null or empty
                if (String.IsNullOrEmpty(Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_SET_STATE;
                    return false;
                }
                //checking if the document contains the checkbox field or not
                if (_pdfDocument.GetFieldType(Metadata.FieldName) == FieldTypesEx.None)
                {
                    _errorMessage = ERROR_MSG_CHECK_FIELD_DOES_NOT_EXISTS_SET_STATE;
                    return false;
                }
                FieldTypesEx fte = _pdfDocument.GetFieldType(Metadata.FieldName);
                if (fte != FieldTypesEx.CheckBox)
                {
                    _errorMessage = ERROR_MSG_BAD_FIELD_NAME_SET_STATE;
                    return false;
                }
                //checking if the document has fill forms permission or not
                if (!_pdfDocument.FormFieldFillingAllowed)
                {
                    _errorMessage = ERROR_MSG_PERMISSIONS;
                    return false;
                }
                //checking if the field is read only or not
                bool isReadOnly = IsReadOnly(_pdfDocument);
                if (isReadOnly)
                {
                    _errorMessage = ERROR_MSG_FIELD_READ_ONLY_SET_STATE;
                    return false;
                }
                //getting all the states available and check if the specified export value is valid or not
                List<string> expValuesList = pdfReader.AcroFields.GetAppearanceStates(Metadata.FieldName).ToList<string>();
                // Only names that already appear as appearance states are accepted, and a null
                // value is always rejected. For example, with states "Yes" and "Off", "Off"
                // unchecks, while "No" fails.
                if (!expValuesList.Contains(exportValue))
                {
                    _errorMessage = ERROR_MSG_INVALID_EXPORT_VALUE_SET_STATE;
                    return false;
                }

                using (MemoryStream ms = new MemoryStream())
                {
                    // The true argument makes an incremental update: new objects are appended
                    // after the original bytes instead of the file being rewritten.
                    PdfStamper pdfStamper = new PdfStamper(pdfReader, ms, '\0', true);
                    pdfStamper.AcroFields.SetField(Metadata.FieldName, exportValue);
                    //re-applying the read only flag, if specified
                    if (Metadata.ReadOnly)
                    {
                        // Here Metadata.ReadOnly means to mark the field read-only after setting
                        // its value. setfflags adds the bit without clearing the others.
                        pdfStamper.AcroFields.SetFieldProperty(Metadata.FieldName, "setfflags", PdfFormField.FF_READ_ONLY, null);
                    }
                    pdfStamper.Close();
                    byte[] docbytes = ms.ToArray();
                    _pdfDocument.UpdateBytes(docbytes);
                }

                //clearing the model parameters
                ClearCheckBoxField();
                // As in Add, the export value, style and default-check settings are reset after a
                // successful write.
                return true;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the available states as List<string> of the checkbox field
        /// </summary>
        /// <returns></returns>
        public List<string> GetStates()
        {
            // Returns the field's on-state names without "Off", or null with ErrorMessage set;
            // nothing is written.
            PdfReader pdfReader = null;
            string[] avaliableStates = null;
            List<string> stateList = null;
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
                // checking if the field name is null or empty
                if (String.IsNullOrEmpty(Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_GET_STATE;
                    return null;
                }
                //checking if the document contains the checkbox field or not
                if (_pdfDocument.GetFieldType(Metadata.FieldName) == FieldTypesEx.None)
                {
                    _errorMessage = ERROR_MSG_CHECK_FIELD_DOES_NOT_EXISTS_GET_STATE;
                    return null;
                }
                FieldTypesEx fte = _pdfDocument.GetFieldType(Metadata.FieldName);
                if (fte != FieldTypesEx.CheckBox)
                {
                    _errorMessage = ERROR_MSG_BAD_FIELD_NAME_GET_STATES;
                    return null;
                }
                avaliableStates = pdfReader.AcroFields.GetAppearanceStates(Metadata.FieldName);
                stateList = avaliableStates.ToList<string>();
                // List.Remove drops only the first "Off"; for example, states "Yes" and "Off" give
                // a one-item list holding "Yes".
                stateList.Remove("Off");
                return stateList;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns the current value of the checkbox field
        /// </summary>
        /// <returns></returns>
        public string GetValue()
        {
            // Returns the field's current value as AcroFields reports it, for example the export
            // value when checked, or null with ErrorMessage set when a check fails.
            PdfReader pdfReader = null;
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
                // checking if the field name is null or empty
                if (String.IsNullOrEmpty(Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_GET_VALUE;
                    return null;
                }
                //checking if the document contains the checkbox field or not
                if (_pdfDocument.GetFieldType(Metadata.FieldName) == FieldTypesEx.None)
                {
                    _errorMessage = ERROR_MSG_CHECK_FIELD_DOES_NOT_EXISTS_GET_VALUE;
                    return null;
                }
                FieldTypesEx fte = _pdfDocument.GetFieldType(Metadata.FieldName);
                if (fte != FieldTypesEx.CheckBox)
                {
                    _errorMessage = ERROR_MSG_BAD_FIELD_NAME_GET_VALUE;
                    return null;
                }
                string value = pdfReader.AcroFields.GetField(Metadata.FieldName);
                return value;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return null;
            }
        }


        #endregion

        /// <summary>
        /// Sets the appearance of the checkbox field
        /// by using the specified checkbox style, border style, border color
        /// </summary>
        /// <param name="annot"></param>
        /// <param name="stamper"></param>
        /// <param name="rect"></param>
        private void SetAppearance(ref PdfAnnotation annot, PdfStamper stamper, Rectangle rect)
        {
            switch (_checkStyle)
            {
                case CheckStyles.Check:
                    // The caption is the character stored for the on state; each case pairs with
                    // the CheckType chosen for the same style in Add.
                    annot.MKNormalCaption = "4"; //4-Check
                    break;
                case CheckStyles.Circle:
                    annot.MKNormalCaption = "1"; //1-Circle
                    break;
                case CheckStyles.Cross:
                    annot.MKNormalCaption = "8"; //8-Cross
                    break;
                case CheckStyles.Diamond:
                    annot.MKNormalCaption = "u"; //u-BlackDiamond
                    break;
                case CheckStyles.Square:
                    annot.MKNormalCaption = "n"; //n-BlackSquare
                    break;
                case CheckStyles.Star:
                    annot.MKNormalCaption = "H"; //H-BlackStar
                    break;
                default:
                    annot.MKNormalCaption = "4";
                    break;
            }

            if (Style.FillColor == Color.Empty)
            {
                annot.MKBackgroundColor = iTextSharp.text.BaseColor.WHITE;
            }
            else
            {
                annot.MKBackgroundColor = new BaseColor(Style.FillColor);
            }
            annot.MKBorderColor = new BaseColor(Style.BorderColor);

            switch (Style.BorderStyle)
            {
                case BorderStyles.Beveled:
                    // Border width is truncated to an int, as in Add.
                    annot.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_BEVELED);
                    break;
                case BorderStyles.Dashed:
                    annot.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_DASHED);
                    break;
                case BorderStyles.Inset:
                    annot.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_INSET);
                    break;
                case BorderStyles.Underlined:
                    annot.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_UNDERLINE);
                    break;
                default:
                    annot.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_SOLID);
                    break;
            }

            // The page's under-content serves only to create an appearance template the size of
            // the widget; these calls draw nothing on the page.
            PdfContentByte cb = stamper.GetUnderContent(Metadata.PageNumber);
            BaseFont helvetica = BaseFont.CreateFont(BaseFont.HELVETICA, "winansi", true);

            PdfAppearance tp = cb.CreateAppearance(rect.Width, rect.Height);
            // The duplicate is used only to build the DA string from the font, size and colour set
            // on it next.
            PdfAppearance tpout = (PdfAppearance)tp.Duplicate;

            // Sizes above 300 are capped at 300, and the cap is written back into Style, so the
            // caller sees the changed size.
            if (Style.FontSize >= 300)
            {
                Style.FontSize = 300;
            }

            tpout.SetFontAndSize(helvetica, Style.FontSize);
            tpout.SetColorFill(new BaseColor(Style.FontColor));

            annot.DefaultAppearanceString = tpout;
            // Rotation is the orientation's integer value plus the page rotation; for example, a
            // page rotated 90 with an orientation value of 0 gives 90.
            annot.MKRotation = ((int)Metadata.Orientation) + stamper.Reader.GetPageRotation(Metadata.PageNumber);
            int fflags = 0;
            //setting locked flag
            if (Metadata.Locked)
            {
                // FLAGS_LOCKED is annotation flag 128; the visibility flags below are added to it.
                fflags = PdfAnnotation.FLAGS_LOCKED;
            }
            //setting visibility parameter
            switch (Metadata.Visibility)
            {
                // Values come from the PDF annotation flags: 2 Hidden, 4 Print, 32 NoView. Hidden
                // gives 6, or 134 with Locked; HiddenPrintEnabled gives 36, printed but not shown
                // on screen; VisiblePrintDisabled leaves only the locked bit; Visible gives 4. An
                // unlisted value leaves Flags unchanged.
                case VisibilityOptions.Hidden:
                    annot.Flags = fflags + 4 + 2;
                    break;
                case VisibilityOptions.HiddenPrintEnabled:
                    annot.Flags = fflags + 4 + 32;
                    break;
                case VisibilityOptions.VisiblePrintDisabled:
                    annot.Flags = fflags + 0;
                    break;
                case VisibilityOptions.Visible:
                    annot.Flags = fflags + 4;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// clears the checkbox field model parameters
        /// </summary>
        private void ClearCheckBoxField()
        {
            // Restores the checkbox defaults, then calls the inherited ClearAll for the shared
            // model; ErrorMessage is left as it is.
            _exportValue = null;
            _checkStyle = CheckStyles.Check;
            _checkByDefault = false;
            ClearAll();
        }
    }
}
