using System.Collections.Generic;
using System.Text;
using iTextSharp.text.pdf;

namespace Evrinex.MultiPlatformSDK.Embed.PDFDocuments
{
    /// <summary>
    /// A PDF held in memory. Each form field and signer works on a fresh reader over the current
    /// bytes and hands its result back through UpdateBytes; a verifier keeps the reader it takes
    /// first.
    /// </summary>
    public class PDFDocument
    {
        private byte[] _pdfBytes;
        private readonly byte[] _password;

        /// <summary>
        /// Opens a PDF that needs no password. An encrypted PDF throws "Bad user password".
        /// </summary>
        public PDFDocument(byte[] pdfBytes) : this(pdfBytes, null)
        {
        }

        /// <summary>
        /// Opens a PDF with its user or owner password. A wrong password throws "Bad user password".
        /// </summary>
        public PDFDocument(byte[] pdfBytes, string password)
        {
            _password = password == null ? null : Encoding.GetEncoding(28591).GetBytes(password);
            _pdfBytes = pdfBytes;
            GetReader().Close();
        }

        /// <summary>
        /// A new reader over the current bytes.
        /// </summary>
        public PdfReader GetReader()
        {
            return new PdfReader(_pdfBytes, _password);
        }

        public byte[] GetBytes()
        {
            return _pdfBytes;
        }

        internal void UpdateBytes(byte[] pdfBytes)
        {
            _pdfBytes = pdfBytes;
        }

        /// <summary>
        /// The names of the fields of one type, in the order the document holds them.
        /// </summary>
        public List<string> GetFieldList(FieldTypes fieldType)
        {
            AcroFields acroFields = GetReader().AcroFields;
            if (fieldType == FieldTypes.SignedSignature)
            {
                return new List<string>(acroFields.GetSignatureNames());
            }

            if (fieldType == FieldTypes.UnsignedSignature)
            {
                return new List<string>(acroFields.GetBlankSignatureNames());
            }

            List<string> fieldList = new List<string>();
            foreach (string fieldName in acroFields.Fields.Keys)
            {
                if (acroFields.GetFieldType(fieldName) == (int)fieldType)
                {
                    fieldList.Add(fieldName);
                }
            }

            return fieldList;
        }

        /// <summary>
        /// The type of the named field; None when no field has that name.
        /// </summary>
        internal FieldTypesEx GetFieldType(string fieldName)
        {
            return (FieldTypesEx)GetReader().AcroFields.GetFieldType(fieldName);
        }

        public bool PageExists(int pageNumber)
        {
            return pageNumber >= 1 && pageNumber <= GetReader().NumberOfPages;
        }

        public bool DocumentChangesAllowed
        {
            get { return IsAllowed(PdfWriter.ALLOW_MODIFY_CONTENTS); }
        }

        public bool FormFieldFillingAllowed
        {
            get { return IsAllowed(PdfWriter.ALLOW_FILL_IN | PdfWriter.ALLOW_MODIFY_ANNOTATIONS); }
        }

        /// <summary>
        /// Signing fills in a signature field, so it needs the form filling permission.
        /// </summary>
        public bool SigningAllowed
        {
            get { return FormFieldFillingAllowed; }
        }

        private bool IsAllowed(int permissions)
        {
            PdfReader pdfReader = GetReader();
            // Only while AllowOpenWithFullPermissions is off does IsOpenedWithFullPermissions tell
            // a document that is not encrypted, or is opened with its owner password. It is left on:
            // every write checks its permission here first, and the engine then lets the stamper
            // take a reader opened with the user password.
            PdfReader.AllowOpenWithFullPermissions = false;
            bool fullPermissions = pdfReader.IsOpenedWithFullPermissions;
            PdfReader.AllowOpenWithFullPermissions = true;
            return fullPermissions || (pdfReader.Permissions & permissions) != 0;
        }
    }
}
