/*
 * Holds the SVG attribute names that the parsers look up with XmlReader.MoveToAttribute, plus the
 * prefix removed from hex colours.
 */
namespace DormeNix.Common.Svg.Constants
{
    /// <summary>
    /// All the tokens that would be used to signify an attribute.
    /// </summary>
    public class AttributeTokens
    {

        public const string CenterX = "cx";
        public const string CenterY = "cy";
        /// <summary>
        /// Not an attribute name: ParseColor strips it from fill and stroke values before checking
        /// for six hex digits.
        /// </summary>
        public const string ColorHash = "#";
        public const string DataPath = "d";

        public const string Fill = "fill";
        public const string FillOpacity = "fill-opacity";

        public const string Height = "height";

        public const string Points = "points";
        public const string Radius = "r";
        public const string RadiusX = "rx";
        public const string RadiusY = "ry";

        public const string Stroke = "stroke";
        public const string StrokeWidth = "stroke-width";
        public const string StrokeLineCap = "stroke-linecap";
        public const string StrokeLineJoin = "stroke-linejoin";
        public const string StrokeOpacity = "stroke-opacity";

        public const string Transform = "transform";

        /// <summary>
        /// XML attribute names are case-sensitive, so only the exact spelling viewBox matches.
        /// </summary>
        public const string Viewbox = "viewBox";

        public const string Width = "width";

        public const string X = "x";
        public const string X1 = "x1";
        public const string X2 = "x2";

        public const string Y = "y";
        public const string Y1 = "y1";
        public const string Y2 = "y2";
    }
}
