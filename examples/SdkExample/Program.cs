/*
 * Every field object is built on the one PDFDocument; the fill and select steps use new field
 * objects that carry only a FieldName, with no page or rectangle. Each step prints an OK or FAILED
 * line with the object's ErrorMessage and the run goes on. Only a null result from signing stops
 * it, with exit code 1; a wrong argument count gives 2 and a finished run gives 0, even when
 * verification failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Evrinex.MultiPlatformSDK.Embed.FormFields;
using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;
using Evrinex.MultiPlatformSDK.Embed.PDFSigner;
using Evrinex.MultiPlatformSDK.Embed.PDFVerfier;

namespace SdkExample
{
    /// <summary>
    /// Adds one field of each type to a blank page, fills them, signs one signature field with a
    /// PFX, verifies it and writes the PDF.
    /// Usage: SdkExample.exe signer.pfx password output.pdf
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Exactly three arguments are expected: the PFX path, its password and the output
            // path. Any other count prints the usage and returns 2 before any PDF is built.
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: SdkExample.exe signer.pfx password output.pdf");
                return 2;
            }

            var document = new PDFDocument(BlankPage());
            var name = new PDFTextBoxField(document) { DefaultValue = "" };
            Report("Add text box Name", Place(name, "Name", 40, 110, 200, 20).Add(), name.ErrorMessage);
            var comments = new PDFTextBoxField(document) { IsMultiline = true };
            Report("Add multiline text box Comments", Place(comments, "Comments", 300, 110, 250, 60).Add(), comments.ErrorMessage);
            // All three buttons get the field name Size and differ only in ExportValue and x (40,
            // 90, 140, each 18 wide, so 32 points apart). SetState later picks among them by the
            // name Size and the value Medium.
            foreach (var (value, x) in new[] { ("Small", 40f), ("Medium", 90f), ("Large", 140f) })
            {
                var size = new PDFRadioButtonField(document) { ExportValue = value };
                Report("Add radio button Size/" + value, Place(size, "Size", x, 200, 18, 18).Add(), size.ErrorMessage);
            }

            var agree = new PDFCheckBoxField(document) { ExportValue = "Yes" };
            Report("Add check box Agree", Place(agree, "Agree", 300, 200, 18, 18).Add(), agree.ErrorMessage);
            // Multiple selection is set when the field is added; the select step below chooses two
            // items, Red and Blue.
            var colors = new PDFListBoxField(document) { AllowMultipleSelection = true };
            foreach (var color in new[] { "Red", "Green", "Blue" })
            {
                // Here the item text and value are the same string, while the combo box below
                // pairs a display text with a separate code.
                colors.AddItem(color, color);
            }

            Report("Add list box Colors", Place(colors, "Colors", 40, 250, 150, 60).Add(), colors.ErrorMessage);
            var country = new PDFComboBoxField(document);
            foreach (var (text, code) in new[] { ("Germany", "DE"), ("France", "FR"), ("Spain", "ES") })
            {
                country.AddItem(text, code);
            }

            Report("Add combo box Country", Place(country, "Country", 300, 250, 150, 20).Add(), country.ErrorMessage);
            // Both signature fields are 240 by 80 at y 350, so the first ends at x 280, before the
            // second starts at 300. Only Signature1 is signed; Signature2 stays unsigned.
            foreach (var (signatureName, x) in new[] { ("Signature1", 40f), ("Signature2", 300f) })
            {
                var signature = new PDFSignField(document);
                Report("Add signature field " + signatureName, Place(signature, signatureName, x, 350, 240, 80).Add(), signature.ErrorMessage);
            }

            name = new PDFTextBoxField(document);
            name.Metadata.FieldName = "Name";
            Report("Fill Name", name.Fill("Jane Sample"), name.ErrorMessage);
            comments = new PDFTextBoxField(document);
            comments.Metadata.FieldName = "Comments";
            Report("Fill Comments", comments.Fill("First line\nSecond line"), comments.ErrorMessage);
            var sizes = new PDFRadioButtonField(document);
            sizes.Metadata.FieldName = "Size";
            Report("Select Size Medium", sizes.SetState("Medium"), sizes.ErrorMessage);
            colors = new PDFListBoxField(document);
            colors.Metadata.FieldName = "Colors";
            // The dictionary pairs text with value, matching AddItem(color, color) above.
            Report("Select Colors Red and Blue", colors.SelectItems(new Dictionary<string, string> { { "Red", "Red" }, { "Blue", "Blue" } }), colors.ErrorMessage);
            country = new PDFComboBoxField(document);
            country.Metadata.FieldName = "Country";
            // SelectItem gets both the text and the code that AddItem gave France.
            Report("Select Country France", country.SelectItem("France", "FR"), country.ErrorMessage);

            // The store, signature details and appearance are all set on the PDFSign before Sign.
            // The PFX bytes and password come from the first two arguments.
            var sign = new PDFSign(document);
            sign.Store.StoreType = StoreTypes.PFX;
            sign.Store.PFXData = File.ReadAllBytes(args[0]);
            sign.Store.Password = args[1];
            sign.Signature.Reason = "Sample";
            sign.Signature.Location = "Office";
            sign.Appearance.ShowSignerName = true;
            sign.Appearance.ShowReason = true;
            sign.Appearance.ShowLocation = true;
            // Sign returns the signed bytes, or null with the reason in ErrorMessage. On null the
            // run prints FAILED and exits with 1, writing no file.
            byte[] signedPdf = sign.Sign("Signature1");
            Report("Sign Signature1", signedPdf != null, sign.ErrorMessage);
            if (signedPdf == null)
            {
                return 1;
            }

            // The verifier gets a new PDFDocument over the signed bytes, not the document the
            // fields were added to.
            var verify = new PDFVerify(new PDFDocument(signedPdf));
            ISignatureVerificationDetails details = verify.VerifySignature("Signature1");
            // The step label carries the verifier's ErrorMessage when no details come back;
            // otherwise it carries the result and the signer name. The step counts as OK only for
            // SignatureValidDocumentNotChanged.
            Report("Verify Signature1 (" + (details == null ? verify.ErrorMessage : details.Result + ", signed by " + verify.GetSignerName("Signature1")) + ")",
                details != null && details.Result == SignatureVerificationResults.SignatureValidDocumentNotChanged, verify.ErrorMessage);
            // The signed bytes are written whatever the verification step reported.
            File.WriteAllBytes(args[2], signedPdf);
            Console.WriteLine("Wrote " + args[2]);
            return 0;
        }

        /// <summary>
        /// Builds a Letter-size page holding one paragraph. MemoryStream.ToArray still works once
        /// the stream is closed, so the bytes are taken after page.Close, when the PDF is complete.
        /// </summary>
        private static byte[] BlankPage()
        {
            using (var output = new MemoryStream())
            {
                var page = new iTextSharp.text.Document(iTextSharp.text.PageSize.Letter);
                iTextSharp.text.pdf.PdfWriter.GetInstance(page, output);
                page.Open();
                page.Add(new iTextSharp.text.Paragraph("pDoc Sample Document"));
                page.Close();
                return output.ToArray();
            }
        }

        /// <summary>
        /// Sets the name, page 1 and the rectangle, for example Name at x 40, y 110, 200 by 20. It
        /// returns the same field so that Add can be chained.
        /// </summary>
        private static PDFFormField Place(PDFFormField field, string name, float x, float y, float width, float height)
        {
            field.Metadata.FieldName = name;
            field.Metadata.PageNumber = 1;
            field.Metadata.StartingX = x;
            field.Metadata.StartingY = y;
            field.Metadata.Width = width;
            field.Metadata.Height = height;
            return field;
        }

        /// <summary>
        /// The status is padded to eight characters. Only a FAILED line appends ": " and the
        /// message, for example "FAILED  Sign Signature1: " followed by ErrorMessage.
        /// </summary>
        private static void Report(string step, bool done, string errorMessage)
        {
            Console.WriteLine((done ? "OK      " : "FAILED  ") + step + (done ? "" : ": " + errorMessage));
        }
    }
}
