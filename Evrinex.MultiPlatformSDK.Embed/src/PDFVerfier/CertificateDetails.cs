namespace Evrinex.MultiPlatformSDK.Embed.PDFVerfier
{
    using System;

    /// <summary>
    /// Implementation of ICertificateDetails.
    /// </summary>
    internal class CertificateDetails : ICertificateDetails
    {
        /// <summary>
        /// Every field starts at its type default (null, DateTime.MinValue or 0) and stays there
        /// until the matching internal setter is called, so a caller can see an unset value.
        /// </summary>
        private string _issuedTo;
        private string _issuer;
        private string _thumbprint;
        private DateTime _beginDate;
        private DateTime _endDate;
        private string _serialNumber;
        private int _versionNumber;
        private string _publicKey;
        private string _publicKeyAlgorithm;
        private string _signatureAlgorithm;
        /// <summary>
        /// The array is kept as the reference passed in and handed out as is, so any later change
        /// to its bytes shows through RawCertificateData.
        /// </summary>
        private byte[] _rawCertificateData;
        /// <summary>
        /// Name of the person to whom the certificate was issued.
        /// </summary>
        public string IssuedTo
        {
            // Only an assembly-internal setter can change this value; the public interface stays
            // read-only.
            get { return _issuedTo; }
        }
        /// <summary>
        /// The name of the issuer of the certificate.
        /// </summary>
        public string Issuer
        {
            get { return _issuer; }
        }
        /// <summary>
        /// Certificate thumprint, SHA-1 hash.
        /// </summary>
        public string Thumbprint
        {
            // The value is the string exactly as passed to SetThumbprint, so its case and spacing
            // depend on the caller.
            get  { return _thumbprint;}
        }
        /// <summary>
        /// Indicates the date on which the certificate become valid.
        /// </summary>
        public DateTime BeginDate
        {
            // The setters do not check BeginDate against EndDate, so either order can be stored.
            get { return _beginDate; }
        }
        /// <summary>
        /// Indicates the date after which the certificate is no longer valid.
        /// </summary>
        public DateTime EndDate
        {
            get { return _endDate; }
        }
        /// <summary>
        /// Serial number of the certificate in hexadecimal notation.
        /// </summary>
        public string SerialNumber
        {
            // This property returns whatever string SetSerialNumber was given, with no check that
            // it is hexadecimal.
            get { return _serialNumber; }
        }
        /// <summary>
        /// Certificate Version.
        /// </summary>
        public int VersionNumber
        {
            // This stays 0 until SetVersionNumber is called.
            get { return _versionNumber; }
        }
        /// <summary>
        /// Public key of the certificate.
        /// </summary>
        public string PublicKey
        {
            get { return _publicKey; }
        }
        /// <summary>
        /// Hash algorithm of public key.
        /// </summary>
        public string PublicKeyAlgorithm
        {
            get { return _publicKeyAlgorithm; }
        }
        /// <summary>
        /// Algorithm used to create the signature.
        /// </summary>
        public string SignatureAlgorithm
        {
            get { return _signatureAlgorithm; }
        }
        /// <summary>
        /// Binary data of the certificate.
        /// </summary>
        public byte[] RawCertificateData
        {
            // Callers get the stored array itself rather than a copy, so writing to it changes
            // this object.
            get { return _rawCertificateData; }
        }
        /// <summary>
        /// Assigns the name of the person to whom the certificate was issued.
        /// </summary>
        /// <param name="issuedTo">The name of the person to whom the certificate was issued.</param>
        internal void SetIssuedTo(string issuedTo)
        {
            // Null and empty strings are stored unchanged, and every setter here works the same
            // way.
            _issuedTo = issuedTo;
        }
        /// <summary>
        /// Assigns the name of the issuer of the certificate.
        /// </summary>
        /// <param name="issuer">The name of the issuer of the certificate.</param>
        internal void SetIssuer(string issuer)
        {
            _issuer = issuer;
        }
        /// <summary>
        /// Assigns the certificate thumprint, computed from SHA-1 hash.
        /// </summary>
        /// <param name="thumbprint">Thumbprint of the certificate.</param>
        internal void SetThumbprint(string thumbprint)
        {
            _thumbprint = thumbprint;
        }
        /// <summary>
        /// Assigns the date on which the certificate become valid.
        /// </summary>
        /// <param name="beginDate">Date on which the certificate become valid.</param>
        internal void SetBeginDate(DateTime beginDate)
        {
            _beginDate = beginDate;
        }
        /// <summary>
        /// Assigns the date after which the certificate is no longer valid.
        /// </summary>
        /// <param name="endDate">Date after which the certificate is no longer valid.</param>
        internal void SetEndDate(DateTime endDate)
        {
            _endDate = endDate;
        }
        /// <summary>
        /// Assigns the serial number of the certificate.
        /// </summary>
        /// <param name="serialNumber">Serial number of the certificate.</param>
        internal void SetSerialNumber(string serialNumber)
        {
            _serialNumber = serialNumber;
        }
        /// <summary>
        /// Assigns the Certificate version.
        /// </summary>
        /// <param name="versionNumber">Certificate Version.</param>
        internal void SetVersionNumber(int versionNumber)
        {
            _versionNumber = versionNumber;
        }
        /// <summary>
        /// Assigns the public key of the certificate.
        /// </summary>
        /// <param name="publicKey">Public key of the certificate.</param>
        internal void SetPublicKey(string publicKey)
        {
            _publicKey = publicKey;
        }
        /// <summary>
        /// Assigns the Hash Algorithm of the public key.
        /// </summary>
        /// <param name="publicKeyAlgorithm">Hash Algorithm of the public key.</param>
        internal void SetPublicKeyAlgorithm(string publicKeyAlgorithm)
        {
            _publicKeyAlgorithm = publicKeyAlgorithm;
        }
        /// <summary>
        /// Assigns the algorithm used to create the signature.
        /// </summary>
        /// <param name="signatureAlgorithm">Algorithm used to create the signature.</param>
        internal void SetSignatureAlgorithm(string signatureAlgorithm)
        {
            _signatureAlgorithm = signatureAlgorithm;
        }
        /// <summary>
        /// Assigns the binary data of the certificate.
        /// </summary>
        /// <param name="rawCertificateData">Binary data of certificate.</param>
        internal void SetRawCertificateData(byte[] rawCertificateData)
        {
            // The array reference is stored rather than copied, so the caller should not reuse or
            // change the buffer afterwards.
            _rawCertificateData = rawCertificateData;
        }
    }
}
