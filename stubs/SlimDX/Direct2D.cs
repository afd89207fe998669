// Stand-in for SlimDX.Direct2D and SlimDX.DirectWrite: text drawing that draws nothing and keeps the last text drawn.
using SlimDX.DXGI;

namespace SlimDX.Direct2D
{
    public enum FactoryType
    {
        SingleThreaded
    }

    public enum DebugLevel
    {
        Information
    }

    public enum FeatureLevel
    {
        Level_10
    }

    public enum RenderTargetType
    {
        Hardware
    }

    public enum RenderTargetUsage
    {
        None
    }

    public enum AlphaMode
    {
        Premultiplied
    }

    public struct PixelFormat
    {
        public Format Format;
        public AlphaMode AlphaMode;

        public PixelFormat(Format format, AlphaMode alphaMode)
        {
            Format = format;
            AlphaMode = alphaMode;
        }
    }

    public struct RenderTargetProperties
    {
        public RenderTargetType Type;
        public PixelFormat PixelFormat;
        public float DpiX;
        public float DpiY;
        public RenderTargetUsage Usage;
        public FeatureLevel MinimumFeatureLevel;
    }

    public class Factory : ComObject
    {
        public Factory(FactoryType factoryType, DebugLevel debugLevel)
        {
        }
    }

    public class RenderTarget : ComObject
    {
        public RenderTargetProperties Properties;
        public string Text;
        public System.Drawing.Rectangle LayoutRectangle;
        public Brush Brush;

        public static RenderTarget FromDXGI(Factory factory, Surface surface, RenderTargetProperties properties)
        {
            return new RenderTarget { Properties = properties };
        }

        public void BeginDraw()
        {
        }

        /// <summary>
        /// Never reports an error here, whereas in Direct2D a missing BeginDraw or a failed drawing
        /// call is reported by EndDraw.
        /// </summary>
        public void EndDraw()
        {
        }

        public void Clear(Color4 color)
        {
        }

        /// <summary>
        /// textFormat is not used, so nothing records the font the text was drawn with.
        /// </summary>
        public void DrawText(string text, SlimDX.DirectWrite.TextFormat textFormat, System.Drawing.Rectangle layoutRectangle, Brush brush)
        {
            Text = text;
            LayoutRectangle = layoutRectangle;
            Brush = brush;
        }
    }

    public class Brush : ComObject
    {
        public float Opacity = 1.0f;
    }

    public class SolidColorBrush : Brush
    {
        public Color4 Color;

        public SolidColorBrush(RenderTarget renderTarget, Color4 color)
        {
            Color = color;
        }
    }

    // Named only in using directives.
    public class Point
    {
    }

    public class Rectangle
    {
    }

    public class PathGeometry
    {
    }

    public class Bitmap
    {
    }
}

namespace SlimDX.DirectWrite
{
    public enum FactoryType
    {
        Isolated
    }

    public enum FontWeight
    {
        Normal = 400
    }

    public enum FontStyle
    {
        Normal
    }

    public enum FontStretch
    {
        Medium = 5
    }

    public enum TextAlignment
    {
        Leading,
        Center
    }

    public enum ParagraphAlignment
    {
        Near,
        Center
    }

    public class Factory : ComObject
    {
        public Factory(FactoryType factoryType)
        {
        }
    }

    public class TextFormat : ComObject
    {
        public string FontFamily;
        public float FontSize;
        public TextAlignment TextAlignment;
        public ParagraphAlignment ParagraphAlignment;

        /// <summary>
        /// Weight, style, stretch and locale are not kept; only the family and size are.
        /// </summary>
        public TextFormat(Factory factory, string fontFamily, FontWeight weight, FontStyle style, FontStretch stretch, float size, string locale)
        {
            FontFamily = fontFamily;
            FontSize = size;
        }
    }
}
