namespace Evrinex.MultiPlatformSDK.Embed.PDFSigner
{
    using System;
    /// <summary>
    /// Read-only interface to digital signatures on PDFs.
    /// </summary>
    public interface ISignatureInfo
    {
        /// <summary>
        /// Gets the filter value of a digital signature.
        /// </summary>
        string Filter { get;}

        /// <summary>
        /// Gets the subfilter value of a digital signature. 
        /// </summary>
        string SubFilter { get;}

        /// <summary>
        /// Gets the type of form field on a PDF (i.e. "Sig" for signatures).
        /// </summary>
        string FieldType { get;}

        /// <summary>
        /// Gets the DateTime info from the signature for when a digital signature event occurred in UTC.
        /// </summary>
        DateTime SignDateTime { get;}

        /// <summary>
        /// Gets or sets the formatted date and time value of a digital signature. Setting this property doesn't change the digital signature.
        /// </summary>
        string SignDateTimeFormatted { get; set; }

        /// <summary>
        /// Gets or sets the signer name of the signature.
        /// </summary>
        string SignerName { get; set; }

        /// <summary>
        /// Gets or sets the reason given for the digital signature.
        /// </summary>
        string Reason { get; set; }

        /// <summary>
        /// Gets or sets the location of the digital signature.
        /// </summary>
        string Location { get; set; }

        /// <summary>
        /// Gets or sets the contact information of the signer.
        /// </summary>
        string ContactInfo { get; set; }

        /// <summary>
        /// Gets the signers signing key.
        /// </summary>
        string Contents { get;}

        /// <summary>
        /// Gets the raw PKCS7 (Public Key Cryptography Standard) numberi. 
        /// </summary>
        byte[] PKCS7 { get;}

        /// <summary>
        /// Sets activity level of the signer. Sy default, before signing a PDF, the Activity Level will be set to "user approval rights required.
        /// </summary>
        string Reserved { set;}
    }
}
