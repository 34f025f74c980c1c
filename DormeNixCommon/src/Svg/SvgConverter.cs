/*
 * Rasterises an SVG text asset into a Texture2D. Reading streams through the XML elements. The svg
 * element creates a transparent texture sized from its viewBox. Each later ellipse draws its fill
 * and then its stroke onto that texture. Apply then uploads the pixels, so an svg element must
 * come before any ellipse.
 */
using System.IO;
using System.Xml;
using DormeNix.Common.Svg.Constants;
using UnityEngine;

namespace DormeNix.Common.Svg
{
    public class SvgConverter
    {
        private Texture2D texture;

        public Texture2D ConvertSvgAssetToTexture(TextAsset asset)
        {
            using (MemoryStream stream = new MemoryStream(asset.bytes))
            {
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    SvgDocument document = null;
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element) continue;

                        switch (reader.LocalName)
                        {
                            case ElementTokens.Svg:
                                document = new SvgDocument(reader);
                                this.texture = new Texture2D(document.Width, document.Height, TextureFormat.ARGB32, false);
                                // This texture is neither saved with the scene nor unloaded
                                // automatically.
                                this.texture.hideFlags = HideFlags.HideAndDontSave;
                                // A new Color array is all (0, 0, 0, 0), which equals Color.clear,
                                // so the canvas starts transparent and PlotPixel treats those
                                // pixels as empty.
                                Color[] pixels = new Color[document.Width * document.Height];
                                this.texture.SetPixels(pixels);
                                break;
                            case ElementTokens.Ellipse:
                                var ellipse = new SvgEllipse(reader, this.texture);
                                ellipse.ApplyFill();
                                ellipse.ApplyStroke();
                                break;
                        }
                    }
                }
            }
            this.texture.Apply();
            return this.texture;
        }
    }
}
