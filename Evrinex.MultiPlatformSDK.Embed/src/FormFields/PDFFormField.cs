/*
 * Base type for form fields tied to a PDF document. Each instance owns a metadata object and a
 * style object, exposed read-only through interfaces, and subclasses implement Add and Delete on
 * top of the protected helpers. DeleteFormField and IsReadOnly both find the field by the
 * metadata's field name, so that name must be set before either is called. DeleteFormField
 * rewrites the whole document through an iTextSharp stamper and hands the new bytes back to the
 * document, while IsReadOnly only reads the field flags. ClearAll swaps in fresh metadata and
 * style objects.
 */
using System.IO;
using System.Management;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;

namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    public abstract class PDFFormField
    {
        #region Private members

        /// <summary>
        /// ClearAll replaces this field and _fieldStyle rather than resetting them, so references
        /// obtained earlier through Metadata or Style keep pointing at the old objects.
        /// </summary>
        private FormFieldMetadata _metadata;
        private FormFieldStyle _fieldStyle;

        #endregion Private members

        #region Abstract methods

        public abstract bool Add();

        public abstract bool Delete();
        #endregion Abstract methods

        #region Constructor

        protected PDFFormField()
        {
            _metadata = new FormFieldMetadata();
            _fieldStyle = new FormFieldStyle();
        }

        #endregion Constructor

        #region Public properties

        public IFormFieldMetadata Metadata
        {
            get
            {
                return _metadata;
            }
        }

        public IFormFieldStyle Style
        {
            get
            {
                return _fieldStyle;
            }
        }

        #endregion Public properties

        #region Protected members

        /// <summary>
        /// Maps the enum to a standard PDF base-font name, and any value without its own case falls
        /// back to plain Helvetica. For example, FontFaces.TimesItalic gives "Times-Italic" and
        /// FontFaces.AdobePi gives "ZapfDingbats".
        /// </summary>
        protected string GetFontFaceName(FontFaces fontFace)
        {
            string fontFaceName = null;
            switch (fontFace)
            {
                case FontFaces.Courier:
                    fontFaceName = "Courier";
                    break;
                case FontFaces.CourierBold:
                    fontFaceName = "Courier-Bold";
                    break;
                case FontFaces.CourierBoldOblique:
                    fontFaceName = "Courier-BoldOblique";
                    break;
                case FontFaces.CourierOblique:
                    fontFaceName = "Courier-Oblique";
                    break;
                case FontFaces.HelveticaBold:
                    fontFaceName = "Helvetica-Bold";
                    break;
                case FontFaces.HelveticaBoldOblique:
                    fontFaceName = "Helvetica-BoldOblique";
                    break;
                case FontFaces.HelveticaOblique:
                    fontFaceName = "Helvetica-Oblique";
                    break;
                case FontFaces.TimesBold:
                    fontFaceName = "Times-Bold";
                    break;
                case FontFaces.TimesBoldItalic:
                    fontFaceName = "Times-BoldItalic";
                    break;
                case FontFaces.TimesItalic:
                    fontFaceName = "Times-Italic";
                    break;
                case FontFaces.TimesRoman:
                    fontFaceName = "Times-Roman";
                    break;
                case FontFaces.Symbol:
                    fontFaceName = "Symbol";
                    break;
                case FontFaces.AdobePi:
                    fontFaceName = "ZapfDingbats";
                    break;
                default:
                    fontFaceName = "Helvetica";
                    break;
            }

            return fontFaceName;
        }

        /// <summary>
        /// Returns true once the rewritten bytes have been stored in the document. Any exception
        /// from reading, stamping or updating is swallowed and yields false.
        /// </summary>
        protected bool DeleteFormField(PDFDocument pdfDocument)
        {
            byte[] pdfBytes = null;
            bool isPDFUpdated = false;

            try
            {
                PdfReader pdfReader = pdfDocument.GetReader();
                PdfStamper pdfStamper = null;
                using (var ms = new MemoryStream())
                {
                    pdfStamper = new PdfStamper(pdfReader, ms);
                    var pdfFormFields = pdfStamper.AcroFields;
                    pdfFormFields.RemoveField(_metadata.FieldName);
                    // Close must come before ToArray, because the stamper writes the finished PDF
                    // into the stream only when it is closed; reading the stream earlier would
                    // give incomplete bytes.
                    pdfStamper.Close();
                    pdfBytes = ms.ToArray();
                    pdfDocument.UpdateBytes(pdfBytes);
                    isPDFUpdated = true;
                }
            }
            catch
            {
                isPDFUpdated = false;
            }

            return isPDFUpdated;
        }

        protected void ClearAll()
        {
            _metadata = new FormFieldMetadata();
            _fieldStyle = new FormFieldStyle();
        }

        /// <summary>
        /// Reads the field flags (Ff) for the named field's first widget and tests the read-only
        /// bit. Any exception while looking up or reading the field yields false, the same answer
        /// as for a field with no flags.
        /// </summary>
        protected bool IsReadOnly(PDFDocument document)
        {
            try
            {
                PdfReader pdfReader = document.GetReader();
                AcroFields.Item item = pdfReader.AcroFields.GetFieldItem(_metadata.FieldName);
                PdfDictionary dictItem = item.GetWidget(0);
                PdfDictionary parent = dictItem.GetAsDict(PdfName.PARENT);
                PdfNumber ff = null;
                // When the widget is a kid of a field dictionary, the flags are stored on the
                // parent. Otherwise the widget and the field share one dictionary, and the flags
                // are read from it directly.
                if (parent != null)
                {
                    ff = parent.GetAsNumber(PdfName.FF);
                }
                else
                {
                    ff = dictItem.GetAsNumber(PdfName.FF);
                }

                if (ff != null)
                {
                    // This is a bitwise test of the read-only flag, which has the value 1. With Ff
                    // = 3, 3 & 1 = 1, so the field is read-only. With Ff = 2 the result is 0 and
                    // the method returns false.
                    if ((ff.IntValue & PdfFormField.FF_READ_ONLY) == PdfFormField.FF_READ_ONLY)
                    {
                        return true;
                    }

                    return false;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        #endregion Protected members
    }
}
