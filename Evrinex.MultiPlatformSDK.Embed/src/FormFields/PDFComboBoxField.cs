/*
 * Adds, deletes, fills and reads combo-box choice fields in a PDF held by a PDFDocument. It writes
 * with iTextSharp's PdfStamper and reads with PdfReader and AcroFields. Items, the default
 * selection and the edit setting are staged in memory first. Add then checks the document and the
 * Metadata placement, builds the Opt array and the widget appearance, and hands the stamped bytes
 * back through UpdateBytes. When a field of the same name already exists, Add attaches a new
 * widget to it, turning a lone widget into a parent field with kids if needed. Successful Add and
 * SelectItem reset the staged state, and failures set ErrorMessage instead of throwing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Collections.Generic;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;
using iTextSharp.text.pdf.security;
using Rectangle = iTextSharp.text.Rectangle;

namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// Holds one combo box definition at a time: Metadata and Style give name, page, box, flags and
    /// look, while the fields below give items and selection. One instance can build several fields
    /// in turn because a successful Add clears its staged state.
    /// </summary>
    public class PDFComboBoxField : PDFFormField
    {

        #region private properties

        /// <summary>
        /// Document that every operation reads through GetReader; Add and SelectItem hand their
        /// stamped bytes back to it through UpdateBytes.
        /// </summary>
        private PDFDocument _pdfDocument;
        /// <summary>
        /// Last failure message, set by every failing path; a later successful call does not clear
        /// it.
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// Staged items keyed by display text, with the export value as the value. Keys are unique
        /// because Dictionary.Add rejects duplicates, and AddItem keeps non-empty export values
        /// unique. An empty or null export value makes the item a plain Opt string in Add.
        /// </summary>
        private Dictionary<string, string> _items = new Dictionary<string, string>();
        private bool _editable = false;
        /// <summary>
        /// May hold either an export value or a display text; Add and the appearance methods try
        /// export values first, then display texts.
        /// </summary>
        private string _defaultSelection;

        #endregion private properties
        
        #region error messages

        /// <summary>
        /// Messages copied into ErrorMessage by the validation steps; exceptions from the library
        /// report their own messages instead.
        /// </summary>
        private const string ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD = "Failed to add field, the field name specified is null or empty.";
        private const string ERROR_MSG_BAD_PAGE_NUMBER = "Invalid page number specified.";
        private const string ERROR_MSG_BAD_PARAMS1 = "Failed to add field, invalid field location OR size parameter(s) specified.";
        private const string ERROR_MSG_BAD_PARAMS2 = "Failed to add field, location OR size parameter(s) specified are larger than the PDF page coordinates.";
        private const string ERROR_MSG_FIELD_NAME_EXISTS_IN_OTHER_FIELDTYPE = "Failed to add field, the field name specified is already in use with a different field type.";
        private const string ERROR_MSG_BAD_DOC = "PDF Document load failed. Invalid document may have been provided.";

        private const string ERROR_MSG_FIELD_NAME_NULL_EMPTY_DELETE = "Failed to delete field, the field name specified is null or empty.";

        private const string ERROR_MSG_COMBO_FIELD_ITEM_NAME_NULL_EMPTY_ADD_ITEM = "Failed to add item to the field, the item name specified is null or empty.";
        private const string ERROR_MSG_COMBO_FIELD_EXPORT_VALUE_EXISTS_ADD_ITEM = "Failed to add item to the field, the export value specified already exists.";


        private const string ERROR_MSG_COMBO_NAME_NULL_EMPTY_ADD_SELECT_ITEM = "Failed to select the item, the specified field name is null or empty.";
        private const string ERROR_MSG_COMBO_FIELD_ITEM_NAME_NULL_EMPTY_ADD_SELECT_ITEM = "Failed to add item to the field, the specified item name is invalid or empty.";
        private const string ERROR_MSG_COMBO_FIELD_ITEM_NAME_NULL_EMPTY_REMOVE_ITEM = "Failed to remove the item from the field, the item name specified is null or empty.";

        private const string ERROR_MSG_COMBO_FIELD_ITEMS_EMPTY_ADD = "Failed to add field,the field should have at least one item.";
        private const string ERROR_MSG_COMBO_FIELD_DOES_NOT_EXISTS_SELECT_ITEM = "Failed to select item, the document does not contain specified field.";
        private const string ERROR_MSG_COMBO_FIELD_DOES_NOT_EXISTS_DELETE = "Failed to delete field, the document does not contain specified field";


        private const string ERROR_MSG_SIGNED_DOC_DELETE = "Failed to delete field, deletion of field is not permitted on a signed document.";
        private const string ERROR_MSG_SIGNED_DOC_ADD = "Failed to add field, adding field is not permitted on a signed document.";

        private const string ERROR_MSG_FIELD_NAME_NULL_EMPTY_GET_ITEMS = "Failed to get the items, the specified field name is null or empty.";
        private const string ERROR_MSG_LIST_FIELD_DOES_NOT_EXISTS_GET_ITEMS = "Failed to get  items, the document does not contain the specified field.";

        private const string ERROR_MSG_FIELD_READ_ONLY_SELECT_ITEM = "Failed to  select item, the specified field is read only.";

        private const string ERROR_MSG_FIELD_NAME_NULL_EMPTY_GET_SELECTED_ITEM = "Failed to get the selected  item, the specified field name is null or empty.";
        private const string ERROR_MSG_COMBO_FIELD_DOES_NOT_EXISTS_GET_SELECTED_ITEM = "Failed to get the selected item, the document does not contain the specified field.";

        private const string ERROR_MSG_ADOBE_CLONE_FIELD_NOT_SUPPORTED = "Failed to add field, field with same name which was created in other PDF creator already exist.";

        private const string ERROR_MSG_PERMISSIONS = "Failed to perform requested operation, the document does not have required permissions.";

        private const string ERROR_MSG_COMBO_FIELD_EDITABLE_NOT_ALLOWED = "Failed to select the specified field, the specified field does not allow user to enter custom text.";

        private const string ERROR_MSG_LIST_FIELD_ITEM_NAME_INVALID_EMPTY_SELECT_ITEM = "Failed to select the item, the item  name specified is invalid or empty.";

        private const string ERROR_MSG_BAD_FIELD_NAME_SELECT_ITEM = "Failed to select the item, the field name specified is already in use with a different field type.";
        private const string ERROR_MSG_BAD_FIELD_NAME_GET_ITEMS = "Failed to get the items of the field,the field name specified is already in use with a different field type.";
        private const string ERROR_MSG_BAD_FIELD_NAME_GET_SELECTED_ITEM = "Failed to get the selected item of the field,the field name specified is already in use with a different field type.";
        private const string ERROR_MSG_BAD_FIELD_NAME_DELETE = "Failed to delete field, the field name specified is already in use with a different field type.";



        #endregion error messages

        #region constructor

        /// <summary>
        /// Resets staged state before storing the document, so a new instance starts with no items,
        /// not editable, no default, and the defaults restored by ClearAll.
        /// </summary>
        public PDFComboBoxField(PDFDocument pdfDocument)
        {
            ClearComboBoxField();

            _pdfDocument = pdfDocument;
        }
        #endregion constructor

        #region public properties

        /// <summary>
        /// Written as given into DV and V, and used to pick the shown choice; it is not checked
        /// against the staged items.
        /// </summary>
        public string DefaultSelection
        {
            get
            {
                return _defaultSelection;
            }
            set
            {
                _defaultSelection = value;
            }
        }
        /// <summary>
        /// Sets the edit flag when Add creates the field. SelectItem and GetItems set it to true
        /// when the document's field has both the combo and edit flags; neither of them sets it
        /// back to false.
        /// </summary>
        public bool Editable
        {
            get
            {
                return _editable;
            }
            set
            {
                _editable = value;
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }
        #endregion public properties

        #region public methods

        /// <summary>
        /// Writes the staged combo box into the document and returns true, or sets ErrorMessage and
        /// returns false. The checks run in this order: readable document, no signed signature,
        /// non-empty name, existing page, name unused or already a combo box, at least one item,
        /// box on the page, changes permitted. The document bytes are replaced only after the
        /// stamper closes, so a failure at any step leaves them as they were.
        /// </summary>
        public override bool Add()
        {
            PdfReader reader = null;
            string[] itemValues = null;
            byte[] pdfBytes = null;
            try
            {
                float x1 = Metadata.StartingX;
                float y1 = Metadata.StartingY;
                float height = Metadata.Height;
                float width = Metadata.Width;
                // x2 and y2 are the far corners, measured like x1 and y1 from the left and top of
                // the page.
                float x2 = x1 + width;
                float y2 = y1 + height;
                float pageHeight = 0;
                float pageWidth = 0;

                try
                {
                    // Any exception from GetReader is reported as a bad document rather than with
                    // its own message.
                    reader = _pdfDocument.GetReader();
                }
                catch                  
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }

                // A document with any signed signature field is refused before anything is
                // stamped.
                List<string> signedSignatures = _pdfDocument.GetFieldList(FieldTypes.SignedSignature);
                if (signedSignatures != null && signedSignatures.Count > 0)
                {
                    _errorMessage = ERROR_MSG_SIGNED_DOC_ADD;
                    return false;
                }


                if (string.IsNullOrEmpty(Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD;
                    return false;
                }


                bool pageExists = _pdfDocument.PageExists(Metadata.PageNumber);
                if (!pageExists)
                {
                    _errorMessage = ERROR_MSG_BAD_PAGE_NUMBER;
                    return false;
                }

                // None means the name is unused. It is treated as a combo box so that a new field
                // passes the type check, while an existing field of another type fails it.
                FieldTypesEx fieldType = _pdfDocument.GetFieldType(Metadata.FieldName);
                if (fieldType == FieldTypesEx.None)
                    fieldType = FieldTypesEx.ComboBox;

                if (fieldType != FieldTypesEx.ComboBox)
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_EXISTS_IN_OTHER_FIELDTYPE;
                    return false;
                }

                if (_items.Count == 0)
                {
                    _errorMessage = ERROR_MSG_COMBO_FIELD_ITEMS_EMPTY_ADD;
                    return false;
                }


                // The page size has the page rotation applied, so width and height are those of
                // the page as displayed.
                Rectangle pSize = reader.GetPageSizeWithRotation(Metadata.PageNumber);
                pageHeight = pSize.Top - pSize.Bottom;
                pageWidth = pSize.Right - pSize.Left;

                // Zero or negative width or height is rejected, as is a negative start; a start of
                // exactly 0 is allowed.
                if (x1 < 0 || y1 < 0 || height <= 0 || width <= 0)
                {
                    _errorMessage = ERROR_MSG_BAD_PARAMS1;
                    return false;
                }

                // The box must fit wholly on the page. With a page width of 612 and x1 = 600, a
                // width of 20 gives 620 and is rejected, while a width of 12 gives exactly 612 and
                // passes, because the test is strict greater-than.
                if (x1 > pageWidth || y1 > pageHeight || (x1 + width) > pageWidth || (y1 + height) > pageHeight)
                {
                    _errorMessage = ERROR_MSG_BAD_PARAMS2;
                    return false;
                }

                // Checked last, after every input check, so invalid input is reported before a
                // missing permission.
                if(!_pdfDocument.DocumentChangesAllowed)
                {
                    _errorMessage = ERROR_MSG_PERMISSIONS;
                    return false;
                }

                // Builds the PDF Opt array. An item with an empty or null export value becomes a
                // plain string; otherwise it becomes an [export, display] pair. itemValues keeps the
                // display texts in dictionary enumeration order, and default-selection indexes are
                // computed against that order.
                int counter = 0;
                itemValues = new string[_items.Count];
                PdfArray opt = new PdfArray();
                foreach (KeyValuePair<string, string> item in _items)
                {
                    if (string.IsNullOrEmpty(item.Value))
                    {                        
                        // UnicodeBig stores the text as UTF-16, so display text outside Latin-1 is
                        // kept.
                        opt.Add(new PdfString(item.Key, "UnicodeBig"));

                    }
                    else
                    {
                        // The pair holds the export value first and the display text second, the
                        // order of a PDF Opt entry.
                        PdfArray opt1 = new PdfArray();
                        opt1.Add(new PdfString(item.Value, "UnicodeBig"));
                        opt1.Add(new PdfString(item.Key, "UnicodeBig"));
                        opt.Add(opt1);
                    }
                    // itemValues holds display texts only; CreateCombo and the appearance builders
                    // use them as the visible choices.
                    itemValues[counter] = item.Key;
                    counter++;
                }


                // Receives the stamped document and is disposed in the finally block whether
                // stamping succeeds or throws.
                MemoryStream outputStream = new MemoryStream();


                try
                {
                    // A version of '\0' keeps the source PDF version, and append false rewrites
                    // the whole file instead of adding an incremental update.
                    PdfStamper pdfStamp = new PdfStamper(reader, outputStream, '\0', false);

                    // Metadata y values count down from the page top, while PDF space counts up
                    // from the bottom, so each is subtracted from the page height. With a page
                    // height of 792, y1 = 100 and a height of 20, the top edge is 692 and the
                    // lower edge is 672.
                    Rectangle rectangle = new Rectangle(x1, pageHeight - y1, x2, pageHeight - y2);

                    AcroFields acroFields = pdfStamp.AcroFields;
                    // Null when no field has this name, which selects the new-field branch;
                    // otherwise a widget is added to the existing field.
                    iTextSharp.text.pdf.AcroFields.Item item1 = acroFields.GetFieldItem(Metadata.FieldName);                   

                    // CreateCombo gives a field dictionary with the combo and, if editable, edit
                    // flags. Its option list is replaced by opt, which also carries the export
                    // values.
                    PdfFormField field = PdfFormField.CreateCombo(pdfStamp.Writer, _editable, itemValues,0);
                    
                    if (item1 == null)
                    {
                        field.Put(PdfName.OPT, opt);
                        // The stored name is trimmed, so leading or trailing spaces in FieldName
                        // do not reach the document in this branch.
                        field.Put(PdfName.T, new PdfString(Metadata.FieldName.Trim(), "UnicodeBig"));

                        if (!string.IsNullOrEmpty(Metadata.Tooltip))
                        {
                            field.Put(PdfName.TU, new PdfString(Metadata.Tooltip.Trim(), "UnicodeBig"));
                        }
                        if (Metadata.ReadOnly)
                        {
                            // SetFieldFlags ORs into the existing Ff value, so read-only and
                            // required combine with each other and with the flags from
                            // CreateCombo.
                            field.SetFieldFlags(PdfFormField.FF_READ_ONLY);
                        }
                        if (Metadata.Required)
                        {
                            field.SetFieldFlags(PdfFormField.FF_REQUIRED);

                        }
                        if (!string.IsNullOrEmpty(_defaultSelection))
                        {
                            field.DefaultValueAsString = _defaultSelection;
                            field.ValueAsString = _defaultSelection;
                        }

                        // The widget is separate from the field: it carries the rectangle and
                        // appearance and points back through Parent, while the field holds name,
                        // flags, options and value.
                        PdfAnnotation annot = new PdfAnnotation(pdfStamp.Writer, rectangle);                        
                        annot.Put(PdfName.TYPE, PdfName.ANNOT);
                        annot.Put(PdfName.SUBTYPE, PdfName.WIDGET);
                        annot.Put(PdfName.PARENT,field.IndirectReference);
                        
                        SetAppearance(ref annot, pdfStamp, rectangle, itemValues);
                        pdfStamp.AddAnnotation(annot, Metadata.PageNumber);


                        // Kids lists the single widget, completing the parent-child link in both
                        // directions before the field itself is added to the page.
                        PdfArray kids1 = new PdfArray();
                        kids1.Add(annot.IndirectReference);

                        field.Put(PdfName.KIDS, kids1);
                       
                        pdfStamp.AddAnnotation(field, Metadata.PageNumber);                        
                    }
                    else
                    {
                        // The name already exists. The new widget is built without a Parent here,
                        // and the branches below decide which field it joins.
                        PdfAnnotation annot = new PdfAnnotation(pdfStamp.Writer, rectangle);
                        annot.Put(PdfName.TYPE, PdfName.ANNOT);
                        annot.Put(PdfName.SUBTYPE, PdfName.WIDGET);
                        SetAppearance(ref annot, pdfStamp, rectangle, itemValues);

                        // Merged dictionary of the first widget, with keys inherited from its
                        // parents folded in. Ff and DA are read from it before anything is
                        // changed.
                        PdfDictionary merged = item1.GetMerged(0);
                        PdfNumber ff = merged.GetAsNumber(PdfName.FF);
                        PdfString fieldappearance = merged.GetAsString(PdfName.DA);

                        // A Parent means the existing field is already a parent with widget kids,
                        // so its field-level entries are overwritten in place with the staged
                        // settings.
                        PdfDictionary mergedParent = merged.GetAsDict(PdfName.PARENT);
                        if (mergedParent != null)
                        {
                            mergedParent.Put(PdfName.TU, new PdfString(Metadata.Tooltip, "UnicodeBig"));
                            // Each flag is a separate bit, so adding them equals OR-ing them:
                            // read-only and editable together give read-only, combo and edit. The
                            // parent's previous Ff value is replaced, not merged.
                            int flags = 0;
                            if (Metadata.ReadOnly)
                            {
                                flags += PdfFormField.FF_READ_ONLY;
                            }
                            if (_editable)
                            {
                                flags += PdfFormField.FF_COMBO + PdfFormField.FF_EDIT;
                            }
                            else
                            {
                                flags += PdfFormField.FF_COMBO;
                            }
                            if (Metadata.Required)
                            {
                                flags += PdfFormField.FF_REQUIRED;
                            }
                            mergedParent.Put(PdfName.FF, new PdfNumber(flags));
                            mergedParent.Put(PdfName.OPT, opt);

                            if (!string.IsNullOrEmpty(_defaultSelection))
                            {
                                mergedParent.Put(PdfName.DV, new PdfString(_defaultSelection, "UnicodeBig"));
                                mergedParent.Put(PdfName.V, new PdfString(_defaultSelection, "UnicodeBig"));
                            }
                        }
                        else
                        {
                            // No Parent means the existing field and its widget share one
                            // dictionary. A new parent is built from field, and the old dictionary
                            // becomes its first kid and loses its field-level entries further
                            // down.
                            if (fieldappearance != null)
                            {
                                // DA is carried over so the new parent keeps the font and color
                                // text the old field used.
                                field.Put(PdfName.DA, fieldappearance);
                            }
                            field.Put(PdfName.T, new PdfString(Metadata.FieldName, "UnicodeBig"));

                            // The flags are rebuilt from the staged settings, not copied from the
                            // old field's Ff.
                            int flags = 0;
                            flags += PdfFormField.FF_COMBO;
                            if (Metadata.ReadOnly)
                            {
                                flags += PdfFormField.FF_READ_ONLY;
                            }
                            if (Metadata.Required)
                            {
                                flags += PdfFormField.FF_REQUIRED;
                            }
                            if (_editable)
                                flags += PdfFormField.FF_EDIT;
                            field.Put(PdfName.FF, new PdfNumber(flags));

                            PdfArray indices = new PdfArray();

                            int index = 0;

                            // FirstOrDefault on a KeyValuePair returns a pair with a null Key when
                            // nothing matches. In that case the default is looked up as a display
                            // text instead. If neither lookup matches, IndexOf yields -1 and no I
                            // is written.
                            string defaultSelectionDisplay = _items.Where(x => x.Value == _defaultSelection).FirstOrDefault().Key;

                            if (!string.IsNullOrEmpty(defaultSelectionDisplay))
                            {
                                // Example: with items {"Red":"r","Blue":"b"}, a default of "b"
                                // finds the display text "Blue" and writes I = [1]. A default of
                                // "Blue" finds no export match, and IndexOf also gives 1.
                                index = Array.IndexOf(itemValues, defaultSelectionDisplay);

                                indices.Add(new PdfNumber(index));

                                field.Put(PdfName.I, indices);
                            }
                            else
                            {
                                index = Array.IndexOf(itemValues, _defaultSelection);
                                if (index != -1)
                                {
                                    indices.Add(new PdfNumber(index));

                                    field.Put(PdfName.I, indices);
                                }
                            }

                            field.Put(PdfName.OPT,new PdfArray(opt));
                            if (!string.IsNullOrEmpty(_defaultSelection))
                            {
                                field.Put(PdfName.DV, new PdfString(_defaultSelection, "UnicodeBig"));
                                field.Put(PdfName.V, new PdfString(_defaultSelection, "UnicodeBig"));
                            }

                            //Adding child field
                            PdfDictionary childdic = item1.GetValue(0);
                            // V and DV are read from the old dictionary before it is changed, so
                            // that they can be removed from it afterwards, leaving only the
                            // parent's value.
                            PdfString v = childdic.GetAsString(PdfName.V);
                            PdfString df = childdic.GetAsString(PdfName.DV);

                            field.Put(PdfName.TU, new PdfString(Metadata.Tooltip, "UnicodeBig"));

                            // The existing widget comes first in Kids and the new one second, so
                            // both share one name, value and option list through the parent.
                            PdfArray kids1 = new PdfArray();
                            kids1.Add(item1.GetWidgetRef(0));
                            kids1.Add(annot.IndirectReference);

                            field.Put(PdfName.KIDS, kids1);
                            pdfStamp.AddAnnotation(field, Metadata.PageNumber);//adding parent field

                            // The old widget's Rect is parsed number by number with the invariant
                            // culture, so a comma-decimal culture cannot misread the decimal
                            // points. The array must have four entries.
                            PdfArray rect = childdic.GetAsArray(PdfName.RECT);
                            Rectangle box = new Rectangle(float.Parse(rect[0].ToString(), CultureInfo.InvariantCulture),
                                                            float.Parse(rect[1].ToString(), CultureInfo.InvariantCulture),
                                                            float.Parse(rect[2].ToString(), CultureInfo.InvariantCulture),
                                                            float.Parse(rect[3].ToString(), CultureInfo.InvariantCulture));



                            // Redraws the old widget: the TextField is created with the new
                            // rectangle, but Box switches it to the old widget's rectangle.
                            // SetChildAppearance then takes colors, border and font from the old
                            // widget's own MK, BS and DA entries.
                            TextField kidField1 = new TextField(pdfStamp.Writer, rectangle, Metadata.FieldName);
                            kidField1.Box = box;

                            SetChildAppearance(ref kidField1, childdic, itemValues);

                            var kid1 = kidField1.GetComboField();
                            var ap1 = kid1.Get(PdfName.AP);
                            // Only AP is taken from the generated combo field, and the rest of it
                            // is discarded.
                            childdic.Put(PdfName.AP, ap1);
                            childdic.Put(PdfName.PARENT, field.IndirectReference);

                            //remove other properties/fields.
                            childdic.Remove(PdfName.T);
                            // These removals leave the old dictionary as a pure widget, so name,
                            // type, flags, value, options and selection indices come from the new
                            // parent. DA and Ff are removed only when the merged dictionary had
                            // them, and V and DV only when the old dictionary had them.
                            childdic.Remove(PdfName.TU);
                            childdic.Remove(PdfName.FT);
                            if (fieldappearance != null)
                            {
                                childdic.Remove(PdfName.DA);
                            }
                            if (ff != null)
                            {
                                childdic.Remove(PdfName.FF);
                            }
                            if (v != null)
                            {
                                childdic.Remove(PdfName.V);
                            }
                            if (df != null)
                            {
                                childdic.Remove(PdfName.DV);
                            }
                            childdic.Remove(PdfName.OPT);
                            childdic.Remove(PdfName.I);


                            annot.Put(PdfName.PARENT, field.IndirectReference);
                        }

                        //For existing combo(having existing kid's) field created in other PDF creator tools like LIVECYCLE
                        PdfArray kids = merged.GetAsArray(PdfName.KIDS);
                        // Each kid that is a dictionary gets a new appearance built from its own
                        // Rect, MK, BS and DA, with the new item list and default. If the
                        // generator gives no AP, an empty dictionary is stored.
                        if (kids != null)
                        {
                            for (int i = 0; i < kids.Size; i++)
                            {
                                PdfDictionary k = kids.GetAsDict(i);
                                if (k != null)
                                {
                                    PdfArray rect1 = k.GetAsArray(PdfName.RECT);
                                    Rectangle box1 = new Rectangle(float.Parse(rect1[0].ToString(), CultureInfo.InvariantCulture),
                                                                    float.Parse(rect1[1].ToString(), CultureInfo.InvariantCulture),
                                                                    float.Parse(rect1[2].ToString(), CultureInfo.InvariantCulture),
                                                                    float.Parse(rect1[3].ToString(), CultureInfo.InvariantCulture));


                                    TextField kidField = new TextField(pdfStamp.Writer, box1, Metadata.FieldName);
                                    SetChildAppearance(ref kidField, k, itemValues);
                                    var kid = kidField.GetComboField();
                                    var ap = kid.GetAsDict(PdfName.AP);
                                    if (ap == null)
                                    {
                                        ap = new PdfDictionary();
                                    }
                                    k.Put(PdfName.AP, ap);

                                }
                            }
                            //adding Adobe child field


                            kids.Add(annot.IndirectReference);
                            // The new widget takes the Parent of the first kid and so joins the
                            // same field; this happens only when the merged dictionary has Kids.
                            PdfDictionary firstKid = kids.GetAsDict(0);
                            annot.Put(PdfName.PARENT, firstKid.Get(PdfName.PARENT));
                        }

                        //adding aDobe clone
                        pdfStamp.AddAnnotation(annot, Metadata.PageNumber);
                    }
                    
                    // The stamper writes its output when closed, so ToArray must come after Close
                    // to get the whole document.
                    pdfStamp.Close();
                    
                    pdfBytes = outputStream.ToArray();
                    _pdfDocument.UpdateBytes(pdfBytes);

                    //clear combo field
                    _items.Clear();
                    // Resets items, default and edit flag so the next field starts empty. A failed
                    // Add skips this, so a retry can reuse the same staged items.
                    ClearComboBoxField();

                    return true;

                    
                }
                finally
                {
                    if (outputStream != null) outputStream.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from iTextSharp or from parsing are reported with their own message.
                _errorMessage = ex.Message;
                return false;               
            }
        }

        /// <summary>
        /// Removes the named combo box through DeleteFormField and returns its result. In order, it
        /// refuses signed documents, empty names, missing fields, fields of another type and
        /// documents without change permission. The staged items are neither used nor cleared.
        /// </summary>
        public override bool Delete()
        {
            try
            {

                List<string> signedSignatures = _pdfDocument.GetFieldList(FieldTypes.SignedSignature);
                if (signedSignatures != null && signedSignatures.Count > 0)
                {
                    _errorMessage = ERROR_MSG_SIGNED_DOC_DELETE;
                    return false;
                }


                if (string.IsNullOrEmpty(Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_DELETE;
                    return false;
                }

                // GetFieldType is queried twice: first to tell a missing field apart, then to
                // reject a field of another type with its own message.
                if(_pdfDocument.GetFieldType(Metadata.FieldName) == FieldTypesEx.None)
                {
                    _errorMessage = ERROR_MSG_COMBO_FIELD_DOES_NOT_EXISTS_DELETE;
                    return false;
                }
                FieldTypesEx fieldType = _pdfDocument.GetFieldType(Metadata.FieldName);
                if (fieldType != FieldTypesEx.ComboBox)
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

                bool removeFormField = DeleteFormField(_pdfDocument);
                return removeFormField;

            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
            }
            return false;
        }

        /// <summary>
        /// Stages one item with itemText as the display text and key. Repeating a display text
        /// makes Dictionary.Add throw; the catch reports it and returns false. Export values need
        /// to be unique only when non-empty, so several items may have none. Example:
        /// AddItem("Red", "r") followed by AddItem("Rose", "r") fails on the export value.
        /// </summary>
        public bool AddItem(string itemText, string exportValue)
        {
            try
            {
                if (string.IsNullOrEmpty(itemText))
                {
                    _errorMessage = ERROR_MSG_COMBO_FIELD_ITEM_NAME_NULL_EMPTY_ADD_ITEM;
                    return false;
                }
                if (!string.IsNullOrEmpty(exportValue))
                {
                    if (_items.ContainsValue(exportValue))
                    {
                        _errorMessage = ERROR_MSG_COMBO_FIELD_EXPORT_VALUE_EXISTS_ADD_ITEM;
                        return false;
                    }
                }

                _items.Add(itemText, exportValue);
                return true;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Drops the item with that display text, and returns true whether or not that text was
        /// staged.
        /// </summary>
        public bool RemoveItem(string itemText)
        {
            try
            {
                if (string.IsNullOrEmpty(itemText))
                {
                    _errorMessage = ERROR_MSG_COMBO_FIELD_ITEM_NAME_NULL_EMPTY_REMOVE_ITEM;
                    return false;
                }

                _items.Remove(itemText);
                return true;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return false;
            }

        }

        /// <summary>
        /// Sets the field's value in the document, trying in this order: exportValue among the
        /// field's export values, then itemText among its display texts, then itemText as free text
        /// if the field is editable. Example: with display texts ["Red","Blue"] and export values
        /// ["r","b"], SelectItem("Blue", null) finds no export match and stores "b".
        /// </summary>
        public bool SelectItem(string itemText, string exportValue)
        {
            PdfReader reader = null;
            try
            {
                try
                {
                    reader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }
                
                if (string.IsNullOrEmpty(Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_COMBO_NAME_NULL_EMPTY_ADD_SELECT_ITEM;
                    return false;
                }

                if (_pdfDocument.GetFieldType(Metadata.FieldName) == FieldTypesEx.None)
                {
                    _errorMessage = ERROR_MSG_COMBO_FIELD_DOES_NOT_EXISTS_SELECT_ITEM;
                    return false;
                }
                FieldTypesEx fieldType = _pdfDocument.GetFieldType(Metadata.FieldName);
                if (fieldType != FieldTypesEx.ComboBox)
                {
                    _errorMessage = ERROR_MSG_BAD_FIELD_NAME_SELECT_ITEM;
                    return false;
                }
                bool readOnly = IsReadOnly(_pdfDocument);
                if (readOnly == true)
                {
                    _errorMessage = ERROR_MSG_FIELD_READ_ONLY_SELECT_ITEM;
                    return false;
                }

                // Checks for form-filling permission rather than change permission, because only a
                // value is set here.
                if (!_pdfDocument.FormFieldFillingAllowed)
                {
                    _errorMessage = ERROR_MSG_PERMISSIONS;
                    return false;
                }



                AcroFields acroFields = reader.AcroFields;
                iTextSharp.text.pdf.AcroFields.Item formFielditem = acroFields.GetFieldItem(Metadata.FieldName);
                PdfDictionary merged = formFielditem.GetMerged(0);
                PdfNumber ff = merged.GetAsNumber(PdfName.FF);
                // Both bits must be set. A combo box without the edit flag leaves _editable as it
                // was, and nothing here sets it to false.
                if (ff != null && (ff.IntValue & (PdfFormField.FF_COMBO | PdfFormField.FF_EDIT)) == (PdfFormField.FF_COMBO | PdfFormField.FF_EDIT))
                    _editable = true;

                MemoryStream outputStream = new MemoryStream();
                try
                {
                    string[] displayValues = reader.AcroFields.GetListOptionDisplay(Metadata.FieldName);
                    string[] exportValues = reader.AcroFields.GetListOptionExport(Metadata.FieldName);

                    List<string> optionsList = new List<string>();
                    List<string> exportValuesList = new List<string>();
                    if (displayValues != null)
                    {
                        optionsList = displayValues.ToList<string>();
                    }
                    if (exportValues != null)
                    {
                        exportValuesList = exportValues.ToList<string>();
                    }

                    // append true adds an incremental update after the original bytes, leaving the
                    // earlier revision in place.
                    PdfStamper pdfStamp = new PdfStamper(reader, outputStream, '\0', true);
                    
                    // Export values take precedence: if a display text equals some item's export
                    // value, the item with that export value is the one set.
                    if (exportValuesList.Contains(exportValue))
                    {                        
                        pdfStamp.AcroFields.SetField(Metadata.FieldName, exportValue);
                    }
                    else if (optionsList.Contains(itemText))
                    {
                        int index = optionsList.IndexOf(itemText);
                        // The display and export arrays share their order, so the same position
                        // gives the matching export value.
                        string value = exportValuesList[index];
                        pdfStamp.AcroFields.SetField(Metadata.FieldName, value);

                    }
                    else if (_editable)
                    {
                        pdfStamp.AcroFields.SetField(Metadata.FieldName, itemText);
                    }
                    else
                    {
                        // On this path too, the stamper's output replaces the document bytes
                        // before false is returned.
                        _errorMessage = ERROR_MSG_LIST_FIELD_ITEM_NAME_INVALID_EMPTY_SELECT_ITEM;
                        pdfStamp.Close();
                        var nonEditableComboBytes = outputStream.ToArray();
                        _pdfDocument.UpdateBytes(nonEditableComboBytes);
                        return false;

                    }
                    if (Metadata.ReadOnly)
                    {
                        // Metadata.ReadOnly applies the read-only flag after the value is set;
                        // setfflags adds it to the existing flags.
                        pdfStamp.AcroFields.SetFieldProperty(Metadata.FieldName, "setfflags", PdfFormField.FF_READ_ONLY, null);
                    }

                    pdfStamp.Close();

                    var outputArr = outputStream.ToArray();
                    _pdfDocument.UpdateBytes(outputArr);
                    
                }

                finally
                {
                    if (outputStream != null) outputStream.Dispose();

                }
                // Staged state is reset only after a successful selection, since every failing
                // path returns before this point.
                ClearComboBoxField();
                return true;


            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
            }
            return false;
        }
        /// <summary>
        /// Returns display text mapped to export value. The instance's _items is refilled with
        /// the document's items on each call. Returns null when the field has no options.
        /// </summary>
        public Dictionary<string, string> GetItems()
        {
            PdfReader reader = null;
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

                
                if (string.IsNullOrEmpty(Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_GET_ITEMS;
                    return null;
                }

                if (_pdfDocument.GetFieldType(Metadata.FieldName) == FieldTypesEx.None)
                {
                    _errorMessage = ERROR_MSG_LIST_FIELD_DOES_NOT_EXISTS_GET_ITEMS;
                    return null;
                }

                FieldTypesEx fieldType = _pdfDocument.GetFieldType(Metadata.FieldName);
                if (fieldType != FieldTypesEx.ComboBox)
                {
                    _errorMessage = ERROR_MSG_BAD_FIELD_NAME_GET_ITEMS;
                    return null;
                }

                AcroFields acroFields = reader.AcroFields;
                iTextSharp.text.pdf.AcroFields.Item formFielditem = acroFields.GetFieldItem(Metadata.FieldName);
                PdfDictionary merged = formFielditem.GetMerged(0);
                PdfNumber ff = merged.GetAsNumber(PdfName.FF);
                // As in SelectItem, _editable can only be set to true here.
                if (ff != null && (ff.IntValue & (PdfFormField.FF_COMBO | PdfFormField.FF_EDIT)) == (PdfFormField.FF_COMBO | PdfFormField.FF_EDIT))
                    _editable = true;
                string[] listDispayValues = reader.AcroFields.GetListOptionDisplay(Metadata.FieldName);
                string[] listExportValues = reader.AcroFields.GetListOptionExport(Metadata.FieldName);

                // The display and export arrays share their order. A repeated display text makes
                // Dictionary.Add throw, and the catch returns null. The dictionary returned is
                // _items itself, so changing it changes what a later Add would write.
                if (listDispayValues != null)
                {
                    _items.Clear();
                    for (int i = 0; i < listDispayValues.Count(); i++)
                    {
                        _items.Add(listDispayValues[i], listExportValues[i]);
                    }
                    return _items;
                }
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
            }
            return null;
        }
        /// <summary>
        /// Returns the field's value as AcroFields.GetField reports it. After SelectItem this is
        /// the export value or the free text, not necessarily the display text. On failure it
        /// returns null and sets ErrorMessage, with the same checks as GetItems.
        /// </summary>
        public string GetSelectedItem()
        {
            PdfReader reader = null;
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


                if (string.IsNullOrEmpty(Metadata.FieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_GET_SELECTED_ITEM;
                    return null;
                }

                if (_pdfDocument.GetFieldType(Metadata.FieldName) == FieldTypesEx.None)
                {
                    _errorMessage = ERROR_MSG_COMBO_FIELD_DOES_NOT_EXISTS_GET_SELECTED_ITEM;
                    return null;
                }

                FieldTypesEx fieldType = _pdfDocument.GetFieldType(Metadata.FieldName);
                if (fieldType != FieldTypesEx.ComboBox)
                {
                    _errorMessage = ERROR_MSG_BAD_FIELD_NAME_GET_SELECTED_ITEM;
                    return null;
                }

                var formField = reader.AcroFields.GetField(Metadata.FieldName);
                return formField;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
            }
            return null;
        }
        #endregion public methods

        #region private methods
        /// <summary>
        /// Builds the widget's look from Style and Metadata and copies it into annot. A TextField
        /// with the same rectangle generates the combo appearance from the item list and default.
        /// The same colors, border, rotation and flags are also set on annot's own entries.
        /// </summary>
        private void SetAppearance(ref PdfAnnotation annot, PdfStamper stamper, Rectangle rect, string[] comboItemValues)
        {
            TextField field = new TextField(stamper.Writer, rect, Metadata.FieldName);
            
            #region Text
            field.Choices = comboItemValues;
            if (!string.IsNullOrEmpty(_defaultSelection))
            {                
                // Uses the same lookup as Add, export value first, then display text. The index is
                // -1 when the default matches neither.
                string defaultSelectionDisplay = _items.Where(x => x.Value == _defaultSelection).FirstOrDefault().Key;
                if (!string.IsNullOrEmpty(defaultSelectionDisplay))
                {
                    field.ChoiceSelection = Array.IndexOf(comboItemValues, defaultSelectionDisplay);
                }
                else
                {
                    field.ChoiceSelection = Array.IndexOf(comboItemValues, _defaultSelection);
                }
            }
            #endregion

            #region Border Color/Style/Width
            // An unset fill color becomes white, while an unset border color leaves the border
            // color unset.
            if (Style.FillColor == Color.Empty)
            {
                field.BackgroundColor = iTextSharp.text.BaseColor.WHITE;
                annot.MKBackgroundColor = iTextSharp.text.BaseColor.WHITE;
            }
            else
            {
                field.BackgroundColor = new iTextSharp.text.BaseColor(Style.FillColor);
                annot.MKBackgroundColor = new iTextSharp.text.BaseColor(Style.FillColor);
            }

            // Border Color
            if (Style.BorderColor != Color.Empty)
            {
                field.BorderColor = new iTextSharp.text.BaseColor(Style.BorderColor);
                annot.MKBorderColor = new iTextSharp.text.BaseColor(Style.BorderColor);
            }

            // Styles other than the four listed, including solid, map to solid. BorderWidth is
            // cast to int, so 1.5 becomes 1.
            switch (Style.BorderStyle)
            {
                case BorderStyles.Beveled:
                    field.BorderStyle = PdfBorderDictionary.STYLE_BEVELED;
                    annot.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_BEVELED);
                    break;
                case BorderStyles.Dashed:
                    field.BorderStyle = PdfBorderDictionary.STYLE_DASHED;
                    annot.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_DASHED);
                    break;
                case BorderStyles.Inset:
                    field.BorderStyle = PdfBorderDictionary.STYLE_INSET;
                    annot.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_INSET);
                    break;
                case BorderStyles.Underlined:
                    field.BorderStyle = PdfBorderDictionary.STYLE_UNDERLINE;
                    annot.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_UNDERLINE);
                    break;
                default:
                    field.BorderStyle = PdfBorderDictionary.STYLE_SOLID;
                    annot.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_SOLID);
                    break;
            }
            field.BorderWidth = (int)Style.BorderWidth;

            #endregion

            #region Font
            // The page's under-content is used only to create a template of the widget's size.
            // tp1, a duplicate of it, carries the font, size and fill color that become the
            // default appearance string.
            PdfContentByte underContent = stamper.GetUnderContent(Metadata.PageNumber);
            BaseFont bf = null;
            var fontFaceName = GetFontFaceName(Style.FontFace);
            bf = iTextSharp.text.FontFactory.GetFont(fontFaceName).BaseFont;
            PdfAppearance tp = underContent.CreateAppearance(rect.Width, rect.Height);
            PdfAppearance tp1 = (PdfAppearance)tp.Duplicate;
            // Font sizes above 300 are capped at 300, and the capped value is written back into
            // Style.
            if (Style.FontSize >= 300)
                Style.FontSize = 300;
            tp1.SetFontAndSize(bf, Style.FontSize);
            tp1.SetColorFill(new iTextSharp.text.BaseColor(Style.FontColor));

            field.Font = bf;
            field.FontSize = Style.FontSize;
            field.TextColor = new iTextSharp.text.BaseColor(Style.FontColor);

            
            annot.DefaultAppearanceString = tp1;
            // The integer value of Orientation is added to the page's rotation, and the same sum
            // goes to the annotation's MK and to the generated appearance.
            annot.MKRotation = ((int)Metadata.Orientation) + (stamper.Reader.GetPageRotation(Metadata.PageNumber));
            field.Rotation = ((int)Metadata.Orientation) + (stamper.Reader.GetPageRotation(Metadata.PageNumber));
            
            int flag = 0;
            if (Metadata.Locked) // 7th bit represents locked option in flags. So added 128
                flag = flag + PdfAnnotation.FLAGS_LOCKED;

            // + binds tighter than |, so Hidden gives the locked flag plus print, ORed with
            // hidden. VisiblePrintDisabled sets only the locked flag and leaves field.Visibility
            // as it was. Any other value leaves annot.Flags unset.
            switch (Metadata.Visibility)
            {
                case VisibilityOptions.Hidden:
                    annot.Flags = flag + PdfAnnotation.FLAGS_PRINT | PdfAnnotation.FLAGS_HIDDEN;
                    field.Visibility = PdfAnnotation.FLAGS_PRINT | PdfAnnotation.FLAGS_HIDDEN;
                    break;
                case VisibilityOptions.HiddenPrintEnabled:
                    annot.Flags = flag + PdfAnnotation.FLAGS_PRINT | PdfAnnotation.FLAGS_NOVIEW;
                    field.Visibility = PdfAnnotation.FLAGS_PRINT | PdfAnnotation.FLAGS_NOVIEW;
                    break;
                case VisibilityOptions.VisiblePrintDisabled:
                    annot.Flags = flag;
                    break;
                case VisibilityOptions.Visible:
                    annot.Flags = flag + PdfAnnotation.FLAGS_PRINT;
                    field.Visibility = PdfAnnotation.FLAGS_PRINT;
                    break;
            }
            #endregion


            // Only the appearance dictionary of the generated combo field is kept.
            PdfFormField cmbfld = field.GetComboField();
            
            PdfDictionary map = cmbfld.GetAsDict(PdfName.AP);            
            annot.Put(PdfName.AP, map);
        }

        /// <summary>
        /// Components are parsed with the invariant culture and passed as floats from 0.0 to 1.0.
        /// Example: [0 0 1] gives blue, and [0.5] gives a mid gray.
        /// </summary>
        private BaseColor GetBaseColor(PdfArray arr)
        {
            // A PDF array may have any number of components in the range 0.0 to 1.0, 
            // representing calibrated color values in one of the color spaces.  Despite its name,the array need not have four
            // elements or be used exclusively with the CMYK color space. Use the array length to determine the correct colorspace,
            // an array with less than 3 elements is treated as a gray value.

            var values = arr.ToArray();
            float[] result = new float[4];
            result[0] = Convert.ToSingle(values[0].ToString(), CultureInfo.InvariantCulture);
            BaseColor bColor = null;
            if (values.Length > 2)
            {
                result[1] = Convert.ToSingle(values[1].ToString(), CultureInfo.InvariantCulture);
                result[2] = Convert.ToSingle(values[2].ToString(), CultureInfo.InvariantCulture);
                bColor = new BaseColor(result[0], result[1], result[2]);
                
            }
            else
            {
                bColor = new BaseColor(result[0], result[0], result[0]);
            }
            return bColor;
        }

        /// <summary>
        /// Prepares a TextField that redraws an existing widget. Items and default are set as in
        /// SetAppearance; rotation, colors, border and font come from the widget's own MK, BS and
        /// DA entries, with defaults where those are missing. Reading DA writes Style.FontFace and
        /// can write Style.FontColor, so the widget's font settings carry over into this instance's
        /// Style.
        /// </summary>
        private void SetChildAppearance(ref TextField kidField, PdfDictionary comboChildDic, string[] comboItemValues)
        {
            kidField.Choices = comboItemValues;
            if (!string.IsNullOrEmpty(_defaultSelection))
            {
                string defaultSelectionDisplay = _items.Where(x => x.Value == _defaultSelection).FirstOrDefault().Key;
                if (!string.IsNullOrEmpty(defaultSelectionDisplay))
                {
                    kidField.ChoiceSelection = Array.IndexOf(comboItemValues, defaultSelectionDisplay);
                }
                else
                {
                    kidField.ChoiceSelection = Array.IndexOf(comboItemValues, _defaultSelection);
                }
            }
            //MK - MK(represents widget annotations appearance) - If MK attribute is present in the annotation then use that values or take field's MK attribute.

            PdfDictionary widget = comboChildDic.GetAsDict(PdfName.MK);
            if (widget != null)
            {
                PdfNumber r = widget.GetAsNumber(PdfName.R);

                if (r != null)
                {
                    kidField.Rotation = r.IntValue;
                }

                PdfArray arrayBackground = widget.GetAsArray(PdfName.BG);
                if (arrayBackground != null)
                {
                    kidField.BackgroundColor = GetBaseColor(arrayBackground);
                }

                PdfArray arrayBorderColor = widget.GetAsArray(PdfName.BC);
                if (arrayBorderColor != null)
                {
                    kidField.BorderColor = GetBaseColor(arrayBorderColor);
                }
            }

            //BS
            PdfDictionary borderStyle = comboChildDic.GetAsDict(PdfName.BS);
            if (borderStyle != null)
            {
                // The name's text includes the leading slash, which is dropped. For example, "/D"
                // becomes "D".
                // A border dictionary without a style is solid.
                string bordStyle = (borderStyle.Get(PdfName.S) ?? PdfName.S).ToString().Substring(1);
                switch (bordStyle)
                {
                    case "B":
                        kidField.BorderStyle = PdfBorderDictionary.STYLE_BEVELED;
                        break;
                    case "D":
                        kidField.BorderStyle = PdfBorderDictionary.STYLE_DASHED;
                        break;
                    case "I":
                        kidField.BorderStyle = PdfBorderDictionary.STYLE_INSET;
                        break;
                    case "U":
                        kidField.BorderStyle = PdfBorderDictionary.STYLE_UNDERLINE;
                        break;
                    default:
                        kidField.BorderStyle = PdfBorderDictionary.STYLE_SOLID;
                        break;
                }

                // Widths of 2 and 3 are kept, and any other width, such as 0 or 5, becomes 1.
                // Without W, the TextField keeps its default width.
                if (borderStyle.GetAsNumber(PdfName.W) != null)
                {
                    int width = borderStyle.GetAsNumber(PdfName.W).IntValue;
                    switch (width)
                    {
                        case 2:
                            kidField.BorderWidth = 2;
                            break;
                        case 3:
                            kidField.BorderWidth = 3;
                            break;
                        default:
                            kidField.BorderWidth = 1;
                            break;
                    }
                }
            }
            //DA
            PdfString da = comboChildDic.GetAsString(PdfName.DA);
            // DA is split on spaces and needs at least three tokens, with the font name first;
            // fewer make the indexing throw, and the caller's catch reports it. Example: "/Helv 12
            // Tf 0 0 1 rg" gives "/Helv" and, having more than five tokens, the color 0, 0, 1.
            // "/Helv 0 Tf 0 g" has five tokens, so the color is skipped.
            if (da != null)
            {
                string fieldAppearance = da.ToString();
                string[] fieldAttributes = fieldAppearance.Split(new char[] { ' ' });
                int size = fieldAttributes.Count();
                string fontType = fieldAttributes[0];
                string fontSize = fieldAttributes[1];
                string font = fieldAttributes[2];
                if (size > 5)
                {
                    float redColor = 0;

                    bool red = float.TryParse(fieldAttributes[3], NumberStyles.Float, CultureInfo.InvariantCulture, out redColor);
                    bool green = float.TryParse(fieldAttributes[4], NumberStyles.Float, CultureInfo.InvariantCulture, out redColor);
                    bool blue = float.TryParse(fieldAttributes[5], NumberStyles.Float, CultureInfo.InvariantCulture, out redColor);

                    // The color is used only if all three tokens parse as floats. Each is scaled
                    // by 255 and rounded, so 1 becomes 255 and 0.5 becomes 128.
                    if (red && green && blue)
                    {
                        int r = Convert.ToInt32(float.Parse(fieldAttributes[3], CultureInfo.InvariantCulture) * 255);
                        int g = Convert.ToInt32(float.Parse(fieldAttributes[4], CultureInfo.InvariantCulture) * 255);
                        int b = Convert.ToInt32(float.Parse(fieldAttributes[5], CultureInfo.InvariantCulture) * 255);
                        Color fontColor = Color.FromArgb(r, g, b);
                        Style.FontColor = fontColor;
                    }
                }
                Style.FontFace = GetFontFaceName(fontType);
            }
            else
            {
                // Without DA, the font defaults to Helvetica.
                Style.FontFace = GetFontFaceName("/Helv");
            }

            var fontFaceName = GetFontFaceName(Style.FontFace);
            // The font is created with winansi encoding and with embedding requested.
            BaseFont bf = BaseFont.CreateFont(fontFaceName, "winansi", true);
            kidField.Font = bf;
        }

        /// <summary>
        /// Maps the standard font abbreviations found in DA strings, such as "/Helv" or "/TiRo", to
        /// FontFaces. The match is case-sensitive, so "/CoBo" and "/CoBO" are different fonts, and
        /// any other name gives NotSupported.
        /// </summary>
        private FontFaces GetFontFaceName(string fontName)
        {
            FontFaces fontFaceName = FontFaces.NotSupported;
            try
            {
                switch (fontName)
                {
                    case "/Cour":
                        fontFaceName = FontFaces.Courier;
                        break;
                    case "/CoBo":
                        fontFaceName = FontFaces.CourierBold;
                        break;
                    case "/CoBO":
                        fontFaceName = FontFaces.CourierBoldOblique;
                        break;
                    case "/CoOb":
                        fontFaceName = FontFaces.CourierOblique;
                        break;
                    case "/Helv":
                        fontFaceName = FontFaces.Helvetica;
                        break;
                    case "/HeBo":
                        fontFaceName = FontFaces.HelveticaBold;
                        break;
                    case "/HeBO":
                        fontFaceName = FontFaces.HelveticaBoldOblique;
                        break;
                    case "/HeOb":
                        fontFaceName = FontFaces.HelveticaOblique;
                        break;
                    case "/TiBo":
                        fontFaceName = FontFaces.TimesBold;
                        break;
                    case "/TiBI":
                        fontFaceName = FontFaces.TimesBoldItalic;
                        break;
                    case "/TiIt":
                        fontFaceName = FontFaces.TimesItalic;
                        break;
                    case "/TiRo":
                        fontFaceName = FontFaces.TimesRoman;
                        break;
                    case "/Symb":
                        fontFaceName = FontFaces.Symbol;
                        break;
                    case "/ZaDb":
                        fontFaceName = FontFaces.AdobePi;
                        break;
                    default:
                        fontFaceName = FontFaces.NotSupported;
                        break;
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            return fontFaceName;
        }

        /// <summary>
        /// Resets only the staged combo settings and the defaults restored by ClearAll; the
        /// document and ErrorMessage are left as they are.
        /// </summary>
        private void ClearComboBoxField()
        {
            _editable = false;
            _defaultSelection = null;
            _items.Clear();
            
            ClearAll();//revert to default
        }

        #endregion private methods
    }
}
