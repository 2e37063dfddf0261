namespace Evrinex.MultiPlatformSDK.Embed.PDFVerfier
{
    using System;
    /// <summary>
    /// Results after verifying the signatures in a PDF using the certificate verifier and revocation number.
    /// </summary>
    public interface ICertificateDetails
    {
        /// <summary>
        /// Gets the name of the person that the certificate is being issued to.
        /// </summary>
        string IssuedTo { get;}

        /// <summary>
        /// Gets the name of the issuer of the certificate.
        /// </summary>
        string Issuer { get;}

        /// <summary>
        /// Gets the unique thumbprint of the certificate that was computed from the SHA-1 to ensure that the certificate had not been tampered with.
        /// </summary>
        string Thumbprint { get;}

        /// <summary>
        /// Gets the date the certificate will be valid.
        /// </summary>
        DateTime BeginDate { get;}

        /// <summary>
        /// Gets the expiration date of the certificate.
        /// </summary>
        DateTime EndDate { get;}

        /// <summary>
        /// Gets the serial number of the certificate (in hex format).
        /// </summary>
        string SerialNumber { get;}
        
        /// <summary>
        /// Gets the version number of the certificate.
        /// </summary>
        int VersionNumber { get;}

        /// <summary>
        /// Gets the public key of the certificate.
        /// </summary>
        string PublicKey { get;}

        /// <summary>
        /// Gets the hash algorithm of the public key.
        /// </summary>
        string PublicKeyAlgorithm { get;}

        /// <summary>
        /// Gets the algorithm used to create the signature.
        /// </summary>
        string SignatureAlgorithm { get;}

        /// <summary>
        /// Gets the binary data of the certificate.
        /// </summary>
        byte[] RawCertificateData { get;}
    }
}
