using System.Xml;
using DormeNix.Common.Svg.Constants;
using UnityEngine;

namespace DormeNix.Common.Svg
{
    /// <summary>
    /// Contains the ability to parse and draw a SVG ellipse element.
    /// </summary>
    public class SvgEllipse : SvgXmlElement
    {

        private float centerX;
        private float centerY;
        private float radiusX;
        private float radiusY;

        /// <summary>
        /// Initializes a new instance of the SvgEllipse class.
        /// </summary>
        /// <param name="reader">XmlReader used for retrieving attributes.</param>
        /// <param name="texture">Texture to draw on.</param>
        public SvgEllipse(XmlReader reader, Texture2D texture = null)
            : base(reader, texture)
        { }

        /// <summary>
        /// Draw the fill area for this ellipse.
        /// </summary>
        protected override void DrawFill()
        {
            //Cache values for calculations.
            float a = this.radiusY;
            // a is the vertical radius and b the horizontal one; the loops below step one pixel at
            // a time across the bounding box.
            float b = this.radiusX;

            //Loop through all the points of the ellipse and write those that are wihtin its area.
            for (float y = -a; y <= a; y++)
            {
                float normalizedY = y / a;
                for (float x = -b; x <= b; x++)
                {
                    //Find x over its radius. If the squared sum is <= 1 the point is within the ellipse.
                    float normalizedX = x / b;
                    // The normalised ellipse equation: values up to 1 lie inside. At x = b, y = 0
                    // it is exactly 1.
                    float isInsideEllipse = (normalizedX * normalizedX) + (normalizedY * normalizedY);
                    if (isInsideEllipse <= 1)
                    {
                        this.WritePixel(this.centerX + x, this.centerY + y, this.FillColor);

                        // Expand the fill in a little bit, to blend better with the edge color.
                        if (isInsideEllipse >= 0.99f)
                        {
                            // Write the four adjacent pixels towards the centre to expand slightly past the ellipse.
                            this.PlotFourAdjacentPixels(centerX + x, centerY + y, this.FillColor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draw the outline for this ellipse.
        /// </summary>
        protected override void DrawStroke()
        {
            //Cache values for calculations.
            float a = this.radiusY;
            float b = this.radiusX;
            // The threshold uses only the horizontal radius, so the ring thickness is uneven when
            // rx and ry differ. With width 2 and rx 10 the band is 0.8 to 1.
            float outlineSqrtThreshold = (1 - this.StrokeWidth / b);

            //Loop through the ellipses points and write anything on the perimeter.

            for (float y = -a; y <= a; y++)
            {
                float normalizedY = y / a;
                for (float x = -b; x <= b; x++)
                {
                    float normalizedX = x / b;
                    float isInsideEllipse = (normalizedX * normalizedX) + (normalizedY * normalizedY);
                    // Only points in the band between the threshold and the boundary are stroked.
                    if (isInsideEllipse <= 1 && isInsideEllipse >= outlineSqrtThreshold)
                    {
                        this.WritePixel(this.centerX + x, this.centerY + y, this.StrokeColor);
                        // Write the four adjacent pixels towards the centre to ensure there's a border.
                        this.PlotFourAdjacentPixels(centerX + x, centerY + y, this.StrokeColor);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the mid point algorithm for drawing an ellipse.
        /// Due to the inaccuracies of this algorithm it is not used and is left here for a record of it.
        /// </summary>
        /// <param name="isFill">Choose the fill algorithm if true, or the outline.</param>
        private void RunAlgorithm(bool isFill)
        {
            Color colorToUse = isFill ? this.FillColor : this.StrokeColor;
            float semiMajorAxisThickness = 0;
            float diameterX = this.radiusX * 2;
            float diameterY = this.radiusY * 2;

            float radiusXSquared = Mathf.Pow(this.radiusX, 2);
            float radiusYSquared = Mathf.Pow(this.radiusY, 2);
            float radiiSquaredProduct = radiusYSquared * radiusXSquared;

            if (!isFill)
            {
                semiMajorAxisThickness = this.StrokeWidth / this.radiusX;
            }

            float xOffset = this.radiusX;
            float lastXOffset = 0;

            for (float x = -radiusX; x <= radiusX; x++)
            {
                if (isFill)
                {
                    this.WritePixel(centerX + x, centerY, this.FillColor);
                    if (x == -this.radiusX || x == this.radiusX)
                    {
                        this.PlotFourAdjacentPixels(centerX + x, centerY, this.FillColor);
                    }
                }
                else
                {
                    //Gradient doesn't work correctly currently, the line draw for the pixelated ellipse isn't compatiable with the stroke width
                }
            }

            //Begin the mid point algorithm for drawing the ellipse.
            for (float yOffset = 1; yOffset <= this.radiusY; yOffset++)
            {
                // Starts the search from the previous row's half-width plus the last step,
                // shrinking until the point falls inside the ellipse.
                float xOffsetLowerBound = xOffset - (lastXOffset - 1);

                while (xOffsetLowerBound > 0)
                {
                    // Tests x²·ry² + y²·rx² ≤ rx²·ry².
                    if ((xOffsetLowerBound * xOffsetLowerBound * radiusYSquared) + (yOffset * yOffset * radiusXSquared) <= radiiSquaredProduct)
                        break;
                    xOffsetLowerBound--;
                }

                lastXOffset = xOffset - xOffsetLowerBound;
                xOffset = xOffsetLowerBound;

                for (float x = -xOffset; x <= xOffset; x++)
                {
                    // Draw both Up and Down sides of the Ellipse.
                    this.WritePixel(this.centerX + x, this.centerY - yOffset, FillColor);
                    this.WritePixel(this.centerX + x, this.centerY + yOffset, FillColor);

                    if (x == -xOffset || x == xOffset)
                    {
                        this.PlotFourAdjacentPixels(centerX + x, centerY + yOffset, this.FillColor);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the extra attributes that exist with the ellipse element.
        /// </summary>
        protected override void ReadAttributes()
        {
            base.ReadAttributes();

            // Get the center position of the ellipse.
            this.Reader.MoveToAttribute(AttributeTokens.CenterX);
            // ReadContentAsFloat runs after MoveToAttribute; if cx, cy, rx or ry is missing, the
            // reader stays where it was and reads the wrong value or throws.
            this.centerX = this.Reader.ReadContentAsFloat();

            this.Reader.MoveToAttribute(AttributeTokens.CenterY);
            this.centerY = this.Reader.ReadContentAsFloat();

            this.Reader.MoveToAttribute(AttributeTokens.RadiusX);
            this.radiusX = this.Reader.ReadContentAsFloat();

            this.Reader.MoveToAttribute(AttributeTokens.RadiusY);
            this.radiusY = this.Reader.ReadContentAsFloat();
        }

        /// <summary>
        /// Blends one pixel on each side of the point, using the pixel one step further out as the
        /// neighbour colour.
        /// </summary>
        private void PlotFourAdjacentPixels(float x, float y, Color writeColor)
        {
            this.PlotPixel(x - 1, x - 2, y, y, writeColor);
            this.PlotPixel(x + 1, x + 2, y, y, writeColor);

            this.PlotPixel(x, x, y - 1, y - 2, writeColor);
            this.PlotPixel(x, x, y + 1, y + 2, writeColor);
        }

        /// <summary>
        /// Write a pixel using the target coordinates that define the real pixel and the adjacent coordinates 
        /// It performs them if they are not clear.
        /// </summary>
        private void PlotPixel(float targetX, float adjacentX, float targetY, float adjacentY, Color writeColor)
        {
            var targetPixelColor = this.GetPixel(targetX, targetY);
            var adjacentPixelColor = this.GetPixel(adjacentX, adjacentY);

            // An empty pixel takes the write colour, with alpha set to the average of that colour
            // and the neighbour. A filled pixel is set halfway between the neighbour and the write
            // colour.
            if (targetPixelColor == Color.clear)
            {
                targetPixelColor = writeColor;
                targetPixelColor.a = (targetPixelColor.a + adjacentPixelColor.a) * 0.5f;
            }
            else
            {
                targetPixelColor = Color.Lerp(adjacentPixelColor, writeColor, 0.5f);
            }

            WritePixel(targetX, targetY, targetPixelColor);
        }
    }
}
