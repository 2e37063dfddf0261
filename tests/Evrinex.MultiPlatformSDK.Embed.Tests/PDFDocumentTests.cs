using System;
using System.Collections.Generic;
using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;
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
    }
}
