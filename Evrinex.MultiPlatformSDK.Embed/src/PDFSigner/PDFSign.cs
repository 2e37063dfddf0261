using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.X509;
using System.IO;
using Evrinex.MultiPlatformSDK.Embed.FormFields;
using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;
using Evrinex.MultiPlatformSDK.Embed.PDFVerfier;
using Evrinex.MultiPlatformSDK.Embed.PDFSigner.SignatureAppearance;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using System.Diagnostics;
using Evrinex.MultiPlatformSDK.Embed.PDFSignatureDictionaries;
using System.Windows.Forms;
using System.Drawing;
using System.Management;

using System.Linq;

using Image = iTextSharp.text.Image;
using Font = iTextSharp.text.Font;
using Rectangle = iTextSharp.text.Rectangle;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace Evrinex.MultiPlatformSDK.Embed.PDFSigner
{
    /// <summary>
    /// Holds one signing session over one PDFDocument. The settings objects and custom dictionaries
    /// persist across calls, and Sign writes some values back into them (the resolved image option
    /// and the signer name), so reusing an instance carries those values into the next call.
    /// </summary>
    public class PDFSign
    {
        /// <summary>
        /// Error Messages
        /// </summary>
        private const string ERROR_MSG_BAD_CERT = "Could not read and load the certificate into the store. Invalid information was provided.";
        private const string ERROR_MSG_EXPIRED_CERT = "The specified certificate is invalid. Expired certificate may have been provided.";
        /// <summary>
        /// Reported whenever GetReader throws, in every method here that opens a reader.
        /// </summary>
        private const string ERROR_MSG_BAD_DOC = "Failed to load the PDF document,invalid document may have been provided.";
        private const string ERROR_MSG_BAD_DIC = "Failed to load the signature dictionary for the specified field name.";
        private const string ERROR_MSG_BAD_FIELD_NAME = "The name that identifies the signature field was not provided.";
        private const string ERROR_MSG_BAD_FIELD_NAME2 = "The name that identifies the signature field was not found in the document.";
        /// <summary>
        /// Used by Sign and PreSign when the target name is already among the document's signed
        /// signature names.
        /// </summary>
        private const string ERROR_MSG_BAD_FIELD_NAME3 = "The specified signature field has already been signed.";
        private const string ERROR_MSG_EMPTY_NULL_DIC = "The specified dictionary could not be added. A null or empty dictionary was provided.";
        private const string ERROR_MSG_NO_ITEMS_DIC = "The specified dictionary could not be added. The dictionary item should contain at least one name/value pair.";
        private const string ERROR_MSG_DUPLICATE_DIC = "The dictionary could not be added. A dictionary with the specified name already exists.";
        private const string ERROR_MSG_EMPTY_NAME_DIC = "The dictionary could not be added. The dictionary name was not specified.";
        private const string ERROR_MSG_CUSTOM_DIC_ADD = "An error occured while adding the custom dictionary to the signature dictionary.";
        private const string ERROR_MSG_CUSTOM_DIC_DEL = "The custom dictionary could not be removed. Dictionary with the specified name does not exist.";
        private const string ERROR_MSG_BYTE_RANGE_READ = "An error occured while trying to read the byte range of the signature.";
        private const string ERROR_MSG_BAD_SIG = "Signing failed. Invalid external signature provided.";
        /// <summary>
        /// Reported by Sign, PreSign and Certify when the document's SigningAllowed is false.
        /// </summary>
        private const string ERROR_MSG_PERMISSIONS = "Failed to perform requested operation, the document does not have required permissions.";
        private const string ERROR_MSG_SET_FIELDS_READ_ONLY = "Failed to make form fields(bound to signature field) read only.";
        private const string ERROR_MSG_SIGN_READ_ONLY_FIELD = "Failed to sign, the specified field is read only.";
        /// <summary>
        /// Certify returns this when GetFieldList reports any signed signature field, so
        /// certification can only be the first signature in a document.
        /// </summary>
        private const string ERROR_MSG_CERTIFY_DOCUMENT = "Failed to certify the document,the document provided is already signed or certified.";

        /// <summary>
        /// Constants
        /// </summary>
        private const float MAXFONTSIZE = 17f;
        /// <summary>
        /// Font sizes are in points. Fitting starts at MAXFONTSIZE (17) and steps down by one; a
        /// size below MINFONTSIZE (5) makes GetAppearanceFontSize drop the date and finally give up
        /// on text.
        /// </summary>
        private const float MINFONTSIZE = 5f;
        /// <summary>
        /// XMARGIN is subtracted once from the available text width. YMARGIN is taken off the
        /// height when sharing it between lines and insets the text column top and bottom in the
        /// image-beside layout.
        /// </summary>
        private const float XMARGIN = 2f;
        private const float YMARGIN = 1f;

        /// <summary>
        /// Set by GetAppearanceFontSize to fYOrigin times the vertical space left after the text
        /// lines. It is kept on the instance between calls.
        /// </summary>
        private float fYOffset;
        /// <summary>
        /// Starts at zero and becomes YMARGIN only when a layout other than image-behind is fitted.
        /// Nothing resets it, so a later behind-details fit on the same instance keeps the earlier
        /// value.
        /// </summary>
        private float fYOrigin;
        /// <summary>
        /// Native debug output: messages go to an attached debugger or a debug-output listener and
        /// are not stored anywhere else.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern void OutputDebugString(string message);

        /// <summary>
        /// Private variables
        /// </summary>
        private byte[] _pdfDocumentBytes;
        /// <summary>
        /// The document being worked on. Each step reads it again through GetReader and stores its
        /// result through UpdateBytes, so its bytes are the state passed between SetReadOnlyFlags,
        /// the signing methods and PostSign.
        /// </summary>
        private PDFDocument _pdfDocument;
        /// <summary>
        /// SHA-256 of the signed byte ranges. Only PreSign sets it; it stays null until PreSign
        /// reaches the hashing step.
        /// </summary>
        private byte[] _contentHash;
        /// <summary>
        /// Only the Initial value is inspected here: whenever a signature image is supplied, it
        /// forces the image-only appearance.
        /// </summary>
        private SignatureActions _signatureAction;
        private AppearanceInfo _appearanceInfo;
        private StoreInfo _storeInfo;
        private CertificateInfo _certificateInfo;
        private SignatureInfo _signatureInfo;
        /// <summary>
        /// Entries added through AddCustomDictionary, written into the signature dictionary in list
        /// order. Names are unique within the list.
        /// </summary>
        private List<PDFSignDictionary> _customDictionaries;
        /// <summary>
        /// Cleared at the start of each public method and of GetByteRange, then set to the message
        /// of the failure that ended the call.
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pdfDocument">PDF Document to sign</param>
        public PDFSign(PDFDocument pdfDocument)
        {
            // Only the document comes from the caller. The settings objects start as new instances
            // and are filled through the Appearance, Store, Certificate and Signature properties.
            _pdfDocument = pdfDocument;
            _appearanceInfo = new AppearanceInfo();
            _storeInfo = new StoreInfo();
            _certificateInfo = new CertificateInfo();
            _signatureInfo = new SignatureInfo();
            _customDictionaries = new List<PDFSignDictionary>();           
        }

        /// <summary>
        /// Sets/Gets Signing actions
        /// </summary>
        public SignatureActions SignatureAction
        {
            get
            {
                return _signatureAction;
            }
            set
            {
                // Takes effect at the next Sign or PreSign. There, Initial replaces the chosen
                // image option with ImageOnly whenever an image is set.
                _signatureAction = value;                
            }
        }

        /// <summary>
        /// Gets Signature appearance
        /// </summary>
        public IAppearanceInfo Appearance
        {
            get
            {
                // Returns the live settings object, so changes made through the interface affect
                // the next signing call. Sign also writes the resolved SignatureImageOption back
                // into this same object.
                return _appearanceInfo;
            }
        }

        /// <summary>
        /// Gets PFX store info
        /// </summary>
        public IStoreInfo Store
        {
            get
            {
                // Sign and Certify read PFXData and Password. Sign also uses the PFX byte length
                // to size the space reserved for the signature.
                return _storeInfo;
            }
        }

        /// <summary>
        /// Gets Certificate info
        /// </summary>
        public ICertificateInfo Certificate
        {
            get
            {
                // Holds the public certificate used by PreSign and PostSign. Those two methods
                // never open the PFX store.
                return _certificateInfo;
            }
        }

        /// <summary>
        /// Gets Signature info
        /// </summary>
        public ISignatureInfo Signature
        {
            get
            {
                // Sign, PreSign and PostSign write into this object: signer name, filter values,
                // sign time and Contents hex. PostSign replaces it with a new object parsed from
                // the signed dictionary, so a reference taken earlier no longer follows the
                // session.
                return _signatureInfo;
            }
        }

        /// <summary>
        /// Gets Content hash value which can be signed by a remote/cloud signer
        /// </summary>
        public byte[] ContentHash
        {
            get
            {
                // Meaningful only after PreSign. It is the value to give to the external signer,
                // whose result then goes into PostSign.
                return _contentHash;
            }
        }

        /// <summary>
        /// Gets error message if any
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                // Null after a successful call. PostSign can return patched bytes and still set
                // this when a step after the patch fails, so both must be checked.
                return _errorMessage;
            }
        }

        /// <summary>
        /// This method is used to add custom dictionary, which must be added before signing the PDF document.
        /// This method MUST be called before sign method
        /// </summary>
        /// <param name="customDictionary">Custom dictionary to add</param>
        /// <returns></returns>
        public bool AddCustomDictionary(PDFSignDictionary customDictionary)
        {
            // Each call starts with a cleared message, so a previous failure does not linger after
            // a success.
            _errorMessage = null;
            try
            {               
                // null or empty dictionary
                if (customDictionary == null)
                {
                    throw new ArgumentException(ERROR_MSG_EMPTY_NULL_DIC);
                }

                // dictionary name not specified
                if (String.IsNullOrEmpty(customDictionary.Name))
                {
                    throw new ArgumentException(ERROR_MSG_EMPTY_NAME_DIC);
                }

                // invalid dictionary (No dictionary items or name/value pairs specified)
                if (customDictionary.GetItems().Count == 0 || customDictionary.GetCustomDictionary() == null)
                {
                    // A dictionary must carry at least one item and also return a built
                    // PdfDictionary; if either is missing, it is rejected.
                    throw new ArgumentException(ERROR_MSG_NO_ITEMS_DIC);
                }

                // duplicate dictionary name  
                foreach (PDFSignDictionary dic in _customDictionaries)
                {
                    // Names are compared exactly, including case, so "Data" and "data" can both be
                    // added.
                    if (dic.Name.Equals(customDictionary.Name, StringComparison.InvariantCulture))
                    {
                        // Thrown as a plain Exception rather than ArgumentException. The second
                        // catch handles it the same way, returning false with this message.
                        throw new Exception(ERROR_MSG_DUPLICATE_DIC);
                    }
                }

                // The dictionary is only stored here. The entries reach the PDF when Sign or
                // PreSign builds the signature dictionary, so adding one after signing does not
                // change the already signed document.
                _customDictionaries.Add(customDictionary);               
                return true;
            }
            catch (ArgumentException aex)
            {
                _errorMessage = aex.Message;
                return false;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return false;
            }
        }
        
        /// <summary>
        /// This method removes a previously added custom signature dictionary
        /// </summary>
        /// <param name="dictionaryName">Name of the dictionary to remove</param>
        /// <returns></returns>
        public bool RemoveCustomDictionary(string dictionaryName)
        {
            _errorMessage = null;
            try
            {
                if (!String.IsNullOrEmpty(dictionaryName))
                {
                    // Only the argument is trimmed. Stored names are compared exactly as they were
                    // added.
                    dictionaryName = dictionaryName.Trim();
                }

                // A null, empty or all-space name fails here, because trimming turns spaces into
                // an empty string.
                if (String.IsNullOrEmpty(dictionaryName))
                {
                    throw new ArgumentException(ERROR_MSG_EMPTY_NAME_DIC);
                }

                // index follows the foreach position so that the matching entry can be removed by
                // position.
                int index = 0;
                bool isDicFound = false;
                foreach (PDFSignDictionary dic in _customDictionaries)
                {
                    if (dic.Name.Equals(dictionaryName, StringComparison.InvariantCulture))
                    {
                        // The loop must break right after RemoveAt: continuing a foreach over a
                        // List that was just modified throws InvalidOperationException.
                        _customDictionaries.RemoveAt(index);
                        isDicFound = true;
                        break;
                    }
                    index++;
                }

                if (!isDicFound)
                {
                    throw new ArgumentException(ERROR_MSG_CUSTOM_DIC_DEL);
                }

                return true;
            }
            catch (ArgumentException aex)
            {
                _errorMessage = aex.Message;
                return false;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// This method digitally signs a PDF document using the certificate (set in the 'Store' class) and 
        /// adds the signature in the specified signature field.
        /// </summary>
        /// <param name="fieldName">The name of the signature field that holds the signature</param>
        /// <returns>Signed PDF document in the form of a byte array</returns>
        public byte[] Sign(string fieldName)
        {            
            // Every failure ends with ErrorMessage set and a null return. The finally block closes
            // whatever was opened, whichever step failed.
            _errorMessage = null;
            PdfReader pdfReader = null;
            PdfStamper pdfStamper = null;
            MemoryStream output = null;
            MemoryStream storeStream = null;
            try
            {
                #region Prepare Keys And Certificate Chain For Signing
                if (!string.IsNullOrEmpty(fieldName))
                {
                    // Trimmed once, so the field load, the signed-name check and
                    // SetVisibleSignature all use the same name.
                    fieldName = fieldName.Trim();
                }

                Pkcs12Store pkcs12 = null;
                try
                {
                    // The PFX bytes and password come from Store. A missing value, a wrong
                    // password or a malformed file all produce the same bad-certificate message.
                    storeStream = new MemoryStream(_storeInfo.PFXData);
                    pkcs12 = new Pkcs12StoreBuilder().Build();
                    pkcs12.Load(storeStream, _storeInfo.Password.ToCharArray());
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_CERT;
                    return null;
                }

                // Get Alias Key
                string alias = null;
                // Picks the first alias that holds a private key. If none does, alias ends as the
                // last alias enumerated, or null for an empty store; the key lookup below then
                // fails and the outer catch reports it.
                System.Collections.IEnumerator aliasEnum = pkcs12.Aliases.GetEnumerator();
                while (aliasEnum.MoveNext())
                {
                    alias = (string)aliasEnum.Current;
                    if (pkcs12.IsKeyEntry(alias))
                        break;
                }

                Org.BouncyCastle.Crypto.AsymmetricKeyParameter pk = pkcs12.GetKey(alias).Key;
                // IsValidNow checks both validity bounds against the current time, so a
                // certificate that is not yet valid also gets the expired message.
                if (!pkcs12.GetCertificate(alias).Certificate.IsValidNow)
                {
                    _errorMessage = ERROR_MSG_EXPIRED_CERT;
                    return null;
                }

                // Get Certificate Chain
                X509CertificateEntry[] certificateEntryChain = pkcs12.GetCertificateChain(alias);
                // The BouncyCastle chain entries are unwrapped into plain certificates because
                // PdfPKCS7 takes an X509Certificate array.
                X509Certificate[] chain = new X509Certificate[certificateEntryChain.Length];
                for (int i = 0; i < certificateEntryChain.Length; i++)
                {
                    chain[i] = certificateEntryChain[i].Certificate;
                }
                #endregion

                #region Set Form Fields Read-Only Flags

                // only fields that are not read-only will be signed 
                PDFSignField signField = new PDFSignField(_pdfDocument);                

                // Check if the specified field is read-only
                bool isFieldLoaded = signField.Load(fieldName);
                // When Load fails, for example for an unknown name, the field object's own message
                // is passed on. The read-only check must come before SetReadOnlyFlags, which may
                // mark this very field read-only.
                if (isFieldLoaded)
                {
                    if (signField.Metadata.ReadOnly)
                    {
                        _errorMessage = ERROR_MSG_SIGN_READ_ONLY_FIELD;
                        return null;
                    }
                }
                else
                {
                    _errorMessage = signField.ErrorMessage;
                    return null;
                }

                // Set fields read-only
                bool isSetProp = SetReadOnlyFlags(signField,fieldName);
                // SetReadOnlyFlags stores its own message first, but this line replaces it with
                // the generic read-only-flags message.
                if (!isSetProp)
                {
                    _errorMessage = ERROR_MSG_SET_FIELDS_READ_ONLY;
                    return null;
                }
                #endregion

                #region Prepare For PDF Document Signature
                try
                {
                    // Requested after SetReadOnlyFlags has stored its changes through UpdateBytes,
                    // so the signature is built on the bytes the document holds after that step.
                    pdfReader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }

                // check for signing permissions
                if (!_pdfDocument.SigningAllowed)
                {
                    // Exceptions thrown in this part are turned into ErrorMessage by the outer
                    // catch, which returns null.
                    throw new Exception(ERROR_MSG_PERMISSIONS);
                }

                if (string.IsNullOrEmpty(fieldName))
                {
                    throw new Exception(ERROR_MSG_BAD_FIELD_NAME);
                }

                AcroFields af = pdfReader.AcroFields;
                // GetSignatureNames lists only fields that already carry a signature value, so an
                // empty signature field with this name passes the check below.
                List<String> names = new List<String>(af.GetSignatureNames());

                if (names.Contains(fieldName))
                {
                    throw new Exception(ERROR_MSG_BAD_FIELD_NAME3);
                }

                output = new MemoryStream();
                // Append mode (the last argument, true) writes the signature as an incremental
                // update that keeps the earlier bytes and any earlier signatures intact. '\0'
                // keeps the existing PDF version.
                pdfStamper = PdfStamper.CreateSignature(pdfReader, output, '\0', null, true);
                PdfSignatureAppearance sap = pdfStamper.SignatureAppearance;

                // MinValue is only a starting value. Before sigDateTime is used, it is replaced
                // either by the preset time or by the current time.
                DateTime sigDateTime = DateTime.MinValue;
                bool isValid = false;
                string sigDateTimeFormatted = "";
                // Reserved can carry a preset signing time as "<unix seconds>~<display text>".
                // When it parses, that time goes into the dictionary and the display text is shown
                // as given instead of being formatted here.
                if (!string.IsNullOrEmpty(_signatureInfo.GetReserved()))
                {
                    try
                    {
                        string unixTimeStr = "";
                        string[] reserved = _signatureInfo.GetReserved().Split('~');
                        unixTimeStr = reserved[0];
                        // A value without '~' makes reserved[1] throw. The catch below turns that
                        // into isValid = false, and the current time is used instead.
                        sigDateTimeFormatted = reserved[1];
                        long unix = 0;
                        // A non-numeric value leaves unix at 0, which is handled the same as an
                        // explicit 0: no preset time.
                        isValid = Int64.TryParse(unixTimeStr, out unix);
                        if (unix == 0)
                        {
                            isValid = false;
                        }
                        else
                        {
                            // Unix time is seconds since Unix epoch, FileTime is 
                            // 100's of nanoseconds since file time epoch.
                            // ticks to subtract - The number of ticks between 01/01/1601 and 01/01/1970 
                            // = 134774 days.
                            long lFileTimeUtc = 10000000 * unix + 116444736000000000;                            
                            // Example: unix = 1 gives 10,000,000 + 116,444,736,000,000,000
                            // file-time ticks, one second past the Unix epoch. FromFileTime
                            // converts that UTC file time to local time.
                            sigDateTime = DateTime.FromFileTime(lFileTimeUtc);
                            isValid = true;
                        }
                    }
                    catch
                    {
                        isValid = false;
                    }
                }

                // Clearing the cached culture data also refreshes cached time-zone information, so
                // DateTime.Now reflects a time-zone change made while the process is running.
                if (!isValid)
                {
                    CultureInfo.CurrentCulture.ClearCachedData();
                    sigDateTime = DateTime.Now;
                }
                // The same sigDateTime feeds the fallback date text, the /M entry and
                // SignatureInfo, so all three agree.
                sap.SignDate = sigDateTime;
                if (!string.IsNullOrEmpty(_signatureInfo.Reason))
                {
                    sap.Reason = _signatureInfo.Reason;
                }

                if (!string.IsNullOrEmpty(_signatureInfo.Location))
                {
                    sap.Location = _signatureInfo.Location;
                }
                // Acro6Layers limits the appearance to layer 0 (the box) and layer 2 (the
                // content), the two layers that SetAppearance and the code below draw on.
                sap.Acro6Layers = true;
                // Signs into the existing named field, so the page and rectangle come from the
                // document rather than from coordinates given here.
                sap.SetVisibleSignature(fieldName);
                #endregion

                #region Prepare String For Layer2
                StringBuilder l2Text = new StringBuilder();
                String strName = string.Empty;
                // Without a preset signer name, the certificate's simple name (usually its common
                // name) is used. This loads the PFX a second time, through the .NET certificate
                // class.
                if (string.IsNullOrEmpty(_signatureInfo.SignerName))
                {
                    X509Certificate2 cert = new X509Certificate2(_storeInfo.PFXData, _storeInfo.Password);
                    strName = cert.GetNameInfo(X509NameType.SimpleName, false);
                }
                else
                {
                    strName = _signatureInfo.SignerName;
                }

                // These receive fitting results only on the EnablepDocAppearance path. Elsewhere
                // they stay empty and zero.
                float fFinalFontSize = 0f;
                string strFinal = String.Empty;

                // Field size in points from the loaded field metadata. It drives the layout choice
                // and the font fitting.
                float iFieldWidth = signField.Metadata.Width;
                float iFieldHeight = signField.Metadata.Height;

                int iNoOfLines = 0;
                bool isEnoughSpace;
                // There are three paths. Plain iText text is used when EnablepDocAppearance is
                // off. Fitted text is used when it is on and the option shows text. No text at all
                // is used for ImageOnly with EnablepDocAppearance on.
                if (!_appearanceInfo.EnablepDocAppearance)
                {
                    // CustomText replaces the whole standard block; ShowSignerName, ShowReason and
                    // ShowLocation are then not consulted.
                    if (!String.IsNullOrEmpty(_appearanceInfo.CustomText))
                    {
                        l2Text.Append(_appearanceInfo.CustomText);
                    }
                    else
                    {
                        if (_appearanceInfo.ShowSignerName)
                        {
                            l2Text.Append("Digitally signed by ");
                            l2Text.Append(strName);
                        }
                        // The date line is always part of the standard block. When the signer name
                        // is hidden, the text starts with a newline.
                        l2Text.Append("\nDate: ");
                        if (isValid)
                        {
                            // A preset time shows the caller's own text from Reserved. Otherwise
                            // the local sign time is formatted with the invariant culture, where K
                            // appends the UTC offset.
                            l2Text.Append(sigDateTimeFormatted);
                        }
                        else
                        {
                            l2Text.Append(sap.SignDate.ToString("yyyy.MM.dd HH:mm:ss K", CultureInfo.InvariantCulture));
                        }
                        // Reason and Location lines are added whenever their flags are set, even
                        // if the value is empty, which leaves just the label on that line.
                        if (_appearanceInfo.ShowReason)
                        {
                            l2Text.Append("\nReason: ");
                            l2Text.Append(_signatureInfo.Reason);
                        }
                        if (_appearanceInfo.ShowLocation)
                        {
                            l2Text.Append("\nLocation: ");
                            l2Text.Append(_signatureInfo.Location);
                        }
                    }
                }
                else if (_appearanceInfo.SignatureImageOption != SignatureImageOptions.ImageOnly)
                {
                    WriteDebugLog("Before calculating the Font Size");
                    // Fits the signer name and SignDateTimeFormatted into the field. It returns
                    // the line-broken text, its font size and its line count. It returns false
                    // when even the name alone cannot be fitted at MINFONTSIZE or above.
                    isEnoughSpace = GetAppearanceFontSize(
                                                            (int)_appearanceInfo.SignatureImageOption,
                                                            iFieldWidth,
                                                            iFieldHeight,                                                            
                                                            strName,
                                                            _signatureInfo.SignDateTimeFormatted,
                                                            out strFinal,
                                                            out fFinalFontSize,
                                                            out iNoOfLines
                                                         );

                    if (!isEnoughSpace)
                    {
                        // No room for text: the image alone is shown, and l2Text stays empty.
                        _appearanceInfo.SignatureImageOption = SignatureImageOptions.ImageOnly;
                    }
                    else
                    {
                        // Uses the same width-over-three-times-height rule as
                        // GetAppearanceFontSize, so the layout drawn matches the one the text was
                        // fitted for. Example: 200 × 50 points gives image beside details, and 120
                        // × 50 gives image behind details.
                        if (_appearanceInfo.SignatureImageOption == SignatureImageOptions.Automatic)
                        {
                            if (iFieldWidth > iFieldHeight * 3)
                            {
                                _appearanceInfo.SignatureImageOption = SignatureImageOptions.ImageBesideDetails;
                            }
                            else
                            {
                                _appearanceInfo.SignatureImageOption = SignatureImageOptions.ImageBehindDetails;
                            }
                        }
                        l2Text.Remove(0, l2Text.Length);
                        l2Text.Length = 0;
                        // strFinal already holds the fitted lines joined with Environment.NewLine.
                        l2Text.Append(strFinal);
                    }
                }
                #endregion
                
                // Must run before the Unicode font check. SetAppearance assigns Layer2Font from
                // the field style, and the block below replaces it only when the text needs it.
                SetAppearance(ref signField, sap);               

                #region Set Custom FONT For Unicode Strings
                // Only characters in the OtherLetter category trigger the switch, for example CJK
                // or Arabic letters. Accented Latin and Cyrillic letters are cased letters and
                // keep the style font.
                if (IsUnicodeString(l2Text.ToString()))
                {                                        
                    // The Windows folder is taken as the parent of the System folder.
                    DirectoryInfo systemDir = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.System));
                    // The Fonts directory is in the Windows folder.
                    string fontDir = Path.Combine(systemDir.FullName, "Fonts");
                    // If the file is absent, the style font set by SetAppearance is kept.
                    if (File.Exists(fontDir + "\\arialuni.ttf"))
                    {                                                
                        // IDENTITY_H with embedding enabled (true) lets any glyph in the font be
                        // addressed and puts the font into the PDF. The new Font object replaces
                        // the one SetAppearance configured, colour setting included.
                        BaseFont bf = BaseFont.CreateFont(fontDir + "\\arialuni.ttf", BaseFont.IDENTITY_H, true);
                        sap.Layer2Font = new Font(bf);
                    }
                }
                #endregion                

                #region Set Rendering Mode And Layer2 Text Or Image

                // Without an image, only the text is drawn, in DESCRIPTION mode (the else branch
                // below).
                if (_appearanceInfo.SignatureImage != null)
                {
                    //INI Signature should be displayed without any Options
                    if (_signatureAction == SignatureActions.Initial)
                    {
                        // Overrides the option on the shared appearance object, so it also stays
                        // ImageOnly for later calls on this instance. This happens after text
                        // fitting, so fitted text is simply not drawn.
                        _appearanceInfo.SignatureImageOption = SignatureImageOptions.ImageOnly;
                    }

                    BaseColor ignoreColor = null;                    
                    // One image object built from the System.Drawing image; every rendering branch
                    // below uses it.
                    Image pdfImage = Image.GetInstance(_appearanceInfo.SignatureImage, ignoreColor);                    
                    switch (_appearanceInfo.SignatureImageOption)
                    {
                        case SignatureImageOptions.ImageOnly:
                            sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC;
                            sap.SignatureGraphic = pdfImage;
                            // A negative ImageScale fits the image into the box while keeping its
                            // proportions.
                            sap.ImageScale = -1;
                            break;
                        case SignatureImageOptions.ImageBehindDetails:
                            // With EnablepDocAppearance off, iText lays out layer 2 itself: the
                            // image becomes the background and Layer2Text is drawn over it.
                            if (!_appearanceInfo.EnablepDocAppearance)
                            {
                                sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.DESCRIPTION;
                                sap.RunDirection = PdfWriter.RUN_DIRECTION_LTR;
                                sap.Layer2Text = l2Text.ToString(); //Layer2 dictates the Appearance Stream and so the size of the Image too
                                sap.Image = pdfImage;
                                sap.ImageScale = -1;
                            }
                            else
                            {
                                WriteDebugLog("Writing the image and the details");
                                sap.RunDirection = PdfWriter.RUN_DIRECTION_LTR;
                                // Layer 2 is drawn here directly, so Layer2Text and the rendering
                                // mode are left unset on this path.
                                PdfTemplate n2 = sap.GetLayer(2);
                                Image img = Image.GetInstance(pdfImage);
                                // The image is stretched to the full layer size in both
                                // directions, so its aspect ratio is not kept here, unlike with
                                // ImageScale -1.
                                img.ScaleAbsoluteWidth(n2.Width);
                                img.ScaleAbsoluteHeight(n2.Height);
                                img.SetAbsolutePosition(0, 0);
                                n2.AddImage(img);
                                // The column covers the whole layer, so the text is laid over the
                                // stretched image.
                                ColumnText ct = new ColumnText(n2);                                
                                ct.SetSimpleColumn(n2.BoundingBox);
                                ct.Alignment = Element.ALIGN_TOP;
                                //Fill the space above the text so that the text is placed at the bottom
                                int height = iNoOfLines * (int)fFinalFontSize;
                                // Example: a 50-point field with 3 lines at size 10 leaves 50 - 30
                                // = 20, so a blank phrase with 20-point leading pushes the text to
                                // the bottom. The font size is cut to an int before multiplying.
                                int spaceLeftToTop = (int)System.Math.Floor(iFieldHeight - height);
                                if (spaceLeftToTop > 0 )
                                {
                                    Font tmp = new Font();
                                    tmp.Size = spaceLeftToTop;
                                    Paragraph para = new Paragraph(
                                                        new Phrase(spaceLeftToTop, " ", tmp)
                                                    );
                                    para.Alignment = Element.ALIGN_BOTTOM;
                                    ct.AddElement(para);
                                }
                                Font fnt = new Font();
                                // Drawn one point below the size returned, which
                                // GetAppearanceFontSize has already lowered by one point, to leave
                                // room for the ascent.
                                fnt.Size = fFinalFontSize - 1 ;
                                Paragraph para2 = new Paragraph(
                                                    new Phrase(fFinalFontSize - 1,
                                                                l2Text.ToString(),
                                                                fnt)
                                                  );
                                para2.Alignment = Element.ALIGN_BOTTOM;                               
                                ct.AddElement(para2);                                
                                // Go lays the paragraphs into the column; text that does not fit
                                // in the column is not drawn.
                                ct.Go();
                                WriteDebugLog("After writing the image and the details");
                            }
                            break;
                        case SignatureImageOptions.ImageBesideDetails:
                        default:
                            if (!_appearanceInfo.EnablepDocAppearance)
                            {
                                // iText splits layer 2 here: the image goes on the left and
                                // Layer2Text on the right.
                                sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC_AND_DESCRIPTION;
                                sap.RunDirection = PdfWriter.RUN_DIRECTION_LTR;
                                sap.Layer2Text = l2Text.ToString();
                                sap.SignatureGraphic = pdfImage;
                                sap.ImageScale = -1;
                            }
                            else
                            {
                                sap.RunDirection = PdfWriter.RUN_DIRECTION_LTR;
                                PdfTemplate n2 = sap.GetLayer(2);
                                Image img = Image.GetInstance(pdfImage);
                                // The image takes the left half of layer 2, stretched to that
                                // half's full height.
                                img.ScaleAbsoluteWidth(n2.Width / 2);
                                img.ScaleAbsoluteHeight(n2.Height);
                                img.SetAbsolutePosition(0, 0);
                                n2.AddImage(img);
                                ColumnText ct = new ColumnText(n2);
                                // The text column runs from one point right of the midpoint to one
                                // point before the right edge, inset by YMARGIN at top and bottom.
                                // This matches the half-width minus XMARGIN used when fitting.
                                Rectangle rect = new Rectangle((n2.BoundingBox.Width / 2) + 1, YMARGIN, n2.BoundingBox.Width - 1, n2.BoundingBox.Height - YMARGIN);                                
                                ct.SetSimpleColumn(rect);
                                ct.Alignment = Element.ALIGN_TOP;                                
                                Font fnt = new Font();
                                fnt.Size = fFinalFontSize;
                                // Leading is the font size plus half a point. Example: 9-point
                                // text gets 9.5-point line spacing.
                                Paragraph para = new Paragraph(
                                                    new Phrase((float)(fFinalFontSize + 0.5), 
                                                                l2Text.ToString(), 
                                                                fnt)
                                                  );
                                ct.AddElement(para);
                                ct.Go();
                            }
                            break;
                    }
                }
                else
                {
                    // Text only: iText draws Layer2Text in the current Layer2Font over the layer 0
                    // box.
                    sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.DESCRIPTION;
                    sap.RunDirection = PdfWriter.RUN_DIRECTION_LTR;
                    sap.Layer2Text = l2Text.ToString();
                }

                #endregion

                #region Prepare Dictionary
                // Filter Adobe.PPKLite with subfilter adbe.pkcs7.detached means Contents holds a
                // detached PKCS#7 over the ByteRange. SignatureInfo mirrors each value written so
                // that callers can read it back.
                PdfSignature dictionary = new PdfSignature(PdfName.ADOBE_PPKLITE, PdfName.ADBE_PKCS7_DETACHED);
                _signatureInfo.SetFilter("Adobe.PPKLite");
                _signatureInfo.SetSubFilter("adbe.pkcs7.detached");
                dictionary.Put(PdfName.FT, PdfName.SIG);
                _signatureInfo.SetFieldType("Sig");
                // UnicodeBig writes the string as UTF-16 big-endian text in the PDF, so non-Latin
                // names keep their characters.
                dictionary.Put(PdfName.Name, new PdfString(strName,"UnicodeBig"));
                _signatureInfo.SignerName = strName;
                dictionary.Put(PdfName.M, new PdfDate(sigDateTime));
                _signatureInfo.SetSignDateTime(sigDateTime);
                dictionary.Put(PdfName.REASON, new PdfString(_signatureInfo.Reason, "UnicodeBig"));
                dictionary.Put(PdfName.LOCATION, new PdfString(_signatureInfo.Location, "UnicodeBig"));
                dictionary.Put(PdfName.CONTACTINFO, new PdfString(_signatureInfo.ContactInfo, "UnicodeBig"));
                // Prop_Build is added first and the custom dictionaries after it, and Put replaces
                // existing keys. A custom dictionary named like a standard key, for example Name
                // or Prop_Build, therefore overwrites that entry.
                AddPropBuildDictionary(ref dictionary);
                AddCustomDictionaries(ref dictionary);
                // The crypto dictionary must be assigned before PreClose, which writes it into the
                // document.
                sap.CryptoDictionary = dictionary;
                #endregion

                #region Perform Signing
                // The reserved size equals the PFX file length, so the PKCS#7 (signature plus
                // chain) must fit in that many bytes. Example: a 3,000-byte PFX reserves 6,002
                // Contents characters.
                int contentEstimated = _storeInfo.PFXData.Length;
                //Doubling for the hex string representation
                //Extra 2 bytes for < and >            
                Dictionary<PdfName, int> exc = new Dictionary<PdfName, int>();
                exc.Add(PdfName.CONTENTS, contentEstimated * 2 + 2);
                // PreClose writes the whole document with a gap of the given size for Contents and
                // fixes the ByteRange around that gap.
                sap.PreClose(exc);
                // The range stream yields every byte except the Contents gap; these are exactly
                // the bytes the signature covers.
                Stream data = sap.GetRangeStream();
                MemoryStream ms = new MemoryStream();
                int read = 0;
                byte[] buff = new byte[8192];
                while ((read = data.Read(buff, 0, buff.Length)) > 0)
                {
                    ms.Write(buff, 0, read);
                }
                byte[] bytes = ms.ToArray();
                ms.Close();

                byte[] signature = null;
                // Signs the copied range bytes with the PFX key using SHA-256, and encodes a
                // PKCS#7 that carries the certificate chain.
                PdfPKCS7 dig = new PdfPKCS7(pk, chain, "SHA-256", false);
                dig.Update(bytes, 0, bytes.Length);
                signature = dig.GetEncodedPKCS7();

                // Zero bytes fill the rest of the reserved space. A PKCS#7 larger than
                // contentEstimated makes Array.Copy throw, which ends as ErrorMessage with a null
                // result.
                byte[] paddedSig = new byte[contentEstimated];
                System.Array.Copy(signature, 0, paddedSig, 0, signature.Length);
                string hexstring = String.Empty;
                // The uppercase hex of the padded bytes is kept in SignatureInfo as the Contents
                // value.
                for (int i = 0; i < paddedSig.Length; i++)
                {
                    hexstring += paddedSig[i].ToString("X2");
                }

                PdfDictionary dic2 = new PdfDictionary();
                // Written as hex so the bytes exactly fill the reserved characters:
                // contentEstimated bytes become 2 × contentEstimated digits plus the angle
                // brackets.
                dic2.Put(PdfName.CONTENTS, new PdfString(paddedSig).SetHexWriting(true));
                _signatureInfo.SetContents(hexstring);
                // Close writes Contents into the gap left by PreClose. The ranges hashed above
                // must be the ones from GetRangeStream, so nothing in the document may change
                // between PreClose and Close.
                sap.Close(dic2);
                #endregion

                #region Finish Signing

                // update version and document bytes
                Byte[] updatedPdfByteArr = output.ToArray();
                // MemoryStream.ToArray still works after the stream is closed, so the bytes can be
                // read after sap.Close.
                if (updatedPdfByteArr != null)
                {
                    _pdfDocument.UpdateBytes(updatedPdfByteArr);
                }

                // set signature pkcs7
                _signatureInfo.SetPKCS7(signature);
                #endregion

                // The same bytes are stored in the document and returned to the caller.
                return updatedPdfByteArr;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return null;
            }
            finally
            {
                // Cleanup order is store stream, stamper, output, reader. Each one is null when
                // its step was never reached.
                if (storeStream != null)
                {
                    storeStream.Close();
                }
                if (pdfStamper != null)
                {
                    pdfStamper.Close();
                }
                if (output != null)
                {
                    output.Close();
                }
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
        }

        /// <summary>
        /// To handle Unicode and non Unicode display
        /// </summary>
        /// <param name="strToCheck"></param>
        /// <returns></returns>
        private bool IsUnicodeString(string strToCheck)
        {            
            // Scans until the first OtherLetter character. A string of only Latin letters, digits,
            // punctuation and spaces returns false.
            bool isUnicode = false;
            for (int index = 0; index < strToCheck.Length; index++)
            {
                if (Char.GetUnicodeCategory(strToCheck[index]) == UnicodeCategory.OtherLetter)
                {
                    isUnicode = true;
                    break;
                }
            }
            return isUnicode;
        }

        /// <summary>
        /// Sets up the signature field layer 0 appearance, border color and fill color
        /// </summary>
        /// <param name="signField"></param>
        /// <param name="sap"></param>
        private void SetAppearance(ref PDFSignField signField, PdfSignatureAppearance sap)
        {
            //The layer 0 dictates the style of the Signature Box
            PdfTemplate n0 = sap.GetLayer(0);
            // The coordinates come from layer 0's bounding box, which matches the field rectangle
            // set by SetVisibleSignature.
            float x = n0.BoundingBox.Left;
            float y = n0.BoundingBox.Bottom;
            float width = n0.BoundingBox.Width;
            float height = n0.BoundingBox.Height;

            // Color.Empty means the field style gives no fill colour.
            if (signField.Style.FillColor != System.Drawing.Color.Empty)
            {
                n0.SetColorFill(new BaseColor(signField.Style.FillColor));
            }
            else
            {
                //Not printing anything for a transparent fill colour
                PdfGState gs1 = new PdfGState();
                // Zero fill opacity makes the rectangle drawn below invisible, so the page content
                // under the field shows through.
                gs1.FillOpacity = 0f;
                n0.SetColorFill(new BaseColor(System.Drawing.Color.Transparent));
                n0.SetGState(gs1);
            }

            // Fills the whole box with the current fill colour and opacity state.
            n0.Rectangle(x, y, width, height);
            n0.Fill();

            //Reset the fill opacity so that the remaining content is not faded
            PdfGState gs2 = new PdfGState();
            // Without this reset, the zero opacity set above would also apply to the border and to
            // anything drawn later on layer 0.
            gs2.FillOpacity = 1f;
            n0.SetGState(gs2);
            
            Rectangle rect = new Rectangle(x, y, width, height);
            // BOX draws all four sides.
            rect.Border = Rectangle.BOX;

            //If a border colour for the signature field is specified then use it
            if (signField.Style.BorderColor != System.Drawing.Color.Empty)
            {
                rect.BorderColor = new BaseColor(signField.Style.BorderColor);
                // A one-point border in the style colour; the width is zero when no colour is set.
                rect.BorderWidth = 1;
            }
            else
            {
                //If no border colour is set then set the border colour to transparent
                rect.BorderColor = new BaseColor(System.Drawing.Color.Transparent);
                rect.BorderWidth = 0;
            }
            // Draws the border onto layer 0 after the fill, so the border sits on top of it.
            n0.Rectangle(rect);            

            //Set the font and font colour for the signature appearance
            string fontName = GetFontFaceName(signField.Style.FontFace);            
            // FontFactory resolves the standard font name from GetFontFaceName, and the style
            // colour is then set on the new layer 2 font.
            BaseFont bf = FontFactory.GetFont(fontName).BaseFont;
            sap.Layer2Font = new Font(bf);
            sap.Layer2Font.Color = new BaseColor(signField.Style.FontColor);
        }

        /// <summary>
        /// Mapping Evrinex Font Faces Enumeration to iTextSharp font faces    
        /// </summary>
        /// <param name="fontFace">Evrinex font face</param>
        string GetFontFaceName(FontFaces fontFace)
        {
            // Maps FontFaces values to standard PDF font names; any value without a case here
            // falls to Helvetica.
            string fNameOutput = null;         

            switch (fontFace)
            {
                case FontFaces.Courier:
                    fNameOutput = "Courier";
                    break;
                case FontFaces.CourierBold:
                    fNameOutput = "Courier-Bold";
                    break;
                case FontFaces.CourierBoldOblique:
                    fNameOutput = "Courier-BoldOblique";
                    break;
                case FontFaces.CourierOblique:
                    fNameOutput = "Courier-Oblique";
                    break;
                case FontFaces.HelveticaBold:
                    fNameOutput = "Helvetica-Bold";
                    break;
                case FontFaces.HelveticaBoldOblique:
                    fNameOutput = "Helvetica-BoldOblique";
                    break;
                case FontFaces.HelveticaOblique:
                    fNameOutput = "Helvetica-Oblique";
                    break;
                case FontFaces.TimesBold:
                    fNameOutput = "Times-Bold";
                    break;
                case FontFaces.TimesBoldItalic:
                    fNameOutput = "Times-BoldItalic";
                    break;
                case FontFaces.TimesItalic:
                    fNameOutput = "Times-Italic";
                    break;
                case FontFaces.TimesRoman:
                    fNameOutput = "Times-Roman";
                    break;
                case FontFaces.Symbol:
                    fNameOutput = "Symbol";
                    break;
                case FontFaces.AdobePi:
                    // AdobePi is mapped to the ZapfDingbats symbol font.
                    fNameOutput = "ZapfDingbats";
                    break;
                default:
                    fNameOutput = "Helvetica";
                    break;
            }
            return fNameOutput;
        }

        /// <summary>
        /// Make the required signature fields and their children  read only as per the fieldList
        /// selected by the Options.
        /// </summary>
        /// <param name="signField"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        private bool SetReadOnlyFlags(PDFSignField signField,string fieldName)
        {
            // Applies the read-only flags as an incremental update and stores the result through
            // UpdateBytes. It returns true without changes for None, for unknown list types, for
            // an empty Include list, and for Exclude or All cases with nothing to mark.
            PdfReader pdfReader = null;
            try
            {
                try
                {
                    pdfReader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return false;
                }
                // XFA detection decides how listed names are matched: for XFA forms, each listed
                // name is cut to its third dot-separated part.
                XfaForm xfaForm = new XfaForm(pdfReader);
                // The None list type leaves the document untouched, and this method then
                // just returns true.
                if (signField.ReadOnlyFormFields.FieldListType != FieldListTypes.None)
                {
                    if (signField.ReadOnlyFormFields.FieldListType == FieldListTypes.Include)
                    {
                        // An empty Include list changes nothing.
                        if (signField.ReadOnlyFormFields.FieldList.Count > 0)
                        {
                            var output = new MemoryStream();
                            try
                            {
                                PdfStamper pdfStamper = null;
                                try
                                {
                                    // Append mode keeps earlier revisions and signatures
                                    // unchanged; only the flag changes are added.
                                    pdfStamper = new PdfStamper(pdfReader, output, '\0', true);
                                }
                                catch (DocumentException ex)
                                {
                                    _errorMessage = ex.Message;
                                    if (output != null)
                                    {
                                        output.Dispose();
                                    }
                                    return false;
                                }
                                catch (Exception ex)
                                {
                                    _errorMessage = ex.Message;
                                    if (output != null)
                                    {
                                        output.Dispose();
                                    }
                                    return false;
                                }
                                if (xfaForm.XfaPresent)
                                {
                                    for (Int32 index = 0; index < signField.ReadOnlyFormFields.FieldList.Count; index++)
                                    {
                                        // XFA field name are delimted by '.', step 3, select the last part.
                                        String[] names = signField.ReadOnlyFormFields.FieldList[index].Split(new char[] { '.' }, 3);
                                        // Example: "form1.page1.field" splits into three parts and
                                        // "field" is used, while "a.b.c.d" gives "c.d". A name
                                        // with fewer than two dots throws
                                        // IndexOutOfRangeException; the outer catch turns that
                                        // into false.
                                        pdfStamper.AcroFields.SetFieldProperty(names[2], "setfflags", PdfFormField.FF_READ_ONLY, null);
                                    }
                                }
                                else
                                {
                                    for (Int32 index = 0; index < signField.ReadOnlyFormFields.FieldList.Count; index++)
                                    {
                                        // setfflags sets the read-only bit without clearing the
                                        // field's other flags. For a listed name that is not a
                                        // field, SetFieldProperty returns false, and the result is
                                        // not checked.
                                        pdfStamper.AcroFields.SetFieldProperty(signField.ReadOnlyFormFields.FieldList[index].ToString(), "setfflags", PdfFormField.FF_READ_ONLY, null);
                                    }
                                }
                                if (pdfStamper != null)
                                {
                                    // Closing the stamper writes the update into output, so
                                    // ToArray must come after Close to get the complete bytes.
                                    pdfStamper.Close();
                                }
                                Byte[] updatedPdfByteArr = output.ToArray();
                                _pdfDocument.UpdateBytes(updatedPdfByteArr);
                            }
                            finally
                            {
                                if (output != null)
                                {
                                    output.Dispose();
                                }
                            }
                        }
                    }
                    else if (signField.ReadOnlyFormFields.FieldListType == FieldListTypes.Exclude)
                    {
                        // Exclude marks every field that is not listed. An empty exclusion list
                        // leaves all fields unchanged rather than marking all of them.
                        if (signField.ReadOnlyFormFields.FieldList.Count > 0 && pdfReader.AcroFields.Fields.Count > 0)
                        {
                            MemoryStream output = null;
                            using (output = new MemoryStream())
                            {
                                PdfStamper pdfStamper = null;
                                try
                                {
                                    pdfStamper = new PdfStamper(pdfReader, output, '\0', true);
                                }
                                catch (DocumentException ex)
                                {
                                    _errorMessage = ex.Message;
                                    if (output != null)
                                    {
                                        output.Dispose();
                                    }
                                    return false;
                                }
                                catch (Exception ex)
                                {
                                    _errorMessage = ex.Message;
                                    if (output != null)
                                    {
                                        output.Dispose();
                                    }
                                    return false;
                                }
                                Boolean exclude = false;
                                if (xfaForm.XfaPresent)
                                {
                                    // Reads the field names from the reader while setting flags
                                    // through the stamper's AcroFields for the same document.
                                    foreach (KeyValuePair<String, AcroFields.Item> pair in pdfReader.AcroFields.Fields)
                                    {
                                        exclude = false;

                                        for (Int32 index = 0; index < signField.ReadOnlyFormFields.FieldList.Count; index++)
                                        {
                                            // XFA field name are delimted by '.', step 3, select the last part.
                                            String[] names = signField.ReadOnlyFormFields.FieldList[index].Split(new char[] { '.' }, 3);
                                            // The comparison is exact and case-sensitive against
                                            // the third part of each listed XFA name.
                                            if (pair.Key == names[2])
                                            {
                                                exclude = true;
                                                break;
                                            }
                                        }

                                        if (!exclude)
                                        {
                                            pdfStamper.AcroFields.SetFieldProperty(pair.Key, "setfflags", PdfFormField.FF_READ_ONLY, null);
                                        }

                                    }
                                }
                                else
                                {
                                    foreach (KeyValuePair<String, AcroFields.Item> pair in pdfReader.AcroFields.Fields)
                                    {
                                        exclude = false;
                                        for (Int32 index = 0; index < signField.ReadOnlyFormFields.FieldList.Count; index++)
                                        {
                                            if (pair.Key == signField.ReadOnlyFormFields.FieldList[index].ToString())
                                            {
                                                exclude = true;
                                                break;
                                            }
                                        }

                                        if (!exclude)
                                        {
                                            pdfStamper.AcroFields.SetFieldProperty(pair.Key, "setfflags", PdfFormField.FF_READ_ONLY, null);
                                        }
                                    }
                                }
                                // Pauses two seconds before closing the stamper; only the Exclude
                                // path does this.
                                System.Threading.Thread.Sleep(2000);
                                
                                if (pdfStamper != null)
                                {
                                    pdfStamper.Close();
                                }
                                Byte[] updatedPdfByteArr = output.ToArray();
                                _pdfDocument.UpdateBytes(updatedPdfByteArr);
                            }
                        }
                    }
                    else if (signField.ReadOnlyFormFields.FieldListType == FieldListTypes.All)
                    {
                        // All marks every AcroForm field, including the signature field about to
                        // be signed. Sign and PreSign check that field's flag before calling this
                        // method.
                        if ( pdfReader.AcroFields.Fields.Count > 0)
                        {
                            MemoryStream output = null;
                            using (output = new MemoryStream())
                            {
                                PdfStamper pdfStamper = null;
                                try
                                {
                                    pdfStamper = new PdfStamper(pdfReader, output, '\0', true);
                                }
                                catch (DocumentException ex)
                                {
                                    _errorMessage = ex.Message;
                                    if (output != null)
                                    {
                                        output.Dispose();
                                    }
                                    return false;
                                }
                                catch (Exception ex)
                                {
                                    _errorMessage = ex.Message;
                                    if (output != null)
                                    {
                                        output.Dispose();
                                    }
                                    return false;
                                }
                                foreach (KeyValuePair<String, AcroFields.Item> pair in pdfReader.AcroFields.Fields)
                                {
                                    pdfStamper.AcroFields.SetFieldProperty(pair.Key, "setfflags", PdfFormField.FF_READ_ONLY, null);
                                }
                                if (pdfStamper != null)
                                {
                                    pdfStamper.Close();
                                }
                                Byte[] updatedPdfByteArr = output.ToArray();
                                _pdfDocument.UpdateBytes(updatedPdfByteArr);
                            }
                        }
                    }
                }
                // Reached for None, for unknown list types and for the empty cases above, as well
                // as after a successful update.
                return true;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return false;
            }

        }


        /// <summary>
        /// This method calculates a hash which is returned to be signed by the remote/cloud signer
        /// </summary>
        /// <param name="fieldName">The name of the signature field that holds the signature</param>
        /// <returns>The prepared PDF document; ContentHash holds the hash of its content that is to be signed remotely</returns>
        public byte[] PreSign(string fieldName)
        {
            // Prepares the field like Sign, but leaves a zero-filled Contents gap and computes
            // ContentHash. The returned bytes are what PostSign patches.
            _errorMessage = null;
            PdfReader pdfReader = null;
            PdfStamper pdfStamper = null;
            MemoryStream output = null;
            byte[] preparedPdfBytes = null;
            try
            {
                if (!string.IsNullOrEmpty(fieldName))
                {
                    fieldName = fieldName.Trim();
                }

                #region Validate Certificate                
                System.Security.Cryptography.X509Certificates.X509Certificate cert;
                X509CertificateParser certParser;
                try
                {
                    // CertificateData is loaded through the .NET certificate class, and its raw
                    // DER is parsed again by BouncyCastle for the validity check.
                    cert = new System.Security.Cryptography.X509Certificates.X509Certificate(_certificateInfo.CertificateData);
                    certParser = new X509CertificateParser();                    
                    if ( !certParser.ReadCertificate(cert.GetRawCertData()).IsValidNow )
                    {
                        _errorMessage = ERROR_MSG_EXPIRED_CERT;
                        return null;
                    }
                    certParser.ReadCertificate(cert.GetRawCertData());                    
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_CERT;
                    return null;
                }
                #endregion

                #region Set Form Fields Read-Only Flags

                // only fields that are not read-only will be signed 
                PDFSignField signField = new PDFSignField(_pdfDocument);
                
                // Check if the specified field is read-only
                bool isFieldLoaded = signField.Load(fieldName);
                // Same order as in Sign: the target field's read-only flag is checked first, then
                // SetReadOnlyFlags runs, which may mark that field itself.
                if (isFieldLoaded)
                {
                    if (signField.Metadata.ReadOnly)
                    {
                        _errorMessage = ERROR_MSG_SIGN_READ_ONLY_FIELD;
                        return null;
                    }
                }
                else
                {
                    _errorMessage = signField.ErrorMessage;
                    return null;
                }

                // Set fields read-only
                bool isSetProp = SetReadOnlyFlags(signField, fieldName);
                if (!isSetProp)
                {
                    _errorMessage = ERROR_MSG_SET_FIELDS_READ_ONLY;
                    return null;
                }
                #endregion

                #region Prepare For PDF Document Signature
                try
                {
                    pdfReader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }

                // check for signing permissions
                if (!_pdfDocument.SigningAllowed)
                {
                    throw new Exception(ERROR_MSG_PERMISSIONS);
                }

                if (string.IsNullOrEmpty(fieldName))
                {
                    throw new Exception(ERROR_MSG_BAD_FIELD_NAME);
                }

                // check if field name has already been signed
                AcroFields af = pdfReader.AcroFields;
                List<String> names = new List<String>(af.GetSignatureNames());

                // An already signed field is rejected before any bytes are written.
                if (names.Contains(fieldName))
                {
                    throw new Exception(ERROR_MSG_BAD_FIELD_NAME3);
                }

                output = new MemoryStream();
                // Same append-mode signature stamper as in Sign, so the placeholder signature is
                // an incremental update.
                pdfStamper = PdfStamper.CreateSignature(pdfReader, output, '\0', null, true);
                PdfSignatureAppearance sap = pdfStamper.SignatureAppearance;
                
                // Always uses the current time; the Reserved preset that Sign honours is not read
                // here.
                CultureInfo.CurrentCulture.ClearCachedData();
                DateTime sigDateTime = DateTime.Now;
                sap.SignDate = sigDateTime;
                if (!string.IsNullOrEmpty(_signatureInfo.Reason))
                {
                    sap.Reason = _signatureInfo.Reason;
                }
                if (!string.IsNullOrEmpty(_signatureInfo.Location))
                {
                    sap.Location = _signatureInfo.Location;
                }
                sap.Acro6Layers = true;

                if (string.IsNullOrEmpty(fieldName))
                {
                    throw new Exception(ERROR_MSG_BAD_FIELD_NAME);
                }
                
                sap.SetVisibleSignature(fieldName);

                #endregion

                #region Prepare String For Layer2

                // The text block is always the plain one; EnablepDocAppearance and the fitted
                // layouts are used only by Sign.
                StringBuilder l2Text = new StringBuilder();
                String strName = string.Empty;
                if (string.IsNullOrEmpty(_signatureInfo.SignerName))
                {
                    // Without a preset signer name, the simple name of the public certificate is
                    // used.
                    X509Certificate2 certificate = new X509Certificate2(_certificateInfo.CertificateData);
                    strName = certificate.GetNameInfo(X509NameType.SimpleName, false);
                }
                else
                {
                    strName = _signatureInfo.SignerName;
                }

                if (!string.IsNullOrEmpty(_appearanceInfo.CustomText))
                {
                    l2Text.Append(_appearanceInfo.CustomText);
                }
                else
                {
                    if (_appearanceInfo.ShowSignerName)
                    {
                        l2Text.Append("Digitally signed by ");
                        l2Text.Append(strName);
                    }
                    l2Text.Append("\nDate: ");
                    l2Text.Append(sap.SignDate.ToString("yyyy.MM.dd HH:mm:ss K", CultureInfo.InvariantCulture));
                    if (_appearanceInfo.ShowReason)
                    {
                        l2Text.Append("\nReason: ");
                        l2Text.Append(_signatureInfo.Reason);
                    }

                    if (_appearanceInfo.ShowLocation)
                    {
                        l2Text.Append("\nLocation: ");
                        l2Text.Append(_signatureInfo.Location);
                    }
                }
                #endregion


                // Layer2Font stays the style font here, because PreSign has no switch to the
                // Unicode font.
                SetAppearance(ref signField, sap);
                

                #region Set Rendering Mode And Layer2 Text Or Image

                if (_appearanceInfo.SignatureImage != null)
                {
                    //INI Signature should be displayed without any Options
                    if (_signatureAction == SignatureActions.Initial)
                    {
                        _appearanceInfo.SignatureImageOption = SignatureImageOptions.ImageOnly;
                    }

                    BaseColor ignoreColor = null;
                    Image pdfImage = Image.GetInstance(_appearanceInfo.SignatureImage, ignoreColor);
                    // Automatic is not resolved on this path, so it falls to the default branch
                    // and renders the image beside the details.
                    switch (_appearanceInfo.SignatureImageOption)
                    {
                        case  SignatureImageOptions.ImageOnly:
                            sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC;
                            sap.SignatureGraphic = pdfImage;
                            sap.ImageScale = -1;
                            break;
                        case SignatureImageOptions.ImageBehindDetails:
                            // sap.Image is iText's layer 2 background, so the image lies behind
                            // the text.
                            sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.DESCRIPTION;
                            sap.RunDirection = PdfWriter.RUN_DIRECTION_LTR;
                            sap.Layer2Text = l2Text.ToString(); 
                            sap.Image = pdfImage;                            
                            sap.ImageScale = -1;
                            break; 
                        case SignatureImageOptions.ImageBesideDetails:
                        default:
                            sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.GRAPHIC_AND_DESCRIPTION;
                            sap.RunDirection = PdfWriter.RUN_DIRECTION_LTR;
                            sap.Layer2Text = l2Text.ToString();
                            sap.SignatureGraphic = pdfImage; 
                            sap.ImageScale = -1;
                            break;
                    }
                }
                else
                {
                    sap.SignatureRenderingMode = PdfSignatureAppearance.RenderingMode.DESCRIPTION;
                    sap.RunDirection = PdfWriter.RUN_DIRECTION_LTR;
                    sap.Layer2Text = l2Text.ToString();
                }

                #endregion


                #region Prepare Dictionary
                PdfSignature dictionary = new PdfSignature(PdfName.ADOBE_PPKLITE, PdfName.ADBE_PKCS7_DETACHED);
                _signatureInfo.SetFilter("Adobe.PPKLite");
                _signatureInfo.SetSubFilter("adbe.pkcs7.detached");
                dictionary.Put(PdfName.FT, PdfName.SIG);
                _signatureInfo.SetFieldType("Sig");
                dictionary.Put(PdfName.Name, new PdfString(strName, "UnicodeBig"));
                
                _signatureInfo.SignerName = strName;
                dictionary.Put(PdfName.M, new PdfDate(sigDateTime));
                _signatureInfo.SetSignDateTime(sigDateTime);
                dictionary.Put(PdfName.REASON, new PdfString(_signatureInfo.Reason, "UnicodeBig"));
                dictionary.Put(PdfName.LOCATION, new PdfString(_signatureInfo.Location, "UnicodeBig"));
                dictionary.Put(PdfName.CONTACTINFO, new PdfString(_signatureInfo.ContactInfo, "UnicodeBig"));
                AddPropBuildDictionary(ref dictionary);
                AddCustomDictionaries(ref dictionary);
                sap.CryptoDictionary = dictionary;
                #endregion


                #region Perform Pre-Signing
                // A fixed reservation of 4,000 bytes gives 8,002 Contents characters. The PKCS#7
                // that PostSign writes must encode to at most 8,000 hex digits.
                int contentEstimated = 1000 * 4;
                Dictionary<PdfName, int> exc = new Dictionary<PdfName, int>();
                exc.Add(PdfName.CONTENTS, contentEstimated * 2 + 2);

                // PreClose writes the document with the gap for Contents; all other dictionary
                // values are fixed from here on.
                sap.PreClose(exc);
                PdfDictionary dic2 = new PdfDictionary();
                // These bytes stay final. PostSign only overwrites hex digits inside the gap,
                // which the ByteRange excludes, so ContentHash stays valid for the patched file.
                Stream data = sap.GetRangeStream();
                MemoryStream ms = new MemoryStream();
                int read = 0;
                byte[] buf = new byte[8192];
                while ((read = data.Read(buf, 0, buf.Length)) > 0)
                {
                    ms.Write(buf, 0, read);
                }

                //Calculate the Hash of the hashable data
                byte[] bytes = ms.ToArray();
                // ContentHash is the SHA-256 of the range bytes, the digest that the external
                // signer's key must sign.
                byte[] hash = System.Security.Cryptography.SHA256.Create().ComputeHash(bytes);
                _contentHash = hash;
                ms.Close();

                //prepare a byteArray for the PKCS7 signature.
                byte[] signature = new byte[contentEstimated];
                string hexstring = String.Empty;
                //convert the byteArray to a hexString in order to assign it as a string to the
                //PdfDictionary.
                for (int i = 0; i < signature.Length; i++)
                {
                    hexstring += signature[i].ToString("X2");
                }

                // 4,000 zero bytes written as hex leave 8,000 '0' digits in the gap for PostSign
                // to overwrite from the start.
                dic2.Put(PdfName.CONTENTS, new PdfString(signature).SetHexWriting(true));
                _signatureInfo.SetContents(hexstring);
                // Closing fills the gap with the zero digits and completes the incremental update
                // in output.
                sap.Close(dic2);
                #endregion

                // set output buffer; PostSign writes the signature into these prepared bytes
                preparedPdfBytes = output.ToArray();
                // The prepared document replaces the stored bytes; PostSign later reads them back
                // through GetBytes.
                _pdfDocument.UpdateBytes(preparedPdfBytes);

            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return null;
            }
            finally
            {
                if (pdfStamper != null)
                {
                    pdfStamper.Close();
                }
                if (output != null)
                {
                    output.Close();
                }
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return preparedPdfBytes;
        }

        /// <summary>
        /// This method adds a digital signature in the signature field after performing a remote/cloud based signing
        /// </summary>
        /// <param name="hash">Hash that was generated by Presign method</param>
        /// <param name="signature">The digital signature from the remote/cloud based signer</param>
        /// <param name="fieldName">The name of the signature field that holds the signature</param>
        /// <returns>Remote/Cloud vendor signed PDF document in the form of a byte array</returns>
        public byte[] PostSign(byte[] hash, byte[] signature, string fieldName)
        {
            // Must run on the document produced by PreSign, with the same field name, because it
            // finds the gap through that field's ByteRange.
            _errorMessage = null;
            PdfReader pdfReader = null;
            MemoryStream output = null;
            byte[] bytesSigned = null;
            try
            {
                #region Validate Parameters
                if (!string.IsNullOrEmpty(fieldName))
                {
                    fieldName = fieldName.Trim();
                }
                #endregion

                #region Validate Certificate And Get Certificate Chain
                Org.BouncyCastle.X509.X509Certificate[] chain = null;
                System.Security.Cryptography.X509Certificates.X509Certificate cert;
                X509CertificateParser certParser;
                try
                {
                    cert = new System.Security.Cryptography.X509Certificates.X509Certificate(_certificateInfo.CertificateData);
                    certParser = new X509CertificateParser();
                    if (!certParser.ReadCertificate(cert.GetRawCertData()).IsValidNow)
                    {
                        _errorMessage = ERROR_MSG_EXPIRED_CERT;
                        return null;
                    }
                    // The chain holds only this one certificate, since no PFX store is available
                    // on the remote path.
                    chain = new Org.BouncyCastle.X509.X509Certificate[] { certParser.ReadCertificate(cert.GetRawCertData()) };
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_CERT;
                    return null;
                }
                #endregion

                #region Validate Signature                
                if (signature == null)
                {
                    _errorMessage = ERROR_MSG_BAD_SIG;
                    return null;
                }
                               
                // No private key is given. The RSA signature value produced outside is placed into
                // the PKCS#7 as supplied, next to the certificate.
                PdfPKCS7 sgn = new PdfPKCS7(null, chain, "SHA-256", false);
                sgn.SetExternalDigest(signature, null, "RSA");
                // GetByteRange throws for a missing field or an unreadable range, which lands in
                // the catch below. It returns null only when the reader cannot be opened, with the
                // message already set.
                List<PdfObject> values = GetByteRange(fieldName);
                if (values == null)
                {
                    throw new Exception(this._errorMessage);
                }

                // values[1] is the length of the first signed range, which ends just before the
                // '<' that opens Contents. Example: ByteRange [0 840 8842 1200] makes byte 840 the
                // '<', so writing starts at 841.
                Int64 pdfLength = Convert.ToInt64(values[1].ToString());
                byte[] paddedSignature = null;
                byte[] byteSignature = sgn.GetEncodedPKCS7();
                string hexString = "";
                if (byteSignature != null)
                {
                    for (int i = 0; i < byteSignature.Length; i++)
                        hexString += String.Format("{0:X2}", byteSignature[i]);

                    // Lowercase hex digits become ASCII bytes, one byte per digit. A 1,500-byte
                    // PKCS#7 writes 3,000 characters, and the rest of the gap keeps its '0'
                    // digits.
                    paddedSignature = System.Text.Encoding.ASCII.GetBytes(hexString.ToLower());
                }

                _pdfDocumentBytes = _pdfDocument.GetBytes();
                // A writable MemoryStream over an existing array overwrites bytes in place and
                // cannot grow; writing past the end throws.
                output = new MemoryStream(_pdfDocumentBytes, true);
                BinaryWriter writer = new BinaryWriter(output, Encoding.ASCII);
                // Seeks one byte past '<', so the delimiter itself stays untouched.
                writer.BaseStream.Seek(pdfLength + 1, SeekOrigin.Begin);
                writer.Write(paddedSignature);
                writer.Close();
                // The MemoryStream keeps its buffer after the writer closes it, so ToArray still
                // returns the patched bytes.
                bytesSigned = output.ToArray();

                // update version and document bytes
                Byte[] updatedPdfByteArr = output.ToArray();
                if (updatedPdfByteArr != null)
                {
                    _pdfDocument.UpdateBytes(updatedPdfByteArr);
                }
                #endregion
                
                #region Finish Post Signing
                try
                {
                    // Reopens the patched document to read the signature dictionary back.
                    pdfReader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }
                AcroFields af = pdfReader.AcroFields;
                PdfDictionary dictionary = af.GetSignatureDictionary(fieldName);
                if (dictionary == null)
                {
                    _errorMessage = ERROR_MSG_BAD_DIC;
                    return null;
                }
                // Replaces the whole SignatureInfo object with details parsed from the signed
                // dictionary. References to the old object obtained earlier through Signature no
                // longer follow this session.
                _signatureInfo = PDFVerify.GetDetailsFromSignature(dictionary);
                #endregion
            }
            catch (Exception ex)
            {
                // On failure, bytesSigned may still hold patched bytes if the error occurred after
                // they were written, so the return value and ErrorMessage must both be checked.
                _errorMessage = ex.Message;
            }
            finally
            {
                if (output != null)
                {
                    output.Close();
                }
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
            return bytesSigned;
        }

        /// <summary>
        /// This method certifies a the PDF document digitally with the certificate you provide.Certifying a document
        /// makes only the first signature(and certification) valid and any changes made to the signed document invalidate 
        /// the rest of the signatures in it.Certification level for now can be set to being the level 2 which is the 
        /// same level of permission as a witness signature. 
        /// </summary>       
        /// <returns>Certified PDF document in the form of a byte array</returns>
        public byte[] Certify()
        {
            // Certifies with the PFX key in one iText call. Unlike Sign, there is no field name,
            // no visible appearance and no custom or Prop_Build dictionary.
            _errorMessage = null;
            PdfReader pdfReader = null;
            PdfStamper pdfStamper = null;
            MemoryStream output = null;
            MemoryStream storeStream = null;
            try
            {
                #region Prepare Keys And Certificate Chain For Signing
                Pkcs12Store pkcs12 = null;
                try
                {
                    // Same PFX loading, key selection and validity check as in Sign.
                    storeStream = new MemoryStream(_storeInfo.PFXData);
                    pkcs12 = new Pkcs12StoreBuilder().Build();
                    pkcs12.Load(storeStream, _storeInfo.Password.ToCharArray());
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_CERT;
                    return null;
                }

                // Get Alias Key
                string alias = null;
                System.Collections.IEnumerator aliasEnum = pkcs12.Aliases.GetEnumerator();
                while (aliasEnum.MoveNext())
                {
                    alias = (string)aliasEnum.Current;
                    if (pkcs12.IsKeyEntry(alias))
                        break;
                }

                Org.BouncyCastle.Crypto.AsymmetricKeyParameter pk = pkcs12.GetKey(alias).Key;
                if (!pkcs12.GetCertificate(alias).Certificate.IsValidNow)
                {
                    _errorMessage = ERROR_MSG_EXPIRED_CERT;
                    return null;
                }

                // Get Certificate Chain
                X509CertificateEntry[] certificateEntryChain = pkcs12.GetCertificateChain(alias);
                X509Certificate[] chain = new X509Certificate[certificateEntryChain.Length];
                for (int i = 0; i < certificateEntryChain.Length; i++)
                {
                    chain[i] = certificateEntryChain[i].Certificate;
                }
                #endregion

                #region Prepare For PDF Document Certification
                try
                {
                    pdfReader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }

                // check for signing permissions
                if (!_pdfDocument.SigningAllowed)
                {
                    throw new Exception(ERROR_MSG_PERMISSIONS);
                }

                // check if this document has already been signed
                // NOTE: you cannot certify a pdf document if it allready contains a signed signature                
                List<string> names = _pdfDocument.GetFieldList(FieldTypes.SignedSignature);
                // Any already signed signature field blocks certification; empty signature fields
                // do not.
                if (names != null && names.Count != 0)
                {                    
                    _errorMessage = ERROR_MSG_CERTIFY_DOCUMENT;
                    return null;
                }
                output = new MemoryStream();
                pdfStamper = PdfStamper.CreateSignature(pdfReader, output, '\0', null, true);

                // Prepare info and create signature with specified certificate level
                PdfSignatureAppearance sap = pdfStamper.SignatureAppearance;

                // Reason and Location set on the appearance go into the signature dictionary that
                // SignDetached builds.
                if (!string.IsNullOrEmpty(_signatureInfo.Reason))
                {
                    sap.Reason = _signatureInfo.Reason;
                }
                if (!string.IsNullOrEmpty(_signatureInfo.Location))
                {
                    sap.Location = _signatureInfo.Location;
                }
                // CERTIFIED_FORM_FILLING allows form filling and further signatures after
                // certification; other changes break the certification.
                sap.CertificationLevel = PdfSignatureAppearance.CERTIFIED_FORM_FILLING;
                IExternalSignature signature = new PrivateKeySignature(pk, "SHA-256");
                // SignDetached hashes with SHA-256, builds a CMS signature and closes the
                // appearance. The null arguments mean no CRL, OCSP or timestamp, and 0 lets iText
                // estimate the Contents size. Without SetVisibleSignature, the signature is
                // invisible.
                MakeSignature.SignDetached(sap, signature, chain, null, null, null, 0, CryptoStandard.CMS);
                pdfStamper.Close();

                // update version and document bytes
                Byte[] updatedPdfByteArr = output.ToArray();
                if (updatedPdfByteArr != null)
                {
                    _pdfDocument.UpdateBytes(updatedPdfByteArr);
                }
                #endregion

                return updatedPdfByteArr;
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message;
                return null;
            }
            finally
            {
                if (storeStream != null)
                {
                    storeStream.Close();
                }
                if (pdfStamper != null)
                {
                    pdfStamper.Close();
                }
                if (output != null)
                {
                    output.Close();
                }
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
        }

        /// <summary>
        /// Adds custom dictionaries to Signature dictionary
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        private void AddCustomDictionaries(ref PdfSignature dictionary)
        {
            string dictionaryName = null;
            PdfDictionary pdfDictionary = null;
            try
            {
                // Writes each entry under its own name, in list order. No two entries share a key,
                // because AddCustomDictionary rejects duplicate names.
                foreach (PDFSignDictionary dic in _customDictionaries)
                {
                    dictionaryName = dic.Name;

                    pdfDictionary = dic.GetCustomDictionary();
                    if (pdfDictionary != null)
                    {
                        dictionary.Put(new PdfName(dictionaryName), pdfDictionary);
                    }
                }
            }
            catch
            {
                // Any failure is rethrown with one generic message, which Sign or PreSign then
                // report through ErrorMessage.
                throw new Exception(ERROR_MSG_CUSTOM_DIC_ADD);
            }
        }

        /// <summary>
        /// Adds Prop_Build dictionary to Signature dictionary
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        private void AddPropBuildDictionary(ref PdfSignature dictionary)
        {
            string app = string.Empty;
            string timeDate = string.Empty;
            string rex = string.Empty;
            int revision = 0;
            int version = 0;
            bool preRelease = false;
            string operatingSystem = string.Empty;
            PdfDictionary PB = null;
            
            try
            {
                // Reads the operating system caption through WMI: Get runs the query here and the
                // projection runs at First. Any failure, including an empty result, is swallowed
                // and leaves the string empty.
                var osData = from x in (new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem").Get()).OfType<ManagementObject>()
                         select x.GetPropertyValue("Caption")
                         ;
                if (operatingSystem == null)
                {
                    operatingSystem = string.Empty;
                }
                else
                {
                    operatingSystem = osData.First().ToString();
                }
            }
            catch
            {
            }

            try
            {
                // Build information comes from the executing assembly's file: its last write time,
                // file version and description.
                string fileAssem = Assembly.GetExecutingAssembly().Location;

                FileInfo fi = new FileInfo(fileAssem);
                // Invariant-culture month names keep the Date text the same on every system
                // locale.
                timeDate = fi.LastWriteTimeUtc.ToString("MMM dd yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                
                FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(fileAssem);
                rex = myFileVersionInfo.FileVersion;
                app = myFileVersionInfo.FileDescription;                
                int myversion = 0;
                int myMajorPart = myFileVersionInfo.FileMajorPart;
                int myMinorPart = myFileVersionInfo.FileMinorPart;
                myversion = myMajorPart;
                // Packs the version as major × 65536 + minor. Example: version 3.2 gives 196,610.
                myversion <<= 16;
                myversion += myMinorPart;
                revision = myversion;
                version = 2;
            }
            catch
            {
                // Without assembly information, no Prop_Build dictionary is added, and signing
                // continues.
                return;
            }
            
            try
            {
                //NOTE:Naming Convention Like Adobe. Mandatory to have atleast App and Filter dictionaries inside 
                //     the Prop_Build Dictionary
                PB = new PdfDictionary();
                // App describes the producing application and Filter the signature handler. Both
                // use the same name and revision.
                PdfDictionary App = new PdfDictionary();
                App.Put(PdfName.Name, new PdfName(app));
                App.Put(new PdfName("OS"), new PdfString(operatingSystem));
                App.Put(PdfName.R, new PdfNumber(revision));
                App.Put(new PdfName("REx"), new PdfString(rex));
                App.Put(new PdfName("PreRelease"), new PdfBoolean(preRelease));                
                
                PB.Put(new PdfName("App"), App);

                PdfDictionary Filter = new PdfDictionary();
                Filter.Put(new PdfName("Date"), new PdfString(timeDate));
                Filter.Put(PdfName.Name, new PdfName(app));
                Filter.Put(PdfName.R, new PdfNumber(revision));
                Filter.Put(PdfName.V, new PdfNumber(version));
                PB.Put(PdfName.FILTER, Filter);                
                dictionary.Put(new PdfName("Prop_Build"), PB);
            }
            catch
            {                
            }
        }

        /// <summary>
        /// Gets the byte range of signature to be digitally signed on the PDF
        /// </summary>
        /// <param name="fieldName">The name of the signature field that holds the signature</param>
        /// <returns>The byte range of the signature</returns>
        private List<PdfObject> GetByteRange(string fieldName)
        {
            _errorMessage = null;
            PdfReader pdfReader = null;
            try
            {
                try
                {
                    pdfReader = _pdfDocument.GetReader();
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }

                AcroFields af = pdfReader.AcroFields;
                IDictionary<String, AcroFields.Item> fields = af.Fields;
                // This exception is also caught by the general catch below, so callers see the
                // byte-range message for a missing field too.
                if (!fields.ContainsKey(fieldName))
                {
                    throw new Exception(ERROR_MSG_BAD_FIELD_NAME2);
                }
                PdfDictionary dictionary = af.GetSignatureDictionary(fieldName);
                // A field without a signature dictionary makes these lines throw; that is also
                // reported with the byte-range message.
                PdfArray Br = (PdfArray)dictionary.Get(PdfName.BYTERANGE);
                // ByteRange holds four numbers: the start and length of the bytes before Contents,
                // then the start and length of the bytes after it.
                return new List<PdfObject>(Br.ArrayList);                
            }
            catch (ArgumentException ex)
            {
                // ArgumentExceptions keep their own message when rethrown.
                throw new Exception(ex.Message);
            }
            catch
            {
                throw new Exception(ERROR_MSG_BYTE_RANGE_READ);
            }
            finally
            {
                // The reader is closed on every path, including the null return above.
                if (pdfReader != null)
                {
                    pdfReader.Close();
                }
            }
        }



        /// <summary>
        /// This function calculates the font size for the text that would be displayed on the Acrobat_6 Appearance stream
        /// in such a way that the text appears best possible in the box provided.
        /// </summary>
        /// <param name="iStyle">System.Int32 representing the style of the Appearance</param>
        /// <param name="iFieldWidth">Width of the Field</param>
        /// <param name="iFieldHeight">Height of the field</param>        
        /// <param name="strName">Name as accepted from the Signature Options</param>
        /// <param name="strDate">Date as accepted from the Signature Options</param>
        /// <param name="strFinal">[out] The string containing the required concatenated data(Text</param>
        /// <param name="fFinalFontSize">[out] Displayed computed font size</param>
        /// <param name="iNoOfLines">[out] Number of lines of the displayed text</param>
        /// <returns>System.Boolean true if a non-zero font size can be used else returns false</returns>
        private bool GetAppearanceFontSize(int iStyle, float iFieldWidth, float iFieldHeight, string strName, string strDate, out string strFinal, out float fFinalFontSize, out int iNoOfLines)
        {
            /* Initialization */            
            WriteDebugLog("Beginning of GetAppearanceFontSize function");
            // Up to four lines: two for the name and two for the date, as split by
            // GetMaxFontSizeForText.
            Int32 noOfLines = 4;
            fFinalFontSize = MAXFONTSIZE;
            float convertedWidth = 0f;
            float convertedHeight = 0f;
            Boolean canDisplay = true;

            /* For Automatic Mode, width drives the decision to choose the style of the signature 
             * which shouold be Image Beside Details for Sig/INI Boxes in landscape mode and Image 
             * Behind Details for Sig/INI Boxes in other modes
             */
            if (iStyle == (int)SignatureImageOptions.Automatic)
            {
                if (iFieldWidth > iFieldHeight * 3)
                {
                    iStyle = (int)SignatureImageOptions.ImageBesideDetails;
                }
                else
                {
                    iStyle = (int)SignatureImageOptions.ImageBehindDetails;
                }
            }

            /* Image Besides Details means the text is displayed in a column (take the whole box height) which is half the width of the box.
             * Image Behind Details means the text is displayed in the box of width and height of the original box .
             */
            if (iStyle == (int)SignatureImageOptions.ImageBehindDetails)
            {
                // Example: a 120-point-wide field gives 118 points for behind-details text, while
                // a 200-point field fitted beside the image gives 100 - 2 = 98.
                convertedWidth = iFieldWidth - XMARGIN; //Removing the width of left margin and rightmargin
                convertedHeight = iFieldHeight;
            }
            else
            {
                convertedWidth = iFieldWidth / 2 - XMARGIN; //Removing the width of left margin and rightmargin
                convertedHeight = iFieldHeight;
                fYOrigin = YMARGIN;
            }

            WriteDebugLog("Before creating the graphics object");
            // The desktop Graphics object supplies the screen DPI, used to convert points to the
            // pixel units that TextRenderer measures in.
            Graphics gr = Graphics.FromHwnd(IntPtr.Zero);

            //Convert it to pels
            convertedWidth = (gr.DpiX * convertedWidth) / 72f;
            // Example at 96 DPI: 98 points become 98 × 96 / 72 ≈ 130.7 pixels.
            convertedHeight = (gr.DpiY * convertedHeight) / 72f;
            gr.Dispose();
            WriteDebugLog("After disposing the graphics object");

            /* Prepare the text for which the font size needs to be calculated 
             * having convertedWidth as the maximum width upper bound and 
             * convertedHeight(divided by number of lines) as the maximum height upper bound
             */
            String strName1 = "";
            String strName2 = "";
            String strDate1 = "";
            String strDate2 = "";
            WriteDebugLog("Name is : " + strName);
            WriteDebugLog("Date is : " + strDate);
            // A name of zero or one character is not shown. The date alone is fitted, and its
            // lines go into the name slots.
            if (strName.Length <= 1)
            {
                fFinalFontSize = GetMaxFontSizeForText(strDate, fFinalFontSize, convertedWidth, out strName1, out strName2);                
            }
            else
            { 
                fFinalFontSize = GetMaxFontSizeForText(strName, fFinalFontSize, convertedWidth, out strName1, out strName2);
                // The date is tried no larger than the name's size. If it needs a smaller size,
                // the name is refitted at that size so both share one size.
                float tempFontSize1 = GetMaxFontSizeForText(strDate, fFinalFontSize, convertedWidth, out strDate1, out strDate2);

                if (tempFontSize1 < fFinalFontSize)
                {
                    fFinalFontSize = GetMaxFontSizeForText(strName, tempFontSize1, convertedWidth, out strName1, out strName2);
                 }
            
                // Each empty line slot lowers the count. Example: a name on one line and a date on
                // one line give 2.
                noOfLines = 4;
                    
                if (strDate2.Length == 0)
                    noOfLines--;
                if (strDate1.Length == 0)
                    noOfLines--;
                if (strName2.Length == 0)
                    noOfLines--;
                if (strName1.Length == 0)
                    noOfLines--;
                
                /* When the height of text for all the different fields at each of the allowed font sizes
                 * does not fit in the height we allocated for the field, then do the following:
                 * Apply multiple lines to Name field since a name can be longer than the width of the box due to 
                 * long name or large font. Apply a single line to Date field.
                 * If mulitple lines for Name cannot fit in the field height then keep applying a single line only and remove the 
                 * Date field from display. 
                 * If a single line for Name does not save out from the risk then display only the Name Field and thats it
                 */

                float permittedMaxHeight = (iFieldHeight - YMARGIN) / noOfLines;

                // The height check uses points: the field height minus YMARGIN, shared by the
                // lines. Example: 50 points and 3 lines allow 16.33, so a size of 17 is refitted
                // starting at 16.33.
                if (fFinalFontSize > permittedMaxHeight)
                {
                    float temp1 = GetMaxFontSizeForText(strDate, permittedMaxHeight, convertedWidth, out strDate1, out strDate2);
                    fFinalFontSize = GetMaxFontSizeForText(strName, temp1, convertedWidth, out strName1, out strName2);
                }
                // Below MINFONTSIZE the date is dropped, and the name alone gets the height for
                // its one or two lines.
                if (fFinalFontSize < MINFONTSIZE)
                {
                    strDate2 = "";
                    strDate1 = "";
                    noOfLines = 2;
                    if (strName2.Length == 0)
                        noOfLines--;
                    if (strName1.Length == 0)
                        noOfLines--;

                    permittedMaxHeight = (iFieldHeight - YMARGIN) / noOfLines;
                    fFinalFontSize = GetMaxFontSizeForText(strName, permittedMaxHeight, convertedWidth, out strName1, out strName2);

                    if (fFinalFontSize < MINFONTSIZE)
                    {
                        // Only this case returns false; Sign then shows the image alone.
                        canDisplay = false;
                    }
                }
            }

            /* If everything is fine than calculate the y offset for placing the display text in the correct position with respect to each signature
             */
            if (canDisplay)
            {
                // Closes the gap when the name fits on one line by moving the date lines up one
                // slot. Example: a one-word name on one line and a date on one line become
                // strName1 and strName2, giving two lines.
                if (strName2.Length == 0)
                {
                    strName2 = strDate1;
                    strDate1 = strDate2;
                    strDate2 = "";
                }

                noOfLines = 4;
                if (strDate2.Length == 0)
                    noOfLines--;
                if (strDate1.Length == 0)
                    noOfLines--;
                if (strName2.Length == 0)
                    noOfLines--;
                if (strName1.Length == 0)
                    noOfLines--;
                /* The fYOrigin tells what sort of vertical justification is being done for the image and text 
                 * (combined item) to be displayed in the signature box.
                 */
                fYOffset = fYOrigin * (convertedHeight - ((fFinalFontSize * noOfLines) + YMARGIN));
            }

            /* Build the string to display from the lines that are available */
            string tempVar = String.Empty;
            // The text stops at the first empty slot, so after the shift above no empty line
            // appears in the middle.
            if(String.IsNullOrEmpty(strName2))
            {
                tempVar = strName1;
            } 
            else if (String.IsNullOrEmpty(strDate1))
            {
                tempVar = strName1 + Environment.NewLine + strName2;
            }
            else if (String.IsNullOrEmpty(strDate2))
            {
                tempVar = strName1 + Environment.NewLine + strName2 + Environment.NewLine + strDate1;
            }
            else
            {
                tempVar = strName1 + Environment.NewLine + strName2 + Environment.NewLine + strDate1 + Environment.NewLine + strDate2;
            }
            strFinal = tempVar;
            iNoOfLines = noOfLines; 

            //To compensate for the extra height that would be given due to ASCENT of the font at the next font size
            fFinalFontSize = fFinalFontSize - 1; 
            WriteDebugLog("String to be displayed is: " + strFinal);
            WriteDebugLog("End of GetAppearanceFontSize function");
            // strFinal and the line count are also set when false is returned; Sign does not use
            // them in that case.
            return canDisplay;
        }

        /// <summary>
        /// This function computes the maximum font size that can be applied for the string input such that the
        /// text can be displayed on one single line. 
        /// </summary>
        /// <param name="strText">System.String representing the string for which the font size needs to be computed. 
        /// For example it could be the value of the Name , Date stored in the temporary string for computing size 
        /// of the  text to be displayed</param>
        /// <param name="fontSize">The maximum font size that can be applied to the input string.</param>
        /// <param name="iAvailableWidth">The maximum width that can be utilized for displaying
        /// the text</param>
        /// <param name="strLine1">[out]System.String representing the first line of output for display</param>
        /// <param name="strLine2">[out]System.String representing the second line of output for display</param>
        /// <returns>Computed font size that can be applied to the input string under the 
        /// maximum width constraint</returns>
        private float GetMaxFontSizeForText(string strText, float fontSize, float iAvailableWidth,
                         out string strLine1, out string strLine2)
        {
            WriteDebugLog("Beginning of GetMaxFontSizeForText");
            WriteDebugLog("The input string is: " + strText);

            // Empty text returns size 0 with both lines empty, and GetAppearanceFontSize then
            // counts no lines for it.
            if(string.IsNullOrEmpty(strText))
            {
                strLine1 = string.Empty;
                strLine2 = string.Empty;
                return 0;
            }

            bool stop = false;
            string strLine1Temp = strText;
            string strLine2Temp = string.Empty;            

            // The starting size is capped at MAXFONTSIZE. It can be fractional, and each retry
            // lowers it by exactly one.
            if (fontSize > MAXFONTSIZE)
                fontSize = MAXFONTSIZE;
            do
            {
                // Each retry starts again from the whole text at the new size.
                strLine1Temp = strText;
                strLine2Temp = string.Empty;
                stop = false;
              
                // The font size is passed as points, while the width is compared in pixels as
                // GetAppearanceFontSize converts it.
                System.Drawing.Font font = new System.Drawing.Font(FontFamily.GenericSansSerif, fontSize);
                 bool afterSpace = false;
                 WriteDebugLog("Before calling Measure string");
                 WriteDebugLog("After calling Measure string");
                 // Measured in pixels with GDI text rendering, to compare with the pixel width
                 // computed by the caller.
                 Size size = TextRenderer.MeasureText(strLine1Temp, font);
                while (size.Width > iAvailableWidth)
                {
                    if (!(afterSpace))
                    {

                        WriteDebugLog("In the while loop");
                        // Breaks only once, at the last space. Example: "First Middle Last"
                        // becomes "First Middle" and "Last". afterSpace stops further breaks, so
                        // the text never takes more than two lines.
                        int iNewLinePos = strLine1Temp.LastIndexOf(" ");
                        if (iNewLinePos == -1)
                        {
                            strLine2Temp = strLine1Temp;
                            strLine1Temp = "";
                        }
                        else
                        {
                            strLine2Temp = strLine1Temp.Substring(iNewLinePos + 1);
                            strLine1Temp = strLine1Temp.Substring(0, iNewLinePos);
                            afterSpace = true;
                        }
                    }
                    size = TextRenderer.MeasureText(strLine1Temp, font);
                    // If either line is still too wide, the size drops by one and the outer loop
                    // retries. If both fit, the while condition now fails and the current split is
                    // kept.
                    if ((TextRenderer.MeasureText(strLine2Temp, font).Width > iAvailableWidth) || (size.Width > iAvailableWidth))
                    {
                        fontSize--;
                        stop = true;
                        break;
                    }
                }

                // The outer loop ends when a size fits, or once the size drops below MINFONTSIZE.
                // In that case a size under 5 is returned, together with the lines from the last
                // attempt, which did not fit.
                font.Dispose();
            } while (!(fontSize < MINFONTSIZE) && (stop != false));
            strLine1 = strLine1Temp;
            strLine2 = strLine2Temp;
            WriteDebugLog("End of GetMaxFontSizeForText");
            return fontSize;
        }

        /// <summary>
        /// Traces the appearance fitting and drawing steps through the native debug output.
        /// </summary>
        void WriteDebugLog(string msg)
        {
            // Every message carries a fixed prefix and the local time in the current culture's
            // default format.
            OutputDebugString("pDoc SigEmbed SDK : " + DateTime.Now.ToString() + " : " + msg);            
        }
    }
}
