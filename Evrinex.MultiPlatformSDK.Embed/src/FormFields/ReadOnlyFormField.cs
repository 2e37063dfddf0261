/*
 * Keeps a list of form field names that were checked against a PDF's form fields. AddField and
 * RemoveField report failure by returning false and putting the reason in ErrorMessage instead of
 * throwing. Each call clears the previous message first. AddField trims the name and rejects it if
 * it is empty or already listed. It then opens a reader from the PDF document and adds the name
 * only when the reader's form has a field item with that name. RemoveField checks only the list
 * and never opens the document. FieldListType is stored and returned but not read by any code
 * here.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;

namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    internal class ReadOnlyFormField : IReadOnlyFormField
    {
        private const string ERROR_MSG_BAD_DOC = "Could not load the PDF document. Invalid document may have been provided.";
        private const string ERROR_MSG_DUPLICATE_NAME = "The field name specified already exists in the field list.";
        private const string ERROR_MSG_EMPTY_NULL_NAME = "The field name specified is null or empty.";
        private const string ERROR_MSG_INVALID_NAME = "The specified field name does not exist. Invalid name may have been provided.";
        private const string ERROR_MSG_EMPTY_FIELD_LIST = "The field list does not contain any field names.";
        /// <summary>
        /// Added after the field name and a space, so a missing field "Sig1" gives "Sig1 field was
        /// not found in the PDF document.".
        /// </summary>
        private const string ERROR_MSG_FIELD_NOT_FOUND = "field was not found in the PDF document.";

        private FieldListTypes _fieldListType;
        /// <summary>
        /// Holds trimmed names in the order they were added. List.Contains compares with case, so
        /// "Sig1" and "sig1" are different entries.
        /// </summary>
        private List<string> _fieldList;
        private PDFDocuments.PDFDocument _pdfDocument;
        private string _errorMessage;

        public ReadOnlyFormField(PDFDocuments.PDFDocument pdfDocument)
        {
            _pdfDocument = pdfDocument;
            _fieldList = new List<string>();
        }

        public FieldListTypes FieldListType
        {
            get { return _fieldListType; }
            set { _fieldListType = value; }
        }

        /// <summary>
        /// Returns the list object itself, not a copy.
        /// </summary>
        public List<string> FieldList
        {
            get { return _fieldList; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        public bool AddField(string name)
        {
            // Cleared first so ErrorMessage describes only this call and is null after a success.
            _errorMessage = null;

            PdfReader pdfReader = null;

            try
            {
                // This check runs before trimming, so a whitespace-only name such as "  " passes
                // it and goes on as "".
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentException(ERROR_MSG_EMPTY_NULL_NAME);
                }

                // Trimming before the duplicate check means " Sig1 " and "Sig1" count as the same
                // name.
                name = name.Trim();
                if (_fieldList.Contains(name))
                {
                    throw new ArgumentException(ERROR_MSG_DUPLICATE_NAME);
                }

                try
                {
                    pdfReader = _pdfDocument.GetReader();
                }
                catch
                {
                    // A reader failure returns at once and leaves the list unchanged, as the
                    // other failures do.
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }                

                AcroFields fields = pdfReader.AcroFields;
                AcroFields.Item fieldInfo = fields.GetFieldItem(name);

                // A null item means the document's form has no field with this name.
                if (fieldInfo == null)
                {
                    // Thrown as a plain Exception and handled by the general catch.
                    throw new Exception(name + " " + ERROR_MSG_FIELD_NOT_FOUND);
                }

                // Reached only when the name is non-empty, not yet listed and present in the
                // document.
                _fieldList.Add(name);

                return true;
            }
            catch (ArgumentException argEx)
            {
                _errorMessage = argEx.Message;
                // A rejected add, such as an empty or duplicate name, keeps the names accepted
                // before it.
                return false;
            }
            catch (Exception ex)
            {
                // Catches the not-found exception above and any failure raised while reading the
                // form fields.
                _errorMessage = ex.Message;
                return false;
            }
        }

        public bool RemoveField(string name)
        {
            // Cleared first, as in AddField, so a successful removal leaves ErrorMessage null.
            _errorMessage = null;

            try
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentException(ERROR_MSG_EMPTY_NULL_NAME);
                }

                name = name.Trim();
                if (_fieldList == null)
                {
                    throw new Exception(ERROR_MSG_EMPTY_FIELD_LIST);
                }

                // The trimmed name must match a listed entry exactly, including case, and the PDF
                // is not consulted.
                if (_fieldList.Contains(name))
                {
                    _fieldList.Remove(name);
                }
                else
                {
                    // Handled by the general catch, which reports ERROR_MSG_INVALID_NAME.
                    throw new Exception(ERROR_MSG_INVALID_NAME);
                }

                return true;
            }
            catch (ArgumentException argEx)
            {
                _errorMessage = argEx.Message;
                return false;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return false;
            }
        }
    }
}
