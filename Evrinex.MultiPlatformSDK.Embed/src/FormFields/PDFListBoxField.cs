using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;

using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;
using System.Runtime.InteropServices;

namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// Pdf field of list box type (multiline with scrollbars) which allows user to select one or more values from the available choices.
    /// The values for choices can be same as labels or can be different for example: first choice can labelled as "Mr" but the value can be male.
    /// This not only allows user to select options from user defined list but also represent the selected value conveniently as application requires to be.
    /// The PDFListBox class works on Unsigned Documents only.
    /// </summary>
    public class PDFListBoxField : PDFFormField
    {
        #region Private Members

        string ERROR_MSG_BAD_DOC = "PDF Document load failed, invalid document may have been provided.";

        string ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD = "Failed to add field, the field name specified is null or empty.";
        string ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD_SELECT_ITEMS = "Failed to select the items, the field name specified is null or empty.";
        string ERROR_MSG_BAD_PAGE_NUMBER = "Invalid page number specified.";
        string ERROR_MSG_BAD_PARAMS1 = "Failed to add field, invalid field location OR size parameter(s) specified.";
        string ERROR_MSG_BAD_PARAMS2 = "Failed to add field, location OR size parameter(s) specified are larger than the PDF page coordinates.";
        string ERROR_MSG_FIELD_NAME_EXISTS_IN_OTHER_FIELDTYPE = "Failed to add the field, the field name specified is already in use with a different field type.";
        string ERROR_MSG_LIST_FIELD_ITEM_NAME_NULL_EMPTY_ADD_ITEM = "Failed to add item to the field, the item name specified is null or empty.";
        string ERROR_MSG_LIST_FIELD_ITEM_NAME_NULL_EMPTY_ADD_SELECT_ITEMS = "Failed to select the item, the item  name specified is invalid or empty.";
        string ERROR_MSG_LIST_FIELD_ITEM_NAME_NULL_EMPTY_REMOVE_ITEM = "Failed to remove the item from the field, the item name specified is null or empty.";
        string ERROR_MSG_FIELD_NAME_NULL_EMPTY_DELETE = "Failed to delete the field, the specified field name is null or empty.";
        string ERROR_MSG_LIST_FIELD_EXPORT_VALUE_EXISTS_ADD_ITEM = "Failed add items to the field, the specified export value already exists.";
        string ERROR_MSG_LIST_FIELD_ITEMS_EMPTY_ADD = "Failed to add the field, the field should have at least one item.";
        string ERROR_MSG_LIST_FIELD_DOES_NOT_EXISTS_SELECT_ITEMS = "Failed to select items in the field, the document does not contain the specified field.";
        string ERROR_MSG_LIST_FIELD_DOES_NOT_EXISTS_DELETE = "Could not delete the field, the document does not contain the specified  field.";
        string ERROR_MSG_SIGNED_DOC_DELETE = "Failed to delete the field, deleting field is not permitted on a signed document.";
        string ERROR_MSG_SIGNED_DOC_ADD = "Failed to add field, adding field is not permitted on a signed document.";
        string ERROR_MSG_FIELD_READ_ONLY_SELECT_ITMES = "Failed to select the item in the field, the specified field is read only.";

        string ERROR_MSG_FIELD_NAME_NULL_EMPTY_GET_SELECTED_ITEMS = "Failed to get the items, the specified field name is null or empty.";
        string ERROR_MSG_LIST_FIELD_DOES_NOT_EXISTS_GET_SELECTED_ITMES = "Failed get items, the document does not have the specified  field.";
        string ERROR_MSG_ADOBE_CLONE_FIELD_NOT_SUPPORTED = "Failed to add field, field with same name which was created in other PDF creator already exist.";
        string ERROR_MSG_LIST_FIELD_MULTI_ITEMS_NOT_ALLOWED = "Failed to select field, the specified field does not support multiple selection.";
        string ERROR_MSG_PERMISSIONS = "Failed to perform requested operation, the document does not have required permissions.";
        string ERROR_MSG_BAD_FIELD_NAME_SELECT_ITEMS = "Failed to select the items of the field, the field name specified is already in use with a different field type.";
        string ERROR_MSG_BAD_FIELD_NAME_GET_ITEMS = "Failed to get the list items of the field,the field name specified is already in use with a different field type.";
        string ERROR_MSG_BAD_FIELD_NAME_GET_SELECTED_ITEMS = "Failed to get the selected items of the field,the field name specified is already in use with a different field type.";
        string ERROR_MSG_BAD_FIELD_NAME_DELETE = "Failed to delete field, the field name specified is already in use with a different field type.";
        #endregion

        #region Private vars
        PDFDocument _pdfDocument;
        string _errorMessage;

        bool _allowMultipleSelection;
        string _defaultSelection;

        Dictionary<string, string> _items = new Dictionary<string, string>();
        #endregion


        #region Constructors/destructors
        /// <summary>
        ///  This is the class constructor which takes PDFBsae class instance as reference .
        /// </summary>
        /// <param name="pdfDocument">PdfDocument instance</param>
        public PDFListBoxField(PDFDocument pdfDocument)
        {
            ClearListBoxField();
            this._pdfDocument = pdfDocument;
        }
        #endregion

        #region Public methods and properties

        /// <summary>
        /// Gets or sets default selection for the field.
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
        /// Gets or sets Boolean value, which determines if field supports the multiple selection.
        /// </summary>
        public bool AllowMultipleSelection
        {
            get
            {
                return _allowMultipleSelection;
            }
            set
            {
                _allowMultipleSelection = value;
            }
        }

        /// <summary>
        /// Gets the ErrorMessage in case add/select/delete operation fail.
        /// To fix this exceptions, check the parameters provided.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
        }

        /// <summary>
        /// This method adds ListBox field of metadata details using the iTextsharp.It checks the various exception cases first then proceeds with 
        /// adding the list box field.
        /// ListBox is a scrollable rectangular box which provides scrolling.
        /// This function returns false if exception occurs and error message is set in ErrorMessages property in such case.
        /// The function will be success only if all parameters are valid and can be checked using the returned false value. 
        /// The generated document should contain the new field and need to be saved. To extract the updated bytes use the PDFDocument Bytes property of the base class instance.
        /// </summary> 
        /// <returns> returns true in case operation is success, false in case operation fail.</returns>
        public override bool Add()
        {
            PdfReader pdfReader = null;

            string[] liststrItemName = null;

            try
            {
               

                float fStartX = Metadata.StartingX;
                float fStartY = Metadata.StartingY;
                float fwidth = Metadata.Width;
                float fheight = Metadata.Height;
                float fendX = fStartX + fwidth;
                float fendY = fStartY + fheight;
                float iPageHeight = 0;
                float iPageWidth = 0;

                byte[] outputBytes = null;

                try
                {
                    pdfReader = this._pdfDocument.GetReader();
                }
                catch
                {
                    this._errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }

                // Documents that carry any signed signature are refused, because adding a field
                // would invalidate those signatures.
                List<string> sigFieldsNameList = this._pdfDocument.GetFieldList(FieldTypes.SignedSignature);

                if (sigFieldsNameList != null && sigFieldsNameList.Count > 0)
                {
                    this._errorMessage = ERROR_MSG_SIGNED_DOC_ADD;
                    return false;
                }

                if (String.IsNullOrEmpty(Metadata.FieldName))
                {
                    this._errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD;
                    return false;
                }


                bool bIsPageExist = this._pdfDocument.PageExists(Metadata.PageNumber);

                if (!bIsPageExist)
                {
                    this._errorMessage = ERROR_MSG_BAD_PAGE_NUMBER;
                    return false;
                }


                
                FieldTypesEx fieldTypeExistent = this._pdfDocument.GetFieldType(Metadata.FieldName);
                
                // When no field has this name, the call creates a new list field. When a list
                // field already has this name, a widget is added to it. Any other field type with
                // this name is an error.
                if (fieldTypeExistent == FieldTypesEx.None)
                {
                    fieldTypeExistent = FieldTypesEx.ListBox;
                }
                else if (fieldTypeExistent != FieldTypesEx.ListBox)
                {
                    this._errorMessage = ERROR_MSG_FIELD_NAME_EXISTS_IN_OTHER_FIELDTYPE;
                    return false;
                }

                if (this._items.Count == 0)
                {
                    this._errorMessage = ERROR_MSG_LIST_FIELD_ITEMS_EMPTY_ADD;
                    return false;
                }

                if (!this._pdfDocument.DocumentChangesAllowed)
                {
                    this._errorMessage = ERROR_MSG_PERMISSIONS;
                    return false;
                }

                Rectangle rectPageSize = pdfReader.GetPageSizeWithRotation(Metadata.PageNumber);

                iPageHeight = rectPageSize.Top - rectPageSize.Bottom;
                iPageWidth = rectPageSize.Right - rectPageSize.Left;

                if (fStartX < 0 || fStartY < 0 || fheight <= 0 || fwidth <= 0)
                {
                    this._errorMessage = ERROR_MSG_BAD_PARAMS1;
                    return false;
                }

                // The bounds checks use the rotated page size, so on a page rotated by 90 or 270
                // degrees the width and height are swapped compared with the unrotated media box.
                if (fStartX > iPageWidth || fStartY > iPageHeight || (fStartX + fwidth) > iPageWidth || (fStartY + fheight) > iPageHeight)
                {
                    this._errorMessage = ERROR_MSG_BAD_PARAMS2;
                    return false;
                }

                int i = 0;

                // The display names are kept in the same order as the dictionary enumeration, so
                // the indexes used for /I and ChoiceSelection match the position of each entry in
                // /Opt.
                liststrItemName = new string[_items.Count];
                PdfArray arr = new PdfArray();

                
                foreach (KeyValuePair<string, string> kvp in _items)
                {
                    liststrItemName[i] = kvp.Key;

                    // An item stored with an empty or null export value is written as a plain
                    // string in /Opt, so its display text doubles as its export value. Otherwise it
                    // is written as a [export, display] pair, and the export value must come first
                    // in that pair.
                    if (string.IsNullOrEmpty(kvp.Value))
                    {
                        arr.Add(new PdfString(kvp.Key, PdfObject.TEXT_UNICODE));
                    }
                    else
                    {
                        PdfArray entryList = new PdfArray();
                        entryList.Add(new PdfString(kvp.Value, PdfObject.TEXT_UNICODE));
                        entryList.Add(new PdfString(kvp.Key, PdfObject.TEXT_UNICODE));

                        arr.Add(entryList);
                    }
                    i++;
                }

                PdfStamper stamper;

                using (var ms = new MemoryStream())
                {
                    // A non-appending stamper rewrites the whole file, which is why any document
                    // that has a signed signature field is refused earlier.
                    stamper = new PdfStamper(pdfReader, ms, '\0');

                    // PDF space has its origin at the bottom-left, while the metadata measures
                    // StartingY from the top, so both Y values are flipped against the page
                    // height. Example: on a 792-high page, StartY 100 and height 50 give a bottom
                    // of 742 and a top of 692.
                    Rectangle rect = new Rectangle(fStartX, iPageHeight - fStartY, fendX, iPageHeight - fendY);

                    AcroFields fields = stamper.AcroFields;
                    AcroFields.Item fieldItem = fields.GetFieldItem(Metadata.FieldName);
                    // The list field is created before the branches because both the first-time
                    // case and the no-parent case use it as the new parent field. In the case
                    // where a parent already exists, it is never added to the document.
                    PdfFormField listField = PdfFormField.CreateList(stamper.Writer, liststrItemName, 0);

                    //Scenario1: for list box field first time
                    if (fieldItem == null)
                    {
                        listField.Put(PdfName.OPT, arr);
                        listField.Put(new PdfName("T"), new PdfString(Metadata.FieldName.Trim(), PdfObject.TEXT_UNICODE));

                        if (_allowMultipleSelection)
                        {
                            listField.SetFieldFlags(PdfFormField.FF_MULTISELECT);
                        }

                        if (Metadata.ReadOnly)
                        {
                            listField.SetFieldFlags(PdfFormField.FF_READ_ONLY);
                        }

                        if (!string.IsNullOrEmpty(Metadata.Tooltip))
                        {
                            listField.UserName = Metadata.Tooltip.Trim();
                        }
                        if (!string.IsNullOrEmpty(_defaultSelection))
                        {
                            listField.DefaultValueAsString = _defaultSelection;
                            listField.ValueAsString = _defaultSelection;
                        }

                        PdfAnnotation annot = new PdfAnnotation(stamper.Writer, rect);
                        annot.Put(PdfName.TYPE, PdfName.ANNOT);
                        annot.Put(PdfName.SUBTYPE, PdfName.WIDGET);
                        //ChildField Entry: Set to parents indirect reference.
                        annot.Put(PdfName.PARENT, listField.IndirectReference);

                        SetAppearance(ref annot, stamper, rect, liststrItemName);
                        stamper.AddAnnotation(annot, Metadata.PageNumber);

                        //Add Kids array
                        PdfArray kidsArray = new PdfArray();
                        kidsArray.Add(annot.IndirectReference);

                        listField.Put(PdfName.KIDS, kidsArray);
                        stamper.AddAnnotation(listField, Metadata.PageNumber);
                    }

                    // Scenario2: An existing List box to which new widget needs to be added given the name.
                    else
                    {
                        PdfAnnotation annot = new PdfAnnotation(stamper.Writer, rect);
                        annot.Put(PdfName.TYPE, PdfName.ANNOT);
                        annot.Put(PdfName.SUBTYPE, PdfName.WIDGET);

                        SetAppearance(ref annot, stamper, rect, liststrItemName);

                        // GetMerged(0) merges the first widget with its parent field entries, so
                        // flags, /Parent and /Kids are read from whichever level holds them.
                        var fieldDict = fieldItem.GetMerged(0);
                        PdfDictionary parentDic = fieldDict.GetAsDict(PdfName.PARENT);
                        PdfNumber iFieldFlags = fieldDict.GetAsNumber(PdfName.FF);

                        // A parent dictionary means the field is already split into a parent and
                        // widget kids. Only the shared entries on the parent are rewritten, so the
                        // existing widgets keep their own appearance.
                        if (parentDic != null)
                        {
                            //CASE 3: The field already has a parent, set the tooltip, flags, options and default value on it.
                            parentDic.Put(PdfName.TU, new PdfString(Metadata.Tooltip, PdfObject.TEXT_UNICODE));


                            //Modify the FF entry if ReadOnly
                            int iFieldFlag = 0;
                            if (Metadata.ReadOnly)
                            {
                                iFieldFlag += PdfFormField.FF_READ_ONLY;
                            }
                            if (this._allowMultipleSelection)
                            {
                                iFieldFlag += PdfFormField.FF_MULTISELECT;
                            }

                            // /Ff is replaced outright rather than combined with the existing
                            // flags. Any flag other than read-only (bit value 1) and multiselect
                            // is dropped from the parent.
                            parentDic.Put(PdfName.FF, new PdfNumber(iFieldFlag));
                            parentDic.Put(PdfName.OPT, arr);
                            if (!String.IsNullOrEmpty(this._defaultSelection))
                            {
                                parentDic.Put(PdfName.DV, new PdfString(this._defaultSelection, PdfObject.TEXT_UNICODE));
                                parentDic.Put(PdfName.V, new PdfString(this._defaultSelection, PdfObject.TEXT_UNICODE));
                            }
                        }

                        //CASE 2: The field has no parent, so a new parent list field is created and the existing
                        //widget and the new annotation become its children.
                        else
                        {
                            // The existing widget is a merged field-and-widget dictionary. Its /DA
                            // is copied up before it is removed from the child further down, so
                            // the font and colour setting is not lost.
                            PdfString strDA = fieldDict.GetAsString(PdfName.DA);
                            if (strDA != null)
                            {
                                listField.Put(PdfName.DA, strDA);
                            }

                            listField.Put(new PdfName("T"), new PdfString(Metadata.FieldName, PdfObject.TEXT_UNICODE));

                            if (_allowMultipleSelection)
                            {
                                listField.SetFieldFlags(PdfFormField.FF_MULTISELECT);
                            }

                            if (Metadata.ReadOnly)
                            {
                                listField.SetFieldFlags(PdfFormField.FF_READ_ONLY);
                            }

                            PdfArray arrI = new PdfArray();
                            int iIndex = 0;
                            // The default selection may be given either as an export value or as a
                            // display text. A match on an export value is resolved to its display
                            // text first, and then the index is looked up among the display names.
                            // If neither matches, IndexOf returns -1, and no /I is written.
                            string key = _items.FirstOrDefault(x => x.Value == _defaultSelection).Key;

                            if (!string.IsNullOrEmpty(key))
                            {
                                iIndex = Array.IndexOf(liststrItemName, key);
                                arrI.Add(new PdfNumber(iIndex));
                                listField.Put(new PdfName("I"), arrI);
                            }
                            else
                            {
                                iIndex = Array.IndexOf(liststrItemName, _defaultSelection);
                                if (iIndex != -1)
                                {
                                    arrI.Add(new PdfNumber(iIndex));
                                    listField.Put(new PdfName("I"), arrI);
                                }
                            }

                            listField.Put(PdfName.OPT, new PdfArray(arr));
                            
                            if (!String.IsNullOrEmpty(this._defaultSelection))
                            {
                                listField.Put(PdfName.DV, new PdfString(this._defaultSelection, PdfObject.TEXT_UNICODE));
                                listField.Put(PdfName.V, new PdfString(this._defaultSelection, PdfObject.TEXT_UNICODE));
                            }
                            
                            // GetValue(0) returns the widget dictionary itself, not a merged copy,
                            // so the Put and Remove calls below change the existing object in the
                            // document.
                            PdfDictionary listChildDic = fieldItem.GetValue(0);

                            // /V and /DV are read before any changes are made, so the removals
                            // below only run for entries that were actually present.
                            PdfString valueField = listChildDic.GetAsString(PdfName.V);
                            PdfString defaultField = listChildDic.GetAsString(PdfName.DV);

                            listField.Put(PdfName.TU, new PdfString(Metadata.Tooltip, PdfObject.TEXT_UNICODE));

                            //Build the kids array from the existing widget and the new annotation
                            PdfArray kidsArray = new PdfArray();
                            kidsArray.Add(fieldItem.GetWidgetRef(0));
                            kidsArray.Add(annot.IndirectReference);

                            listField.Put(PdfName.KIDS, kidsArray);
                            stamper.AddAnnotation(listField, Metadata.PageNumber);

                            PdfArray rectArray = listChildDic.GetAsArray(PdfName.RECT);
                            // /Rect is parsed through its text form, which always uses "." as the
                            // decimal separator.
                            Rectangle rectCheck = new Rectangle(float.Parse(rectArray[0].ToString(), CultureInfo.InvariantCulture), float.Parse(rectArray[1].ToString(), CultureInfo.InvariantCulture), float.Parse(rectArray[2].ToString(), CultureInfo.InvariantCulture), float.Parse(rectArray[3].ToString(), CultureInfo.InvariantCulture));

                            // The appearance of the existing widget is rebuilt from its own /Rect,
                            // /MK, /BS and /DA, so it still looks the same after its field-level
                            // entries move to the new parent.
                            TextField originalField = new TextField(stamper.Writer, rect, Metadata.FieldName);
                            originalField.Box = rectCheck;

                            //Aggregate the Data from the Child and Parent Fields
                            SetChildAppearance(ref originalField, listChildDic, liststrItemName);

                            //Migrate the child level to the parent level so that child tables are merged.
                            PdfFormField convertedField = originalField.GetListField();
                            PdfObject pdfobjExistAppearance = convertedField.Get(PdfName.AP);

                            //Add AP entry in converted field dictionary to make the field appearance filled.
                            listChildDic.Put(PdfName.AP, pdfobjExistAppearance);

                            // Widget entries that belong at field level (/T, /TU, /FT, /DA, /Ff,
                            // /V, /DV, /Opt, /I) are removed so that they are only inherited from
                            // the new parent. If /T were left on the child, it would count as a
                            // separate field.
                            listChildDic.Put(PdfName.PARENT, listField.IndirectReference);
                            listChildDic.Remove(PdfName.T);
                            listChildDic.Remove(PdfName.TU);
                            listChildDic.Remove(PdfName.FT);

                            //Removing Sub-level Entries, they will be migrated to the top level so they should not be present 
                            if (strDA != null)
                            {
                                listChildDic.Remove(PdfName.DA);
                            }
                            if (iFieldFlags != null)
                            {
                                listChildDic.Remove(PdfName.FF);
                            }
                            if (valueField != null)
                            {
                                listChildDic.Remove(PdfName.V);
                            }
                            if (defaultField != null)
                            {
                                listChildDic.Remove(PdfName.DV);
                            }

                            listChildDic.Remove(PdfName.OPT);
                            listChildDic.Remove(PdfName.I);

                            annot.Put(PdfName.PARENT, listField.IndirectReference);
                        }

                        //CASE 4 : In the rare case that a kids array is already present then we need to add the annot  indirect
                        //reference to the existing Kids entry 
                        PdfArray kidsArrayExist = fieldDict.GetAsArray(PdfName.KIDS);
                        // /Kids on the merged dictionary comes from an existing parent. Every
                        // existing kid gets its appearance rebuilt with the new option list, and
                        // the new widget is appended under the same parent.
                        if (kidsArrayExist != null)
                        {
                            for (int j = 0; j < kidsArrayExist.Size; j++)
                            {
                                PdfDictionary eachElement = kidsArrayExist.GetAsDict(j);

                                if (eachElement != null)
                                {
                                    PdfArray rectArray = eachElement.GetAsArray(PdfName.RECT);
                                    Rectangle rectCheck = new Rectangle(float.Parse(rectArray[0].ToString(), CultureInfo.InvariantCulture), float.Parse(rectArray[1].ToString(), CultureInfo.InvariantCulture), float.Parse(rectArray[2].ToString(), CultureInfo.InvariantCulture), float.Parse(rectArray[3].ToString(), CultureInfo.InvariantCulture));

                                    TextField originalField = new TextField(stamper.Writer, rectCheck, Metadata.FieldName);

                                    SetChildAppearance(ref originalField, eachElement, liststrItemName);

                                    //Migrate the child level to the parent level so that child tables are merged 
                                    PdfFormField convertedField = originalField.GetListField();

                                    PdfDictionary formField = convertedField.GetAsDict(PdfName.AP);
                                    if (formField == null)
                                    {
                                        formField = new PdfDictionary();
                                    }
                                    eachElement.Put(PdfName.AP, formField);
                                }
                            }

                            kidsArrayExist.Add(annot.IndirectReference);
                            // The parent of the new widget is taken from the first existing kid.
                            // This assumes kid 0 resolves to a dictionary and has a /Parent entry.
                            PdfDictionary firstKid = kidsArrayExist.GetAsDict(0);

                            annot.Put(PdfName.PARENT, firstKid.Get(PdfName.PARENT));


                        }
                        // The new widget is added to the page in every branch of the
                        // existing-field case. Each branch only decides what it is linked to.
                        stamper.AddAnnotation(annot, Metadata.PageNumber);
                    }

                    //Finalize bytes
                    stamper.Close();
                    outputBytes = ms.ToArray();
                }

                // The document bytes are replaced only after the stamper has closed successfully.
                // Any exception before that point leaves the document unchanged.
                this._pdfDocument.UpdateBytes(outputBytes);
                // Items, the default selection and the multiselect flag are all reset after a
                // successful add, so the next Add call starts from an empty item list.
                this._items.Clear();
                ClearListBoxField();

                return true;
            }
            catch (Exception ex)
            {
                this._errorMessage = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// This method deletes ListBox field of metadata details using the iTextsharp. It delete the field from the pdfdocument bytes.
        /// This function returns false if exception occures and error message is set in ErrorMessages property in such case.
        /// The function will be success only if all parameters are valid and can be checked using the returned false value. 
        /// The generated document won't contain the field and need to be saved.
        /// To extract the updated bytes use the PDFDocument Bytes property of the base class instance.
        /// </summary> 
        /// <returns> returns true in case operation is success, false in case operation fail.</returns>

        public override bool Delete()
        {
            try
            {
                List<string> sigFieldsNameList = this._pdfDocument.GetFieldList(FieldTypes.SignedSignature);

                if (sigFieldsNameList != null && sigFieldsNameList.Count > 0)
                {
                    this._errorMessage = ERROR_MSG_SIGNED_DOC_DELETE;
                    return false;
                }
                if (String.IsNullOrEmpty(Metadata.FieldName))
                {
                    this._errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_DELETE;
                    return false;
                }

                var ftype = this._pdfDocument.GetFieldType(Metadata.FieldName);

                if (ftype == FieldTypesEx.None)
                {
                    this._errorMessage = ERROR_MSG_LIST_FIELD_DOES_NOT_EXISTS_DELETE;
                    return false;
                }
                var fieldType = this._pdfDocument.GetFieldType(Metadata.FieldName);
                if (fieldType != FieldTypesEx.ListBox)
                {
                    this._errorMessage = ERROR_MSG_BAD_FIELD_NAME_DELETE;
                    return false;
                }

                // This null check runs only after the document has already been used above.
                if (this._pdfDocument == null)
                {
                    this._errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }

                if (!this._pdfDocument.DocumentChangesAllowed)
                {
                    this._errorMessage = ERROR_MSG_PERMISSIONS;
                    return false;
                }

                bool boolSuccess = DeleteFormField(this._pdfDocument);
                return boolSuccess;
            }
            catch (Exception ex)
            {
                this._errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Add the listbox items that can be selected by the user.
        /// The textual contents of ListBox can be different from the export values which represents the actual value returned for the form.
        /// For example: If user adds the itemText = Adobe Inc. and exportValue = Adobe. On selecting user: Adobe Inc. the exportValue so added for the selection of this item in the list box is Adobe.
        /// Note: In case user not provides the export value the itemText is used as exportValue by default.
        /// An item can be added to the pdf field at any time.
        /// During add operation the program checks whether the two items text are unique.
        /// During add operation the program checks whether the two items export values are unique.
        /// Result stored as structure which keeps the item text as key and the export value specified by the user is stored as value.
        /// This method returns false if exception occures and error message is set in ErrorMessages property in such case.
        /// The method will be success only if all parameters are valid and can be checked using the returned false value. 
        /// </summary> 
        /// <param name="itemText">Text of the item user can be later selected from the list box.</param>
        /// <param name="exportValue">Value of the item user can be later selected from the list box.</param>
        /// <returns> returns true in case operation is success, false in case operation fail.</returns>
        public bool AddItem(string itemText, string exportValue)
        {
            try
            {

                if (string.IsNullOrEmpty(itemText))
                {
                    this._errorMessage = ERROR_MSG_LIST_FIELD_ITEM_NAME_NULL_EMPTY_ADD_ITEM;
                    return false;
                }

                // Export values must be unique, except for the empty value. Several items can rely
                // on their display text, so several may have an empty export value. A duplicate
                // display text makes Dictionary.Add throw, and that exception's message becomes
                // the error.
                if (!string.IsNullOrEmpty(exportValue) && _items.ContainsValue(exportValue))
                {
                    this._errorMessage = ERROR_MSG_LIST_FIELD_EXPORT_VALUE_EXISTS_ADD_ITEM;
                    return false;
                }

                _items.Add(itemText, exportValue);

                return true;
            }
            catch (Exception ex)
            {
                this._errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// This method removes items from the dictionary which is passed as an input parameter.
        /// This function returns false if exception occurs and error message is set in ErrorMessages property in such case.
        /// The function will be success only if all parameters are valid and can be checked using the returned false value. 
        /// </summary> 
        /// <param name="itemText">Key(text) of the dictionary which will be removed</param>
        /// <returns> returns true in case operation is success, false in case operation fail.</returns>
        public bool RemoveItem(string itemText)
        {
            try
            {

                if (string.IsNullOrEmpty(itemText))
                {
                    this._errorMessage = ERROR_MSG_LIST_FIELD_ITEM_NAME_NULL_EMPTY_REMOVE_ITEM;
                    return false;
                }
                // Removing text that is not present is not an error, and the call still returns
                // true.
                _items.Remove(itemText);

                return true;
            }
            catch (Exception ex)
            {
                this._errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// This method returns dictionary having all the list items that the field contains.
        /// This function returns null if exception occurs and error message is set in ErrorMessages property in such case.
        /// The function will be success only if all parameters are valid and can be checked using the returned null value. 
        /// The function also sets the AllowMultipleSelection property which determines whether field supports multiple selection or not.
        /// </summary> 
        /// <returns> returns dictionary in case operation is success, null in case operation fail.</returns>
        public Dictionary<string, string> GetItems()
        {
            PdfReader pdfReader = null;
            try
            {
                try
                {
                    pdfReader = this._pdfDocument.GetReader();
                }
                catch
                {
                    this._errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }

                if (String.IsNullOrEmpty(Metadata.FieldName))
                {
                    this._errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD_SELECT_ITEMS;
                    return null;
                }

                if (this._pdfDocument.GetFieldType(Metadata.FieldName) == FieldTypesEx.None)
                {
                    this._errorMessage = ERROR_MSG_LIST_FIELD_DOES_NOT_EXISTS_SELECT_ITEMS;
                    return null;
                }

                var fieldTypeEx = this._pdfDocument.GetFieldType(Metadata.FieldName);

                if (fieldTypeEx != FieldTypesEx.ListBox)
                {
                    this._errorMessage = ERROR_MSG_BAD_FIELD_NAME_GET_ITEMS;
                    return null;
                }

                AcroFields.Item fieldItem = pdfReader.AcroFields.GetFieldItem(Metadata.FieldName);
                PdfDictionary fieldDict = fieldItem.GetMerged(0);

                PdfNumber iFieldFlagsNew = fieldDict.GetAsNumber(PdfName.FF);
                
                // GetItems only ever sets the multiselect flag and never clears it. A false value
                // left over from an earlier call stays false only if nothing set it in between.
                if (iFieldFlagsNew != null && (iFieldFlagsNew.IntValue & PdfFormField.FF_MULTISELECT) == PdfFormField.FF_MULTISELECT)
                {
                    this._allowMultipleSelection = true;
                }
                string[] textArrayOptions = pdfReader.AcroFields.GetListOptionDisplay(Metadata.FieldName);
                string[] exportArrayOptions = pdfReader.AcroFields.GetListOptionExport(Metadata.FieldName);

                if (exportArrayOptions != null)
                {
                    // The dictionary used for adding items is refilled with the document's items.
                    this._items.Clear();
                    for (int i = 0; i < exportArrayOptions.Count(); i++)
                    {
                        this._items.Add(textArrayOptions[i], exportArrayOptions[i]);
                    }

                    return this._items;
                }

                return null;
            }
            catch (Exception ex)
            {
                this._errorMessage = ex.Message;
                return null;
            }
        }


        /// <summary>
        /// This method select the items for the field from the export values Items that can be selected by the user.
        /// This function returns false if exception occurs and error message is set in ErrorMessages property in such case.
        /// The function will be success only if all parameters are valid and can be checked using the returned false value. 
        /// The generated document should contain the new field value and need to be saved. To extract the updated bytes use the PDFDocument Bytes property of the base class instance.
        /// </summary> 
        /// <param name="items">Dictionary of export values which will be selected</param>
        /// <returns> returns true in case operation is success, false in case operation fail.</returns>
        public bool SelectItems(Dictionary<string, string> items)
        {
            PdfReader pdfReader = null;
            List<string> listExportValue = new List<string>();
            byte[] outputBytes = null;
            try
            {
                try
                {
                    pdfReader = this._pdfDocument.GetReader();
                }
                catch
                {
                    this._errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }

                if (String.IsNullOrEmpty(Metadata.FieldName))
                {
                    this._errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_ADD_SELECT_ITEMS;
                    return false;
                }

                if (this._pdfDocument.GetFieldType(Metadata.FieldName) == FieldTypesEx.None)
                {
                    this._errorMessage = ERROR_MSG_LIST_FIELD_DOES_NOT_EXISTS_SELECT_ITEMS;
                    return false;
                }

                var fieldTypeEx = this._pdfDocument.GetFieldType(Metadata.FieldName);

                if (fieldTypeEx != FieldTypesEx.ListBox)
                {
                    this._errorMessage = ERROR_MSG_BAD_FIELD_NAME_SELECT_ITEMS;
                    return false;
                }


                bool bIsReadOnly = IsReadOnly(this._pdfDocument);

                if (bIsReadOnly)
                {
                    this._errorMessage = ERROR_MSG_FIELD_READ_ONLY_SELECT_ITMES;
                    return false;
                }
                if (!this._pdfDocument.FormFieldFillingAllowed)
                {
                    this._errorMessage = ERROR_MSG_PERMISSIONS;
                    return false;
                }

                string[] textArrayOptions = pdfReader.AcroFields.GetListOptionDisplay(Metadata.FieldName);
                string[] exportArrayOptions = pdfReader.AcroFields.GetListOptionExport(Metadata.FieldName);

                if (textArrayOptions == null && exportArrayOptions == null)
                {
                    this._errorMessage = ERROR_MSG_LIST_FIELD_ITEM_NAME_NULL_EMPTY_ADD_SELECT_ITEMS;
                    return false;
                }
                // A single requested item that matches neither a display text nor an export value
                // is refused here. Unmatched items in a multi-item request are dropped silently in
                // the loop below.
                if (textArrayOptions != null && !_allowMultipleSelection && items.Count == 1 && !textArrayOptions.Any(items.ContainsKey) && !exportArrayOptions.Any(items.ContainsValue))
                {
                    this._errorMessage = ERROR_MSG_LIST_FIELD_ITEM_NAME_NULL_EMPTY_ADD_SELECT_ITEMS;
                    return false;
                }
                foreach (var item in items)
                {
                    // A match on the export value takes precedence. Otherwise the display text is
                    // mapped to the export value at the same position.
                    if (exportArrayOptions.Contains(item.Value))
                    {
                        listExportValue.Add(item.Value);
                    }
                    else
                    {
                        int index = textArrayOptions.ToList().IndexOf(item.Key);
                        if (index != -1)
                        {
                            listExportValue.Add(exportArrayOptions[index]);
                        }
                    }
                }

                AcroFields.Item fieldItem = pdfReader.AcroFields.GetFieldItem(Metadata.FieldName);
                PdfDictionary fieldDict = fieldItem.GetMerged(0);

                PdfNumber iFieldFlagsNew = fieldDict.GetAsNumber(PdfName.FF);
                // The multiselect flag stored in the document can switch multiple selection on
                // even when the caller left it off.
                if (iFieldFlagsNew != null && (iFieldFlagsNew.IntValue & PdfFormField.FF_MULTISELECT) == PdfFormField.FF_MULTISELECT)
                {
                    this._allowMultipleSelection = true;
                }

                using (var ms = new MemoryStream())
                {
                    // More than one value is written only if the field allows multiple selection.
                    // An empty list is still written, and it clears the selection below.
                    if (listExportValue.Count == 1 || _allowMultipleSelection)
                    {
                        //Set all items in the list box.
                        PdfStamper stamper = new PdfStamper(pdfReader, ms, '\0', true);
                        stamper.AcroFields.SetListSelection(Metadata.FieldName, listExportValue.ToArray());
                        // If Field is set to ReadOnly then only perform below code.
                        if (Metadata.ReadOnly)
                        {
                            stamper.AcroFields.SetFieldProperty(Metadata.FieldName, "setfflags", PdfFormField.FF_READ_ONLY, null);
                        }

                        // When no items matched, /V and /I are removed from the field, which
                        // leaves it with no selection.
                        if (listExportValue.Count == 0)
                        {
                            AcroFields.Item item = stamper.AcroFields.GetFieldItem(Metadata.FieldName);
                            PdfDictionary dictVal = item.GetValue(0);
                            dictVal.Remove(PdfName.V);
                            dictVal.Remove(new PdfName("I"));
                        }
                        stamper.Close();

                        //Finalize bytes
                        outputBytes = ms.ToArray();
                        this._pdfDocument.UpdateBytes(outputBytes);
                    }
                    else
                    {
                        this._errorMessage = ERROR_MSG_LIST_FIELD_MULTI_ITEMS_NOT_ALLOWED;
                        return false;
                    }
                }

                ClearListBoxField();
                return true;
            }
            catch (Exception ex)
            {
                this._errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// This method gets the items which are selected for the field.
        /// This function returns null if exception occurs and error message is set in ErrorMessages property in such case.
        /// The function will be success only if all parameters are valid and can be checked using the return value of function. 
        /// </summary> 
        /// <returns> returns array of selected items in case operation is success, null in case operation fail.</returns>
        public string[] GetSelectedItems()
        {
            PdfReader pdfReader = null;

            try
            {
                try
                {
                    pdfReader = this._pdfDocument.GetReader();
                }
                catch
                {
                    this._errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }

                if (String.IsNullOrEmpty(Metadata.FieldName))
                {
                    this._errorMessage = ERROR_MSG_FIELD_NAME_NULL_EMPTY_GET_SELECTED_ITEMS;
                    return null;
                }

                if (this._pdfDocument.GetFieldType(Metadata.FieldName) == FieldTypesEx.None)
                {
                    this._errorMessage = ERROR_MSG_LIST_FIELD_DOES_NOT_EXISTS_GET_SELECTED_ITMES;
                    return null;
                }

                var fieldTypeEx = this._pdfDocument.GetFieldType(Metadata.FieldName);

                if (fieldTypeEx != FieldTypesEx.ListBox)
                {
                    this._errorMessage = ERROR_MSG_BAD_FIELD_NAME_GET_SELECTED_ITEMS;
                    return null;
                }


                string[] fieldValues = pdfReader.AcroFields.GetListSelection(Metadata.FieldName);

                return fieldValues;
            }
            catch (Exception ex)
            {
                this._errorMessage = ex.Message;
                return null;
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Sets the Appearance properties in the iTextSharp PdfFOrmField needed to render the Listbox correctly in PDF Viewers
        /// A listbox is a field which can have multiple choices which can be scrolled and hence uses the same
        /// appearance type in iTextSharpLibrary which is same as Textbox.
        /// </summary>
        /// <param name="annot">PdfAnnotation object</param>
        /// <param name="stamper">PdfStamper Object used to create the field</param>
        /// <param name="rect">Rectangle containing the top left and bottom right coordinates of the text field</param>
        /// <param name="listItemValues">The available output string values in the Selectable item list</param>
        private void SetAppearance(ref PdfAnnotation annot, PdfStamper stamper, Rectangle rect, string[] listItemValues)
        {
            //COMMON CASE
            TextField originalField = new TextField(stamper.Writer, rect, Metadata.FieldName);

            //List Appearance has to be set.
            originalField.Choices = listItemValues;

            if (!string.IsNullOrEmpty(_defaultSelection))
            {
                var defaultSelectionDisplay = _items.FirstOrDefault(x => x.Value == _defaultSelection).Key;
                if (!string.IsNullOrEmpty(defaultSelectionDisplay))
                {
                    originalField.ChoiceSelection = Array.IndexOf(listItemValues, defaultSelectionDisplay);
                }
                else
                {
                    originalField.ChoiceSelection = Array.IndexOf(listItemValues, _defaultSelection);
                }
            }

            if (Style.FillColor == System.Drawing.Color.Empty)
            {
                originalField.BackgroundColor = BaseColor.WHITE;
                annot.MKBackgroundColor = BaseColor.WHITE;
            }
            else
            {
                originalField.BackgroundColor = new BaseColor(Style.FillColor);//System.Drawing.Color to Basecolor
                annot.MKBackgroundColor = new BaseColor(Style.FillColor);
            }

            //BORDER
            if (Style.BorderColor != System.Drawing.Color.Empty)
            {
                originalField.BorderColor = new BaseColor(Style.BorderColor);
                annot.MKBorderColor = new BaseColor(Style.BorderColor);
            }

            // Set the border styles using the StyleType values
            switch (Style.BorderStyle)
            {
                case BorderStyles.Beveled:
                    originalField.BorderStyle = PdfBorderDictionary.STYLE_BEVELED;
                    annot.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_BEVELED);
                    break;

                case BorderStyles.Dashed:
                    originalField.BorderStyle = PdfBorderDictionary.STYLE_DASHED;
                    annot.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_DASHED);
                    break;
                case BorderStyles.Inset:
                    originalField.BorderStyle = PdfBorderDictionary.STYLE_INSET;
                    annot.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_INSET);
                    break;

                case BorderStyles.Underlined:
                    originalField.BorderStyle = PdfBorderDictionary.STYLE_UNDERLINE;
                    annot.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_UNDERLINE);
                    break;

                default:
                    originalField.BorderStyle = PdfBorderDictionary.STYLE_SOLID;
                    annot.BorderStyle = new PdfBorderDictionary((int)Style.BorderWidth, PdfBorderDictionary.STYLE_SOLID);
                    break;
            }
            originalField.BorderWidth = (int)Style.BorderWidth;

            //Get the PdfContentByte object to add mouse over changes etc in this case font.
            PdfContentByte pdfcontent = stamper.GetUnderContent(Metadata.PageNumber);

            BaseFont basefont = null;
            // Set the fonts information
            string fontName = GetFontFaceName(Style.FontFace);

            // The first font created here is replaced straight away by the font from FontFactory,
            // and only that second font is used.
            basefont = BaseFont.CreateFont(fontName, "winansi", true);
            basefont = FontFactory.GetFont(fontName).BaseFont;

            PdfAppearance apTemplate;

            // Set the appearance template of the stamp which will be used to show the appearance in PDF viewers
            // like Adobe Reader or Apple's Mac OSX Preview Utility.
            apTemplate = pdfcontent.CreateAppearance(rect.Width, rect.Height);
            PdfAppearance textAppearance = (PdfAppearance)apTemplate.Duplicate;

            //ensure maximum allowed font size is 300.
            if (Style.FontSize >= 300)
            {
                Style.FontSize = 300;
            }
            //Set the Font size using this helper function
            textAppearance.SetFontAndSize(basefont, Style.FontSize);
            textAppearance.SetColorFill(new BaseColor(Style.FontColor));//System.Drawing.Color to Basecolor

            originalField.Font = basefont;
            originalField.FontSize = Style.FontSize;
            originalField.TextColor = new BaseColor(Style.FontColor); //System.Drawing.Color to Basecolor

            annot.DefaultAppearanceString = textAppearance;
            //Set the rotation to the annot and field by calculating the rotation for fields to be same as those for the PDF Pages. 
            annot.MKRotation = (int)Metadata.Orientation + stamper.Reader.GetPageRotation(Metadata.PageNumber);
            originalField.Rotation = (int)Metadata.Orientation + stamper.Reader.GetPageRotation(Metadata.PageNumber);

            //Set the visibility of the field so if the user does not want to see the field it just dissapears from all
            //views.
            int iLocked = 0;

            // The value 128 is annotation flag bit 8, which marks the widget as locked against
            // moving or deleting.
            if (Metadata.Locked)
                iLocked = PdfAnnotation.FLAGS_LOCKED;

            switch (Metadata.Visibility)
            {
                case VisibilityOptions.Hidden:
                    // The addition runs before the bitwise OR. With the flags combined here, a
                    // locked hidden widget gets 128, 4 and 2 set.
                    annot.Flags = iLocked + PdfAnnotation.FLAGS_PRINT | PdfAnnotation.FLAGS_HIDDEN;
                    originalField.Visibility = PdfAnnotation.FLAGS_PRINT | PdfAnnotation.FLAGS_HIDDEN;
                    break;

                case VisibilityOptions.HiddenPrintEnabled:
                    annot.Flags = iLocked + PdfAnnotation.FLAGS_PRINT + PdfAnnotation.FLAGS_NOVIEW;
                    originalField.Visibility = PdfAnnotation.FLAGS_PRINT | PdfAnnotation.FLAGS_NOVIEW;
                    break;
                // This case does not set Visibility on the TextField, so the field's appearance
                // keeps its default visibility, while the annotation gets only the lock bit.
                case VisibilityOptions.VisiblePrintDisabled:
                    annot.Flags = iLocked;
                    break;

                case VisibilityOptions.Visible:
                    annot.Flags = iLocked + PdfAnnotation.FLAGS_PRINT;
                    originalField.Visibility = PdfAnnotation.FLAGS_PRINT;
                    break;
            }

            PdfFormField fieldConvert = originalField.GetListField();

            PdfDictionary dict = fieldConvert.GetAsDict(PdfName.AP);
            //Add the Appearance dictionary to the annotation
            annot.Put(PdfName.AP, dict);

        }

        /// <summary>
        ///  This method get base color for iTextSharp PdfDictionaries BC,BG NOrmal Appearance States
        /// </summary>
        /// <param name="arr"> PdfArray containing the RGB color entries</param>
        /// <returns></returns>
        private BaseColor GetBaseColor(PdfArray arr)
        {
            //Apple's Preview behaves different than Adobe because of how the MK entry is defined in Widget Annot, 
            //Adobe assumes Grayscale theme by default hence when we use the array

            PdfObject[] entries = arr.ToArray();
            float[] colorComponents = new float[4];

            colorComponents[0] = Convert.ToSingle((entries[0]).ToString(), CultureInfo.InvariantCulture);

            BaseColor colF = null;
            if (entries.Length > 2)
            {
                colorComponents[1] = Convert.ToSingle((entries[1]).ToString(), CultureInfo.InvariantCulture);
                colorComponents[2] = Convert.ToSingle((entries[2]).ToString(), CultureInfo.InvariantCulture);

                colF = new BaseColor(colorComponents[0], colorComponents[1], colorComponents[2]);
            }
            else //Grayscale
            {
                //Although grayscale needs only one component but its documented that we might encounter a different number of elements in array.
                colF = new BaseColor(colorComponents[0], colorComponents[0], colorComponents[0]);
            }

            return colF;
        }

        /// <summary>
        ///  This method set the Appearance properties to the iTextSharp.In case of textfield appearance and other properties can be set directly using the iTextsharp.
        /// </summary>
        /// <param name="kidField">iTextSharp TextField Object</param>
        /// <param name="listChildDic">Widget dictionary of the existing field</param>
        /// <param name="listItemValues">The available output string values in the Selectable item list</param>
        private void SetChildAppearance(ref TextField kidField, PdfDictionary listChildDic, string[] listItemValues)
        {
            PdfDictionary mkDict = listChildDic.GetAsDict(PdfName.MK);
            PdfNumber rotationField = mkDict != null ? mkDict.GetAsNumber(PdfName.R) : null;

            if (rotationField != null)
            {
                kidField.Rotation = rotationField.IntValue;
            }

            if (mkDict != null)
            {
                PdfArray bgArray = mkDict.GetAsArray(PdfName.BG);
                if (bgArray != null)
                {
                    kidField.BackgroundColor = GetBaseColor(bgArray);
                }
                PdfArray bcArray = mkDict.GetAsArray(PdfName.BC);
                if (bcArray != null)
                {
                    kidField.BorderColor = GetBaseColor(bcArray);
                }
            }

            kidField.Choices = listItemValues;

            if (!string.IsNullOrEmpty(_defaultSelection))
            {
                var defaultSelectionDisplay = _items.FirstOrDefault(x => x.Value == _defaultSelection).Key;
                if (!string.IsNullOrEmpty(defaultSelectionDisplay))
                {
                    kidField.ChoiceSelection = Array.IndexOf(listItemValues, defaultSelectionDisplay);
                }
                else
                {
                    kidField.ChoiceSelection = Array.IndexOf(listItemValues, _defaultSelection);
                }
            }

            if (listChildDic.GetAsDict(PdfName.BS) != null)
            {
                // A border dictionary without a style is solid.
                PdfObject pdfobjChildW = listChildDic.GetAsDict(PdfName.BS).Get(PdfName.S) ?? PdfName.S;
                // Substring(1) drops the leading slash of the name, so "/D" becomes "D".
                string borderStyleLocal = pdfobjChildW.ToString().Substring(1);

                switch (borderStyleLocal)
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
                    case "S":
                        kidField.BorderStyle = PdfBorderDictionary.STYLE_SOLID;
                        break;
                    case "U":
                        kidField.BorderStyle = PdfBorderDictionary.STYLE_UNDERLINE;
                        break;
                    default:
                        kidField.BorderStyle = PdfBorderDictionary.STYLE_SOLID;
                        break;
                }

                if (listChildDic.GetAsDict(PdfName.BS).GetAsNumber(PdfName.W) != null)
                {
                    int iBorderWidth = listChildDic.GetAsDict(PdfName.BS).GetAsNumber(PdfName.W).IntValue;
                    // Widths outside 1 to 3 fall back to 1, so a thicker border on an existing
                    // widget is drawn at width 1.
                    switch (iBorderWidth)
                    {
                        case 1://Thin
                            kidField.BorderWidth = 1;
                            break;
                        case 2://Medium
                            kidField.BorderWidth = 2;
                            break;
                        case 3://thick
                            kidField.BorderWidth = 3;
                            break;
                        default:
                            kidField.BorderWidth = 1;
                            break;
                    }

                }
            }


            PdfString pdfstrchildDA = listChildDic.GetAsString(PdfName.DA);
            
            
            if (pdfstrchildDA != null)
            {
                //Format/Example /F0 55 Tf 0 0 0 rg
                //Split each values of DA and assigning each value to a vairable separately
                string strChildTemp = pdfstrchildDA.ToString();

                //Split each values of DA and assigning each value to a vairable separately
                string[] word = strChildTemp.Split(' ');
                int arrcount = word.Count();

                string fontname = word[0];
                string fontsize = word[1];
                string fontColor = word[2];

                if (arrcount > 5)
                {
                    float fDummyOut;

                    var checkColor1 = float.TryParse(word[3], NumberStyles.Float, CultureInfo.InvariantCulture, out fDummyOut);
                    var checkColor2 = float.TryParse(word[4], NumberStyles.Float, CultureInfo.InvariantCulture, out fDummyOut);
                    var checkColor3 = float.TryParse(word[5], NumberStyles.Float, CultureInfo.InvariantCulture, out fDummyOut);

                    if (checkColor1)
                    {
                        if (checkColor2)
                        {
                            if (checkColor3)
                            {
                                // Components are scaled from 0 to 1 up to 0 to 255. A component
                                // outside 0 to 1 makes FromArgb throw.
                                int rval = System.Convert.ToInt32(float.Parse(word[3], CultureInfo.InvariantCulture) * 255);
                                int gval = System.Convert.ToInt32(float.Parse(word[4], CultureInfo.InvariantCulture) * 255);
                                int bval = System.Convert.ToInt32(float.Parse(word[5], CultureInfo.InvariantCulture) * 255);

                                System.Drawing.Color color = System.Drawing.Color.FromArgb(rval, gval, bval);
                                Style.FontColor = color;
                            }
                        }
                    }
                }
                Style.FontFace = GetFontFaceName(fontname);
            }
            else
            {
                Style.FontFace = GetFontFaceName("/Helv");
            }

            string strFontNameChildDict = GetFontFaceName(Style.FontFace);
            BaseFont baseFont = BaseFont.CreateFont(strFontNameChildDict, "winansi", true);
            kidField.Font = baseFont;
        }

        /// <summary>
        /// Gets the Font Name from Font Face Name passed to make it iTextSharp complaint.
        /// </summary>
        /// <param name="fontName">Font Name in FontFace Structure </param>
        /// <returns>Font Name matching iTextSharp font family.</returns>
        private FontFaces GetFontFaceName(string fontName)
        {
            FontFaces FontFaceName = FontFaces.NotSupported;
            try
            {
                // Only the standard /DA resource names are mapped. Any other name gives
                // NotSupported.
                switch (fontName)
                {
                    case "/Cour":
                        FontFaceName = FontFaces.Courier;
                        break;
                    case "/CoBo":
                        FontFaceName = FontFaces.CourierBold;
                        break;
                    case "/CoBO":
                        FontFaceName = FontFaces.CourierBoldOblique;
                        break;
                    case "/CoOb":
                        FontFaceName = FontFaces.CourierOblique;
                        break;
                    case "/Helv":
                        FontFaceName = FontFaces.Helvetica;
                        break;
                    case "/HeBo":
                        FontFaceName = FontFaces.HelveticaBold;
                        break;
                    case "/HeBO":
                        FontFaceName = FontFaces.HelveticaBoldOblique;
                        break;
                    case "/HeOb":
                        FontFaceName = FontFaces.HelveticaOblique;
                        break;
                    case "/TiBo":
                        FontFaceName = FontFaces.TimesBold;
                        break;
                    case "/TiBI":
                        FontFaceName = FontFaces.TimesBoldItalic;
                        break;
                    case "/TiIt":
                        FontFaceName = FontFaces.TimesItalic;
                        break;
                    case "/TiRo":
                        FontFaceName = FontFaces.TimesRoman;
                        break;
                    case "/Symb":
                        FontFaceName = FontFaces.Symbol;
                        break;
                    case "/ZaDb":
                        FontFaceName = FontFaces.AdobePi;
                        break;
                    default:
                        FontFaceName = FontFaces.NotSupported;
                        break;
                }


            }

            catch (Exception)
            {
                throw;
            }
            return FontFaceName;
        }

        /// <summary>
        /// This method clears all the field variables
        /// </summary>
        private void ClearListBoxField()
        {
            this._allowMultipleSelection = false;
            this._defaultSelection = null;

            this._items.Clear();

            // ClearAll runs after the list-specific state is cleared, so the shared metadata and
            // style are also reset on each reset.
            ClearAll();

        }
        #endregion
    }
}
