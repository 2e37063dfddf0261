/*
 * Four values stay at their defaults (the enum's zero value, null, 0 and 0) until the matching
 * internal setter runs. The setters check nothing and can run in any order or more than once, each
 * call overwriting the one before.
 */
namespace Evrinex.MultiPlatformSDK.Embed.PDFVerfier
{
    /// <summary>
    /// Outcome of a signature check. Only this assembly can set the values; outside code reads
    /// them through the interface.
    /// </summary>
    internal class SignatureVerificationDetails : ISignatureVerificationDetails
    {
        private SignatureVerificationResults _result;
        private string _message;
        /// <summary>
        /// Revision and TotalRevisions are independent integers: nothing here ties one to the other
        /// or refuses a Revision above TotalRevisions.
        /// </summary>
        private int _revision;
        private int _totalRevisions;

        public SignatureVerificationResults Result
        {
            get { return _result; }
        }

        public string Message
        {
            get { return _message; }
        }

        public int Revision
        {
            get { return _revision; }
        }

        public int TotalRevisions
        {
            get { return _totalRevisions; }
        }

        internal void SetResult(SignatureVerificationResults result)
        {
            _result = result;
        }

        internal void SetMessage(string message)
        {
            _message = message;
        }

        internal void SetRevision(int revision)
        {
            _revision = revision;
        }

        internal void SetTotalRevisions(int totalRevisions)
        {
            _totalRevisions = totalRevisions;
        }
    }
}
