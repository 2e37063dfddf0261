/*
 * Describes one signature. Callers set the signer name, reason, location, contact details and
 * formatted date through public setters. Values such as the sign time, filter, subfilter, field
 * type, contents and PKCS7 bytes are public read-only and can be filled only through internal
 * setters, so only code in this assembly sets them. Reserved works the other way round: outside
 * code can write it, and only internal code reads it back through GetReserved.
 */
using System;
using iTextSharp.text.pdf;

namespace Evrinex.MultiPlatformSDK.Embed.PDFSigner
{
    internal class SignatureInfo : ISignatureInfo
    {
        private string _signerName;
        private string _reason;
        private string _location;
        private string _contactInfo;

        /// <summary>
        /// Kept separately from _signDateTime, and setting one does not change the other.
        /// </summary>
        private string _signDateTimeFormatted;
        /// <summary>
        /// Holds default(DateTime) until SetSignDateTime is called.
        /// </summary>
        private DateTime _signDateTime;
        private string _filter;
        private string _subFilter;
        private string _fieldType;

        private string _contents;
        /// <summary>
        /// Stored and returned as the same array reference, so a change made by whoever holds it
        /// shows up here too.
        /// </summary>
        private byte[] _pkcs7;
        private string _reserved;

        public string SignerName
        {
            get { return _signerName; }
            set { _signerName = value; }
        }

        public string Reason
        {
            get { return _reason; }
            set { _reason = value; }
        }

        public string Location
        {
            get { return _location; }
            set { _location = value; }
        }

        public string ContactInfo
        {
            get { return _contactInfo; }
            set { _contactInfo = value; }
        }

        public string SignDateTimeFormatted
        {
            get { return _signDateTimeFormatted; }
            set { _signDateTimeFormatted = value; }
        }

        public DateTime SignDateTime
        {
            get { return _signDateTime; }
        }

        public string Filter
        {
            get { return _filter; }
        }

        public string SubFilter
        {
            get { return _subFilter; }
        }

        public string FieldType
        {
            get { return _fieldType; }
        }

        public string Contents
        {
            get { return _contents; }
        }

        public byte[] PKCS7
        {
            get { return _pkcs7; }
        }

        /// <summary>
        /// A write-only property, so outside callers can set it but not read it.
        /// </summary>
        public string Reserved
        {
            set { _reserved = value; }
        }

        /// <summary>
        /// Internal, so only code in this assembly can fill the value that outside callers see
        /// through the read-only SignDateTime.
        /// </summary>
        internal void SetSignDateTime(DateTime signDateTime)
        {
            _signDateTime = signDateTime;
        }

        internal void SetFilter(string filter)
        {
            _filter = filter;
        }

        internal void SetSubFilter(string subFilter)
        {
            _subFilter = subFilter;
        }

        internal void SetFieldType(string fieldType)
        {
            _fieldType = fieldType;
        }

        internal void SetContents(string contents)
        {
            _contents = contents;
        }

        internal void SetPKCS7(byte[] pkcs7)
        {
            _pkcs7 = pkcs7;
        }

        /// <summary>
        /// The only way to read Reserved, since its public property has no getter.
        /// </summary>
        internal string GetReserved()
        {
            return _reserved;
        }
    }
}
