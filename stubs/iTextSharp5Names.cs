// Stand-in: the iTextSharp 5 names that the SDK calls and iTextSharp.LGPLv2.Core spells differently
// or lacks. Each member hands on to iTextSharp.LGPLv2.Core. They stand in the global namespace so
// that every SDK file sees them, also where it names iTextSharp types in full.
using System.Collections.Generic;
using System.IO;
using System.util;
using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;

public static class BaseColorExtensions
{
    extension(BaseColor)
    {
        public static BaseColor WHITE => BaseColor.White;
        public static BaseColor BLACK => BaseColor.Black;
    }
}

public static class ImageExtensions
{
    extension(Image)
    {
        /// <summary>
        /// A System.Drawing picture, handed on as PNG bytes; a colour that is given becomes
        /// transparent.
        /// </summary>
        public static Image GetInstance(System.Drawing.Image image, BaseColor color)
        {
            using (var bitmap = new System.Drawing.Bitmap(image))
            using (var stream = new MemoryStream())
            {
                if (color != null)
                {
                    bitmap.MakeTransparent(System.Drawing.Color.FromArgb(color.R, color.G, color.B));
                }

                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return Image.GetInstance(stream.ToArray());
            }
        }
    }
}

public static class PdfNameExtensions
{
    extension(PdfName)
    {
        public static PdfName ACROFORM => PdfName.Acroform;
        public static PdfName ACTION => PdfName.Action;
        public static PdfName ADBE_PKCS7_DETACHED => PdfName.AdbePkcs7Detached;
        public static PdfName ADOBE_PPKLITE => PdfName.AdobePpklite;
        public static PdfName ALL => new PdfName("All");
        public static PdfName ANNOT => PdfName.Annot;
        public static PdfName ANNOTS => PdfName.Annots;
        public static PdfName AP => PdfName.Ap;
        public static PdfName AS => PdfName.As;
        public static PdfName BC => PdfName.Bc;
        public static PdfName BG => PdfName.Bg;
        public static PdfName BORDER => PdfName.Border;
        public static PdfName BS => PdfName.Bs;
        public static PdfName BYTERANGE => PdfName.Byterange;
        public static PdfName CONTACTINFO => PdfName.Contactinfo;
        public static PdfName CONTENTS => PdfName.Contents;
        public static PdfName DA => PdfName.Da;
        public static PdfName DV => PdfName.Dv;
        public static PdfName EXCLUDE => new PdfName("Exclude");
        public static PdfName FF => PdfName.Ff;
        public static PdfName FIELDS => PdfName.Fields;
        public static PdfName FILTER => PdfName.Filter;
        public static PdfName FT => PdfName.Ft;
        public static PdfName INCLUDE => new PdfName("Include");
        public static PdfName KIDS => PdfName.Kids;
        public static PdfName LOCATION => PdfName.Location;
        public static PdfName LOCK => PdfName.Lock;
        public static PdfName MAXLEN => PdfName.Maxlen;
        public static PdfName MK => PdfName.Mk;
        public static PdfName OPT => PdfName.Opt;
        public static PdfName PARENT => PdfName.Parent;
        public static PdfName REASON => PdfName.Reason;
        public static PdfName RECT => PdfName.Rect;
        public static PdfName SIG => PdfName.Sig;
        public static PdfName SIGFIELDLOCK => new PdfName("SigFieldLock");
        public static PdfName SUBFILTER => PdfName.Subfilter;
        public static PdfName SUBTYPE => PdfName.Subtype;
        public static PdfName TU => PdfName.Tu;
        public static PdfName WIDGET => PdfName.Widget;
    }
}

public static class PdfAnnotationExtensions
{
    extension(PdfAnnotation annotation)
    {
        public static PdfName HIGHLIGHT_INVERT => PdfAnnotation.HighlightInvert;

        public BaseColor MKBackgroundColor { set { annotation.MkBackgroundColor = value; } }

        public BaseColor MKBorderColor { set { annotation.MkBorderColor = value; } }

        public string MKNormalCaption { set { annotation.MkNormalCaption = value; } }

        public int MKRotation { set { annotation.MkRotation = value; } }
    }
}

/// <summary>
/// The iTextSharp 5 rendering modes, as the values of iTextSharp.LGPLv2.Core. It has no mode for the
/// graphic alone: GRAPHIC is a value of its own, and PreClose draws the signature graphic as the
/// whole appearance with no text.
/// </summary>
public sealed class RenderingModes
{
    internal const PdfSignatureAppearance.SignatureRender Graphic = (PdfSignatureAppearance.SignatureRender)(-1);

    public PdfSignatureAppearance.SignatureRender DESCRIPTION => PdfSignatureAppearance.SignatureRender.Description;
    public PdfSignatureAppearance.SignatureRender GRAPHIC => Graphic;
    public PdfSignatureAppearance.SignatureRender GRAPHIC_AND_DESCRIPTION => PdfSignatureAppearance.SignatureRender.GraphicAndDescription;
}

public static class PdfSignatureAppearanceExtensions
{
    private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<PdfSignatureAppearance, object> GraphicOnly =
        new System.Runtime.CompilerServices.ConditionalWeakTable<PdfSignatureAppearance, object>();

    extension(PdfSignatureAppearance appearance)
    {
        public static RenderingModes RenderingMode => new RenderingModes();

        public PdfSignatureAppearance.SignatureRender SignatureRenderingMode
        {
            get { return GraphicOnly.TryGetValue(appearance, out _) ? RenderingModes.Graphic : appearance.Render; }
            set
            {
                GraphicOnly.Remove(appearance);
                if (value == RenderingModes.Graphic)
                {
                    GraphicOnly.Add(appearance, null);
                    value = PdfSignatureAppearance.SignatureRender.Description;
                }

                appearance.Render = value;
            }
        }

        public Stream GetRangeStream()
        {
            return appearance.RangeStream;
        }

        public void PreClose(Dictionary<PdfName, int> exclusionSizes)
        {
            if (GraphicOnly.TryGetValue(appearance, out _))
            {
                appearance.Image = appearance.SignatureGraphic;
                appearance.Layer2Text = "";
            }

            appearance.PreClose(new NullValueDictionary<PdfName, int>(exclusionSizes));
        }
    }
}

public static class ColumnTextExtensions
{
    extension(ColumnText columnText)
    {
        public void SetSimpleColumn(Rectangle rectangle)
        {
            columnText.SetSimpleColumn(rectangle.Left, rectangle.Bottom, rectangle.Right, rectangle.Top);
        }
    }
}

public static class AcroFieldsExtensions
{
    /// <summary>
    /// Bit 26 of a text field's flags: the value is rich text.
    /// </summary>
    private const int FF_RICHTEXT = 1 << 25;

    extension(AcroFields acroFields)
    {
        /// <summary>
        /// Writes the rich text value (RV) of a field that has the rich text flag; any other
        /// field is left as it is and gives false.
        /// </summary>
        public bool SetFieldRichValue(string name, string richValue)
        {
            AcroFields.Item item = acroFields.GetFieldItem(name);
            if (item == null)
            {
                return false;
            }

            PdfNumber flags = item.GetMerged(0).GetAsNumber(PdfName.Ff);
            if (flags == null || (flags.IntValue & FF_RICHTEXT) == 0)
            {
                return false;
            }

            item.WriteToAll(new PdfName("RV"), new PdfString(richValue, PdfObject.TEXT_UNICODE), AcroFields.Item.WRITE_MERGED | AcroFields.Item.WRITE_VALUE);
            return true;
        }
    }
}

public static class PdfArrayExtensions
{
    extension(PdfArray array)
    {
        public IEnumerator<PdfObject> GetEnumerator()
        {
            return array.ArrayList.GetEnumerator();
        }

        public PdfObject[] ToArray()
        {
            return new List<PdfObject>(array.ArrayList).ToArray();
        }

        public int Count()
        {
            return array.Size;
        }
    }
}

public static class CryptoStandardExtensions
{
    extension(CryptoStandard)
    {
        public static CryptoStandard CMS => CryptoStandard.Cms;
    }
}

namespace iTextSharp.text.pdf
{
    /// <summary>
    /// The page and rectangle of one widget of a field, as iTextSharp 5 gives them.
    /// </summary>
    public class FieldPosition
    {
        public int page;
        public Rectangle position;

        /// <summary>
        /// One position a widget, from the page and corners that AcroFields.GetFieldPositions gives;
        /// null when no field has the name.
        /// </summary>
        public static IList<FieldPosition> GetFieldPositions(AcroFields acroFields, string name)
        {
            float[] positions = acroFields.GetFieldPositions(name);
            if (positions == null)
            {
                return null;
            }

            List<FieldPosition> result = new List<FieldPosition>();
            for (int index = 0; index + 4 < positions.Length; index += 5)
            {
                result.Add(new FieldPosition
                {
                    page = (int)positions[index],
                    position = new Rectangle(positions[index + 1], positions[index + 2], positions[index + 3], positions[index + 4])
                });
            }

            return result;
        }
    }
}
