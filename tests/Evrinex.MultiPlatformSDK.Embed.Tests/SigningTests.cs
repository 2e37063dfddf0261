/*
 * Tests signing through PDFSign and verifying through PDFVerify, on documents from
 * MakeSignableDocument that carry two empty signature fields. NewSigner sets up a PFX-backed
 * signer whose name, reason and location are shown in the appearance. Each test then signs,
 * reloads the bytes into a new PDFDocument and checks them with PDFVerify or iTextSharp's reader.
 * The paths covered are image appearance options, fields locked on signing, refusals, a two-step
 * PreSign/PostSign with a signature made outside the SDK, certification, custom signature
 * dictionaries, and loading and deleting a signature field; refusals are matched through
 * FormFieldTests.OwnMessages.
 */
using System;
using System.IO;
using System.Linq;
using Evrinex.MultiPlatformSDK.Embed.FormFields;
using Evrinex.MultiPlatformSDK.Embed.PDFDocuments;
using Evrinex.MultiPlatformSDK.Embed.PDFSigner;
using Evrinex.MultiPlatformSDK.Embed.PDFSigner.SignatureAppearance;
using Evrinex.MultiPlatformSDK.Embed.PDFSignatureDictionaries;
using Evrinex.MultiPlatformSDK.Embed.PDFVerfier;
using Org.BouncyCastle.Crypto;
using Xunit;

namespace Evrinex.MultiPlatformSDK.Embed.Tests
{
    public class SigningTests
    {
        /// <summary>
        /// A blank page with the unsigned signature fields "Sig1" and "Sig2".
        /// </summary>
        public static PDFDocument MakeSignableDocument()
        {
            // Both fields are 240 by 80 at x 50, at y 100 and y 300;
            // SignatureFieldLoadsWhereItWasPlacedAndDeletes reads the placement of Sig2 back as
            // these numbers.
            var document = new PDFDocument(TestPdfs.MakeBlankPdf());
            foreach (var (name, y) in new[] { ("Sig1", 100f), ("Sig2", 300f) })
            {
                var field = new PDFSignField(document);
                FormFieldTests.Place(field, name, 50, y, 240, 80);
                Assert.True(field.Add(), field.ErrorMessage);
            }

            return document;
        }

        public static PDFSign NewSigner(PDFDocument document, byte[] pfx)
        {
            // The store takes the PFX bytes and their password; SignGivesAValidSignature reads the
            // signer name, reason and location back from the signature.
            var sign = new PDFSign(document);
            sign.Store.StoreType = StoreTypes.PFX;
            sign.Store.PFXData = pfx;
            sign.Store.Password = TestPdfs.Password;
            sign.Signature.SignerName = "Alice Signer";
            sign.Signature.Reason = "Approval";
            sign.Signature.Location = "Berlin";
            sign.Appearance.ShowSignerName = true;
            sign.Appearance.ShowReason = true;
            sign.Appearance.ShowLocation = true;
            return sign;
        }

        public static byte[] ValidPfx()
        {
            // The certificate is valid from a day before now until a year ahead, so signing now
            // falls inside its window; the key pair is discarded.
            return TestPdfs.MakePfx("Alice Signer", DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(1), out _);
        }

        [Fact]
        public void SignGivesAValidSignature()
        {
            PDFDocument document = MakeSignableDocument();
            var sign = NewSigner(document, ValidPfx());
            // Sign returns the signed bytes, or null with ErrorMessage set.
            byte[] signedPdf = sign.Sign("Sig1");
            Assert.True(signedPdf != null, sign.ErrorMessage);
            File.WriteAllBytes(Path.Combine(Path.GetTempPath(), "SigningTests.pdf"), signedPdf);

            var verify = new PDFVerify(new PDFDocument(signedPdf));
            ISignatureVerificationDetails details = verify.VerifySignature("Sig1");
            Assert.True(details != null, verify.ErrorMessage);
            // This is the expected result for a freshly signed file with nothing changed after
            // signing.
            Assert.Equal(SignatureVerificationResults.SignatureValidDocumentNotChanged, details.Result);
            ISignatureInfo info = verify.GetSignatureInfo("Sig1");
            Assert.Equal("Alice Signer", info.SignerName);
            Assert.Equal("Approval", info.Reason);
            Assert.Equal("Berlin", info.Location);
        }

        [Fact]
        public void EachImageOptionDrawsTheImageAndTheSignatureVerifies()
        {
            // A plain red bitmap; only the fact that an image gets embedded is checked, not how it
            // looks.
            var image = new System.Drawing.Bitmap(120, 60);
            using (var graphics = System.Drawing.Graphics.FromImage(image))
            {
                graphics.Clear(System.Drawing.Color.Red);
            }

            byte[] pfx = ValidPfx();
            // Six signings, both appearance modes times three image options, each on a new
            // document so no earlier signature is present.
            foreach (bool pDocAppearance in new[] { false, true })
            {
                foreach (var option in new[] { SignatureImageOptions.ImageBesideDetails, SignatureImageOptions.ImageBehindDetails, SignatureImageOptions.ImageOnly })
                {
                    var sign = NewSigner(MakeSignableDocument(), pfx);
                    sign.Appearance.EnablepDocAppearance = pDocAppearance;
                    if (pDocAppearance)
                    {
                        // Without a signer name, the pDoc appearance shows the certificate's name.
                        sign.Signature.SignerName = "";
                    }

                    sign.Signature.SignDateTimeFormatted = "2026-12-14 10:00";
                    sign.Appearance.SignatureImage = image;
                    sign.Appearance.SignatureImageOption = option;
                    byte[] signedPdf = sign.Sign("Sig1");
                    Assert.True(signedPdf != null, option + ": " + sign.ErrorMessage);

                    // Every option must embed an image XObject, found by searching the raw file
                    // bytes for its subtype.
                    Assert.Contains("/Subtype/Image", System.Text.Encoding.ASCII.GetString(signedPdf));
                    var reader = new PDFDocument(signedPdf).GetReader();
                    // Scans each object in the cross-reference table and decodes every stream,
                    // looking for the signer's first name in any content. Only ImageOnly must draw
                    // no name. In pDoc mode the name comes from the certificate, which ValidPfx
                    // issues to the same signer.
                    bool nameShown = Enumerable.Range(0, reader.XrefSize).Select(reader.GetPdfObject).OfType<iTextSharp.text.pdf.PrStream>()
                        .Any(stream => System.Text.Encoding.ASCII.GetString(iTextSharp.text.pdf.PdfReader.GetStreamBytes(stream)).Contains("Alice"));
                    Assert.Equal(option != SignatureImageOptions.ImageOnly, nameShown);
                    Assert.Equal(SignatureVerificationResults.SignatureValidDocumentNotChanged, new PDFVerify(new PDFDocument(signedPdf)).VerifySignature("Sig1").Result);
                }
            }

            // An Initial action given ImageBesideDetails comes out with ImageOnly after Sign, as
            // the following assertion shows.
            var initial = NewSigner(MakeSignableDocument(), pfx);
            initial.SignatureAction = SignatureActions.Initial;
            initial.Appearance.SignatureImage = image;
            initial.Appearance.SignatureImageOption = SignatureImageOptions.ImageBesideDetails;
            Assert.True(initial.Sign("Sig1") != null, initial.ErrorMessage);
            Assert.Equal(SignatureImageOptions.ImageOnly, initial.Appearance.SignatureImageOption);
        }

        [Fact]
        public void SigningMakesTheListedFieldsReadOnly()
        {
            PDFDocument document = MakeSignableDocument();
            var text = new PDFTextBoxField(document);
            // The non-ASCII name checks that the read-only list matches names beyond ASCII.
            FormFieldTests.Place(text, "NameΩ", 50, 500, 100, 20);
            Assert.True(text.Add(), text.ErrorMessage);
            var field = new PDFSignField(document);
            FormFieldTests.Place(field, "Approval", 300, 500, 200, 60);
            field.Metadata.Tooltip = "Ωmega";
            // Include makes only the listed fields read-only on signing, so Sig2, which is not
            // listed, gets no /Ff.
            field.ReadOnlyFormFields.FieldListType = FieldListTypes.Include;
            Assert.True(field.ReadOnlyFormFields.AddField("NameΩ"), field.ReadOnlyFormFields.ErrorMessage);
            // Refused names leave the accepted ones in the list.
            Assert.False(field.ReadOnlyFormFields.AddField("NameΩ"));
            Assert.False(field.ReadOnlyFormFields.AddField("Missing"));
            Assert.True(field.Add(), field.ErrorMessage);

            // Loading the field back by name checks that the list type, the list and the tooltip
            // were stored in the field itself.
            var loaded = new PDFSignField(document);
            Assert.True(loaded.Load("Approval"), loaded.ErrorMessage);
            Assert.Equal(FieldListTypes.Include, loaded.ReadOnlyFormFields.FieldListType);
            Assert.Equal(new[] { "NameΩ" }, loaded.ReadOnlyFormFields.FieldList);
            Assert.Equal("Ωmega", loaded.Metadata.Tooltip);

            var sign = NewSigner(document, ValidPfx());
            byte[] signedPdf = sign.Sign("Approval");
            Assert.True(signedPdf != null, sign.ErrorMessage);
            var fields = new PDFDocument(signedPdf).GetReader().AcroFields;
            // Bit 1 of the merged /Ff is the read-only flag; Sig2 must carry no /Ff at all.
            Assert.Equal(1, fields.GetFieldItem("NameΩ").GetMerged(0).GetAsNumber(iTextSharp.text.pdf.PdfName.Ff).IntValue & 1);
            Assert.Null(fields.GetFieldItem("Sig2").GetMerged(0).GetAsNumber(iTextSharp.text.pdf.PdfName.Ff));
        }

        [Fact]
        public void SigningIsRefusedWithTheClassesOwnMessage()
        {
            // Both certificates come with key pairs, but only their validity windows matter here.
            AsymmetricCipherKeyPair keys;
            byte[] expired = TestPdfs.MakePfx("Old", DateTime.UtcNow.AddYears(-2), DateTime.UtcNow.AddYears(-1), out keys);
            byte[] notYetValid = TestPdfs.MakePfx("New", DateTime.UtcNow.AddYears(1), DateTime.UtcNow.AddYears(2), out keys);
            PDFDocument document = MakeSignableDocument();
            var locked = new PDFSignField(document);
            FormFieldTests.Place(locked, "Locked", 0, 0, 50, 50);
            locked.Metadata.ReadOnly = true;
            Assert.True(locked.Add(), locked.ErrorMessage);
            // Sig1 is signed once up front, and each case loads these signed bytes anew, so one
            // refusal leaves no state for the next.
            byte[] signedPdf = NewSigner(document, ValidPfx()).Sign("Sig1");

            // Six refusals: signing Sig1 again, a missing field, a read-only field, a wrong
            // password, an expired certificate and a certificate not yet valid.
            var cases = new (byte[] Pfx, string Password, string Field)[]
            {
                (ValidPfx(), TestPdfs.Password, "Sig1"),
                (ValidPfx(), TestPdfs.Password, "Missing"),
                (ValidPfx(), TestPdfs.Password, "Locked"),
                (ValidPfx(), "wrong", "Sig2"),
                (expired, TestPdfs.Password, "Sig2"),
                (notYetValid, TestPdfs.Password, "Sig2"),
            };
            foreach (var (pfx, password, fieldName) in cases)
            {
                var sign = NewSigner(new PDFDocument(signedPdf), pfx);
                sign.Store.Password = password;
                Assert.Null(sign.Sign(fieldName));
                // The message must be one of PDFSign's own ERROR_MSG strings or one of
                // PDFSignField's.
                Assert.Contains(sign.ErrorMessage, FormFieldTests.OwnMessages(sign).Concat(FormFieldTests.OwnMessages(new PDFSignField(document))));
            }
        }

        [Fact]
        public void PreSignThenPostSignWithAnOutsideSignatureVerifies()
        {
            AsymmetricCipherKeyPair keys;
            // Only the key pair is kept, and a separate certificate is built from it, so the
            // signer is given no private key.
            TestPdfs.MakePfx("Remote Signer", DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(1), out keys);
            var certificate = TestPdfs.NewCertificate(keys, "CN=Remote Signer", DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddYears(1));
            PDFDocument document = MakeSignableDocument();
            var sign = new PDFSign(document);
            // With only the DER certificate set, PreSign prepares the field and exposes
            // ContentHash, which is signed outside and passed to PostSign with the same field
            // name.
            sign.Certificate.CertificateData = certificate.GetEncoded();
            sign.Signature.SignerName = "Remote Signer";
            sign.Signature.Location = "Łódź";
            byte[] prepared = sign.PreSign("Sig1");
            Assert.True(prepared != null, sign.ErrorMessage);

            byte[] outside = OutsideSignature(keys.Private, sign.ContentHash);
            byte[] signedPdf = sign.PostSign(sign.ContentHash, outside, "Sig1");
            Assert.True(signedPdf != null, sign.ErrorMessage);
            var verify = new PDFVerify(new PDFDocument(signedPdf));
            Assert.Equal(SignatureVerificationResults.SignatureValidDocumentNotChanged, verify.VerifySignature("Sig1").Result);
            Assert.Equal("Łódź", verify.GetSignatureInfo("Sig1").Location);

            var other = new PDFSign(new PDFDocument(prepared));
            other.Certificate.CertificateData = certificate.GetEncoded();
            // A second signer loads the prepared bytes and posts a signature made with unrelated
            // keys, which must verify as SignatureInvalid.
            byte[] wrong = other.PostSign(sign.ContentHash, OutsideSignature(TestPdfs.NewKeys().Private, sign.ContentHash), "Sig1");
            Assert.Equal(SignatureVerificationResults.SignatureInvalid, new PDFVerify(new PDFDocument(wrong)).VerifySignature("Sig1").Result);
        }

        /// <summary>
        /// An RSA signature over a SHA-256 hash, as an outside signer gives it.
        /// </summary>
        private static byte[] OutsideSignature(AsymmetricKeyParameter privateKey, byte[] hash)
        {
            // Builds a PKCS#1 v1.5 signature by hand: the hash is wrapped in a DER DigestInfo with
            // the SHA-256 identifier and NULL parameters, then signed raw with NONEwithRSA, which
            // pads and encrypts without hashing again. If the hash is the SHA-256 of the content,
            // this gives the same bytes SHA256withRSA would give over that content.
            var digestInfo = new Org.BouncyCastle.Asn1.X509.DigestInfo(new Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier(Org.BouncyCastle.Asn1.Nist.NistObjectIdentifiers.IdSha256, Org.BouncyCastle.Asn1.DerNull.Instance), hash);
            ISigner signer = Org.BouncyCastle.Security.SignerUtilities.GetSigner("NONEwithRSA");
            signer.Init(true, privateKey);
            byte[] encoded = digestInfo.GetDerEncoded();
            signer.BlockUpdate(encoded, 0, encoded.Length);
            return signer.GenerateSignature();
        }

        [Fact]
        public void CertifyCertifiesAnUnsignedDocumentOnly()
        {
            var sign = NewSigner(MakeSignableDocument(), ValidPfx());
            // Certify takes no field name, and on success it returns the certified bytes.
            byte[] certified = sign.Certify();
            Assert.True(certified != null, sign.ErrorMessage);
            var reader = new PDFDocument(certified).GetReader();
            // The saved file must report the form-filling certification level, and its one
            // signature must verify through iTextSharp directly.
            Assert.Equal(iTextSharp.text.pdf.PdfSignatureAppearance.CERTIFIED_FORM_FILLING, reader.GetCertificationLevel());
            string certification = reader.AcroFields.GetSignatureNames()[0];
            Assert.True(reader.AcroFields.VerifySignature(certification).Verify());

            // The document here already carries a signature on Sig1, so certification must be
            // refused with one of PDFSign's own messages.
            sign = NewSigner(new PDFDocument(NewSigner(MakeSignableDocument(), ValidPfx()).Sign("Sig1")), ValidPfx());
            Assert.Null(sign.Certify());
            Assert.Contains(sign.ErrorMessage, FormFieldTests.OwnMessages(sign));
        }

        [Fact]
        public void CustomDictionaryIsWrittenIntoTheSignature()
        {
            var dictionary = new PDFSignDictionary { Name = "Order" };
            // Items can be added and removed before the dictionary is attached; removing Drop
            // leaves Number and Customer.
            Assert.True(dictionary.AddItem("Number", "42") && dictionary.AddItem("Customer", "Ωmega") && dictionary.AddItem("Drop", "x"));
            Assert.True(dictionary.RemoveItem("Drop"));
            Assert.Equal("42", dictionary.GetItem("Number"));
            var sign = NewSigner(MakeSignableDocument(), ValidPfx());
            Assert.True(sign.AddCustomDictionary(dictionary), sign.ErrorMessage);
            // Attaching the same dictionary a second time is refused.
            Assert.False(sign.AddCustomDictionary(dictionary));
            var unused = new PDFSignDictionary { Name = "Unused" };
            unused.AddItem("A", "B");
            // A dictionary removed by name before Sign is not written, so reading Unused back
            // later gives null.
            Assert.True(sign.AddCustomDictionary(unused) && sign.RemoveCustomDictionary("Unused"));
            byte[] signedPdf = sign.Sign("Sig1");
            Assert.True(signedPdf != null, sign.ErrorMessage);

            var verify = new PDFVerify(new PDFDocument(signedPdf));
            // The dictionary is read back by field name and dictionary name, with the non-ASCII
            // value intact.
            PDFSignDictionary read = verify.GetCustomDictionary("Sig1", "Order");
            Assert.True(read != null, verify.ErrorMessage);
            Assert.Equal("42", read.GetItem("Number"));
            Assert.Equal("Ωmega", read.GetItem("Customer"));
            Assert.Null(verify.GetCustomDictionary("Sig1", "Unused"));
        }

        [Fact]
        public void SignatureFieldLoadsWhereItWasPlacedAndDeletes()
        {
            PDFDocument document = MakeSignableDocument();
            var hidden = new PDFSignField(document);
            FormFieldTests.Place(hidden, "Hidden", 0, 0, 40, 40);
            hidden.Metadata.Visibility = VisibilityOptions.Hidden;
            Assert.True(hidden.Add(), hidden.ErrorMessage);
            // Adding the same wrapper again is refused because the name is now taken.
            Assert.False(hidden.Add());

            // Colours as another tool writes them: a gray border, a font colour with fractions.
            TestPdfs.EditWidget(document, "Sig2", widget =>
            {
                widget.GetAsDict(iTextSharp.text.pdf.PdfName.Mk).Put(iTextSharp.text.pdf.PdfName.Bc, new iTextSharp.text.pdf.PdfArray(new[] { 0.5f }));
                widget.Put(iTextSharp.text.pdf.PdfName.Da, new iTextSharp.text.pdf.PdfString("/Helv 0 Tf 0.5 0.5 0.5 rg"));
            });
            var field = new PDFSignField(document);
            // Loading runs inside TestPdfs.WithDecimalComma, and the 0.5 values must still read as
            // one half, as the colour checks show.
            TestPdfs.WithDecimalComma(() => Assert.True(field.Load("Sig2"), field.ErrorMessage));
            // The placement reads back as page 1, x 50, y 300, 240 by 80, matching
            // MakeSignableDocument.
            Assert.Equal(new[] { 1f, 50f, 300f, 240f, 80f }, new[] { field.Metadata.PageNumber, field.Metadata.StartingX, field.Metadata.StartingY, field.Metadata.Width, field.Metadata.Height });
            // Gray 0.5 in /BC and 0.5 for each RGB part in /DA both give a green component of 128:
            // 0.5 of 255 is 127.5, which reads back as 128.
            Assert.Equal(new[] { 128, 128 }, new int[] { field.Style.BorderColor.G, field.Style.FontColor.G });
            Assert.True(field.Delete(), field.ErrorMessage);
            // After Delete and a reload, the unsigned signature list holds Sig1 and the hidden
            // field, in that order.
            Assert.Equal(new[] { "Sig1", "Hidden" }, new PDFDocument(document.GetBytes()).GetFieldList(FieldTypes.UnsignedSignature));
            // Loading the deleted name now fails.
            Assert.False(new PDFSignField(document).Load("Sig2"));
        }
    }
}
