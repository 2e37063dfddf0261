/*
 * Holds the settings for a signature's visible appearance: an image or raw signature data, where
 * the image sits relative to the details, which details to show, and custom text. The class stores
 * values only and does not check or combine them. Every setting keeps its type's default until
 * set, except the image placement.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Evrinex.MultiPlatformSDK.Embed.PDFSigner.SignatureAppearance
{
    internal class AppearanceInfo : IAppearanceInfo
    {
        private Image _signatureImage;
        /// <summary>
        /// Can be set together with SignatureImage, because nothing here makes the two exclusive.
        /// </summary>
        private byte[] _signatureData;
        /// <summary>
        /// Starts as ImageBesideDetails. It is the only field that does not begin at its type's
        /// default.
        /// </summary>
        private SignatureImageOptions _signatureImageOption = SignatureImageOptions.ImageBesideDetails;
        private bool _showSignerName;
        private bool _enablepDocAppearance;
        private bool _showReason;
        private bool _showLocation;
        private string _customText;

        public Image SignatureImage
        {
            get { return _signatureImage; }
            set { _signatureImage = value; }
        }

        public byte[] SignatureData
        {
            get { return _signatureData; }
            set { _signatureData = value; }
        }

        public SignatureImageOptions SignatureImageOption
        {
            get { return _signatureImageOption; }
            set { _signatureImageOption = value; }
        }

        public bool ShowSignerName
        {
            get { return _showSignerName; }
            set { _showSignerName = value; }
        }

        public bool EnablepDocAppearance
        {
            get { return _enablepDocAppearance; }
            set { _enablepDocAppearance = value; }
        }

        public bool ShowReason
        {
            get { return _showReason; }
            set { _showReason = value; }
        }

        public bool ShowLocation
        {
            get { return _showLocation; }
            set { _showLocation = value; }
        }

        public string CustomText
        {
            get { return _customText; }
            set { _customText = value; }
        }
    }
}
