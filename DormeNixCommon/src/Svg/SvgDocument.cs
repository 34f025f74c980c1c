/*
 * Reads the root svg element's viewBox to size the target texture; it draws nothing itself.
 */
using System.Globalization;
using System.Xml;
using DormeNix.Common.Svg.Constants;
using UnityEngine;

namespace DormeNix.Common.Svg
{

    public class SvgDocument : SvgXmlElement
    {

        private int width;
        private int height;

        public SvgDocument(
            XmlReader reader,
            Texture2D texture = null)
            : base(reader, texture)
        { }

        public int Width
        {
            get { return this.width; }
        }

        public int Height
        {
            get { return this.height; }
        }

        protected override void DrawFill()
        { }

        protected override void DrawStroke()
        { }

        protected override void ReadAttributes()
        {
            if (this.Reader.MoveToAttribute(AttributeTokens.Viewbox))
            {
                var splitString = this.SplitValues(this.Reader.Value);
                // viewBox holds min-x, min-y, width and height, so "0 0 64.2 32" gives 64 by 32.
                // Without a viewBox, both stay 0.
                this.width = Mathf.RoundToInt(float.Parse(splitString[2], CultureInfo.InvariantCulture));
                this.height = Mathf.RoundToInt(float.Parse(splitString[3], CultureInfo.InvariantCulture));
            }
        }
    }
}
