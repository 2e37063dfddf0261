/*
 * Three plain get/set values behind IStoreInfo, with no checks: the store type, the PFX bytes,
 * kept as the same array the caller set, and the password as a string. Until they are set, they
 * hold the enum's zero value and null.
 */
namespace Evrinex.MultiPlatformSDK.Embed.PDFSigner
{
    /// <summary>
    /// Holds the key store used to sign a PDF
    /// </summary>
    internal class StoreInfo : IStoreInfo
    {
        #region IStoreInfo Members

        private StoreTypes _storeType;
        private byte[] _pfxData;
        private string _password;

        public StoreTypes StoreType
        {
            get { return _storeType; }
            set { _storeType = value; }
        }

        public byte[] PFXData
        {
            get { return _pfxData; }
            set { _pfxData = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        #endregion
    }
}
