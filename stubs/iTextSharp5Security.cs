// Stand-in: the iTextSharp 5 signature classes that the SDK calls, in the iTextSharp 5 namespace.
// Each hands on to iTextSharp.LGPLv2.Core's PdfPkcs7 and to BouncyCastle.
using System;
using System.Collections.Generic;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace iTextSharp.text.pdf.security
{
    /// <summary>
    /// A PKCS#7 signature: made for signing, read from a signature's bytes, or handed out by
    /// AcroFields.VerifySignature.
    /// </summary>
    public class PdfPKCS7
    {
        private readonly PdfPkcs7 _pkcs7;

        private PdfPKCS7(PdfPkcs7 pkcs7)
        {
            _pkcs7 = pkcs7;
        }

        public PdfPKCS7(ICipherParameters privateKey, ICollection<X509Certificate> certificateChain, string hashAlgorithm, bool hasRsaData)
        {
            _pkcs7 = new PdfPkcs7(privateKey, new List<X509Certificate>(certificateChain).ToArray(), null, hashAlgorithm, hasRsaData);
        }

        /// <summary>
        /// filterSubtype is ignored here, unlike iTextSharp 5, which reads it to mark an RFC 3161
        /// timestamp token or a CAdES signature.
        /// </summary>
        public PdfPKCS7(byte[] contents, PdfName filterSubtype)
        {
            _pkcs7 = new PdfPkcs7(contents);
        }

        public static implicit operator PdfPKCS7(PdfPkcs7 pkcs7)
        {
            return pkcs7 == null ? null : new PdfPKCS7(pkcs7);
        }

        public X509Certificate[] Certificates => _pkcs7.Certificates;

        public DateTime SignDate => _pkcs7.SignDate;

        public X509Certificate SigningCertificate => _pkcs7.SigningCertificate;

        public void Update(byte[] buffer, int offset, int length)
        {
            _pkcs7.Update(buffer, offset, length);
        }

        public void SetExternalDigest(byte[] digest, byte[] rsaData, string digestEncryptionAlgorithm)
        {
            _pkcs7.SetExternalDigest(digest, rsaData, digestEncryptionAlgorithm);
        }

        public byte[] GetEncodedPKCS7()
        {
            return _pkcs7.GetEncodedPkcs7();
        }

        public bool Verify()
        {
            return _pkcs7.Verify();
        }
    }

    /// <summary>
    /// Signs with a private key through BouncyCastle.
    /// </summary>
    public class PrivateKeySignature : IExternalSignature
    {
        private readonly ICipherParameters _privateKey;
        private readonly string _hashAlgorithm;
        private readonly string _encryptionAlgorithm;

        public PrivateKeySignature(ICipherParameters privateKey, string hashAlgorithm)
        {
            _privateKey = privateKey;
            _hashAlgorithm = DigestAlgorithms.GetDigest(DigestAlgorithms.GetAllowedDigests(hashAlgorithm));
            // Any key that is neither RSA nor DSA is named ECDSA here, unlike iTextSharp 5, which
            // throws for a key algorithm it does not know.
            _encryptionAlgorithm = privateKey is RsaKeyParameters ? "RSA" : privateKey is DsaKeyParameters ? "DSA" : "ECDSA";
        }

        public string GetHashAlgorithm()
        {
            return _hashAlgorithm;
        }

        public string GetEncryptionAlgorithm()
        {
            return _encryptionAlgorithm;
        }

        public byte[] Sign(byte[] message)
        {
            ISigner signer = SignerUtilities.GetSigner(_hashAlgorithm + "with" + _encryptionAlgorithm);
            signer.Init(true, _privateKey);
            signer.BlockUpdate(message, 0, message.Length);
            return signer.GenerateSignature();
        }
    }

    /// <summary>
    /// A certificate that failed verification, with the reason.
    /// </summary>
    public class VerificationException : Exception
    {
        public VerificationException(X509Certificate certificate, string message)
            : base(certificate == null ? message : "Certificate " + certificate.SubjectDN + " failed: " + message)
        {
        }
    }

    public static class CertificateVerification
    {
        /// <summary>
        /// Verifies a certificate chain against trusted certificates at a date; an empty list
        /// means the chain verified.
        /// </summary>
        public static IList<VerificationException> VerifyCertificates(ICollection<X509Certificate> certificates, ICollection<X509Certificate> trustedCertificates, ICollection<object> crls, DateTime date)
        {
            List<VerificationException> result = new List<VerificationException>();
            object[] failure = PdfPkcs7.VerifyCertificates(new List<X509Certificate>(certificates).ToArray(), new List<X509Certificate>(trustedCertificates), crls == null ? null : new List<object>(crls).ToArray(), date);
            // At most one failure goes into the list here, the one PdfPkcs7 reports; iTextSharp 5
            // can list a failure for each certificate that fails.
            if (failure != null)
            {
                result.Add(new VerificationException(failure[0] as X509Certificate, failure[1] as string));
            }

            return result;
        }
    }
}
