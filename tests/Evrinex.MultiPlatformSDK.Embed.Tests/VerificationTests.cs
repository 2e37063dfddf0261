using System;
using System.Collections.Generic;
using System.Linq;
using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;
using Evrinex.MultiPlatformSDK.Embed.PDFVerfier;
using Org.BouncyCastle.Crypto;
using Xunit;

namespace Evrinex.MultiPlatformSDK.Embed.Tests
{
    public class VerificationTests
    {
        /// <summary>
        /// Built once and shared by every test, since signing is the slow part. Both signatures use
        /// the same PFX, so one certificate serves all checks.
        /// </summary>
        private static readonly Lazy<(byte[] Pdf, Org.BouncyCastle.X509.X509Certificate Certificate)> TwiceSigned = new Lazy<(byte[], Org.BouncyCastle.X509.X509Certificate)>(() =>
        {
            AsymmetricCipherKeyPair keys;
            byte[] pfx = TestPdfs.MakePfx("Alice Signer", DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(1), out keys);
            PDFDocument document = SigningTests.MakeSignableDocument();
            Assert.NotNull(SigningTests.NewSigner(document, pfx).Sign("Sig1"));
            // Signing the same document again appends a second revision, so Sig1 covers revision 1
            // and Sig2 covers revision 2.
            Assert.NotNull(SigningTests.NewSigner(document, pfx).Sign("Sig2"));
            var store = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
            store.Load(new System.IO.MemoryStream(pfx), TestPdfs.Password.ToCharArray());
            return (document.GetBytes(), store.GetCertificate("Alice Signer").Certificate);
        });

        [Fact]
        public void BothRevisionsOfATwiceSignedDocumentVerify()
        {
            var verify = new PDFVerify(new PDFDocument(TwiceSigned.Value.Pdf));
            Assert.True(verify.IsDocumentValid());
            Assert.Equal(new[] { "Sig1", "Sig2" }, verify.GetSignedSignatureFieldNames().OrderBy(name => name));
            // When every field is signed this gives null, not an empty list.
            Assert.Null(verify.GetUnsignedSignatureFieldNames());
            Assert.Contains(verify.ErrorMessage, FormFieldTests.OwnMessages(verify));

            ISignatureVerificationDetails first = verify.VerifySignature("Sig1");
            // Sig1 is still valid but reports a change because revision 2 was appended after it.
            Assert.Equal((SignatureVerificationResults.SignatureValidDocumentChanged, 1, 2), (first.Result, first.Revision, first.TotalRevisions));
            ISignatureVerificationDetails second = verify.VerifySignature("Sig2");
            Assert.Equal((SignatureVerificationResults.SignatureValidDocumentNotChanged, 2, 2), (second.Result, second.Revision, second.TotalRevisions));

            Assert.Equal("Sig1", verify.GetRevisionFieldName(1));
            var firstRevision = new PDFVerify(new PDFDocument(verify.GetDocumentRevision(1)));
            Assert.Equal(new[] { "Sig1" }, firstRevision.GetSignedSignatureFieldNames());
            // The extracted first revision still holds the Sig2 field, unsigned.
            Assert.Equal(new[] { "Sig2" }, firstRevision.GetUnsignedSignatureFieldNames());
        }

        [Fact]
        public void SignerAndCertificateDetailsComeFromTheSignature()
        {
            var certificate = TwiceSigned.Value.Certificate;
            var verify = new PDFVerify(new PDFDocument(TwiceSigned.Value.Pdf));
            Assert.Equal("Alice Signer", verify.GetSignerName("Sig1"));
            var info = verify.GetSignatureInfo("Sig2");
            Assert.Equal(("Alice Signer", "Approval", "Berlin"), (info.SignerName, info.Reason, info.Location));
            // Loose window because the shared fixture may have signed earlier in the run.
            Assert.True(Math.Abs((DateTime.Now - info.SignDateTime).TotalMinutes) < 10, info.SignDateTime.ToString());

            ICertificateDetails details = verify.GetCertificateDetails("Sig1");
            Assert.True(details != null, verify.ErrorMessage);
            Assert.Contains("Alice Signer", details.IssuedTo);
            Assert.Contains("Alice Signer", details.Issuer);
            // Hex serials may differ in leading zeros and case, so both sides are normalised.
            Assert.Equal(certificate.SerialNumber.ToString(16).ToUpperInvariant().TrimStart('0'), details.SerialNumber.TrimStart('0').ToUpperInvariant());
            Assert.Equal(certificate.NotBefore, details.BeginDate.ToUniversalTime(), TimeSpan.FromSeconds(1));
            Assert.Equal(certificate.NotAfter, details.EndDate.ToUniversalTime(), TimeSpan.FromSeconds(1));
            Assert.Equal(3, details.VersionNumber);
            Assert.Equal(certificate.GetEncoded(), details.RawCertificateData);
            Assert.False(string.IsNullOrEmpty(details.Thumbprint));

            ICertificateVerificationDetails trust = verify.VerifyCertificate("Sig1");
            Assert.True(trust != null, verify.ErrorMessage);
            // Issuer and subject are the same self-made certificate, and the test expects trust
            // checking to fail for it.
            Assert.Equal(CertificateVerificationResults.VerificationFailed, trust.Result);
            Assert.False(string.IsNullOrEmpty(trust.Message));
        }

        [Fact]
        public void AChangedByteInASignedRangeFailsVerification()
        {
            // Cloned so the shared fixture bytes stay intact for the other tests.
            byte[] pdf = (byte[])TwiceSigned.Value.Pdf.Clone();
            // ASCII decoding maps one byte to one char, so the string index is also the byte
            // offset.
            int page = System.Text.Encoding.ASCII.GetString(pdf).IndexOf("/MediaBox");
            pdf[page + 1] = (byte)'X';
            var verify = new PDFVerify(new PDFDocument(pdf));
            ISignatureVerificationDetails details = verify.VerifySignature("Sig1");
            Assert.Equal(SignatureVerificationResults.SignatureInvalid, details.Result);
        }

        [Fact]
        public void BadFieldNamesGiveNullWithTheClassesOwnMessage()
        {
            PDFDocument unsigned = SigningTests.MakeSignableDocument();
            // Covers an empty name, an unknown name and a document with no signatures.
            foreach (var (pdf, name) in new[] { (TwiceSigned.Value.Pdf, ""), (TwiceSigned.Value.Pdf, "Missing"), (unsigned.GetBytes(), "Sig1") })
            {
                var verify = new PDFVerify(new PDFDocument(pdf));
                var calls = new List<Func<object>>
                {
                    () => verify.VerifySignature(name), () => verify.VerifyCertificate(name), () => verify.GetSignatureInfo(name),
                    () => verify.GetCertificateDetails(name), () => verify.GetCustomDictionary(name, "Order"), () => verify.GetSignerName(name),
                };
                foreach (var call in calls)
                {
                    Assert.Null(call());
                    // EndsWith allows a prefix in front of the class's own message.
                    Assert.Contains(FormFieldTests.OwnMessages(verify), message => verify.ErrorMessage.EndsWith(message));
                }
            }

            Assert.Null(new PDFVerify(unsigned).GetRevisionFieldName(3));
        }
    }
}
