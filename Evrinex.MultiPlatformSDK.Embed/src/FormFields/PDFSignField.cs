/*
 * Reads, adds and deletes signature form fields in a PDFDocument through iTextSharp. Each public
 * operation returns a boolean and leaves the reason for a failure in ErrorMessage. Load copies a
 * named field's rectangle, flags, colours, font, border and lock list into the inherited Metadata
 * and Style objects and into the shared ReadOnlyFormField list. Add goes the other way: it builds
 * a new field from those same objects, writes it with an appending stamper and hands the new bytes
 * back to the document. Delete removes an unsigned signature field, and only while the document
 * holds no signed signatures. Positions are kept with a top-left origin and converted against the
 * page height in both directions.
 */
namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    using iTextSharp.text;
    using iTextSharp.text.pdf;
    using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;
    using System;
    using System.Globalization;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Rectangle = iTextSharp.text.Rectangle;

    /// <summary>
    ///     <b>PDFSignField Class.</b>
    ///         <br />
    ///     <p>
    ///     Defines signature fields in the PDF document.
    ///     </p>
    /// </summary>
    public class PDFSignField : PDFFormField
    {
        #region Member Declarations
        /// <summary>
        /// Default error message 
        /// </summary>
        private const string ERROR_MSG_BAD_DOC = "Failed to load the PDF document. Invalid document may have been provided.";

        /// <summary>
        /// Default error message string
        /// </summary>
        private const string ERROR_MSG_BAD_PARAMS1 = "Signature field location, size parameter(s) required for adding a signature field are invalid.";

        /// <summary>
        /// Default error message string
        /// </summary>
        private const string ERROR_MSG_BAD_PARAMS2 = "Signature field location, size parameter(s) required for adding a signature field are larger than the page coordinates.";

        /// <summary>
        /// Default error message string
        /// </summary>
        private const string ERROR_MSG_BLANK_FIELDS_NOT_FOUND = "The specified document does not contain unsigned signature fields to delete.";

        /// <summary>
        /// Default error message string
        /// </summary>
        private const string ERROR_MSG_BAD_FIELD_NAME_ADD = "Failed to add field, the specified signature field name already exists in the document.";

        /// <summary>
        /// Default error message string
        /// </summary>
        private const string ERROR_MSG_BAD_FIELD_NAME_ADD_FIELD_TYPE = "Failed to add field, the field name specified is already in use with a different field type.";

        /// <summary>
        /// Default error message string
        /// </summary>
        private const string ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD = "Failed to add field, the specified field name is null or empty.";

        /// <summary>
        /// Default error message string
        /// </summary>
        private const string ERROR_MSG_BAD_FIELD_NAME_DELETE = "Failed to delete the field, the specified filed either does not exist or has already been signed.";

        /// <summary>
        /// Default error message string
        /// </summary>
        private const string ERROR_MSG_SIGNED_DOC_DELETE = "Failed to delete the field,  deletion of field is not permitted on a signed document.";

        /// <summary>
        /// Default error message string
        /// </summary>
        private const string ERROR_MSG_FIELD_NAME_NULL_EMPTY_DELETE = "Failed to delete the field, the field name specified is null or empty.";

        /// <summary>
        /// Default error message string
        /// </summary>
        private const string ERROR_MSG_BAD_PAGE_NUMBER = "Invalid page number specified.";

        /// <summary>
        /// Default error message string
        /// </summary>
        private const string ERROR_MSG_BAD_FIELD_NAME = "Field with specified name not found in the document.";

        /// <summary>
        /// Default error message string
        /// </summary>
        private const string ERROR_MSG_PERMISSIONS = "Failed to perform requested operation,the document does not have required permissions.";

        /// <summary>
        /// Holds the 'PDFDocument' object
        /// </summary>
        private PDFDocument _pdfDocument;

        /// <summary>
        /// 'ReadOnlyFormField' object that holds signature field specific information
        /// </summary>
        private ReadOnlyFormField _readOnlyFormField;

        /// <summary>
        /// Holds the error message.
        /// </summary>
        private string _errorMessage;
        #endregion

        #region Constructor (s)
        /// <summary>
        /// <b>Constructor</b>
        ///     <br/>
        /// <p>
        /// Initializes new instance of the 'PDFSignField' class.
        /// </p>
        /// </summary>
        /// <param name="pdfDocument">
        ///     'PDFDocument' object.
        /// </param>
        public PDFSignField(PDFDocument pdfDocument)
        {
            // The ReadOnlyFormField is built over the same PDFDocument and lives as long as this
            // object. Its FieldListType and FieldList carry lock settings from Load or from
            // callers into Add.
            _pdfDocument = pdfDocument;
            _readOnlyFormField = new ReadOnlyFormField(_pdfDocument);
        }
        #endregion

        #region Property Declarations

        /// <summary>
        /// <b>ReadOnlyFormFields</b>
        /// <br />
        /// <br />
        /// 
        /// <p>
        /// Provides access to a read only collection of 'ReadOnlyFormField' objects.
        /// </p>
        /// 
        /// </summary>   
        public IReadOnlyFormField ReadOnlyFormFields
        {
            get
            {
                // The same instance is returned on every call, so a caller edits FieldListType and
                // FieldList here, and Add reads those edits when it writes the /Lock dictionary.
                return this._readOnlyFormField;
            }
        }

       
        /// <summary>
        /// <b>ErrorMessage</b>
        /// <br />
        /// <br />
        /// 
        /// <p>
        /// Gets the error message string.
        /// </p>
        /// 
        /// </summary> 
        public string ErrorMessage
        {
            get
            {
                // Load, Add and Delete each set this to null on entry, so it only describes the
                // latest call. It holds one of the message constants or the Message of a caught
                // exception.
                return _errorMessage;
            }
        }              
        #endregion

        #region Method Declarations

        /// <summary>
        /// Loads the position, style and lock settings of the signature field with the specified name.
        /// </summary>
        /// <param name="fieldName">
        /// The name of the signature field to load.
        /// </param>
        /// <returns>
        ///     Boolean indicating success(true)/failure(false).
        /// </returns>
        public bool Load(string fieldName)
        {
            // Clearing first means a successful Load leaves ErrorMessage null, even after an
            // earlier failed call.
            _errorMessage = null;

            // The tooltip starts empty so that Metadata.Tooltip is set to an empty string, not
            // left as it was, when neither the widget nor its parent has a /TU entry.
            string tooltip = string.Empty;

            PdfReader reader = null;

            try
            {
                float pdfDocForFieldHeight = 0f;

                //----- Get the PdfReader Object ---------------
                try
                {
                    // Any failure to obtain the reader is reported as ERROR_MSG_BAD_DOC, and the
                    // exception's own message is dropped.
                    reader = this._pdfDocument.GetReader();
                }
                catch
                {
                    this._errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }
                //----- Done: Get the PdfReader Object ---------


                bool exists = FieldExists(_pdfDocument, fieldName);

                // FieldExists looks only at signature field names, so a name used by a text or
                // other non-signature field also ends here with ERROR_MSG_BAD_FIELD_NAME.
                if (!exists)
                {
                    _errorMessage = ERROR_MSG_BAD_FIELD_NAME;
                    return false;
                }

                // These AcroFields belong to the reader that was just obtained, so positions and
                // widget dictionaries come from the document's current bytes.
                AcroFields acroFields = reader.AcroFields;

                // For getting the Field Location in the Document
                IList<FieldPosition> fieldPositionlist = FieldPosition.GetFieldPositions(acroFields, fieldName);

                // GetFieldPositions gives one entry per widget of the name. The page of the first
                // entry is taken, and its page size drives the Y conversion below.
                int pageNum = fieldPositionlist[0].page;    // Get the page number of the Field        

                // GetPageSizeWithRotation swaps width and height for pages rotated by 90 or 270,
                // so the height used below matches the page as it is displayed.
                Rectangle pageSize = reader.GetPageSizeWithRotation(pageNum);      // This will give the pdf documents filed area (width x height)

                // For example, a page box from 0 to 792 gives a height of 792, and this is the
                // value that field tops are subtracted from.
                pdfDocForFieldHeight = pageSize.Top - pageSize.Bottom;       // Get the height of the pdf document of the field
                //=========== Done: For getting the Sign Field location from the Document.==============

                // For Sign Field Position relative to the document coordinates
                if (fieldPositionlist != null && fieldPositionlist.Count > 0)
                {
                    //if there are more than one field with the same name then it is possible to than 1 item in the list, 
                    //so I am only going to pick first one.
                    FieldPosition fPos = fieldPositionlist[0];

                    // Converts the bottom-left PDF rectangle into a top-left origin. For example,
                    // with page height 792 and a field box of left 100, bottom 650, right 300, top
                    // 700, this gives StartingX 100, StartingY 92, Width 200 and Height 50.
                    float startingX = fPos.position.Left;
                    float startingY = pdfDocForFieldHeight - fPos.position.Top;
                    float width = fPos.position.Right - startingX;
                    float height = fPos.position.Top - fPos.position.Bottom;

                    // Metadata is written only inside this block. If the position list were empty,
                    // the earlier position values would stay in place.
                    Metadata.StartingX = startingX;
                    Metadata.StartingY = startingY;
                    Metadata.Width = width;
                    Metadata.Height = height;
                    Metadata.FieldName = fieldName;
                    Metadata.PageNumber = pageNum;

                }

                // For other Signature Field properties...
                AcroFields.Item field = acroFields.GetFieldItem(fieldName);
                if (field != null)
                {
                    // Only the first widget is read. A field with several widgets reports the
                    // styles and flags of widget 0.
                    PdfDictionary widget = field.GetWidget(0);

                    if (widget != null)
                    {
                        // For Tooltip Property!
                        PdfString st = widget.GetAsString(PdfName.TU);
                        // When the field and its widget are separate dictionaries, /TU can sit on
                        // the parent field, so the parent is tried when the widget itself has
                        // none.
                        if (st == null)
                        {
                            PdfDictionary parentDict = widget.GetAsDict(PdfName.PARENT);
                            if (parentDict != null)
                            {
                                st = parentDict.GetAsString(PdfName.TU);
                                if (st != null)
                                {
                                    tooltip = st.ToUnicodeString();
                                }
                            }
                        }
                        else
                        {
                            tooltip = st.ToUnicodeString();
                        }

                        // The tooltip is decoded with ToUnicodeString, so both PDFDocEncoding and
                        // UTF-16 strings come out as .NET text.
                        Metadata.Tooltip = tooltip;

                        // For Field Flags Property
                        PdfNumber proFlag = widget.GetAsNumber(PdfName.FF);
                        // The /Ff field flags use bit 1 for ReadOnly and bit 2 for Required, as in
                        // the PDF standard. A bit that is set turns the property on. A bit that is
                        // clear leaves the property as it was.
                        if (proFlag != null)
                        {
                            if ((proFlag.IntValue & PdfFormField.FF_READ_ONLY) == PdfFormField.FF_READ_ONLY)
                            {
                                Metadata.ReadOnly = true;
                            }

                            if ((proFlag.IntValue & PdfFormField.FF_REQUIRED) == PdfFormField.FF_REQUIRED)
                            {
                                Metadata.Required = true;
                            }

                        }

                        // For Ananotation Flags Property
                        PdfNumber anoFlag = widget.GetAsNumber(PdfName.F);
                        // The annotation /F flags are tested in order, and later matches override
                        // earlier ones. For example, F = 4 (Print) gives Visible, 6 (Print plus
                        // Hidden) gives Hidden, and 36 (Print plus NoView) gives
                        // HiddenPrintEnabled. A value without the Print bit leaves Visibility as
                        // it was. Bit 128 (Locked) sets Locked independently of the others.
                        if (anoFlag != null)
                        {
                            if ((anoFlag.IntValue & PdfAnnotation.FLAGS_LOCKED) == PdfAnnotation.FLAGS_LOCKED)
                            {
                                Metadata.Locked = true;
                            }
                            if ((anoFlag.IntValue & PdfAnnotation.FLAGS_PRINT) == PdfAnnotation.FLAGS_PRINT)
                            {
                                Metadata.Visibility = VisibilityOptions.Visible;
                            }
                            if ((anoFlag.IntValue & (PdfAnnotation.FLAGS_PRINT | PdfAnnotation.FLAGS_HIDDEN)) == (PdfAnnotation.FLAGS_PRINT | PdfAnnotation.FLAGS_HIDDEN))
                            {
                                Metadata.Visibility = VisibilityOptions.Hidden;
                            }
                            if ((anoFlag.IntValue & (PdfAnnotation.FLAGS_PRINT | PdfAnnotation.FLAGS_NOVIEW)) == (PdfAnnotation.FLAGS_PRINT | PdfAnnotation.FLAGS_NOVIEW))
                            {
                                Metadata.Visibility = VisibilityOptions.HiddenPrintEnabled;
                            }                           
                        }
                        else
                        {
                            // A widget with no /F entry at all is reported as
                            // VisiblePrintDisabled.
                            Metadata.Visibility = VisibilityOptions.VisiblePrintDisabled;
                        }

                        // For other style properties
                        PdfDictionary apmk = widget.GetAsDict(PdfName.MK);
                        // /MK holds the appearance characteristics: rotation /R, border colour /BC
                        // and background colour /BG. Without /MK, orientation and colours keep
                        // their earlier values.
                        if (apmk != null)
                        {
                            // Only 90, 180 and 270 map to their own options. Any other /R value,
                            // including 0, gives ZeroDegrees, and a missing /R leaves Orientation
                            // unchanged.
                            PdfNumber ornt = apmk.GetAsNumber(PdfName.R);
                            if (ornt != null)
                            {
                                if (ornt.IntValue == 90)
                                {
                                    Metadata.Orientation = OrientationOptions.NinetyDegrees;
                                }
                                else if (ornt.IntValue == 180)
                                {
                                    Metadata.Orientation = OrientationOptions.OneEightyDegrees;
                                }
                                else if (ornt.IntValue == 270)
                                {
                                    Metadata.Orientation = OrientationOptions.TwoSeventyDegrees;
                                }
                                else
                                {
                                    Metadata.Orientation = OrientationOptions.ZeroDegrees;
                                }
                            }

                            PdfArray colorarray = apmk.GetAsArray(PdfName.BC);
                            if (colorarray != null && colorarray.Size > 0)
                            {
                                // MK colour entries are 0..1 floats scaled to 0..255. For example,
                                // 0.5 becomes 127.5, and Convert.ToInt32 rounds that half to even,
                                // giving 128. A one-entry gray array gives that value to all three
                                // components, and an empty (transparent) array is skipped. CMYK
                                // arrays are not handled as such.
                                int R = Convert.ToInt32(float.Parse(colorarray[0].ToString(), CultureInfo.InvariantCulture) * 255);
                                int G = Convert.ToInt32(float.Parse(colorarray[colorarray.Size < 3 ? 0 : 1].ToString(), CultureInfo.InvariantCulture) * 255);
                                int B = Convert.ToInt32(float.Parse(colorarray[colorarray.Size < 3 ? 0 : 2].ToString(), CultureInfo.InvariantCulture) * 255);
                                Style.BorderColor = Color.FromArgb(R, G, B);
                            }

                            // The background colour uses the same 0..1 to 0..255 scaling and the
                            // same gray handling as the border colour above.
                            PdfArray backcolorarray = apmk.GetAsArray(PdfName.BG);
                            if (backcolorarray != null && backcolorarray.Size > 0)
                            {
                                int R = Convert.ToInt32(float.Parse(backcolorarray[0].ToString(), CultureInfo.InvariantCulture) * 255);
                                int G = Convert.ToInt32(float.Parse(backcolorarray[backcolorarray.Size < 3 ? 0 : 1].ToString(), CultureInfo.InvariantCulture) * 255);
                                int B = Convert.ToInt32(float.Parse(backcolorarray[backcolorarray.Size < 3 ? 0 : 2].ToString(), CultureInfo.InvariantCulture) * 255);
                                Style.FillColor = Color.FromArgb(R, G, B);
                            }
                        }


                        // /DA is the default appearance string, a sequence of operators that names
                        // the font resource, the size and an optional fill colour.
                        PdfString str = widget.GetAsString(PdfName.DA);
                        if (str != null)
                        {
                            string defaultAppearance = str.ToString();
                            float X=0;
                            string[] charray;
                            char[] delimiter = new char[1];
                            delimiter[0] = ' ';
                            // Splitting on single spaces turns, for example, "/Helv 12 Tf 0.2 0.4
                            // 0.6 rg" into seven tokens: font, size, "Tf", three colour values and
                            // "rg".
                            charray = defaultAppearance.Split(delimiter);

                            int len=charray.Count();
                          


                            // The first three tokens are read unconditionally. A /DA with fewer
                            // than three tokens throws here, and the outer catch turns that into a
                            // false result carrying the exception message.
                            string fontName=charray[0];
                            string fontSize=charray[1];
                            string KValue=charray[2];
         


                            // Only an appearance with more than five tokens is taken to carry an
                            // RGB fill. A gray form such as "/Helv 0 Tf 0 g" has five tokens, so
                            // it leaves FontColor unchanged.
                            if (len > 5)
                            {

                                // Each TryParse only confirms that a token is a number, and X is
                                // discarded. The values are parsed again below. For the example
                                // above, 0.2, 0.4 and 0.6 times 255 give the colour (51, 102,
                                // 153).
                                bool redParsed = float.TryParse(charray[3], NumberStyles.Float, CultureInfo.InvariantCulture, out X);
                                bool greenParsed = float.TryParse(charray[4], NumberStyles.Float, CultureInfo.InvariantCulture, out X);
                                bool blueParsed = float.TryParse(charray[5], NumberStyles.Float, CultureInfo.InvariantCulture, out X);
                                if (redParsed == true)
                                {
                                    if (greenParsed == true)
                                    {
                                        if (blueParsed == true)
                                        {
                                            int R = Convert.ToInt32(float.Parse(charray[3], CultureInfo.InvariantCulture) * 255);
                                            int G = Convert.ToInt32(float.Parse(charray[4], CultureInfo.InvariantCulture) * 255);
                                            int B = Convert.ToInt32(float.Parse(charray[5], CultureInfo.InvariantCulture) * 255);
                                            Style.FontColor = Color.FromArgb(R, G, B);
                                        }
                                    }
                                }
                            } 
                            // The font resource name, such as "/Helv", goes through
                            // GetFontFaceName. A name outside its table becomes
                            // FontFaces.NotSupported.
                            this.Style.FontFace = GetFontFaceName(fontName);
                        }
                        else
                        {
                            // A widget without /DA is given the face that "/Helv" maps to.
                            Style.FontFace = GetFontFaceName("/Helv");
                        }

                        // For Border Style and Border Width options,..
                        PdfDictionary bs = widget.GetAsDict(PdfName.BS);
                        // A /BS border style dictionary takes precedence. The older /Border array
                        // is read only when /BS is absent.
                        if (bs != null)
                        {
                            // /W widths of 1, 2 and 3 map to Thin, Medium and Thick. Any other
                            // integer width falls back to Thin, and a missing /W leaves
                            // BorderWidth unchanged.
                            PdfNumber wid = bs.GetAsNumber(PdfName.W);
                            if (wid != null)
                            {
                                if (wid.IntValue == 1)
                                {
                                    Style.BorderWidth = BorderWidthOptions.Thin;
                                }
                                else if (wid.IntValue == 2)
                                {
                                    Style.BorderWidth = BorderWidthOptions.Medium;
                                }
                                else if (wid.IntValue == 3)
                                {
                                    Style.BorderWidth = BorderWidthOptions.Thick;
                                }
                                else
                                {
                                    Style.BorderWidth = BorderWidthOptions.Thin;
                                }
                            }

                            // The style name /D maps to Dashed, /B to Beveled, /I to Inset and /U
                            // to Underlined. Anything else, including a missing /S, is treated as
                            // Solid.
                            PdfName styl = bs.GetAsName(PdfName.S);
                            if (PdfName.D.Equals(styl))
                            {
                                Style.BorderStyle = BorderStyles.Dashed;
                            }
                            else if (PdfName.B.Equals(styl))
                            {
                                Style.BorderStyle = BorderStyles.Beveled;
                            }
                            else if (PdfName.I.Equals(styl))
                            {
                                Style.BorderStyle = BorderStyles.Inset;
                            }
                            else if (PdfName.U.Equals(styl))
                            {
                                Style.BorderStyle = BorderStyles.Underlined;
                            }
                            else
                            {
                                Style.BorderStyle = BorderStyles.Solid;
                            }
                        }
                        else
                        {
                            // The /Border array has the form [horizontal-radius vertical-radius
                            // width dash?]. So the width sits at index 2, and a fourth element (a
                            // dash array) marks the border as dashed. In this branch a width
                            // outside 1 to 3 leaves BorderWidth unchanged.
                            PdfArray border = widget.GetAsArray(PdfName.BORDER);
                            if (border != null)
                            {
                                if (border.Size >= 3)
                                {
                                    PdfNumber wid = border.GetAsNumber(2);
                                    if (wid != null)
                                    {
                                        if (wid.IntValue == 1)
                                        {
                                            Style.BorderWidth = BorderWidthOptions.Thin;
                                        }
                                        else if (wid.IntValue == 2)
                                        {
                                            Style.BorderWidth = BorderWidthOptions.Medium;
                                        }
                                        else if (wid.IntValue == 3)
                                        {
                                            Style.BorderWidth = BorderWidthOptions.Thick;
                                        }
                                    }
                                }
                                if (border.Size >= 4)
                                {
                                    Style.BorderStyle = BorderStyles.Dashed;
                                }
                            }
                        }

                        // for getting lock settings from xml...
                        XfaForm xfaForm = new XfaForm(reader);
                        // When the document carries an XFA form, lock settings are taken from the
                        // XFA template. Otherwise they come from the widget's /Lock dictionary.
                        if (xfaForm.XfaPresent)
                        {
                            // Name2Node maps template names to their XML nodes, so the lookup
                            // succeeds only when the AcroForm field name matches the template name
                            // exactly.
                            IDictionary<String, XmlNode> fieldList = xfaForm.TemplateSom.Name2Node;
                            string ReferenceNumber = string.Empty;
                            string lockActionType = string.Empty;
                            if (fieldList != null)
                            {
                                if (fieldList.ContainsKey(fieldName))
                                {
                                    XmlNode fNode = fieldList[fieldName];
                                    // The template node's first child must be a "ui" element. The
                                    // manifest is then searched among the children of the first
                                    // child of that ui node. If several manifests are found, the
                                    // last one wins.
                                    XmlNode ui = fNode.FirstChild;
                                    if ((ui != null) && (ui.NodeType == XmlNodeType.Element) && (ui.LocalName == "ui"))
                                    {
                                        if (ui.ChildNodes.Count > 0)
                                        {
                                            foreach (XmlNode mNode in ui.ChildNodes[0])
                                            {
                                                if (mNode.LocalName == "manifest")
                                                {
                                                    if (mNode.Attributes != null)
                                                    {
                                                        XmlAttribute Action = mNode.Attributes["action"];
                                                        if (Action != null)
                                                        {
                                                            // A "/" is prefixed so that the XFA action reads
                                                            // like the PDF name text compared below. For
                                                            // example, action "include" becomes "/include".
                                                            lockActionType = "/" + Action.Value;
                                                        }
                                                        XmlAttribute use = mNode.Attributes["use"];
                                                        if (use != null)
                                                        {
                                                            ReferenceNumber = use.Value;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // An empty action string matches none of the three cases, so
                            // FieldListType then keeps its previous value.
                            if (lockActionType != null)
                            {
                                // ToUpper makes the XFA comparison case-insensitive. The AcroForm
                                // branch below compares exact, case-sensitive text.
                                if (lockActionType.ToUpper() == "/ALL")
                                {
                                    this._readOnlyFormField.FieldListType = FieldListTypes.All;
                                }

                                if (lockActionType.ToUpper() == "/INCLUDE")
                                {
                                    this._readOnlyFormField.FieldListType = FieldListTypes.Include;
                                    // For Include and Exclude, the referenced list of field names
                                    // is appended to the shared FieldList.
                                    GetReadOnlyFormFieldList(xfaForm, ReferenceNumber);
                                }

                                if (lockActionType.ToUpper() == "/EXCLUDE")
                                {
                                    this._readOnlyFormField.FieldListType = FieldListTypes.Exclude;
                                    GetReadOnlyFormFieldList(xfaForm, ReferenceNumber);
                                }
                            }
                        }
                        else
                        {
                            // In the AcroForm form, /Lock holds /Action (/All, /Include or
                            // /Exclude) and, for the last two, a /Fields array of field names.
                            PdfDictionary lockDict = widget.GetAsDict(PdfName.LOCK);
                            if (lockDict != null)
                            {
                                // The "as" cast yields null for a non-name value, and then no lock
                                // type is set.
                                PdfName action = lockDict.Get(PdfName.ACTION) as PdfName;
                                if (action != null)
                                {
                                    if (action.ToString() == "/All")
                                    {
                                        this._readOnlyFormField.FieldListType = FieldListTypes.All;
                                    }

                                    if (action.ToString() == "/Include")
                                    {
                                        this._readOnlyFormField.FieldListType = FieldListTypes.Include;
                                        // A missing /Fields array or one that is not an array
                                        // leaves FieldList as it was, while the list type is still
                                        // set.
                                        PdfArray list = lockDict.Get(PdfName.FIELDS) as PdfArray;
                                        if (list != null)
                                        {
                                            for (int index = 0; index < list.Size; index++)
                                            {
                                                // Names are appended to whatever FieldList already
                                                // holds. In this class the list is cleared only in
                                                // the finally block of Add, so two Loads in a row
                                                // accumulate names.
                                                this._readOnlyFormField.FieldList.Add(list.GetAsString(index).ToUnicodeString());
                                            }
                                        }
                                        
                                    }

                                    if (action.ToString() == "/Exclude")
                                    {
                                        this._readOnlyFormField.FieldListType = FieldListTypes.Exclude;
                                        PdfArray list = lockDict.Get(PdfName.FIELDS) as PdfArray;
                                        if (list != null)
                                        {
                                            for (int index = 0; index < list.Size; index++)
                                            {
                                                this._readOnlyFormField.FieldList.Add(list.GetAsString(index).ToUnicodeString());
                                            }
                                        }
                                    }
                                }
                            }

                        }

                    }
                }
                // Done: For other Signature Field properties...

                return true;
            }
            catch (Exception ex)
            {
                // Any exception after the reader is obtained ends here. Metadata and Style may by
                // then hold a mix of values from this field and from before.
                _errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Fills the read only field list with the fields of the XFA variables entry with the given reference.
        /// </summary>
        /// <param name="xfaForm"></param>
        /// <param name="ReferenceNumber"></param>
        private void GetReadOnlyFormFieldList(XfaForm xfaForm, string ReferenceNumber)
        {
            // Only the first "variables" element of the whole XFA DOM is searched, and its
            // children are compared by their "id" attribute.
            XmlNodeList lockFieldNode = xfaForm.DomDocument.GetElementsByTagName("variables");
            if (lockFieldNode != null)
            {
                foreach (XmlNode node in lockFieldNode[0].ChildNodes)
                {
                    // The first character of the "use" reference is dropped before comparing with
                    // the id. For example, "#lock1" matches id "lock1". A child without an id, or
                    // a manifest without "use", matches nothing.
                    XmlAttribute id = node.Attributes == null ? null : node.Attributes["id"];
                    if (id != null && ReferenceNumber.Length > 0 && id.Value == ReferenceNumber.Substring(1))
                    {

                        // Each child of the matching entry adds one field name taken from its
                        // InnerText.
                        foreach (XmlNode lockcNodes in node.ChildNodes)
                        {

                            this._readOnlyFormField.FieldList.Add(lockcNodes.InnerText);
                        }

                        // The search stops at the entry that the reference names.
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// <br />
        /// <p>
        /// Adds a signature field to the document with the field properties based on the 
        /// current property values of the 'PDFSignature' object.
        /// </p>
        /// </summary>
        /// <returns>
        ///     Boolean indicating success(true)/failure(false).
        /// </returns>
        /// <remarks>
        /// Operation may fail if  -
        /// (1) The start, width or height parameters are improper, eg. falls beyond the page coordinates.
        /// (2) The existing field names are used, the field type is the same as of the existing field.
        /// But it is acceptable for the signature field to be added to have a name which is already in use
        /// as a different field type. eg. you have a text field named 
        /// "Signature" and you create a signature field or visa-versa.
        /// (3) The document doesn't have the permissions to change the documents.
        /// 
        /// Error message can be extracted from the 'ErrorMessage' property. 
        /// </remarks>
        public override bool Add()
        {
            // The message is reset so that a successful Add leaves ErrorMessage null.
            _errorMessage = null;

            byte[] data = null;

            PdfReader reader = null;
            PdfStamper stamper = null;            

            try
            {
                // The trimmed name is written back to Metadata, so the new field is stored under
                // it. A name made only of whitespace becomes empty here and is rejected below.
                if (!string.IsNullOrEmpty(Metadata.FieldName))
                {
                    Metadata.FieldName = Metadata.FieldName.Trim();
                }

                //----- Get the field placement parameters ---------
                float StartingX = Metadata.StartingX;
                float StartingY = Metadata.StartingY;
                float Width = Metadata.Width;
                float Height = Metadata.Height;


                // Both ending values are measured in the top-left system. For example, StartingY
                // 92 with Height 50 gives EndingY 142, which means 142 units down from the top of
                // the page.
                float EndingX = StartingX + Width;
                float EndingY = StartingY + Height;
                float PageHeight = 0;
                float PageWidth = 0;

                //----- Get the PdfReader Object ---------------
                PdfFormField sig = null;

                try
                {
                    // The reader comes from the document's current bytes. A failure to obtain it
                    // is reported only as ERROR_MSG_BAD_DOC.
                    reader = this._pdfDocument.GetReader();
                }
                catch
                {
                    this._errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }

                //----- Done: Get the PdfReader Object ---------


                if (string.IsNullOrEmpty(Metadata.FieldName))
                {
                    // This check runs after the trim, so null, empty and whitespace-only names all
                    // produce this message.
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD;
                    return false;
                }

                // A name not yet used by any field is reported as None and is treated as a
                // signature name so it passes this check. A name already used by another field
                // type is rejected. A name already used by a signature field is rejected just
                // below by FieldExists.
                FieldTypesEx fieldType = _pdfDocument.GetFieldType(Metadata.FieldName);

                if (fieldType == FieldTypesEx.None)
                {
                    fieldType = FieldTypesEx.Signature;
                }

                if (fieldType != FieldTypesEx.Signature)
                {
                    _errorMessage = ERROR_MSG_BAD_FIELD_NAME_ADD_FIELD_TYPE;
                    return false;
                }


                bool exists = FieldExists(_pdfDocument, Metadata.FieldName);

                if (exists)
                {
                    _errorMessage = ERROR_MSG_BAD_FIELD_NAME_ADD;
                    return false;
                }


                // The page is checked before GetPageSizeWithRotation is called, so a bad page
                // number gets its own message rather than an exception.
                bool pageexists = this._pdfDocument.PageExists(Metadata.PageNumber);

                if (!pageexists)
                {
                    _errorMessage = ERROR_MSG_BAD_PAGE_NUMBER;
                    return false;
                }

                // Permissions are checked before any geometry work, so a protected document fails
                // with ERROR_MSG_PERMISSIONS even when the rectangle is also invalid.
                if (!_pdfDocument.DocumentChangesAllowed)
                {
                    _errorMessage = ERROR_MSG_PERMISSIONS;
                    return false;
                }

                // The rotated page size is used, so limits and the Y flip follow the page as
                // displayed. For example, a 612 by 792 page rotated by 90 is checked as 792 wide
                // and 612 high.
                Rectangle bottomRect = reader.GetPageSizeWithRotation(Metadata.PageNumber);
                PageHeight = bottomRect.Top - bottomRect.Bottom;
                PageWidth = bottomRect.Right - bottomRect.Left;

                // Negative starts are rejected, and so are zero or negative sizes. A zero-width
                // field therefore never reaches the stamper.
                if (StartingX < 0 || StartingY < 0 || Height <= 0 || Width <= 0)
                {
                    _errorMessage = ERROR_MSG_BAD_PARAMS1;
                    return false;
                }

                // The field must lie completely on the page. For example, on a page 612 wide,
                // StartingX 500 with Width 150 reaches 650 and is rejected.
                if (StartingX > PageWidth || StartingY > PageHeight || (StartingX + Width) > PageWidth || (StartingY + Height) > PageHeight)
                {
                    _errorMessage = ERROR_MSG_BAD_PARAMS2;
                    return false;
                }

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    try
                    {
                        // The final true argument opens the stamper in append mode, so the change
                        // is written as an incremental update after the existing bytes. The '\0'
                        // keeps the document's PDF version.
                        stamper = new PdfStamper(reader, memoryStream, '\0', true);
                        sig = PdfFormField.CreateSignature(stamper.Writer);
                        // The Y values are flipped back to PDF coordinates. With page height 792,
                        // StartingY 92 and EndingY 142 give a top of 700 and a bottom of 650, so
                        // the box from Load's example comes back unchanged.
                        Rectangle rect = new Rectangle(StartingX, PageHeight - StartingY, EndingX, PageHeight - EndingY);

                        sig.FieldName = Metadata.FieldName;
                        // HIGHLIGHT_INVERT makes viewers invert the widget's colours while it is
                        // clicked.
                        sig.SetWidget(rect, PdfAnnotation.HIGHLIGHT_INVERT);
                        // The tooltip is stored as UTF-16 big-endian, so non-Latin text survives.
                        // Load reads it back with ToUnicodeString.
                        sig.Put(PdfName.TU, new PdfString(Metadata.Tooltip, "UnicodeBig"));
                        // The page number is set on the field before AddAnnotation is called with
                        // the same number, so the widget's page reference and the page it is
                        // placed on agree.
                        sig.Page = Metadata.PageNumber;

                        if (Metadata.ReadOnly)
                        {
                            sig.SetFieldFlags(PdfFormField.FF_READ_ONLY);
                        }

                        if (Metadata.Required)
                        {
                            sig.SetFieldFlags(PdfFormField.FF_REQUIRED);
                        }

                        // Assigning Flags replaces the whole /F value with Locked (128). This has
                        // to happen before SetAppearance, which reads /F and adds the visibility
                        // bits on top.
                        if (Metadata.Locked)
                        {
                            sig.Flags = PdfAnnotation.FLAGS_LOCKED;
                        }

                        // SetAppearance writes colours, border, font, rotation and visibility
                        // flags onto the same field object.
                        this.SetAppearance(ref sig, stamper, bottomRect);

                        // The dictionary is attached to the field only by the cases below. With
                        // any other FieldListType, the field gets no /Lock entry.
                        PdfDictionary lockDic = new PdfDictionary();

                        switch (this.ReadOnlyFormFields.FieldListType)
                        {
                            // /All needs no field list. The /Type /SigFieldLock entry marks the
                            // dictionary as a signature field lock.
                            case FieldListTypes.All:
                                lockDic.Put(PdfName.ACTION, PdfName.ALL);
                                lockDic.Put(PdfName.TYPE, PdfName.SIGFIELDLOCK);
                                sig.Put(PdfName.LOCK, lockDic);
                                break;
                            case FieldListTypes.Exclude:

                                // An Exclude or Include setting with an empty FieldList writes no
                                // /Lock at all, so the field is added without lock settings.
                                if (this.ReadOnlyFormFields.FieldList.Count > 0)
                                {
                                    PdfArray lockArray = new PdfArray();

                                    foreach (string field in this.ReadOnlyFormFields.FieldList)
                                    {
                                        lockArray.Add(new PdfString(field, "UnicodeBig"));
                                    }

                                    // Names are written as UTF-16 strings, matching the
                                    // ToUnicodeString reading done in Load.
                                    lockDic.Put(PdfName.FIELDS, new PdfArray(lockArray));

                                    lockDic.Put(PdfName.ACTION, PdfName.EXCLUDE);
                                    lockDic.Put(PdfName.TYPE, PdfName.SIGFIELDLOCK);

                                    sig.Put(PdfName.LOCK, lockDic);
                                }
                                break;

                            case FieldListTypes.Include:

                                if (this.ReadOnlyFormFields.FieldList.Count > 0)
                                {
                                    PdfArray lockArray = new PdfArray();

                                    foreach (string field in this.ReadOnlyFormFields.FieldList)
                                    {
                                        lockArray.Add(new PdfString(field, "UnicodeBig"));
                                    }

                                    lockDic.Put(PdfName.FIELDS, new PdfArray(lockArray));

                                    lockDic.Put(PdfName.ACTION, PdfName.INCLUDE);
                                    lockDic.Put(PdfName.TYPE, PdfName.SIGFIELDLOCK);

                                    sig.Put(PdfName.LOCK, lockDic);
                                }

                                break;
                        }



                        // AddAnnotation places the widget on the given page and registers the
                        // field in the form.
                        stamper.AddAnnotation(sig, Metadata.PageNumber);

                        // Close has to run before ToArray, because the stamper writes the updated
                        // PDF to the stream only when it closes.
                        stamper.Close();

                        data = memoryStream.ToArray();

                        // The rewritten bytes are handed to the document, so later operations on
                        // the PDFDocument see the new field.
                        _pdfDocument.UpdateBytes(data);

                    }
                    finally
                    {
                        if (memoryStream != null)
                        {
                            memoryStream.Dispose();
                        }
                    }
                }

                // True is returned only after UpdateBytes has run. Any failure before that returns
                // false and leaves the document bytes as they were.
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from iTextSharp or from SetAppearance surface here as their Message
                // text in ErrorMessage.
                _errorMessage = ex.Message;
                return false;
            }
            finally
            {
                // The finally block runs on every exit, including the early false returns, so the
                // lock field list is empty after each Add whatever its result.
                this.ReadOnlyFormFields.FieldList.Clear();
            }
        }

        /// <summary>
        /// <br />
        /// <p>
        /// Deletes the signature field with the name specified in property 'Metadata.FieldName'.
        /// </p>
        /// </summary>
        /// <returns>
        ///     Boolean indicating success(true)/failure(false).
        /// </returns>
        /// <remarks>
        /// Operation may fail if  -
        /// (1) Filed name specified does not exist in the document, the field is already signed, 
        /// the document is already signed or the document doesn't have the permissions to 
        /// change the documents.
        /// 
        /// Error message can be extracted from the 'ErrorMessage' property. 
        /// </remarks>
        public override bool Delete()
        {
            // The message is reset so that a successful Delete leaves ErrorMessage null.
            _errorMessage = null;

            byte[] data = null;

            PdfReader reader = null;
            try
            {
                if (!string.IsNullOrEmpty(Metadata.FieldName))
                {
                    // Trimming here means " Sig1 " deletes a field named "Sig1", matching the
                    // trimming done in Add.
                    Metadata.FieldName = Metadata.FieldName.Trim();
                }

                //----- Get the PdfReader Object ---------------

                try
                {
                    // As in Load and Add, any failure to obtain the reader is reported only as
                    // ERROR_MSG_BAD_DOC.
                    reader = this._pdfDocument.GetReader();
                }
                catch
                {
                    this._errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }

                //----- Done: Get the PdfReader Object ---------

                if (string.IsNullOrEmpty(Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_DELETE;
                    return false;
                }


                AcroFields acrofields = reader.AcroFields;


                // GetSignatureNames lists the fields that already hold a signature. If even one is
                // present, any deletion is refused.
                List<string> signedFields = new List<string>(acrofields.GetSignatureNames());

                if (signedFields != null && signedFields.Count != 0)
                {
                    _errorMessage = ERROR_MSG_SIGNED_DOC_DELETE;
                    return false;
                }



                // GetBlankSignatureNames lists the unsigned signature fields. When there are none,
                // the specific "not found" message is used rather than the general name error.
                List<string> blanksFields = new List<string>(acrofields.GetBlankSignatureNames());

                if (blanksFields == null)
                {
                    _errorMessage = ERROR_MSG_BLANK_FIELDS_NOT_FOUND;
                    return false;
                }

                if (blanksFields.Count == 0)
                {
                    _errorMessage = ERROR_MSG_BLANK_FIELDS_NOT_FOUND;
                    return false;
                }

                // The match is exact and case-sensitive, and it only covers unsigned signature
                // fields. A text field with that name is rejected here.
                if (!blanksFields.Contains(Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_BAD_FIELD_NAME_DELETE;
                    return false;
                }

                // Permissions are checked last, after every name check has passed.
                if (!_pdfDocument.DocumentChangesAllowed)
                {
                    _errorMessage = ERROR_MSG_PERMISSIONS;
                    return false;
                }

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    try
                    {
                        // Here the stamper is not in append mode, so the whole file is rewritten
                        // without the removed field. That is allowed because no signatures exist
                        // at this point.
                        PdfStamper pdfStamper = new PdfStamper(reader, memoryStream, '\0', false);
                        pdfStamper.AcroFields.RemoveField(Metadata.FieldName);
                        pdfStamper.Close();

                        data = memoryStream.ToArray();

                        // The rewritten bytes replace the document's content only after Close and
                        // ToArray have succeeded.
                        _pdfDocument.UpdateBytes(data);
                    }

                    finally
                    {
                        if (memoryStream != null)
                        {
                            memoryStream.Dispose();
                        }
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
        /// Set the appearance for the signature field to add
        /// </summary>
        /// <param name="signatureField">
        /// 'PdfFormField' object passed by reference. 
        /// </param>
        /// <param name="stamper">
        /// 'PdfStamper' object.
        /// </param>
        /// <param name="pagerect">
        /// 'Rectangle' object specifying the page rectangle.
        /// </param>
        private void SetAppearance(ref PdfFormField signatureField, PdfStamper stamper, Rectangle pagerect)
        {
            // Color.Empty means the colour was never set, and then no /MK colour entry is written,
            // so viewers apply their own default.
            if (Style.BorderColor != Color.Empty)
            {
                signatureField.MKBorderColor = new BaseColor(Style.BorderColor);
            }

            if (Style.FillColor != Color.Empty)
            {
                signatureField.MKBackgroundColor = new BaseColor(Style.FillColor);
            }

            // The border width is the numeric value of the BorderWidthOptions member cast to int.
            // Styles other than the four listed, including Solid, get a solid border.
            switch (Style.BorderStyle)
            {
                case BorderStyles.Beveled:
                    signatureField.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_BEVELED);
                    break;
                case BorderStyles.Dashed:
                    signatureField.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_DASHED);
                    break;
                case BorderStyles.Inset:
                    signatureField.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_INSET);
                    break;
                case BorderStyles.Underlined:
                    signatureField.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_UNDERLINE);
                    break;
                default: //default is solid
                    signatureField.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_SOLID);
                    break;
            }


            BaseFont baseFont = null;

            // The face name passes through GetFontFaceName, and its text is given to
            // FontFactory.GetFont. The BaseFont of the returned font then defines the appearance
            // font.
            string fontName=GetFontFaceName(Style.FontFace).ToString();

            baseFont = FontFactory.GetFont(fontName).BaseFont;


            // The appearance template is sized to the field's width and height from Metadata.
            PdfAppearance appearance = PdfAppearance.CreateAppearance(stamper.Writer, Metadata.Width, Metadata.Height);

            // A font size of 0 in a default appearance tells viewers to auto-size the text to fit
            // the field.
            appearance.SetFontAndSize(baseFont, 0f);
            // FontColor becomes the fill colour of the appearance. Load reads this back from the
            // RGB tokens of /DA.
            appearance.SetColorFill(new BaseColor(Style.FontColor));

            // Assigning the appearance as DefaultAppearanceString turns its font and colour
            // operators into the field's /DA text.
            signatureField.DefaultAppearanceString = appearance;

            // The page's own rotation is added to the requested orientation, so the content turns
            // with the page. For example, a page rotated by 90 raises the field's /MK /R by 90.
            signatureField.MKRotation = (int)Metadata.Orientation + stamper.Reader.GetPageRotation(Metadata.PageNumber);

            // /F may already hold Locked from Add, so its value is read and the visibility bits
            // are added to it rather than replacing it.
            PdfNumber apflag = signatureField.GetAsNumber(PdfName.F);
            int apnum = 0;

            if (apflag != null)
            {
                apnum = apflag.IntValue;
            }

            // For example, with Locked already set (128), Visible gives 132, Hidden gives 134 and
            // HiddenPrintEnabled gives 164. VisiblePrintDisabled keeps 128, which Load later reads
            // back as VisiblePrintDisabled only when /F is absent.
            switch (Metadata.Visibility)
            {
                case VisibilityOptions.VisiblePrintDisabled:
                    signatureField.Flags = apnum;
                    break;
                case VisibilityOptions.Visible:
                    signatureField.Flags = apnum + PdfAnnotation.FLAGS_PRINT;
                    break;
                case VisibilityOptions.HiddenPrintEnabled:
                    signatureField.Flags = apnum + PdfAnnotation.FLAGS_NOVIEW + PdfAnnotation.FLAGS_PRINT;
                    break;
                case VisibilityOptions.Hidden:
                    signatureField.Flags = apnum + PdfAnnotation.FLAGS_HIDDEN + PdfAnnotation.FLAGS_PRINT;
                    break;
            }

        }

        /// <summary>
        /// Gets the font face name for the(Field Appearance) given string.
        /// Ex./Cour is for 'Courier',/CoBo is for 'Courier-Bold',/CoBO is for 'Courier-BoldObliue',
        /// /CoOb is for 'Courier-Oblique',/Helv is for 'Helvetica',/HeBo is for 'Helvetica,Bold',
        /// /HeBO is for 'Helvetica,BoldOblique',/HeOb is for 'Helvetica,Oblique',/TiBo is for 'Times,Bold',
        /// /TiBI is for 'Times,BoldItalic',/TiIt is for 'Times,Italic',/TiRo is for'Times,Roman',
        /// /Symb is for'Symbol',/ZaDb is for'ZapfDingbats'        
        /// </summary>
        /// <param name="fontName">
        /// Specifies a Field Appearance string like Cour,CoBo, CoBO etc.
        /// </param>
        /// <returns>
        /// FontFaces object.
        /// Returns 'FontFaces.NotSupported' if the string does not match any of existing appearance string.
        /// </returns>
        private FontFaces GetFontFaceName(string fontName)
        {
            // Starting from NotSupported means any name not listed below, null included, returns
            // NotSupported.
            FontFaces fontFace = FontFaces.NotSupported;
            try
            {

                // The match is exact and case-sensitive, including the leading slash. For example,
                // "/CoBo" gives CourierBold, "/CoBO" gives CourierBoldOblique, and "Helv" without
                // the slash gives NotSupported.
                switch (fontName)
                {
                    case "/Cour":
                        fontFace = FontFaces.Courier;
                        break;

                    case "/CoBo":
                        fontFace = FontFaces.CourierBold;
                        break;

                    case "/CoBO":
                        fontFace = FontFaces.CourierBoldOblique;
                        break;

                    case "/CoOb":
                        fontFace = FontFaces.CourierOblique;
                        break;

                    case "/Helv":
                        fontFace = FontFaces.Helvetica;
                        break;

                    case "/HeBo":
                        fontFace = FontFaces.HelveticaBold;
                        break;

                    case "/HeBO":
                        fontFace = FontFaces.HelveticaBoldOblique;
                        break;

                    case "/HeOb":
                        fontFace = FontFaces.HelveticaOblique;
                        break;

                    case "/TiBo":
                        fontFace = FontFaces.TimesBold;
                        break;

                    case "/TiBI":
                        fontFace = FontFaces.TimesBoldItalic;
                        break;

                    case "/TiIt":
                        fontFace = FontFaces.TimesItalic;
                        break;

                    case "/TiRo":
                        fontFace = FontFaces.TimesRoman;
                        break;
                    case "/Symb":
                        fontFace = FontFaces.Symbol;
                        break;

                    case "/ZaDb":
                        fontFace = FontFaces.AdobePi;
                        break;

                    default:
                        fontFace = FontFaces.NotSupported;
                        break;
                }
                return fontFace;

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Checks whether the field with the name specified exists in the document.
        /// </summary>
        /// <param name="document">
        /// An object of 'PDFDocument' class.
        /// </param>
        /// <param name="fieldName">
        /// The field name to be checked in the document.
        /// </param>
        /// <returns>
        ///     Boolean indicating exists(true)/doesn't exists(false).
        /// </returns>
        private bool FieldExists(PDFDocument document, string fieldName)
        {
            // Only signature fields are searched. A field of another type with the same name
            // counts as not existing, which is why Add checks GetFieldType separately.
            bool exists = false;

            try
            {
                // Unsigned signature names are searched first, and the signed list is fetched only
                // when no match was found there.
                List<String> fieldNames = document.GetFieldList(FieldTypes.UnsignedSignature);

                foreach (string field in fieldNames)
                {
                    // The comparison is an ordinal, case-sensitive string equality, so "sig1" and
                    // "Sig1" are different fields.
                    if (field == fieldName)
                    {
                        exists = true;
                        break;
                    }
                }

                if (exists == false)
                {
                    List<String> signFields = document.GetFieldList(FieldTypes.SignedSignature);

                    foreach (string field in signFields)
                    {
                        if (field == fieldName)
                        {
                            exists = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return exists;
        }

        #endregion Others
    }
}
