/*
 * Reads signature information out of a PDF document. It lists signed and unsigned signature
 * fields, verifies a field's signature and its certificate chain, and extracts signature
 * dictionary entries, certificate details, custom dictionaries, signer names and earlier
 * revisions. The lookup methods clear ErrorMessage on entry, create a PdfReader from the document
 * on first use and reuse it afterwards. They report failure by returning null with ErrorMessage
 * set rather than by throwing. Most field-specific methods first call GetSignedSignatureFieldNames
 * to confirm that the requested field is signed, then read it through the reader's AcroFields.
 * GetDocumentRevision depends on GetRevisionFieldName having stored the AcroFields that it reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using Org.BouncyCastle.X509;
using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;
using Evrinex.MultiPlatformSDK.Embed.PDFSigner;
using Evrinex.MultiPlatformSDK.Embed.PDFSignatureDictionaries;
using System.Runtime.InteropServices;
using System.Globalization;
using ISignatureInfo = Evrinex.MultiPlatformSDK.Embed.PDFSigner.ISignatureInfo;
using X509Certificate = System.Security.Cryptography.X509Certificates.X509Certificate;
using BcX509Certificate = Org.BouncyCastle.X509.X509Certificate;


namespace Evrinex.MultiPlatformSDK.Embed.PDFVerfier
{
    public class PDFVerify
    {
        /// <summary>
        /// The verification methods prefix some of these messages with SIGN_VERIFY_RESULT_FAILED or
        /// CERT_VERIFY_RESULT_FAILED, while the other lookups store them without a prefix.
        /// </summary>
        private const string ERROR_MSG_BAD_DOC = "Failed to load the PDF document,invalid document may have been provided.";
        private const string ERROR_MSG_UNSIGNED_FIELDS_NOT_FOUND = "Unsigned signature fields not found in the document.";
        private const string ERROR_MSG_SIGNED_FIELDS_NOT_FOUND = "Signed signature fields not found in the document.";
        private const string ERROR_MSG_FIELD_NAME_EMPTY_NULL = "The signature field name provided is null or empty.";
        private const string ERROR_MSG_FIELD_NAME_NOT_FOUND = "The specified signature field does not exist in the document.";
        private const string ERROR_MSG_FIELD_NOT_FOUND_SIGNED = "The specified field name was either not signed or does not exist in the document.";
        private const string ERROR_MSG_CUSTOM_DIC_EMPTY_NULL = "The custom dictionary name provided is null or empty.";
        private const string ERROR_MSG_CUSTOM_DIC_NOT_FOUND = "The specified custom dictionary could not be found. Invalid dictionary name may have been provided.";
        private const string ERROR_MSG_REV_FIELD_NOT_FOUND = "The signature field name for the specified revision number could not be found. Invalid revision number may have been provided.";
        private const string ERROR_MSG_SIGNER_NAME_FIELD_NOT_FOUND = "The signer name could not be found. Invalid signature field name may have been provided.";

        /// <summary>
        /// These texts go into the details returned by VerifySignature, one per outcome: an invalid
        /// signature, a valid signature covering the latest revision, and a valid signature
        /// followed by later revisions.
        /// </summary>
        private const string SIG_VERIFY_RESULT_INVALID = "Signature Invalid - The document has been altered or corrupted since the signature was applied.";
        private const string SIG_VERIFY_RESULT_VALID_DOC_NOT_MODIFIED = "Signature Valid - The document has not been modified since the signature was applied.";
        private const string SIG_VERIFY_RESULT_VALID_DOC_MODIFIED = "Signature Valid - The revision of the document that was covered by the signature has not been altered; however there have been subsequent changes to the document.";

        private const string CERT_VERIFY_RESULT_PASSED = "Certificate verified successfully against the key store.";
        private const string CERT_VERIFY_RESULT_FAILED = "Certificate verification failed: ";
        private const string SIGN_VERIFY_RESULT_FAILED = "Signature verification failed: ";
        /// <summary>
        /// These are arguments to CertOpenStore in VerifyCertificate. Going by their names, they
        /// select the system-store provider and the local-machine location, which is opened under
        /// the name "ROOT".
        /// </summary>
        private static int CERT_STORE_PROV_SYSTEM = 10;
        private static int CERT_SYSTEM_STORE_LOCAL_MACHINE = 0x00020000;

        /// <summary>
        /// Whichever method runs first creates the reader, and later calls reuse it, so every
        /// method on one instance reads the same parsed document.
        /// </summary>
        private PDFDocument _pdfDocument = null;
        private string _errorMessage = null;
        private PdfReader _pdfReader = null;
        /// <summary>
        /// Only GetRevisionFieldName sets this field, and GetDocumentRevision reads it straight
        /// after calling that method.
        /// </summary>
        private AcroFields _acroFields = null;

        #region Local member methods

        #region CAPI Methods

        /// <summary>
        /// These Crypto API entry points are used only in VerifyCertificate, to open and enumerate
        /// the machine's ROOT certificate store.
        /// </summary>
        [DllImport("CRYPT32", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CertOpenStore(int storeProvider, int encodingType, int hcryptProv, int flags, string pvPara);

        [DllImport("CRYPT32", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr CertEnumCertificatesInStore(IntPtr storeProvider, IntPtr prevCertContext);

        [DllImport("CRYPT32", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool CertCloseStore(IntPtr storeProvider, int flags);

        #endregion CAPI Methods
        #endregion Local member methods


        /// <summary>
        /// Stores the document without reading it. Parsing is deferred until a method first needs
        /// the reader.
        /// </summary>
        public PDFVerify(PDFDocument pdfDocument)
        {
            _pdfDocument = pdfDocument;
            _pdfReader = null;
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
        }

        /// <summary>
        /// Forces the reader to be created and reports whether that succeeded. Unlike the other
        /// methods, it does not clear ErrorMessage first, so a true result leaves any earlier
        /// message in place.
        /// </summary>
        public bool IsDocumentValid()
        {
            try
            {
                if (_pdfReader == null)
                {
                    _pdfReader = _pdfDocument.GetReader();
                }
                return true;
            }
            catch
            {
                _errorMessage = ERROR_MSG_BAD_DOC;
                return false;
            }
        }

        /// <summary>
        /// Returns the names of signature fields that have no signature yet. When there are none it
        /// returns null and sets ERROR_MSG_UNSIGNED_FIELDS_NOT_FOUND, so callers get null rather
        /// than an empty list. Other exceptions store their own message.
        /// </summary>
        public List<string> GetUnsignedSignatureFieldNames()
        {
            _errorMessage = null;

            try
            {
                try
                {
                    if (_pdfReader == null)
                    {
                        _pdfReader = _pdfDocument.GetReader();
                    }
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }

                AcroFields acroFields = _pdfReader.AcroFields;
                List<string> blankSignatures = new List<string>(acroFields.GetBlankSignatureNames());
                if (blankSignatures == null)
                {
                    _errorMessage = ERROR_MSG_UNSIGNED_FIELDS_NOT_FOUND;
                    return null;
                }

                if (blankSignatures.Count == 0)
                {
                    _errorMessage = ERROR_MSG_UNSIGNED_FIELDS_NOT_FOUND;
                    return null;
                }

                return blankSignatures;
            }
            catch (Exception exc)
            {
                _errorMessage = exc.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns the names of signed signature fields, or null with
        /// ERROR_MSG_SIGNED_FIELDS_NOT_FOUND when there are none. The other field methods call it
        /// to check a name, and because it resets ErrorMessage on entry, it does so in the middle
        /// of their run.
        /// </summary>
        public List<string> GetSignedSignatureFieldNames()
        {
            _errorMessage = null;

            try
            {
                try
                {
                    if (_pdfReader == null)
                    {
                        _pdfReader = _pdfDocument.GetReader();
                    }
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }

                AcroFields acroFields = _pdfReader.AcroFields;
                List<string> signatures = new List<string>(acroFields.GetSignatureNames());
                if (signatures == null)
                {
                    _errorMessage = ERROR_MSG_SIGNED_FIELDS_NOT_FOUND;
                    return null;
                }

                if (signatures.Count == 0)
                {
                    _errorMessage = ERROR_MSG_SIGNED_FIELDS_NOT_FOUND;
                    return null;
                }

                return signatures;
            }
            catch (Exception exc)
            {
                _errorMessage = exc.Message;
                return null;
            }
        }

        /// <summary>
        /// Checks the field's signature against the document and then classifies a valid signature
        /// by revision. It returns null with ErrorMessage set when the name is empty, the document
        /// cannot be read or the field is not signed. An invalid signature is not treated as an
        /// error; it comes back as details carrying SignatureInvalid.
        /// </summary>
        public ISignatureVerificationDetails VerifySignature(string fieldName)
        {
            _errorMessage = null;

            try
            {
                if (string.IsNullOrEmpty(fieldName))
                {
                    _errorMessage = SIGN_VERIFY_RESULT_FAILED + ERROR_MSG_FIELD_NAME_EMPTY_NULL;
                    return null;
                }

                // Only the caller's input is trimmed. The Contains check below is an exact,
                // case-sensitive match against the names as they appear in the document.
                fieldName = fieldName.Trim();
                try
                {
                    if (_pdfReader == null)
                    {
                        _pdfReader = _pdfDocument.GetReader();
                    }
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }


                // This call resets _errorMessage and may set its own message, so each failure
                // branch below overwrites it with the prefixed form.
                List<string> signatures = GetSignedSignatureFieldNames();
                if (signatures == null)
                {
                    _errorMessage = SIGN_VERIFY_RESULT_FAILED + ERROR_MSG_SIGNED_FIELDS_NOT_FOUND;
                    return null;
                }

                if (signatures.Count == 0)
                {
                    _errorMessage = SIGN_VERIFY_RESULT_FAILED + ERROR_MSG_SIGNED_FIELDS_NOT_FOUND;
                    return null;
                }

                if (!signatures.Contains(fieldName))
                {
                    _errorMessage = SIGN_VERIFY_RESULT_FAILED + ERROR_MSG_FIELD_NOT_FOUND_SIGNED;
                    return null;
                }

                AcroFields acroFields = _pdfReader.AcroFields;
                PdfPKCS7 pkcs7 = acroFields.VerifySignature(fieldName);
                // False means the digest in the signature does not match the bytes the signature
                // covers, because those bytes changed or the signature data is damaged.
                bool pass = pkcs7.Verify();

                int revisionNumber = acroFields.GetRevision(fieldName);
                int totalRevisions = acroFields.TotalRevisions;
                SignatureVerificationDetails details = new SignatureVerificationDetails();
                if (!pass)
                {
                    details.SetResult(SignatureVerificationResults.SignatureInvalid);
                    details.SetMessage(SIGN_VERIFY_RESULT_FAILED + SIG_VERIFY_RESULT_INVALID);
                    details.SetRevision(revisionNumber);
                    details.SetTotalRevisions(totalRevisions);
                    return details;
                }

                // A signature that covers the final revision means nothing was appended after
                // signing. For example, with three revisions in total, a field signed in revision
                // 3 gives SignatureValidDocumentNotChanged, while one signed in revision 2 falls
                // through to SignatureValidDocumentChanged.
                if (revisionNumber == totalRevisions)
                {
                    details.SetResult(SignatureVerificationResults.SignatureValidDocumentNotChanged);
                    details.SetMessage(SIG_VERIFY_RESULT_VALID_DOC_NOT_MODIFIED);
                    details.SetRevision(revisionNumber);
                    details.SetTotalRevisions(totalRevisions);
                    return details;
                }

                details.SetResult(SignatureVerificationResults.SignatureValidDocumentChanged);
                details.SetMessage(SIG_VERIFY_RESULT_VALID_DOC_MODIFIED);
                details.SetRevision(revisionNumber);
                details.SetTotalRevisions(totalRevisions);
                return details;
            }
            catch (Exception exc)
            {
                _errorMessage = exc.Message;
                return null;
            }
        }

        /// <summary>
        /// Builds the trust anchors from the local machine ROOT store on every call, then checks
        /// the signer chain at the signing date instead of the current time.
        /// </summary>
        public ICertificateVerificationDetails VerifyCertificate(string fieldName)
        {
            _errorMessage = null;

            try
            {
                if (string.IsNullOrEmpty(fieldName))
                {
                    _errorMessage = CERT_VERIFY_RESULT_FAILED + ERROR_MSG_FIELD_NAME_EMPTY_NULL;
                    return null;
                }

                fieldName = fieldName.Trim();
                #region Retrieve the key store

                // Every certificate in the ROOT store becomes a trust anchor. Each call to the
                // enumeration passes the previous context to get the next one, and the loop stops
                // when a null handle comes back.
                X509CertificateCollection x509Col = new X509CertificateCollection();
                IntPtr storeProv = CertOpenStore(CERT_STORE_PROV_SYSTEM, 0, 0, CERT_SYSTEM_STORE_LOCAL_MACHINE, "ROOT");
                IntPtr certs = CertEnumCertificatesInStore(storeProv, IntPtr.Zero);
                int count = 0;
                while (certs != IntPtr.Zero)
                {
                    // Only membership matters for verification, not the order.
                    x509Col.Insert(count++, new X509Certificate(certs));
                    certs = CertEnumCertificatesInStore(storeProv, certs);
                }

                CertCloseStore(storeProv, 0);
                // The raw DER bytes of each certificate are parsed again into BouncyCastle form,
                // because CertificateVerification takes BouncyCastle certificates as its trusted
                // list.
                X509CertificateParser certParser = new X509CertificateParser();
                List<BcX509Certificate> trustedStore = new List<BcX509Certificate>();
                foreach (X509Certificate x509Cert in x509Col)
                {
                    BcX509Certificate bouncyCert = certParser.ReadCertificate(x509Cert.GetRawCertData());
                    trustedStore.Add(bouncyCert);
                }

                #endregion Retrieve the key store

                try
                {
                    if (_pdfReader == null)
                    {
                        _pdfReader = _pdfDocument.GetReader();
                    }
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }

                List<string> signatures = GetSignedSignatureFieldNames();
                if (signatures == null)
                {
                    _errorMessage = CERT_VERIFY_RESULT_FAILED + ERROR_MSG_SIGNED_FIELDS_NOT_FOUND;
                    return null;
                }

                if (signatures.Count == 0)
                {
                    _errorMessage = CERT_VERIFY_RESULT_FAILED + ERROR_MSG_SIGNED_FIELDS_NOT_FOUND;
                    return null;
                }

                if (!signatures.Contains(fieldName))
                {
                    _errorMessage = CERT_VERIFY_RESULT_FAILED + ERROR_MSG_FIELD_NOT_FOUND_SIGNED;
                    return null;
                }

                AcroFields acroFields = _pdfReader.AcroFields;
                PdfPKCS7 pkcs7 = acroFields.VerifySignature(fieldName);
                // A certificate that was valid when the document was signed still passes after it
                // expires, because signingDate rather than the current time is passed to the check
                // below.
                DateTime signingDate = pkcs7.SignDate;
                BcX509Certificate[] certificates = pkcs7.Certificates;
                // The null argument passes no CRLs, so the result depends only on the certificates
                // carried in the signature and the trust anchors built above.
                List<VerificationException> verificationExceptions = CertificateVerification.VerifyCertificates(certificates, trustedStore, null, signingDate).ToList();

                CertificateVerificationDetails details = new CertificateVerificationDetails();
                // An empty list means no certificate in the chain raised a problem. Otherwise only
                // the first problem's message is reported, and any others are dropped.
                if (verificationExceptions.Count == 0)
                {
                    details.SetResult(CertificateVerificationResults.VerificationPassed);
                    details.SetMessage(CERT_VERIFY_RESULT_PASSED);
                    return details;
                }

                details.SetResult(CertificateVerificationResults.VerificationFailed);
                string verificationError = verificationExceptions[0].Message;
                details.SetMessage(CERT_VERIFY_RESULT_FAILED + verificationError);
                return details;
            }
            catch (Exception exc)
            {
                _errorMessage = exc.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns the entries of the field's signature dictionary, as read by
        /// GetDetailsFromSignature. It runs the same name and signed-field checks as
        /// VerifySignature, but its error messages carry no prefix.
        /// </summary>
        public ISignatureInfo GetSignatureInfo(string fieldName)
        {
            _errorMessage = null;

            try
            {
                if (string.IsNullOrEmpty(fieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_EMPTY_NULL;
                    return null;
                }

                fieldName = fieldName.Trim();
                try
                {
                    if (_pdfReader == null)
                    {
                        _pdfReader = _pdfDocument.GetReader();
                    }
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }


                List<string> signatures = GetSignedSignatureFieldNames();
                if (signatures == null)
                {
                    _errorMessage = ERROR_MSG_SIGNED_FIELDS_NOT_FOUND;
                    return null;
                }

                if (signatures.Count == 0)
                {
                    _errorMessage = ERROR_MSG_SIGNED_FIELDS_NOT_FOUND;
                    return null;
                }

                if (!signatures.Contains(fieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NOT_FOUND_SIGNED;
                    return null;
                }

                AcroFields acroFields = _pdfReader.AcroFields;
                PdfDictionary sigDictionary = acroFields.GetSignatureDictionary(fieldName);
                SignatureInfo sigInfo = GetDetailsFromSignature(sigDictionary);
                return sigInfo;
            }
            catch (Exception exc)
            {
                _errorMessage = exc.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns the details of the certificate that signed the field, after the same name and
        /// signed-field checks as GetSignatureInfo.
        /// </summary>
        public ICertificateDetails GetCertificateDetails(string fieldName)
        {
            _errorMessage = null;

            try
            {
                if (string.IsNullOrEmpty(fieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_EMPTY_NULL;
                    return null;
                }

                fieldName = fieldName.Trim();
                try
                {
                    if (_pdfReader == null)
                    {
                        _pdfReader = _pdfDocument.GetReader();
                    }
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }


                List<string> signatures = GetSignedSignatureFieldNames();
                if (signatures == null)
                {
                    _errorMessage = ERROR_MSG_SIGNED_FIELDS_NOT_FOUND;
                    return null;
                }

                if (signatures.Count == 0)
                {
                    _errorMessage = ERROR_MSG_SIGNED_FIELDS_NOT_FOUND;
                    return null;
                }

                if (!signatures.Contains(fieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NOT_FOUND_SIGNED;
                    return null;
                }

                AcroFields acroFields = _pdfReader.AcroFields;
                PdfDictionary sigDictionary = acroFields.GetSignatureDictionary(fieldName);
                // The /Contents bytes are taken in their original form, parsed as a detached
                // PKCS#7 container, and the signing certificate is turned into an X509Certificate2
                // through its DER encoding so that GetDetailsFromCertificate can use .NET
                // properties.
                PdfString sigContents = (PdfString)sigDictionary.Get(PdfName.CONTENTS);
                byte[] signatureBytes = sigContents.GetOriginalBytes();
                PdfPKCS7 pkcs7 = new PdfPKCS7(signatureBytes, PdfName.ADBE_PKCS7_DETACHED);
                X509Certificate2 x509Certificate = new X509Certificate2(pkcs7.SigningCertificate.GetEncoded());
                CertificateDetails details = GetDetailsFromCertificate(x509Certificate);
                return details;
            }
            catch (Exception exc)
            {
                _errorMessage = exc.Message;
                return null;
            }
        }

        /// <summary>
        /// Looks up a dictionary stored under a caller-chosen key inside the field's signature
        /// dictionary. The key is trimmed and given without a leading slash, so dictionaryName
        /// "Data" reads the /Data entry.
        /// </summary>
        public PDFSignDictionary GetCustomDictionary(string fieldName, string dictionaryName)
        {
            _errorMessage = null;

            try
            {
                if (string.IsNullOrEmpty(fieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_EMPTY_NULL;
                    return null;
                }

                fieldName = fieldName.Trim();
                if (string.IsNullOrEmpty(dictionaryName))
                {
                    _errorMessage = ERROR_MSG_CUSTOM_DIC_EMPTY_NULL;
                    return null;
                }

                dictionaryName = dictionaryName.Trim();
                try
                {
                    if (_pdfReader == null)
                    {
                        _pdfReader = _pdfDocument.GetReader();
                    }
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }


                List<string> signatures = GetSignedSignatureFieldNames();
                if (signatures == null)
                {
                    _errorMessage = ERROR_MSG_SIGNED_FIELDS_NOT_FOUND;
                    return null;
                }

                if (signatures.Count == 0)
                {
                    _errorMessage = ERROR_MSG_SIGNED_FIELDS_NOT_FOUND;
                    return null;
                }

                if (!signatures.Contains(fieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NOT_FOUND_SIGNED;
                    return null;
                }

                AcroFields acroFields = _pdfReader.AcroFields;
                PdfDictionary sigDictionary = acroFields.GetSignatureDictionary(fieldName);
                PdfDictionary customDictionary = sigDictionary.GetAsDict(new PdfName(dictionaryName));
                // A missing entry and an entry that is not a dictionary both come back as null
                // from GetAsDict, and both are reported with ERROR_MSG_CUSTOM_DIC_NOT_FOUND.
                if (customDictionary == null)
                {
                    _errorMessage = ERROR_MSG_CUSTOM_DIC_NOT_FOUND;
                    return null;
                }

                PDFSignDictionary signDictionary = new PDFSignDictionary();
                signDictionary.SetCustomDictionary(customDictionary);
                return signDictionary;
            }
            catch (Exception exc)
            {
                _errorMessage = exc.Message;
                return null;
            }
        }

        /// <summary>
        /// Scans every form field and returns the first one whose revision equals revisionNo, in
        /// the order the Fields dictionary enumerates them. It also stores the reader's AcroFields
        /// in _acroFields for GetDocumentRevision to use.
        /// </summary>
        public string GetRevisionFieldName(int revisionNo)
        {
            _errorMessage = null;

            try
            {
                try
                {
                    if (_pdfReader == null)
                    {
                        _pdfReader = _pdfDocument.GetReader();
                    }
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }

                _acroFields = _pdfReader.AcroFields;
                int revision = 0;
                string fieldToExtract = null;
                foreach (KeyValuePair<string, AcroFields.Item> de in _acroFields.Fields)
                {
                    revision = _acroFields.GetRevision(de.Key);
                    if (revision == revisionNo)
                    {
                        fieldToExtract = de.Key;
                        break;
                    }
                }

                if (string.IsNullOrEmpty(fieldToExtract))
                {
                    _errorMessage = ERROR_MSG_REV_FIELD_NOT_FOUND;
                    return null;
                }

                return fieldToExtract;
            }
            catch (Exception exc)
            {
                _errorMessage = exc.Message;
                return null;
            }
        }

        /// <summary>
        /// Returns the bytes of the document as it stood when the given revision's signature was
        /// applied, or null with ErrorMessage set.
        /// </summary>
        public byte[] GetDocumentRevision(int revisionNo)
        {
            _errorMessage = null;

            try
            {
                string fieldName = GetRevisionFieldName(revisionNo);
                if (fieldName == null)
                {
                    // Throwing here carries the message from GetRevisionFieldName into the catch
                    // below, which stores it again after the reset at the top of this method.
                    throw new Exception(_errorMessage);
                }

                Stream revisionStream = _acroFields.ExtractRevision(fieldName);
                byte[] data = null;
                using (BinaryReader br = new BinaryReader(revisionStream))
                {
                    // The revision ends where the signature's byte range ends.
                    PdfArray byteRange = _acroFields.GetSignatureDictionary(fieldName).GetAsArray(PdfName.BYTERANGE);
                    // For example, a ByteRange of [0 1000 9000 500] covers bytes 0 to 999 and 9000
                    // to 9499, so 9000 + 500 = 9500 bytes are read from the start of the revision
                    // stream.
                    data = br.ReadBytes(byteRange.GetAsNumber(2).IntValue + byteRange.GetAsNumber(3).IntValue);
                }

                return data;
            }
            catch (Exception exc)
            {
                _errorMessage = exc.Message;
                return null;
            }
        }

        /// <summary>
        /// Reads the /Name entry of the field's signature dictionary without first checking the
        /// list of signed fields. A missing dictionary or a missing entry both give
        /// ERROR_MSG_SIGNER_NAME_FIELD_NOT_FOUND.
        /// </summary>
        public string GetSignerName(string fieldName)
        {
            _errorMessage = null;

            try
            {
                if (string.IsNullOrEmpty(fieldName))
                {
                    _errorMessage = ERROR_MSG_FIELD_NAME_EMPTY_NULL;
                    return null;
                }

                fieldName = fieldName.Trim();
                try
                {
                    if (_pdfReader == null)
                    {
                        _pdfReader = _pdfDocument.GetReader();
                    }
                }
                catch
                {
                    _errorMessage = ERROR_MSG_BAD_DOC;
                    return null;
                }

                AcroFields acroFields = _pdfReader.AcroFields;
                PdfDictionary sigDictionary = acroFields.GetSignatureDictionary(fieldName);
                if (sigDictionary == null)
                {
                    _errorMessage = ERROR_MSG_SIGNER_NAME_FIELD_NOT_FOUND;
                    return null;
                }

                PdfString signerName = (PdfString)sigDictionary.Get(PdfName.Name);
                if (signerName == null)
                {
                    _errorMessage = ERROR_MSG_SIGNER_NAME_FIELD_NOT_FOUND;
                    return null;
                }

                string result = RemoveForwardSlash(signerName.ToUnicodeString());
                return result;
            }
            catch (Exception exc)
            {
                _errorMessage = exc.Message;
                return null;
            }
        }

        /// <summary>
        /// Copies each optional entry of a signature dictionary into a SignatureInfo, and an absent
        /// entry leaves the matching property unset. PdfName.ToString returns names with a leading
        /// slash, such as "/Sig", which RemoveForwardSlash reduces to "Sig".
        /// </summary>
        internal static SignatureInfo GetDetailsFromSignature(PdfDictionary signatureDictionary)
        {
            SignatureInfo sigInfo = new SignatureInfo();
            string propertyValue = null;
            PdfName filter = (PdfName)signatureDictionary.Get(PdfName.FILTER);
            if (filter != null)
            {
                propertyValue = RemoveForwardSlash(filter.ToString());
                sigInfo.SetFilter(propertyValue);
            }

            propertyValue = null;
            PdfName subFilter = (PdfName)signatureDictionary.Get(PdfName.SUBFILTER);
            if (subFilter != null)
            {
                propertyValue = RemoveForwardSlash(subFilter.ToString());
                sigInfo.SetSubFilter(propertyValue);
            }

            propertyValue = null;
            PdfName type = (PdfName)signatureDictionary.Get(PdfName.TYPE);
            if (type != null)
            {
                propertyValue = RemoveForwardSlash(type.ToString());
                sigInfo.SetFieldType(propertyValue);
            }

            propertyValue = null;
            PdfString name = (PdfString)signatureDictionary.Get(PdfName.Name);
            if (name != null)
            {
                propertyValue = RemoveForwardSlash(name.ToUnicodeString());
                sigInfo.SignerName = propertyValue;
            }

            propertyValue = null;
            PdfString signedDatePdf = (PdfString)signatureDictionary.Get(PdfName.M);
            if (signedDatePdf != null)
            {
                propertyValue = signedDatePdf.ToUnicodeString();

                // Refreshes the cached culture information before the /M date string is decoded
                // into a DateTime.
                CultureInfo.CurrentCulture.ClearCachedData();
                DateTime signedDate = PdfDate.Decode(propertyValue);
                sigInfo.SetSignDateTime(signedDate);
            }

            propertyValue = null;
            PdfString reason = (PdfString)signatureDictionary.Get(PdfName.REASON);
            if (reason != null)
            {
                propertyValue = RemoveForwardSlash(reason.ToUnicodeString());
                sigInfo.Reason = propertyValue;
            }

            propertyValue = null;
            PdfString location = (PdfString)signatureDictionary.Get(PdfName.LOCATION);
            if (location != null)
            {
                propertyValue = RemoveForwardSlash(location.ToUnicodeString());
                sigInfo.Location = propertyValue;
            }

            PdfString contactInfo = (PdfString)signatureDictionary.Get(PdfName.CONTACTINFO);
            if (contactInfo != null)
            {
                propertyValue = RemoveForwardSlash(contactInfo.ToUnicodeString());
                sigInfo.ContactInfo = propertyValue;
            }

            PdfString contents = (PdfString)signatureDictionary.Get(PdfName.CONTENTS);
            if (contents != null)
            {
                // Each byte is written as two upper-case hex digits, so 0x30 0x0A becomes "300A".
                // Any zero bytes in the entry appear as "00" pairs.
                byte[] bt = contents.GetBytes();
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < bt.Length; i++)
                {
                    sb.Append(bt[i].ToString("X2"));
                }

                sigInfo.SetContents(RemoveForwardSlash(sb.ToString()));
            }

            // The raw container bytes from /Contents are also kept as the PKCS#7 data.
            byte[] pkcs7PDFBytes = contents.GetOriginalBytes();
            sigInfo.SetPKCS7(pkcs7PDFBytes);
            return sigInfo;
        }



        /// <summary>
        /// Copies .NET certificate properties into a CertificateDetails. The signature algorithm
        /// text is the friendly name followed by the dotted OID, for example "sha256RSA
        /// (1.2.840.113549.1.1.11)".
        /// </summary>
        private CertificateDetails GetDetailsFromCertificate(X509Certificate2 cert)
        {
            CertificateDetails certDetail = new CertificateDetails();
            certDetail.SetIssuedTo(cert.Subject);
            certDetail.SetIssuer(cert.Issuer);
            certDetail.SetThumbprint(cert.Thumbprint);
            certDetail.SetSerialNumber(cert.SerialNumber);
            certDetail.SetVersionNumber(cert.Version);
            certDetail.SetBeginDate(cert.NotBefore);
            certDetail.SetEndDate(cert.NotAfter);
            certDetail.SetPublicKey(cert.GetPublicKeyString());
            // .NET gives no key object for an elliptic-curve key, so its size is the curve order's.
            Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters ecKey = new X509CertificateParser().ReadCertificate(cert.RawData).GetPublicKey() as Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters;
            // For example, an RSA key of 2048 bits yields "RSA (2048 bits)". For an elliptic-curve
            // key on a 256-bit curve, the size comes from the curve order, giving "(256 bits)"
            // after the name.
            certDetail.SetPublicKeyAlgorithm(cert.PublicKey.Oid.FriendlyName + " (" + (ecKey != null ? ecKey.Parameters.N.BitLength : cert.PublicKey.Key.KeySize).ToString() + " bits)");
            certDetail.SetSignatureAlgorithm(cert.SignatureAlgorithm.FriendlyName + " (" + cert.SignatureAlgorithm.Value + ")");
            certDetail.SetRawCertificateData(cert.GetRawCertData());
            return certDetail;
        }

        private static DateTime GetSignedDate(string date)
        {
            try
            {
                int year = Convert.ToInt32(date.Substring(2, 4));
                int month = Convert.ToInt32(date.Substring(6, 2));
                int dayOfMonth = Convert.ToInt32(date.Substring(8, 2));
                int hourOfDay = Convert.ToInt32(date.Substring(10, 2));
                int minuteOfHour = Convert.ToInt32(date.Substring(12, 2));
                int secondOfMinute = Convert.ToInt32(date.Substring(14, 2));
                DateTime signedDate = new DateTime(year, month, dayOfMonth, hourOfDay, minuteOfHour, secondOfMinute);
                return signedDate;
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Strips exactly one leading slash: "/Sig" becomes "Sig" and "//x" becomes "/x", while
        /// "Sig" and "" are returned unchanged. A null input makes StartsWith throw, and the catch
        /// returns the null as it is.
        /// </summary>
        protected static string RemoveForwardSlash(string input)
        {
            string result = string.Empty;
            string forwardSlash = "/";
            try
            {
                if (input.StartsWith(forwardSlash))
                {
                    result = input.Substring(1);
                }
                else
                {
                    result = input;
                }

                return result;
            }
            catch
            {
                return input;
            }
        }
    }
}
