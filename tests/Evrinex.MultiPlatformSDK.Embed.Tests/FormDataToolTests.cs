/*
 * Drives the tool's main form without clicks: it sets the private _pdfPath and calls the private
 * OpenPDFFile through reflection, then reads the private list view, text box and message fields by
 * name. The test fixes the listing format, one row per field numbered from 1 with name, type,
 * value and options, and checks the XML copy under the common application data folder. It then
 * opens a file that is no PDF, closing the error dialog with a timer, and checks that the path and
 * the rows are cleared.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using pDoc_FormData_Tool;
using Xunit;

namespace Evrinex.MultiPlatformSDK.Embed.Tests
{
    /// <summary>
    /// Drives the tool's main window as its Browse button does; needs an X display (Xvfb).
    /// </summary>
    public class FormDataToolTests
    {
        /// <summary>
        /// GetField returns null for a name the form lacks, so renaming a form field breaks this
        /// test at run time with a NullReferenceException, not at compile time.
        /// </summary>
        private static object Member(frmpDocFormDataTool form, string name)
        {
            return typeof(frmpDocFormDataTool).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(form);
        }

        [Fact]
        public void ListsFieldsInTypeOrderAndSavesThemAsXml()
        {
            string path = Path.Combine(Path.GetTempPath(), "FormDataToolListing.pdf");
            File.WriteAllBytes(path, TestPdfs.MakeFormPdf());
            using (var form = new frmpDocFormDataTool())
            {
                typeof(frmpDocFormDataTool).GetField("_pdfPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, path);
                // Opened twice: the second listing replaces the first and numbers from 1 again.
                for (int open = 0; open < 2; open++)
                {
                    typeof(frmpDocFormDataTool).GetMethod("OpenPDFFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { path });
                }

                // Each row becomes its sub-item texts joined by "|" (number, name, type, value,
                // options), so a whole row compares as one string.
                var rows = ((ListView)Member(form, "lvwFormFieldInfo")).Items.Cast<ListViewItem>()
                    .Select(item => string.Join("|", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text))).ToArray();
                // The multiline value appears in the list with its line break as a space, while
                // the XML below keeps the "\n".
                Assert.Equal(new[]
                {
                    "1|Text|Text Box|Hello|",
                    "2|Notes|Text Box (Multiline)|Line one Line two|",
                    "3|Radio|Radio Button|Off|One",
                    "4|Check|Check Box|Off|Yes",
                    "5|List|List Box|A|A, B",
                    "6|Combo|Combo Box|A|A, B",
                    "7|SignedSig|Signature|Signed Signature|Test Signer",
                    "8|UnsignedSig|Signature|Unsigned Signature|",
                }, rows);
                Assert.Equal(path, ((TextBox)Member(form, "txtPDFPath")).Text);

                // The XML takes the PDF's file name with an .xml extension, in a "pDoc FormData
                // Tool" folder under CommonApplicationData.
                string xmlPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "pDoc FormData Tool", "FormDataToolListing.xml");
                var saved = XDocument.Load(xmlPath).Root.Elements("Field")
                    .Select(field => string.Join("|", field.Elements().Select(element => element.Name + "=" + element.Value))).ToArray();
                // saved[1] and saved[6] are Notes and SignedSig, in the same order as the list
                // rows above.
                Assert.Equal(8, saved.Length);
                Assert.Equal("FieldName=Notes|FieldType=Text Box (Multiline)|FieldValue=Line one\nLine two|FieldOptions=", saved[1]);
                Assert.Equal("FieldName=SignedSig|FieldType=Signature|FieldValue=Signed Signature|FieldOptions=Test Signer", saved[6]);

                // A file that is no PDF says so, and leaves neither its path nor the last listing.
                string badPath = Path.Combine(Path.GetTempPath(), "FormDataToolNoPdf.pdf");
                File.WriteAllText(badPath, "no PDF");
                var messages = new System.Collections.Generic.List<string>();
                // OpenPDFFile blocks in a modal dialog, and a WinForms timer ticks only inside
                // that dialog's message loop. Every 200 ms it gathers the string fields of each
                // open form other than the main one and closes that form, so Invoke can return.
                using (var closer = new Timer { Interval = 200 })
                {
                    closer.Tick += (sender, e) =>
                    {
                        foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(open => open != form).ToArray())
                        {
                            messages.AddRange(dialog.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(field => field.GetValue(dialog)).OfType<string>());
                            dialog.Close();
                        }
                    };
                    closer.Start();
                    typeof(frmpDocFormDataTool).GetMethod("OpenPDFFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { badPath });
                }

                // MSG_BAD_DOC is read from the main form and must match one of the strings
                // gathered from the dialog.
                Assert.Contains(Member(form, "MSG_BAD_DOC"), messages);
                Assert.Equal("", ((TextBox)Member(form, "txtPDFPath")).Text);
                Assert.Empty(((ListView)Member(form, "lvwFormFieldInfo")).Items);
            }
        }
    }
}
