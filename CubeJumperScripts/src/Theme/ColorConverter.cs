/*
 * Turns an HTML-style color string into a Unity Color, without reporting whether parsing
 * succeeded.
 */
using UnityEngine;

namespace CubeJumper.Scripts.Theme
{
    public class ColorConverter
    {
        public static Color ConvertHex(string hex)
        {
            var raw = Color.black;
            ColorUtility.TryParseHtmlString(hex, out raw);
            return raw;
        }
    }
}
