using System;
using System.Collections.Generic;
using Evrinex.MultiPlatformSDK.Embed.FormFields;
using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;
using iTextSharp.text.pdf;
using Xunit;

namespace Evrinex.MultiPlatformSDK.Embed.Tests
{
    public class PDFDocumentTests
    {
        private static readonly Dictionary<FieldTypes, string> FieldOfType = new Dictionary<FieldTypes, string>
        {
            { FieldTypes.RadioButton, "Radio" },
            { FieldTypes.CheckBox, "Check" },
            { FieldTypes.ListBox, "List" },
            { FieldTypes.ComboBox, "Combo" },
            { FieldTypes.SignedSignature, "SignedSig" },
            { FieldTypes.UnsignedSignature, "UnsignedSig" },
        };

        [Fact]
        public void ListsEachFieldUnderItsTypeAndTellsFieldTypes()
        {
            var document = new PDFDocument(TestPdfs.MakeFormPdf());

            Assert.Equal(new[] { "Text", "Notes" }, document.GetFieldList(FieldTypes.TextBox));
            foreach (var pair in FieldOfType)
            {
                Assert.Equal(new[] { pair.Value }, document.GetFieldList(pair.Key));
            }

            Assert.Empty(document.GetFieldList(FieldTypes.Button));
            Assert.Equal(FieldTypesEx.TextBox, document.GetFieldType("Text"));
            Assert.Equal(FieldTypesEx.Signature, document.GetFieldType("UnsignedSig"));
            Assert.Equal(FieldTypesEx.None, document.GetFieldType("Missing"));
            Assert.True(document.PageExists(1));
            Assert.False(document.PageExists(2));
            Assert.False(document.PageExists(0));
            Assert.True(document.DocumentChangesAllowed && document.FormFieldFillingAllowed && document.SigningAllowed);
        }

        [Fact]
        public void EncryptedDocumentOpensOnlyWithItsPassword()
        {
            byte[] pdf = TestPdfs.MakeFormPdf(TestPdfs.Password);

            Assert.Equal("Bad user password", Assert.ThrowsAny<Exception>(() => new PDFDocument(pdf)).Message);
            Assert.Equal("Bad user password", Assert.ThrowsAny<Exception>(() => new PDFDocument(pdf, "wrong")).Message);

            var document = new PDFDocument(pdf, TestPdfs.Password);
            Assert.Equal(new[] { "Text", "Notes" }, document.GetFieldList(FieldTypes.TextBox));
            Assert.Equal(new[] { "SignedSig", "UnsignedSig" }, document.GetFieldList(FieldTypes.UnsignedSignature));
            Assert.False(document.DocumentChangesAllowed);
            Assert.False(document.FormFieldFillingAllowed);
        }

        [Fact]
        public void UserPasswordPermissionsDecideWhatIsWritten()
        {
            var fillOnly = new PDFDocument(TestPdfs.MakeFormPdf(TestPdfs.Password, PdfWriter.ALLOW_PRINTING | PdfWriter.ALLOW_FILL_IN), TestPdfs.Password);
            Assert.False(fillOnly.DocumentChangesAllowed);
            var text = new PDFTextBoxField(fillOnly);
            text.Metadata.FieldName = "Text";
            Assert.True(text.Fill("Filled"), text.ErrorMessage);
            text = new PDFTextBoxField(new PDFDocument(fillOnly.GetBytes(), TestPdfs.Password));
            text.Metadata.FieldName = "Text";
            Assert.Equal("Filled", text.GetValue());

            var printOnly = new PDFDocument(TestPdfs.MakeFormPdf(TestPdfs.Password), TestPdfs.Password);
            var refused = new PDFTextBoxField(printOnly);
            FormFieldTests.Place(refused, "Added", 300, 600, 100, 20);
            Assert.False(refused.Add());
            Assert.Contains(refused.ErrorMessage, FormFieldTests.OwnMessages(refused));

            var owner = new PDFDocument(TestPdfs.MakeFormPdf(TestPdfs.Password), "owner");
            Assert.True(owner.DocumentChangesAllowed && owner.FormFieldFillingAllowed && owner.SigningAllowed);
            var added = new PDFTextBoxField(owner);
            FormFieldTests.Place(added, "Added", 300, 600, 100, 20);
            Assert.True(added.Add(), added.ErrorMessage);
        }
    }
}
