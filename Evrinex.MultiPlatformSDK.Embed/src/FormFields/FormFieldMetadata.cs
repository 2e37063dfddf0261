namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// Holds the form field metainformation
    /// </summary>
    internal class FormFieldMetadata : IFormFieldMetadata
    {
        /// <summary>
        /// PDF form field's name
        /// </summary>
        private string _fieldName;
        /// <summary>
        /// page number of the form field
        /// </summary>
        private int _pageNumber;
        /// <summary>
        /// PDF point coordinates start and stop of the form field
        /// </summary>
        private float _startingX, _startingY, _width, _height;
        /// <summary>
        /// PDF tooltip
        /// </summary>
        private string _toolTip;
        /// <summary>
        /// PDF form field's readonly setting
        /// </summary>
        private bool _readOnly = false;
        /// <summary>
        /// PDF form field's required setting
        /// </summary>
        private bool _required = false;
        /// <summary>
        /// PDF form field's locked setting
        /// </summary>
        private bool _locked = false;
        /// <summary>
        /// PDF form field's visibility setting
        /// </summary>
        private VisibilityOptions _visibilityOptions;
        /// <summary>
        /// PDF form field's orientation setting
        /// </summary>
        private OrientationOptions _orientationOptions;

        #region IFormFieldMetadata Members

        /// <summary>
        /// Identifies the PDF form field
        /// </summary>
        public string FieldName
        {
            // Stored as given with no check, so null, empty or duplicate names pass through
            // unchanged and any rule on them must be kept by the code that adds the field.
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        /// <summary>
        /// Identifies the PDF page in which the form field according to
        /// jump to location method
        /// </summary>
        public int PageNumber
        {
            // Any int is accepted, including zero and negatives, so whether numbering starts at
            // zero or one is up to the caller that places the field.
            get { return _pageNumber; }
            set { _pageNumber = value; }
        }

        /// <summary>
        /// Identifies the PDF starting x coordinate for the form field
        /// </summary>
        public float StartingX
        {
            // The position and size values are PDF points, stored with no range check, so a
            // negative or off-page value is kept as given.
            get { return _startingX; }
            set { _startingX = value; }
        }

        /// <summary>
        /// Identifies the PDF starting y coordinate for the form field
        /// </summary>
        public float StartingY
        {
            get { return _startingY; }
            set { _startingY = value; }
        }

        /// <summary>
        /// Identifies the PDF width of the form field
        /// </summary>
        public float Width
        {
            // Zero or negative width and height are not rejected here; the field is only as sane
            // as the values written in.
            get { return _width; }
            set { _width = value; }
        }

        /// <summary>
        /// Identifies the PDF height of the form field
        /// </summary>
        public float Height
        {
            get { return _height; }
            set { _height = value; }
        }

        /// <summary>
        /// Identifies the PDF form field tooltip to load
        /// </summary>
        public string Tooltip
        {
            // Null and empty are both kept as they are; no default text is put in their place.
            get { return _toolTip; }
            set { _toolTip = value; }
        }

        /// <summary>
        /// The visibility of the PDF form field
        /// </summary>
        public VisibilityOptions Visibility
        {
            // An unset field reads as Visible, because that member has the value zero and is the
            // enum default.
            get { return _visibilityOptions; }
            set { _visibilityOptions = value; }
        }

        /// <summary>
        /// The orientation of the PDF form field
        /// </summary>
        public OrientationOptions Orientation
        {
            // An unset field reads as ZeroDegrees, the member with the value zero.
            get { return _orientationOptions; }
            set { _orientationOptions = value; }
        }

        /// <summary>
        /// Makes the PDF form field read-only
        /// </summary>
        public bool ReadOnly
        {
            // The three flags start false, so a new field is editable, optional and unlocked until
            // told otherwise.
            get { return _readOnly; }
            set { _readOnly = value; }
        }

        /// <summary>
        /// Makes the PDF form field required
        /// </summary>
        public bool Required
        {
            get { return _required; }
            set { _required = value; }
        }

        /// <summary>
        /// Locks the PDF form field from source updates
        /// </summary>
        public bool Locked
        {
            get { return _locked; }
            set { _locked = value; }
        }

        #endregion
    }
}
