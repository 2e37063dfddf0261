/*
 * Tests the SDK's form field wrappers by building a PDF with PDFDocument, adding or editing fields
 * through the wrappers, and reading the result back either through the same wrappers or directly
 * through iTextSharp's reader. MakeFormDocument builds a shared fixture of six field kinds, and
 * Place sets the placement metadata that each Add reads. Most tests round-trip through GetBytes
 * into a new PDFDocument, so they check what was written rather than in-memory state. A failure is
 * checked by matching the wrapper's ErrorMessage against the strings OwnMessages pulls from that
 * wrapper's own ERROR_MSG fields, so the refusal must come from the class that was called.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Evrinex.MultiPlatformSDK.Embed.FormFields;
using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;
using iTextSharp.text.pdf;
using Xunit;

namespace Evrinex.MultiPlatformSDK.Embed.Tests
{
    /// <summary>
    /// SigningTests reuses Place and OwnMessages for signature fields and for PDFSign.
    /// </summary>
    public class FormFieldTests
    {
        /// <summary>
        /// Sets the metadata Add reads to position a widget, always on page 1, with the rectangle
        /// given as a start point plus width and height. A caller that needs another page
        /// overwrites PageNumber after this call, as the refused-add test does; a wrapper that is
        /// only looked up by name can skip this and set FieldName alone.
        /// </summary>
        internal static void Place(PDFFormField field, string name, float x, float y, float width, float height)
        {
            field.Metadata.FieldName = name;
            field.Metadata.PageNumber = 1;
            field.Metadata.StartingX = x;
            field.Metadata.StartingY = y;
            field.Metadata.Width = width;
            field.Metadata.Height = height;
        }

        /// <summary>
        /// The error messages a class declares (its ERROR_MSG_ members).
        /// </summary>
        public static string[] OwnMessages(object owner)
        {
            // Reflects over the non-public static and instance fields of the runtime type whose
            // names start with ERROR_MSG, and reads each one as a string; a static field is read
            // with a null target. Private fields of base classes are not returned by this
            // reflection call, so only messages visible on the concrete type count as the class's
            // own.
            return owner.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)
                .Where(field => field.Name.StartsWith("ERROR_MSG")).Select(field => field.GetValue(field.IsStatic ? null : owner) as string).ToArray();
        }

        /// <summary>
        /// Two text boxes, a check box, a radio group of three with the first checked, a list box
        /// and a combo box.
        /// </summary>
        private static PDFDocument MakeFormDocument()
        {
            var document = new PDFDocument(TestPdfs.MakeBlankPdf());
            var text = new PDFTextBoxField(document);
            Place(text, "Name", 50, 50, 200, 20);
            text.Metadata.Tooltip = "Your name";
            text.Style.BorderStyle = BorderStyles.Solid;
            text.Style.BorderColor = System.Drawing.Color.Blue;
            // Each Add is asserted here, so a failure surfaces with the field's own ErrorMessage
            // instead of as a mismatch in a caller's later assertions.
            Assert.True(text.Add(), text.ErrorMessage);
            // FilledAndSelectedValuesReadBack reads this box back as Notes, with GetValue giving
            // the default text and IsMultiline true.
            var notes = new PDFTextBoxField(document) { IsMultiline = true, DefaultValue = "Line one" };
            Place(notes, "Notes", 300, 50, 200, 60);
            Assert.True(notes.Add(), notes.ErrorMessage);
            var check = new PDFCheckBoxField(document) { ExportValue = "Yes" };
            Place(check, "Agree", 50, 150, 20, 20);
            Assert.True(check.Add(), check.ErrorMessage);
            // All three buttons share the name Choice, so each Add joins the same radio group at a
            // new x. Only One is checked by default, which reads back as the states /One, /Off,
            // /Off.
            foreach (var (value, x) in new[] { ("One", 50f), ("Two", 100f), ("Three", 150f) })
            {
                var radio = new PDFRadioButtonField(document) { ExportValue = value, CheckedByDefault = value == "One" };
                Place(radio, "Choice", x, 200, 20, 20);
                Assert.True(radio.Add(), radio.ErrorMessage);
            }

            // Multiple selection lets the later SelectItems call choose Red and Blue together; a
            // single-selection list refuses that in RemovedItemsAndDeletedFieldsAreGone.
            var list = new PDFListBoxField(document) { AllowMultipleSelection = true };
            Place(list, "Colors", 50, 250, 150, 60);
            foreach (var item in new[] { "Red", "Green", "Blue" })
            {
                // The display text is the key and its lower-case form the export value, e.g. Red
                // gives red, so GetSelectedItems later returns red and blue.
                Assert.True(list.AddItem(item, item.ToLower()), list.ErrorMessage);
            }

            Assert.True(list.Add(), list.ErrorMessage);
            var combo = new PDFComboBoxField(document);
            Place(combo, "Size", 300, 250, 150, 20);
            foreach (var item in new[] { "Small", "Medium", "Large" })
            {
                // The export value is the first letter, e.g. Medium gives M, which GetSelectedItem
                // returns after SelectItem("Medium", "M").
                Assert.True(combo.AddItem(item, item.Substring(0, 1)), combo.ErrorMessage);
            }

            Assert.True(combo.Add(), combo.ErrorMessage);
            return document;
        }

        [Fact]
        public void AddedFieldsAreListedUnderTheirTypes()
        {
            // Reloading from GetBytes makes the lists below come from the saved file rather than
            // from the object that added the fields.
            var document = new PDFDocument(MakeFormDocument().GetBytes());
            // A copy goes to the temp folder for inspection; nothing reads it back.
            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "FormFieldTests.pdf"), document.GetBytes());

            // The names come back in the order they were added, and the three-widget radio group
            // is listed once.
            Assert.Equal(new[] { "Name", "Notes" }, document.GetFieldList(FieldTypes.TextBox));
            Assert.Equal(new[] { "Agree" }, document.GetFieldList(FieldTypes.CheckBox));
            Assert.Equal(new[] { "Choice" }, document.GetFieldList(FieldTypes.RadioButton));
            Assert.Equal(new[] { "Colors" }, document.GetFieldList(FieldTypes.ListBox));
            Assert.Equal(new[] { "Size" }, document.GetFieldList(FieldTypes.ComboBox));
            // Adding unchecked buttons leaves the first one the group's only selection.
            var radio = new PDFRadioButtonField(document);
            radio.Metadata.FieldName = "Choice";
            // GetValue looks the group up by name only, so this wrapper needs no placement.
            Assert.Equal("One", radio.GetValue());
            // States gives the /As name of each widget in order: the checked widget carries its
            // export value and the others /Off.
            Assert.Equal(new[] { "/One", "/Off", "/Off" }, States(document, "Choice"));

            // So does an unchecked unison button. A button that repeats a value renumbers the
            // group, and SetState then finds a button where Add placed it.
            var unison = new PDFRadioButtonField(document) { ExportValue = "Four", Unison = true };
            Place(unison, "Choice", 200, 200, 20, 20);
            Assert.True(unison.Add(), unison.ErrorMessage);
            Assert.Equal("One", radio.GetValue());
            Assert.Equal(new[] { "/One", "/Off", "/Off", "/Off" }, States(document, "Choice"));
            var repeated = new PDFRadioButtonField(document) { ExportValue = "One" };
            Place(repeated, "Choice", 250, 200, 20, 20);
            Assert.True(repeated.Add(), repeated.ErrorMessage);
            // This wrapper is never added; it only carries the name and rectangle of the repeated
            // button, which SetState uses to find that widget.
            var byPosition = new PDFRadioButtonField(document);
            Place(byPosition, "Choice", 250, 200, 20, 20);
            Assert.True(byPosition.SetState("4"), byPosition.ErrorMessage);
            // Five widgets in all: the three originals, Four, and the repeat at x 250.
            // SetState("4") selects the fifth widget (index 4) and turns every other widget to
            // /Off, so the state names are now positions rather than export values.
            Assert.Equal(new[] { "/Off", "/Off", "/Off", "/Off", "/4" }, States(document, "Choice"));
        }

        private static IEnumerable<string> States(PDFDocument document, string name)
        {
            // Reads the raw appearance state of each widget of the named field through iTextSharp,
            // bypassing the SDK wrappers.
            var buttons = document.GetReader().AcroFields.GetFieldItem(name);
            return Enumerable.Range(0, buttons.Size).Select(index => buttons.GetWidget(index).GetAsName(iTextSharp.text.pdf.PdfName.As).ToString());
        }

        [Fact]
        public void AddedWidgetsJoinTheFieldsThatHaveTheirName()
        {
            // Fields another tool made, one widget each, and a text box border without a style.
            var document = new PDFDocument(TestPdfs.MakeFormPdf(TestPdfs.Password), "owner");
            TestPdfs.EditWidget(document, "Text", widget => widget.GetAsDict(PdfName.Bs).Remove(PdfName.S));
            var list = new PDFListBoxField(document);
            var combo = new PDFComboBoxField(document);
            foreach (var item in new[] { "A", "B" })
            {
                // The export values here are empty strings, unlike the null export values used in
                // RemovedItemsAndDeletedFieldsAreGone.
                list.AddItem(item, "");
                combo.AddItem(item, "");
            }

            // Each wrapper is paired by index with the name of an existing one-widget field, so
            // every Add below becomes a second widget of that field.
            var fields = new PDFFormField[] { new PDFTextBoxField(document), new PDFCheckBoxField(document) { ExportValue = "Yes" }, list, combo };
            var names = new[] { "Text", "Check", "List", "Combo" };
            TestPdfs.WithDecimalComma(() =>
            {
                for (int index = 0; index < fields.Length; index++)
                {
                    // The rectangles step up by 50: y is 300, 350, 400 and 450, each 100 wide and
                    // 20 high.
                    Place(fields[index], names[index], 300, 300 + 50 * index, 100, 20);
                    // ErrorMessage is read by reflection on the runtime type because the array
                    // elements are typed PDFFormField.
                    Assert.True(fields[index].Add(), names[index] + ": " + fields[index].GetType().GetProperty("ErrorMessage").GetValue(fields[index]));
                }
            });

            // Each field is found by its name from the form's field list, with both widgets, and
            // each first widget keeps an appearance of its own size.
            PdfReader reader = document.GetReader();
            // Collects /T from each top-level entry of the AcroForm /Fields array, so a name
            // counts only if its field is listed there directly and not merely reached as a kid.
            // The null-conditional call keeps an entry without /T from breaking the lookup.
            var listed = reader.Catalog.GetAsDict(PdfName.Acroform).GetAsArray(PdfName.Fields).ArrayList
                .Select(field => ((PdfDictionary)PdfReader.GetPdfObject(field)).GetAsString(PdfName.T)?.ToUnicodeString()).ToArray();
            foreach (string name in names)
            {
                Assert.Contains(name, listed);
                AcroFields.Item item = reader.AcroFields.GetFieldItem(name);
                // Two widgets: the one the other tool made plus the one Add appended.
                Assert.Equal(2, item.Size);
                if (name != "Check")
                {
                    // Compares the normalized /Rect width and height of the first widget with
                    // slots 2 and 3 of its normal appearance /BBox. For a w-by-h rectangle the
                    // BBox must hold w and h in those slots, which assumes the box starts at 0, 0.
                    iTextSharp.text.Rectangle rect = PdfReader.GetNormalizedRectangle(item.GetWidget(0).GetAsArray(PdfName.Rect));
                    var box = ((PdfDictionary)PdfReader.GetPdfObject(item.GetWidget(0).GetAsDict(PdfName.Ap).Get(PdfName.N))).GetAsArray(PdfName.Bbox);
                    Assert.Equal(new[] { rect.Width, rect.Height }, new[] { box.GetAsNumber(2).FloatValue, box.GetAsNumber(3).FloatValue });
                }
            }

            // A text box made by the SDK holds its value on a parent; this one has no default
            // value and no flags. A comb widget added to it keeps the read-only flag.
            document = MakeFormDocument();
            var text = new PDFTextBoxField(document);
            text.Metadata.FieldName = "Name";
            // Filling first gives the field a value before /DV and /Ff are removed from its
            // parent.
            Assert.True(text.Fill("Typed"), text.ErrorMessage);
            TestPdfs.EditWidget(document, "Name", widget =>
            {
                widget.GetAsDict(PdfName.Parent).Remove(PdfName.Dv);
                widget.GetAsDict(PdfName.Parent).Remove(PdfName.Ff);
            });
            text = new PDFTextBoxField(document);
            // This Add appends a widget to a field whose parent lacks /DV and /Ff, and it must
            // still succeed.
            Place(text, "Name", 50, 400, 200, 20);
            Assert.True(text.Add(), text.ErrorMessage);
            text = new PDFTextBoxField(document) { CombCharacters = 5 };
            Place(text, "Name", 50, 450, 200, 20);
            text.Metadata.ReadOnly = true;
            Assert.True(text.Add(), text.ErrorMessage);
            // Masking the merged /Ff with FF_READ_ONLY (bit value 1) checks only the read-only
            // bit, so the comb and other flags don't affect the comparison.
            Assert.Equal(PdfFormField.FF_READ_ONLY, document.GetReader().AcroFields.GetFieldItem("Name").GetMerged(0).GetAsNumber(PdfName.Ff).IntValue & PdfFormField.FF_READ_ONLY);
        }

        [Fact]
        public void FilledAndSelectedValuesReadBack()
        {
            var document = MakeFormDocument();
            var text = new PDFTextBoxField(document);
            text.Metadata.FieldName = "Name";
            Assert.True(text.Fill("Hello"), text.ErrorMessage);
            var check = new PDFCheckBoxField(document);
            check.Metadata.FieldName = "Agree";
            // SetState takes the export value the check box was added with.
            Assert.True(check.SetState("Yes"), check.ErrorMessage);
            var radio = new PDFRadioButtonField(document);
            radio.Metadata.FieldName = "Choice";
            // This group was built with distinct export values, so it is set by value here, unlike
            // the positional /4 state after a repeated value.
            Assert.True(radio.SetState("Two"), radio.ErrorMessage);
            var list = new PDFListBoxField(document);
            list.Metadata.FieldName = "Colors";
            // The dictionary keys are display texts and the values are export values; the
            // selection later reads back as the export values red and blue.
            Assert.True(list.SelectItems(new Dictionary<string, string> { { "Red", "red" }, { "Blue", "blue" } }), list.ErrorMessage);
            var combo = new PDFComboBoxField(document);
            combo.Metadata.FieldName = "Size";
            Assert.True(combo.SelectItem("Medium", "M"), combo.ErrorMessage);

            // Every read below goes through a fresh document made from the saved bytes.
            var saved = new PDFDocument(document.GetBytes());
            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "FormFieldTestsFilled.pdf"), saved.GetBytes());
            text = new PDFTextBoxField(saved);
            text.Metadata.FieldName = "Name";
            Assert.Equal("Hello", text.GetValue());
            var notes = new PDFTextBoxField(saved);
            notes.Metadata.FieldName = "Notes";
            Assert.Equal("Line one", notes.GetValue());
            Assert.True(notes.IsMultiline);
            check = new PDFCheckBoxField(saved);
            check.Metadata.FieldName = "Agree";
            Assert.Equal("Yes", check.GetValue());
            // GetStates lists on-states only: the check box has the single state Yes, and the
            // radio group has its three export values in widget order.
            Assert.Equal(new[] { "Yes" }, check.GetStates());
            radio = new PDFRadioButtonField(saved);
            radio.Metadata.FieldName = "Choice";
            Assert.Equal("Two", radio.GetValue());
            Assert.Equal(new[] { "One", "Two", "Three" }, radio.GetStates());
            list = new PDFListBoxField(saved);
            list.Metadata.FieldName = "Colors";
            // GetItems keys are the display texts, in the order they were added.
            Assert.Equal(new[] { "Red", "Green", "Blue" }, list.GetItems().Keys);
            Assert.Equal(new[] { "red", "blue" }, list.GetSelectedItems());
            combo = new PDFComboBoxField(saved);
            combo.Metadata.FieldName = "Size";
            Assert.Equal(new[] { "Small", "Medium", "Large" }, combo.GetItems().Keys);
            Assert.Equal("M", combo.GetSelectedItem());
            // A second call on the same instance gives the document's items again.
            Assert.Equal(new[] { "Red", "Green", "Blue" }, list.GetItems().Keys);
            Assert.Equal(new[] { "Small", "Medium", "Large" }, combo.GetItems().Keys);
        }

        [Fact]
        public void RemovedItemsAndDeletedFieldsAreGone()
        {
            var document = new PDFDocument(TestPdfs.MakeBlankPdf());
            var list = new PDFListBoxField(document);
            Place(list, "Colors", 50, 250, 150, 60);
            var combo = new PDFComboBoxField(document);
            Place(combo, "Size", 300, 250, 150, 20);
            foreach (var item in new[] { "Red", "Green", "Blue" })
            {
                // Without an export value, the display text is the export value.
                list.AddItem(item, item == "Blue" ? null : item);
                combo.AddItem(item, item == "Blue" ? null : item);
            }

            // Green is removed before Add, so only two items are written; Values below read Red
            // and Blue, and the second comes from a null export value.
            Assert.True(list.RemoveItem("Green") && combo.RemoveItem("Green"));
            Assert.True(list.Add(), list.ErrorMessage);
            Assert.True(combo.Add(), combo.ErrorMessage);
            list.Metadata.FieldName = "Colors";
            combo.Metadata.FieldName = "Size";
            // A single-selection list refuses two items and leaves the document as it was.
            Assert.False(list.SelectItems(new Dictionary<string, string> { { "Red", "Red" }, { "Blue", "Blue" } }));
            // The refusal message must be one of PDFListBoxField's own ERROR_MSG strings.
            Assert.Contains(list.ErrorMessage, OwnMessages(list));
            // GetItems values are the export values, read from the document.
            Assert.Equal(new[] { "Red", "Blue" }, list.GetItems().Values);
            Assert.Equal(new[] { "Red", "Blue" }, combo.GetItems().Values);

            document = MakeFormDocument();
            var fields = new PDFFormField[]
            {
                new PDFTextBoxField(document), new PDFCheckBoxField(document), new PDFRadioButtonField(document),
                new PDFListBoxField(document), new PDFComboBoxField(document),
            };
            var names = new[] { "Name", "Agree", "Choice", "Colors", "Size" };
            // Each wrapper gets only a name, and Delete finds the existing field by it.
            for (int index = 0; index < fields.Length; index++)
            {
                fields[index].Metadata.FieldName = names[index];
                Assert.True(fields[index].Delete(), names[index]);
            }

            // After reload only Notes remains, and the three-widget radio group is gone after a
            // single Delete of Choice.
            var saved = new PDFDocument(document.GetBytes());
            Assert.Equal(new[] { "Notes" }, saved.GetFieldList(FieldTypes.TextBox));
            foreach (var type in new[] { FieldTypes.CheckBox, FieldTypes.RadioButton, FieldTypes.ListBox, FieldTypes.ComboBox })
            {
                Assert.Empty(saved.GetFieldList(type));
            }
        }

        [Fact]
        public void AddIsRefusedForATakenNameAMissingPageOrNoName()
        {
            var document = MakeFormDocument();
            var fields = new PDFFormField[]
            {
                new PDFTextBoxField(document), new PDFCheckBoxField(document) { ExportValue = "On" }, new PDFRadioButtonField(document) { ExportValue = "On" },
                new PDFListBoxField(document), new PDFComboBoxField(document),
            };
            foreach (var field in fields)
            {
                // There are three refusals per field type: a name already used by another field
                // (text boxes try Agree, the check box; the others try Name, a text box), page 2
                // of a one-page document, and an empty name. The same wrapper is reused, so each
                // case resets all placement through Place and then PageNumber.
                foreach (var (name, page) in new[] { (field is PDFTextBoxField ? "Agree" : "Name", 1), ("Other", 2), ("", 1) })
                {
                    Place(field, name, 50, 400, 100, 20);
                    field.Metadata.PageNumber = page;
                    Assert.False(field.Add(), field.GetType().Name + " " + name);
                    // The message must come from the concrete field class's own ERROR_MSG strings.
                    Assert.Contains((string)field.GetType().GetProperty("ErrorMessage").GetValue(field), OwnMessages(field));
                }
            }
        }

        [Fact]
        public void MetadataAndStyleAreWrittenAndReadOnlyRefusesFill()
        {
            var document = new PDFDocument(TestPdfs.MakeBlankPdf());
            var text = new PDFTextBoxField(document) { DefaultValue = "Fixed" };
            Place(text, "Locked", 50, 50, 200, 20);
            text.Metadata.Tooltip = "Tip";
            text.Metadata.ReadOnly = true;
            text.Metadata.Required = true;
            text.Metadata.Visibility = VisibilityOptions.VisiblePrintDisabled;
            text.Metadata.Orientation = OrientationOptions.NinetyDegrees;
            text.Style.FontFace = FontFaces.Courier;
            text.Style.FontSize = 10;
            text.Style.FillColor = System.Drawing.Color.Yellow;
            Assert.True(text.Add(), text.ErrorMessage);

            // GetMerged(0) merges the field dictionary with its first widget, so field flags and
            // widget keys are read from one dictionary.
            var merged = document.GetReader().AcroFields.GetFieldItem("Locked").GetMerged(0);
            int flags = merged.GetAsNumber(iTextSharp.text.pdf.PdfName.Ff).IntValue;
            // Ff bits 1 and 2 are read-only and required; masking with 3 ignores the higher flags,
            // so this field must give 1 | 2 = 3.
            Assert.Equal(iTextSharp.text.pdf.PdfFormField.FF_READ_ONLY | iTextSharp.text.pdf.PdfFormField.FF_REQUIRED, flags & 3);
            // VisiblePrintDisabled must leave the annotation /F print flag clear, and a missing /F
            // counts as 0.
            Assert.Equal(0, (merged.GetAsNumber(iTextSharp.text.pdf.PdfName.F)?.IntValue ?? 0) & iTextSharp.text.pdf.PdfAnnotation.FLAGS_PRINT);
            Assert.Equal("Tip", merged.GetAsString(iTextSharp.text.pdf.PdfName.Tu).ToUnicodeString());
            // NinetyDegrees is stored as /R 90 in the widget's /MK dictionary.
            Assert.Equal(90, merged.GetAsDict(iTextSharp.text.pdf.PdfName.Mk).GetAsNumber(iTextSharp.text.pdf.PdfName.R).IntValue);
            // The font size appears in the default appearance string as the operand of Tf.
            Assert.Contains("10 Tf", merged.GetAsString(iTextSharp.text.pdf.PdfName.Da).ToString());

            text = new PDFTextBoxField(document);
            text.Metadata.FieldName = "Locked";
            // Fill is refused on the read-only field, and GetValue still returns the default
            // value.
            Assert.False(text.Fill("Changed"));
            Assert.Contains(text.ErrorMessage, OwnMessages(text));
            Assert.Equal("Fixed", text.GetValue());
        }

        [Fact]
        public void CallsOnAMissingFieldFailWithTheirOwnMessage()
        {
            var document = MakeFormDocument();
            var text = new PDFTextBoxField(document);
            var check = new PDFCheckBoxField(document);
            var radio = new PDFRadioButtonField(document);
            var list = new PDFListBoxField(document);
            var combo = new PDFComboBoxField(document);
            foreach (var field in new PDFFormField[] { text, check, radio, list, combo })
            {
                field.Metadata.FieldName = "Missing";
            }

            // Each call reports failure in its own way: bool methods return false and getters
            // return null.
            Assert.False(text.Fill("x"));
            Assert.Null(check.GetValue());
            Assert.False(radio.SetState("One"));
            Assert.Null(list.GetSelectedItems());
            Assert.Null(combo.GetSelectedItem());
            foreach (var field in new PDFFormField[] { text, check, radio, list, combo })
            {
                Assert.Contains((string)field.GetType().GetProperty("ErrorMessage").GetValue(field), OwnMessages(field));
            }

            // Name exists but is a text box, so SetState on it through a check box wrapper must
            // fail with a check box message.
            check.Metadata.FieldName = "Name";
            Assert.False(check.SetState("Yes"));
            Assert.Contains(check.ErrorMessage, OwnMessages(check));
        }
    }
}
