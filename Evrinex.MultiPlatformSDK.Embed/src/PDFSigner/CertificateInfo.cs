namespace Evrinex.MultiPlatformSDK.Embed.PDFSigner
{
    /// <summary>
    /// Holds metainformation about the embed certificate
    /// </summary>
    internal class CertificateInfo : ICertificateInfo
    {
        #region ICertificateInfo Members

        /// <summary>
        /// certificate raw data
        /// </summary>
        private byte[] _certificateData;

        /// <summary>
        /// certificate raw data
        /// </summary>
        public byte[] CertificateData
        {
            get
            {
                // Returns the stored array itself, so changes to its bytes after this call are
                // seen by every holder of the reference.
                return _certificateData;
            }
            set
            {
                // Null or empty data is stored with no check; the array reference is kept, not
                // copied.
                _certificateData = value;
            }
        }

        #endregion
    }
}
