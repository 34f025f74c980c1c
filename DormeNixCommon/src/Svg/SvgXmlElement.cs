using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using DormeNix.Common.Svg.Constants;
using UnityEngine;

namespace DormeNix.Common.Svg
{

    /// <summary>
    /// Contains the base functionality for an SVG xml element.
    /// </summary>
    public abstract class SvgXmlElement
    {
        /// <summary>
        /// Separators for lists such as viewBox; commas and spaces can be mixed.
        /// </summary>
        private static readonly char[] splitCharacters = { ' ', ',' };
        private XmlReader reader;
        private Texture2D texture;
        private Dictionary<string, string> attributes;
        private Color fillColor;
        private Color strokeColor;
        private float strokeWidth;

        /// <summary>
        /// Initializes a new instance of the SvgXmlElement class.
        /// </summary>
        /// <param name="reader">Xml reader in its current state on an open element.</param>
        /// <param name="texture">Texture to draw this element to if applicable.</param>
        public SvgXmlElement(XmlReader reader, Texture2D texture = null)
        {
            this.reader = reader;
            this.texture = texture;
            this.attributes = new Dictionary<string, string>();
            // ReadAttributes is virtual and called from the base constructor, so derived overrides
            // run before their own constructor bodies.
            this.ReadAttributes();
        }

        /// <summary>
        /// Gets reference to the xml reader.
        /// </summary>
        protected XmlReader Reader
        {
            get { return this.reader; }
        }

        /// <summary>
        /// Gets the texture this element draws to.
        /// </summary>
        protected Texture2D Texture
        {
            get { return this.texture; }
        }

        /// <summary>
        /// Gets all the attributes for this element.
        /// </summary>
        protected Dictionary<string, string> Attributes
        {
            get { return this.attributes; }
        }

        /// <summary>
        /// Gets the fill color.
        /// </summary>
        protected Color FillColor
        {
            get { return this.fillColor; }
        }

        /// <summary>
        /// Gets the stroke color.
        /// </summary>
        protected Color StrokeColor
        {
            get { return this.strokeColor; }
        }

        /// <summary>
        /// Gets the stroke width.
        /// </summary>
        protected float StrokeWidth
        {
            get { return this.strokeWidth; }
        }

        /// <summary>
        /// Call to apply the fill to this SVG element if present.
        /// </summary>
        public void ApplyFill()
        {
            // A clear colour, which is also the default when the attribute is absent or unparsed,
            // means nothing is drawn.
            if (this.FillColor != Color.clear) this.DrawFill();
        }

        /// <summary>
        /// Call to apply the stroke to this SVG element if present.
        /// </summary>
        public void ApplyStroke()
        {
            if (this.StrokeColor != Color.clear) this.DrawStroke();
        }

        /// <summary>
        /// Splits the values by spaces and commas.
        /// </summary>
        /// <param name="data">Value to split.</param>
        /// <returns>An array of the value.</returns>
        protected string[] SplitValues(string data)
        {
            return data.Split(splitCharacters, System.StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Reads attributes for this svg element.
        /// </summary>
        protected virtual void ReadAttributes()
        {

            if (this.Reader.MoveToAttribute(AttributeTokens.Fill))
                this.fillColor = this.ParseColor(this.Reader.Value);

            // Opacity is read only after a visible colour is known, so an opacity attribute alone
            // never makes a clear colour visible.
            if (this.fillColor != Color.clear
                && this.Reader.MoveToAttribute(AttributeTokens.FillOpacity))
                this.fillColor.a = this.Reader.ReadContentAsFloat();

            if (this.Reader.MoveToAttribute(AttributeTokens.Stroke))
                this.strokeColor = this.ParseColor(this.Reader.Value);

            if (this.strokeColor != Color.clear)
            {
                if (this.Reader.MoveToAttribute(AttributeTokens.StrokeOpacity))
                    this.strokeColor.a = this.Reader.ReadContentAsFloat();

                // Stroke width is read only when a stroke colour exists; otherwise it stays 0.
                if (this.Reader.MoveToAttribute(AttributeTokens.StrokeWidth))
                    this.strokeWidth = this.Reader.ReadContentAsFloat();
            }
        }

        /// <summary>
        /// Parses the given hex string.
        /// </summary>
        /// <param name="hex">Hex string of a 6 digit hex value.</param>
        /// <returns>Color parsed from string.</returns>
        protected Color ParseColor(string hex)
        {
            // Strip out the color character.
            hex = hex.Replace(AttributeTokens.ColorHash, string.Empty);
            // Only six-digit colours are accepted. Short forms and named colours become clear,
            // which means they are not drawn.
            if (hex.Length != 6 || !int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _)) return Color.clear;

            // Parse out digits.
            Color parsedColor = new Color(
                (float)Convert.ToByte(hex.Substring(0, 2), 16) / 255,
                (float)Convert.ToByte(hex.Substring(2, 2), 16) / 255,
                (float)Convert.ToByte(hex.Substring(4, 2), 16) / 255
            );
            return parsedColor;
        }

        /// <summary>
        /// Writes the specified pixel.
        /// </summary>
        /// <param name="x">X position to write.</param>
        /// <param name="y">Y position to write.</param>
        /// <param name="color">Color to write.</param>
        protected void WritePixel(float x, float y, Color color)
        {
            int tX = Mathf.RoundToInt(x);
            // SVG y runs downward and texture y runs upward, so y is flipped. On a 64-pixel
            // texture, y 10 maps to row 53 and y 0 to the top row, 63.
            int tY = Mathf.RoundToInt(this.texture.height - 1 - y);
            this.texture.SetPixel(tX, tY, color);
        }

        /// <summary>
        /// Gets the specified pixel.
        /// </summary>
        /// <param name="x">X position to write.</param>
        /// <param name="y">Y position to write.</param>
        /// <returns>Color of the specified pixel.</returns>
        protected Color GetPixel(float x, float y)
        {
            int tX = Mathf.RoundToInt(x);
            int tY = Mathf.RoundToInt(this.texture.height - 1 - y);
            // Uses the same flip as WritePixel, so reads and writes address the same pixel.
            return this.texture.GetPixel(tX, tY);
        }

        /// <summary>
        /// Call to draw this elements fill if applicable.
        /// </summary>
        protected abstract void DrawFill();

        /// <summary>
        /// Call to draw this elements stroke if only and if applicable.
        /// </summary>
        protected abstract void DrawStroke();
    }
}
