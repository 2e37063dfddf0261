/*
 * Carries the outcome and message of one certificate check. Both are read-only outside the
 * assembly and filled through internal setters. Result holds the enum's zero value until SetResult
 * is called.
 */
namespace Evrinex.MultiPlatformSDK.Embed.PDFVerfier
{
    internal class CertificateVerificationDetails : ICertificateVerificationDetails
    {
        private CertificateVerificationResults _result;
        private string _message;

        public CertificateVerificationResults Result
        {
            get { return _result; }
        }

        public string Message
        {
            get { return _message; }
        }

        internal void SetResult(CertificateVerificationResults result)
        {
            _result = result;
        }

        internal void SetMessage(string message)
        {
            _message = message;
        }
    }
}
