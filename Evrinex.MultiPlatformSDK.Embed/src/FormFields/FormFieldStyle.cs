using System.Drawing;

namespace Evrinex.MultiPlatformSDK.Embed.FormFields
{
    /// <summary>
    /// Holds the PDF form field style
    /// </summary>
    internal class FormFieldStyle : IFormFieldStyle
    {
        /// <summary>
        /// color of the border
        /// </summary>
        private Color _borderColor = Color.Empty;
        /// <summary>
        /// width of the border
        /// </summary>
        private BorderWidthOptions _borderWidth = BorderWidthOptions.Thin;
        /// <summary>
        /// style of the border
        /// </summary>
        private BorderStyles _borderStyle = BorderStyles.Solid;
        /// <summary>
        /// background color of the form field
        /// </summary>
        private Color _fillColor = Color.Empty;
        /// <summary>
        /// font size
        /// </summary>
        private ushort _fontSize = 12;
        /// <summary>
        /// font color
        /// </summary>
        private Color _fontColor = Color.Empty;
        /// <summary>
        /// font family
        /// </summary>
        private FontFaces _fontFace = FontFaces.Helvetica;

        /// <summary>
        /// set color for the border
        /// </summary>
        public Color BorderColor
        {
            // Color.Empty is the default here and for the fill and font colors, so a caller can
            // tell a color that was never set from any real color, black included.
            get { return _borderColor; }
            set { _borderColor = value; }
        }

        /// <summary>
        /// set the width of the border
        /// </summary>
        public BorderWidthOptions BorderWidth
        {
            get { return _borderWidth; }
            set { _borderWidth = value; }
        }

        /// <summary>
        /// set style for border
        /// </summary>
        public BorderStyles BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; }
        }

        /// <summary>
        /// set color for form field background color
        /// </summary>
        public Color FillColor
        {
            get { return _fillColor; }
            set { _fillColor = value; }
        }

        /// <summary>
        /// set font size for form field
        /// </summary>
        public ushort FontSize
        {
            // Defaults to 12; as an unsigned short it cannot go negative, but zero is still
            // accepted and stored.
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        /// <summary>
        /// set color of the font for the form field
        /// </summary>
        public Color FontColor
        {
            get { return _fontColor; }
            set { _fontColor = value; }
        }

        /// <summary>
        /// set the font family for form field
        /// </summary>
        public FontFaces FontFace
        {
            // Defaults to Helvetica, and the border width defaults to Thin, so a new style is
            // complete without setting either.
            get { return _fontFace; }
            set { _fontFace = value; }
        }
    }
}
