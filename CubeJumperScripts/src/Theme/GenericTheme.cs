/*
 * Holds a theme's colors as hex strings, as set through the public properties, and converts them
 * to Unity colors on first request, keeping the results in private caches. Background and
 * cube-side colors use Color.clear as the not-yet-converted marker. The cube-completed list is
 * filled in one pass the first time any completed color is asked for.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CubeJumper.Scripts.Theme
{
    [Serializable]
    public class GenericTheme
    {
        private Color backGroundColor;
        private Color cubeSideColor;
        private List<Color> cubeCompletedColors;

        public GenericTheme()
        {
            this.backGroundColor = Color.clear;
            this.cubeSideColor = Color.clear;
            this.CubeCompletedColors = new List<string>();
            this.cubeCompletedColors = new List<Color>();
        }

        public int Id { get; set; }

        public string ThemeUrl { get; set; }

        public string Background { get; set; }

        public string CubeSide { get; set; }

        public List<string> CubeCompletedColors { get; set; }

        public Color GetBackgroundColor()
        {
            // A hex that parses to fully transparent black cannot be told apart from the marker,
            // so it is parsed again on every call.
            if (this.backGroundColor == Color.clear)
            {
                this.backGroundColor = ColorConverter.ConvertHex(this.Background);
            }

            return this.backGroundColor;
        }

        public Color GetCubeSideColor()
        {
            if (this.cubeSideColor == Color.clear)
            {
                this.cubeSideColor = ColorConverter.ConvertHex(this.CubeSide);
            }

            return this.cubeSideColor;
        }

        private void FillCubeCompletedColors()
        {
            // Fills only while the cache is empty, so strings added to CubeCompletedColors after
            // the first fill are not seen.
            if (this.cubeCompletedColors.Count == 0)
            {
                foreach (var color in this.CubeCompletedColors)
                {
                    this.cubeCompletedColors.Add(ColorConverter.ConvertHex(color));
                }
            }
        }

        public Color GetCubeCompletedColor(int index)
        {
            this.FillCubeCompletedColors();
            // An index outside the list throws ArgumentOutOfRangeException.
            return this.cubeCompletedColors[index];
        }

        public Color[] CubeCompletedColorsToArray()
        {
            this.FillCubeCompletedColors();
            var arr = new Color[this.cubeCompletedColors.Count];
            for (var i = 0; i < arr.Length; i++)
            {
                arr[i] = this.GetCubeCompletedColor(i);
            }

            return arr;
        }
    }
}
