/*
 * Loads a PDF, lists its form fields in a five-column owner-drawn list view and writes the same
 * data as an XML file under the common application data folder. On load the form tries a sample
 * file beside the executable, and Browse picks any other file. OpenPDFFile reads the bytes, builds
 * a PDFDocument (asking for a password in a loop when the library reports an encrypted document)
 * and passes it to GetFormFieldInfo. That method resets the XML state and the list, then walks the
 * field types in a fixed order and calls one reader per field name. Every reader ends in
 * UpdateFormFieldInfo, which adds a Field element to the shared root and a row to the list.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;
using Evrinex.MultiPlatformSDK.Embed.PDFVerfier;
using Evrinex.MultiPlatformSDK.Embed.FormFields;

namespace pDoc_FormData_Tool
{
	public class frmpDocFormDataTool : System.Windows.Forms.Form
	{
		/// <summary>
		/// Looked for in the entry assembly's folder at load time; if it is missing the form opens
		/// empty with no message.
		/// </summary>
		private const string DEFAULT_PDF_DOC = "pDoc Sample Document.pdf";
		private const string FILE_FILTER = "PDF Files|*.pdf";
		private const string BROWSE_PDF_TITLE = "Select a PDF file";
		private const string FONTNAME = "Tahoma";
		/// <summary>
		/// Used twice: as the Field Value text of signature rows and as the marker
		/// lvwFormFieldInfo_DrawSubItem matches to draw those cells in italic, so the two must stay
		/// the same string.
		/// </summary>
		private const string UNSIGNED_SIG_SUBITEM = "Unsigned Signature";
		private const string SIGNED_SIG_SUBITEM = "Signed Signature";
		private const string CAPTION = "pDoc FormData Tool";
		/// <summary>
		/// Compared for exact equality with the library's exception message; it is the only way an
		/// encrypted document is told apart from a broken one.
		/// </summary>
		private const string SECURE_DOC_EXCEPTION = "Bad user password";
		private const string MSG_BAD_DOC = "PDF document load failed, Invalid document may have been provided.";
		private const string MSG_BAD_PASSWORD = "The password provided is invalid.";

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblSelectPDFFile;
		private System.Windows.Forms.TextBox txtPDFPath;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Label lblFormFieldInfo;
		private System.Windows.Forms.ListView lvwFormFieldInfo;
		private System.Windows.Forms.ColumnHeader clnNumber;
		private System.Windows.Forms.ColumnHeader clnFieldName;
		private System.Windows.Forms.ColumnHeader clnFieldType;
		private System.Windows.Forms.ColumnHeader clnFieldValue;
		private System.Windows.Forms.ColumnHeader clnOptions;
		private System.Windows.Forms.Label lblNote;
		private System.Windows.Forms.Label lblNoteInfo;
		
		/// <summary>
		/// Replaced with a new document for each loaded PDF; it is saved as one file per PDF.
		/// </summary>
		private XmlDocument _xmlDoc;
        /// <summary>
        /// Root FieldInfo element collecting one Field per form field; it is non-null only while
        /// GetFormFieldInfo runs, so UpdateFormFieldInfo works only inside that pass.
        /// </summary>
        private XmlElement _fieldInfoElement;
        private XmlElement _fieldElement;
        /// <summary>
        /// Read directly by every per-type reader rather than passed to them, so it must be
        /// assigned before GetFormFieldInfo runs, as OpenPDFFile does.
        /// </summary>
        private PDFDocument _pdfDocument;
        /// <summary>
        /// Supplies the XML file name, so it must hold the path of the document being read when
        /// GetFormFieldInfo saves.
        /// </summary>
        private string _pdfPath = string.Empty;
        
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmpDocFormDataTool));
			this.lblSelectPDFFile = new System.Windows.Forms.Label();
			this.txtPDFPath = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.lblFormFieldInfo = new System.Windows.Forms.Label();
			this.lvwFormFieldInfo = new System.Windows.Forms.ListView();
			this.clnNumber = new System.Windows.Forms.ColumnHeader("(none)");
			this.clnFieldName = new System.Windows.Forms.ColumnHeader();
			this.clnFieldType = new System.Windows.Forms.ColumnHeader();
			this.clnFieldValue = new System.Windows.Forms.ColumnHeader();
			this.clnOptions = new System.Windows.Forms.ColumnHeader();
			this.lblNote = new System.Windows.Forms.Label();
			this.lblNoteInfo = new System.Windows.Forms.Label();
			this.SuspendLayout() ;
			// 
			// lblSelectPDFFile
			// 
			this.lblSelectPDFFile.Location = new System.Drawing.Point(19, 21);
			this.lblSelectPDFFile.Name = "lblSelectPDFFile";
			this.lblSelectPDFFile.Size = new System.Drawing.Size(81, 13);
			this.lblSelectPDFFile.TabIndex = 0;
			this.lblSelectPDFFile.Text = "Select PDF File:";
			// 
			// txtPDFPath
			// 
			this.txtPDFPath.BackColor = System.Drawing.SystemColors.Control;
			this.txtPDFPath.Location = new System.Drawing.Point(98, 19);
			this.txtPDFPath.Name = "txtPDFPath";
			this.txtPDFPath.ReadOnly = true;
			this.txtPDFPath.Size = new System.Drawing.Size(562, 21);
			this.txtPDFPath.TabIndex = 2;
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(666, 16);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(106, 26);
			this.btnBrowse.TabIndex = 1;
			this.btnBrowse.Text = "Browse";
			this.btnBrowse.UseVisualStyleBackColor = true;
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// lblFormFieldInfo
			// 
			this.lblFormFieldInfo.AutoSize = true;
			this.lblFormFieldInfo.Font = new System.Drawing.Font(FONTNAME, 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblFormFieldInfo.Location = new System.Drawing.Point(20, 66);
			this.lblFormFieldInfo.Name = "lblFormFieldInfo";
			this.lblFormFieldInfo.Size = new System.Drawing.Size(152, 13);
			this.lblFormFieldInfo.TabIndex = 3;
			this.lblFormFieldInfo.Text = "Form Field(s) Information";
			// 
			// lvwFormFieldInfo
			// 
			this.lvwFormFieldInfo.AllowDrop = true;
			this.lvwFormFieldInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.lvwFormFieldInfo.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.clnNumber,
            this.clnFieldName,
            this.clnFieldType,
            this.clnFieldValue,
            this.clnOptions});
			this.lvwFormFieldInfo.Font = new System.Drawing.Font(FONTNAME, 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lvwFormFieldInfo.FullRowSelect = true;
			this.lvwFormFieldInfo.GridLines = true;
			this.lvwFormFieldInfo.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvwFormFieldInfo.Location = new System.Drawing.Point(22, 90);
			this.lvwFormFieldInfo.MultiSelect = false;
			this.lvwFormFieldInfo.Name = "lvwFormFieldInfo";
			this.lvwFormFieldInfo.OwnerDraw = true;
			this.lvwFormFieldInfo.Size = new System.Drawing.Size(750, 227);
			this.lvwFormFieldInfo.TabIndex = 3;
			this.lvwFormFieldInfo.UseCompatibleStateImageBehavior = false;
			this.lvwFormFieldInfo.View = System.Windows.Forms.View.Details;
			this.lvwFormFieldInfo.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.lvwFormFieldInfo_DrawColumnHeader);
			this.lvwFormFieldInfo.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.lvwFormFieldInfo_DrawSubItem);
			// 
			// clnNumber
			// 
			this.clnNumber.Text = "Number";
			this.clnNumber.Width = 50;
			// 
			// clnFieldName
			// 
			this.clnFieldName.Text = "Field Name";
			this.clnFieldName.Width = 150;
			// 
			// clnFieldType
			// 
			this.clnFieldType.Text = "Field Type";
			this.clnFieldType.Width = 115;
			// 
			// clnFieldValue
			// 
			this.clnFieldValue.Text = "Field Value";
			this.clnFieldValue.Width = 200;
			// 
			// clnOptions
			// 
			this.clnOptions.Text = "Options";
			this.clnOptions.Width = 260;
			// 
			// lblNote
			// 
			this.lblNote.AutoSize = true;
			this.lblNote.Font = new System.Drawing.Font(FONTNAME, 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblNote.Location = new System.Drawing.Point(19, 334);
			this.lblNote.Name = "lblNote";
			this.lblNote.Size = new System.Drawing.Size(36, 13);
			this.lblNote.TabIndex = 4;
			this.lblNote.Text = "Note:";
			// 
			// lblNoteInfo
			// 
			this.lblNoteInfo.AutoSize = true;
			this.lblNoteInfo.Location = new System.Drawing.Point(59, 335);
			this.lblNoteInfo.Name = "lblNoteInfo";
			this.lblNoteInfo.Size = new System.Drawing.Size(421, 13);
			this.lblNoteInfo.TabIndex = 5;
			this.lblNoteInfo.Text = "The field value \"Off\" indicates the unchecked state for check boxes and radio butto" +
    "ns.";
			// 
			// frmpDocFormDataTool
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(794, 371);
			this.Controls.Add(this.lblNoteInfo);
			this.Controls.Add(this.lblNote);
			this.Controls.Add(this.lvwFormFieldInfo);
			this.Controls.Add(this.lblFormFieldInfo);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.txtPDFPath);
			this.Controls.Add(this.lblSelectPDFFile);
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font(FONTNAME, 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmpDocFormDataTool";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "PDF Form Field Data";
			this.Load += new System.EventHandler(this.frmpDocFormDataTool_Load);
			this.Resize += new System.EventHandler(this.frmpDocFormDataTool_Resize);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public frmpDocFormDataTool()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Builds the sample path from the entry assembly's directory plus DEFAULT_PDF_DOC; only IO
		/// errors are caught here because OpenPDFFile reports its own.
		/// </summary>
		private void frmpDocFormDataTool_Load(object sender, System.EventArgs e)
		{
			try
			{
				_pdfPath = System.Reflection.Assembly.GetEntryAssembly().Location;
				_pdfPath = System.IO.Path.GetDirectoryName(_pdfPath);
				_pdfPath = System.IO.Path.Combine(_pdfPath ,DEFAULT_PDF_DOC);
                if (!(System.IO.File.Exists(_pdfPath)))
                {
                    return;
                }
                OpenPDFFile(_pdfPath);
			}
			catch (System.IO.IOException ex)
			{
			    ShowMessage(ex.Message, true);
			}
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			try
			{
				OpenFileDialog fileDialog = new OpenFileDialog();
				fileDialog.Filter = FILE_FILTER;
				fileDialog.Title = BROWSE_PDF_TITLE;
				DialogResult result = fileDialog.ShowDialog();
				if (result == DialogResult.OK) 
				{
					// A missing file gets an information icon rather than an error icon, and the
					// current document stays shown.
					bool fileExists = System.IO.File.Exists(fileDialog.FileName);
					if (fileExists == false)
					{
						ShowMessage(MSG_BAD_DOC, false);
						return;
					}
                    // Set before OpenPDFFile so the saved XML file takes this PDF's name.
                    _pdfPath = fileDialog.FileName;
					OpenPDFFile(_pdfPath);
				}
			}
			catch (System.IO.IOException ex)
			{
				ShowMessage(ex.Message, true);
			}
		}

		/// <summary>
		/// Draws each header on a light grey fill with underlined text, at 9 points normally and 12
		/// when the form is maximized, matching the body cells.
		/// </summary>
		private void lvwFormFieldInfo_DrawColumnHeader(object sender, System.Windows.Forms.DrawListViewColumnHeaderEventArgs e)
		{			
			using (StringFormat sf = new StringFormat())
			{
				int fontSize = 9;
				if (this.WindowState == FormWindowState.Maximized)
				{
					fontSize = 12;
				}
				sf.Alignment = StringAlignment.Near;
				using (Font f = new System.Drawing.Font(FONTNAME, fontSize, FontStyle.Underline))
				{
					using (System.Drawing.SolidBrush backBrush = new SolidBrush(Color.FromArgb(245, 245, 245)))
					{
						e.Graphics.FillRectangle(backBrush, e.Bounds);
					}
					e.Graphics.DrawString(e.Header.Text, f, Brushes.Black, e.Bounds, sf);
				}
			}
		}

		/// <summary>
		/// Signature status cells are drawn in italic and every other cell in regular text; the
		/// match is a case-sensitive comparison against the two signature constants.
		/// </summary>
		private void lvwFormFieldInfo_DrawSubItem(object sender, System.Windows.Forms.DrawListViewSubItemEventArgs e)
		{			
			using (StringFormat sf = new StringFormat())
			{
				int fontSize = 9;
				if (this.WindowState == FormWindowState.Maximized)
				{
					fontSize = 12;
				}
				sf.Alignment = StringAlignment.Near;
				if ((string.Compare(e.SubItem.Text, UNSIGNED_SIG_SUBITEM) == 0)
					|| (string.Compare(e.SubItem.Text, SIGNED_SIG_SUBITEM) == 0))
				{
					using (Font f = new System.Drawing.Font(FONTNAME, fontSize, FontStyle.Italic))
					{
						e.Graphics.FillRectangle(Brushes.White, e.Bounds);
						e.Graphics.DrawString(e.SubItem.Text, f, Brushes.Black, e.Bounds, sf);
					}
				}
				else
				{
					using (Font f = new System.Drawing.Font(FONTNAME, fontSize, FontStyle.Regular))
					{
						e.Graphics.FillRectangle(Brushes.White, e.Bounds);
						e.Graphics.DrawString(e.SubItem.Text, f, Brushes.Black, e.Bounds, sf);
					}
				}
			}						
		}

		/// <summary>
		/// Splits the list width into fixed shares; for a width of 750 the columns become 60, 112,
		/// 112, 150 and 300, which sum to 734. The list is hidden while columns, notes and font
		/// change, then shown and the form refreshed once.
		/// </summary>
		private void frmpDocFormDataTool_Resize(object sender, System.EventArgs e)
		{
			lvwFormFieldInfo.Visible = false;			
			int lvwWidth = lvwFormFieldInfo.Width;
			lvwFormFieldInfo.Columns[0].Width = (int)(lvwWidth * 0.08);
			lvwFormFieldInfo.Columns[1].Width = (int)(lvwWidth * 0.15);
			lvwFormFieldInfo.Columns[2].Width = (int)(lvwWidth * 0.15);
			lvwFormFieldInfo.Columns[3].Width = (int)(lvwWidth * 0.20);
			lvwFormFieldInfo.Columns[4].Width = (int)(lvwWidth * 0.40);
			// Keeps both note labels 10 pixels below the list, with the note text starting at the
			// right edge of the "Note:" label.
			lblNote.Location = new System.Drawing.Point(lblNote.Location.X, lvwFormFieldInfo.Bottom + 10);
			lblNoteInfo.Location = new System.Drawing.Point(lblNote.Right, lvwFormFieldInfo.Bottom + 10);
			int fontSize = 9;			
			if (this.WindowState == System.Windows.Forms.FormWindowState.Maximized)
			{
				fontSize = 12;
			}
			// A new Font is built on every resize, so the one it replaces is disposed after the
			// swap.
			System.Drawing.Font previousFont = lvwFormFieldInfo.Font;
			lvwFormFieldInfo.Font = new System.Drawing.Font(FONTNAME, fontSize);
			previousFont.Dispose();
			lvwFormFieldInfo.Visible = true;
			this.Refresh();
		}

        #region Private Methods

        /// <summary>
        /// The path box is updated only when control reaches the end of the outer try; any
        /// exception outside the inner handlers is shown with its own message.
        /// </summary>
        private void OpenPDFFile(string pdfPath)
        {
            try
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(pdfPath);
                byte[] pdfBytes = System.IO.File.ReadAllBytes(pdfPath);

                if (pdfBytes == null)
                {
                    ShowMessage(MSG_BAD_DOC, true);
                    return;
                }
                // An encrypted document is recognised only when the exception message equals
                // SECURE_DOC_EXCEPTION exactly. Any other exception from this first attempt shows
                // the bad-document message and clears the path box and the list.
                try
                {
					// Get pDoc document without password
                	_pdfDocument = new PDFDocument(pdfBytes);
                	// Fetch and update form field information
                	GetFormFieldInfo(_pdfDocument);
                }
                catch(Exception err)
                {
					// Password protected (encrypted) document
					if (err.Message == SECURE_DOC_EXCEPTION)
					{
						// Repeats until the user cancels, a password opens the document, or an
						// error other than a bad password occurs; a cancel returns with the path
						// box and list left as they were.
						while (true)
						{
							// Prompt for password
							frmOpenPassword frmPassword = new frmOpenPassword();
							DialogResult result = frmPassword.ShowDialog();
							if (result != DialogResult.OK)
							{
								frmPassword.Dispose();
								return;
							}
							// Fetch password entered
							string password = frmPassword.SecurePwd;
							frmPassword.Dispose();
							// Try loading the document with the provided password
							try
							{
			                	_pdfDocument = new PDFDocument(pdfBytes, password);
	                			GetFormFieldInfo(_pdfDocument);
								break;
							}
							catch (Exception pwErr)
							{
								// Wrong password
								if (pwErr.Message == SECURE_DOC_EXCEPTION)
								{
									// A wrong password clears the path box and list, shows an
									// error, and prompts again.
									txtPDFPath.Text = "";
									lvwFormFieldInfo.Items.Clear();
									ShowMessage(MSG_BAD_PASSWORD, true);
									continue;
								};
								break;
							}		
						};
					}
					else
					{
						txtPDFPath.Text = "";
						lvwFormFieldInfo.Items.Clear();
						ShowMessage(MSG_BAD_DOC, true);
						return;
					}
                						        	
                }                
                txtPDFPath.Text = pdfPath;
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message, true);
            }
        }

        /// <summary>
        /// Rows appear grouped by type in this order: text boxes, radio buttons, check boxes, list
        /// boxes, combo boxes, signed and then unsigned signatures. A reader that throws ends the
        /// pass, so later fields are neither listed nor saved.
        /// </summary>
        private void GetFormFieldInfo(PDFDocument document)
        {
            try
            {
                // Prepare XML document
                if (_xmlDoc != null)
                {
                    _xmlDoc = null;
                }
                if (_fieldInfoElement != null)
                {
                    _fieldInfoElement = null;
                }
                _xmlDoc = new XmlDocument();
                _fieldInfoElement = _xmlDoc.CreateElement("FieldInfo");
                List<string> fieldList = null;
                // Walks a copy of the items, because removing items from the live collection while
                // enumerating it would throw.
                foreach (ListViewItem item in new System.Collections.ArrayList(lvwFormFieldInfo.Items))
                {
                    item.Remove();
                }

                // Loop through all form field types
                fieldList = document.GetFieldList(FieldTypes.TextBox);
                // A null or empty list for a type just skips that type.
                if (fieldList != null && fieldList.Count > 0)
                {
                    for (int index = 0; index < fieldList.Count; index++)
                    {
                        GetTextBoxInfo(fieldList[index]);
                    }
                }
                fieldList = document.GetFieldList(FieldTypes.RadioButton);
                if (fieldList != null && fieldList.Count > 0)
                {
                    for (int index = 0; index < fieldList.Count; index++)
                    {
                        GetRadioButtonInfo(fieldList[index]);
                    }
                }
                fieldList = document.GetFieldList(FieldTypes.CheckBox);
                if (fieldList != null && fieldList.Count > 0)
                {
                    for (int index = 0; index < fieldList.Count; index++)
                    {
                        GetCheckBoxInfo(fieldList[index]);
                    }
                }
                fieldList = document.GetFieldList(FieldTypes.ListBox);
                if (fieldList != null && fieldList.Count > 0)
                {
                    for (int index = 0; index < fieldList.Count; index++)
                    {
                        GetListBoxInfo(fieldList[index]);
                    }
                }
                fieldList = document.GetFieldList(FieldTypes.ComboBox);
                if (fieldList != null && fieldList.Count > 0)
                {
                    for (int index = 0; index < fieldList.Count; index++)
                    {
                        GetComboBoxInfo(fieldList[index]);
                    }
                }
                fieldList = document.GetFieldList(FieldTypes.SignedSignature);
                if (fieldList != null && fieldList.Count > 0)
                {
                    for (int index = 0; index < fieldList.Count; index++)
                    {
                        GetSignedSignatureInfo(fieldList[index]);
                    }
                }
                fieldList = document.GetFieldList(FieldTypes.UnsignedSignature);
                if (fieldList != null && fieldList.Count > 0)
                {
                    for (int index = 0; index < fieldList.Count; index++)
                    {
                        GetUnsignedSignatureInfo(fieldList[index]);
                    }
                }
                // Save XML document
                _xmlDoc.AppendChild(_fieldInfoElement);
                // The folder is created on first use, so saving works on a machine that never ran
                // the tool.
                string pdfInfoFolderPath = GetAppDataFolderPath();
                if (!System.IO.Directory.Exists(pdfInfoFolderPath))
                {
                    System.IO.Directory.CreateDirectory(pdfInfoFolderPath);
                }
                pdfInfoFolderPath += "\\";

                // The XML is named after the PDF without its extension, so "Order.pdf" saves as
                // "Order.xml"; PDFs with the same name in different folders write the same file.
                string pdfName = System.IO.Path.GetFileNameWithoutExtension(_pdfPath);
                _xmlDoc.Save(System.IO.Path.Combine(pdfInfoFolderPath, pdfName + ".xml"));
                // Clearing the root after saving ends the pass, and no Field can be added until
                // the next call.
                if (_fieldInfoElement != null)
                {
                    _fieldInfoElement = null;
                }
            }
            catch (Exception ex)
            {
                // On failure the XML is not saved, yet rows already added stay in the list.
                if (_fieldInfoElement != null)
                {
                    _fieldInfoElement = null;
                }
                ShowMessage(ex.Message, true);
            }
        }

        /// <summary>
        /// The field name is set on the field object before any read, and the multiline flag only
        /// chooses the type label; text boxes have no options.
        /// </summary>
        private void GetTextBoxInfo(string textBoxName)
        {
            PDFTextBoxField textBox = new PDFTextBoxField(_pdfDocument);
            textBox.Metadata.FieldName = textBoxName;
            string fieldValue = textBox.GetValue();
            if (textBox.IsMultiline)
            {
                UpdateFormFieldInfo(textBoxName, "Text Box (Multiline)", fieldValue, "");
            }
            else
            {
                UpdateFormFieldInfo(textBoxName, "Text Box", fieldValue, "");
            }
        }

        /// <summary>
        /// The states are joined with ", " into the Options column, so states "Yes" and "No" show
        /// as "Yes, No".
        /// </summary>
        private void GetRadioButtonInfo(string radioButtonName)
        {
            PDFRadioButtonField radioButton = new PDFRadioButtonField(_pdfDocument);
            radioButton.Metadata.FieldName = radioButtonName;
            List<string> fieldOptValue = radioButton.GetStates();
            string fieldValue = radioButton.GetValue();
            UpdateFormFieldInfo(radioButtonName, "Radio Button", fieldValue, string.Join(", ", fieldOptValue.ToArray()));

        }

        private void GetCheckBoxInfo(string checkBoxName)
        {
            PDFCheckBoxField checkBox = new PDFCheckBoxField(_pdfDocument);
            checkBox.Metadata.FieldName = checkBoxName;
            List<string> fieldOptValue = checkBox.GetStates();
            string fieldValue = checkBox.GetValue();
            // An empty check box value is shown and saved as "Off", matching the note under the
            // list; radio buttons keep whatever value the library returns.
            if (fieldValue == string.Empty)
            {
                fieldValue = "Off";
            }
            UpdateFormFieldInfo(checkBoxName, "Check Box", fieldValue, string.Join(", ", fieldOptValue.ToArray()));
        }

        /// <summary>
        /// Options are built from the dictionary values only, with keys dropped, and the selected
        /// items are joined with ", "; when GetItems returns null the field gets no row and no XML
        /// element.
        /// </summary>
        private void GetListBoxInfo(string listBoxName)
        {
            PDFListBoxField listBox = new PDFListBoxField(_pdfDocument);
            listBox.Metadata.FieldName = listBoxName;
            Dictionary<string, string> items = listBox.GetItems();
            string[] selectedItems = listBox.GetSelectedItems();
            if (items != null)
            {
                List<string> fieldOptValue = new List<string>();
                foreach (KeyValuePair<string, string> kvp in items)
                {
                    fieldOptValue.Add(kvp.Value);
                }
                UpdateFormFieldInfo(listBoxName, "List Box", string.Join(", ", selectedItems), string.Join(", ", fieldOptValue.ToArray()));
            }
        }

        /// <summary>
        /// Built like a list box row, but with a single selected item as the value; when GetItems
        /// returns null the field is skipped.
        /// </summary>
        private void GetComboBoxInfo(string comboBoxName)
        {
            PDFComboBoxField comboBox = new PDFComboBoxField(_pdfDocument);
            comboBox.Metadata.FieldName = comboBoxName;
            Dictionary<string, string> items = comboBox.GetItems();
            string selectedItem = comboBox.GetSelectedItem();
            if (items != null)
            {
                List<string> fieldOptValue = new List<string>();
                foreach (KeyValuePair<string, string> kvp in items)
                {
                    fieldOptValue.Add(kvp.Value);
                }
                UpdateFormFieldInfo(comboBoxName, "Combo Box", selectedItem, string.Join(", ", fieldOptValue.ToArray()));
            }
        }

        /// <summary>
        /// The signer name goes into the Options column, while the value column holds the signed
        /// marker that the drawing code shows in italic.
        /// </summary>
        private void GetSignedSignatureInfo(string signedSignatureName)
        {
            PDFVerify verifier = new PDFVerify(_pdfDocument);
            string signerName = verifier.GetSignerName(signedSignatureName);
            signerName = signerName.Trim();
            UpdateFormFieldInfo(signedSignatureName, "Signature", SIGNED_SIG_SUBITEM, signerName);
        }

        /// <summary>
        /// Needs no library call; the row has the unsigned marker as its value and empty options.
        /// </summary>
        private void GetUnsignedSignatureInfo(string unsignedSignatureName)
        {
            UpdateFormFieldInfo(unsignedSignatureName, "Signature", UNSIGNED_SIG_SUBITEM, "");
        }

        /// <summary>
        /// Needs _xmlDoc and _fieldInfoElement from the current GetFormFieldInfo pass. The XML
        /// keeps the value's raw line breaks, while the list row shows each break as one space.
        /// </summary>
        private void UpdateFormFieldInfo(string fieldName, string fieldType, string fieldValue, string fieldOptValue)
        {
            try
            {
                // Update XML
                if (_fieldElement != null)
                {
                    _fieldElement = null;
                }
                _fieldElement = _xmlDoc.CreateElement("Field");
                XmlElement fieldNameElement = _xmlDoc.CreateElement("FieldName");
                fieldNameElement.InnerText = fieldName;
                XmlElement fieldTypeElement = _xmlDoc.CreateElement("FieldType");
                fieldTypeElement.InnerText = fieldType;
                XmlElement fieldValueElement = _xmlDoc.CreateElement("FieldValue");
                // A null or empty value leaves FieldValue empty, but the element is still
                // appended, so every Field has all four children. Line breaks are kept as they
                // are; the XML writer escapes whatever needs it.
                if (!string.IsNullOrEmpty(fieldValue))
                {
                    fieldValueElement.InnerText = fieldValue;
                }
                XmlElement fieldOptionsElement = _xmlDoc.CreateElement("FieldOptions");
                if (!string.IsNullOrEmpty(fieldOptValue))
                {
                    fieldOptionsElement.InnerText = fieldOptValue;
                }
                _fieldElement.AppendChild(fieldNameElement);
                _fieldElement.AppendChild(fieldTypeElement);
                _fieldElement.AppendChild(fieldValueElement);
                _fieldElement.AppendChild(fieldOptionsElement);
                _fieldInfoElement.AppendChild(_fieldElement);

                // Update interface with form field information
                if (fieldValue.Length > 0)
                {
                    // CRLF pairs are replaced first so a Windows line break becomes one space, not
                    // two; "a\r\nb" and "a\nb" both show as "a b".
                    if (fieldValue.Contains("\r\n"))
                    {
                        fieldValue = fieldValue.Replace("\r\n", " ");
                    }
                    if (fieldValue.Contains("\n"))
                    {
                        fieldValue = fieldValue.Replace("\n", " ");
                    }
                    if (fieldValue.Contains("\r"))
                    {
                        fieldValue = fieldValue.Replace("\r", " ");
                    }
                }
                // The Number column is the row count plus one, so rows are numbered from 1 in
                // insertion order across all field types; the XML carries no number.
                ListViewItem item = new ListViewItem(new string[] { (lvwFormFieldInfo.Items.Count + 1).ToString(), fieldName, fieldType, fieldValue, fieldOptValue });
                lvwFormFieldInfo.Items.Add(item);
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message, true);
            }
        }

        /// <summary>
        /// The path is the machine-wide common application data folder plus a fixed subfolder, so
        /// every user of the machine writes to the same place.
        /// </summary>
        private string GetAppDataFolderPath()
        {
            string appDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            appDataFolderPath += "\\pDoc FormData Tool";
            return appDataFolderPath;
        }

        /// <summary>
        /// The flag only picks an error or information icon; any failure of the message box itself
        /// is swallowed so that callers' catch blocks cannot throw again.
        /// </summary>
        private void ShowMessage(string message, bool isError)
        {
            try
            {
                if (isError)
                {
                    MessageBox.Show(message, CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(message, CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch
            {
            }
        }

        #endregion
	}
}
