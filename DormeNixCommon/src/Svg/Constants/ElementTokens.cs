namespace DormeNix.Common.Svg.Constants
{
    /// <summary>
    /// All the tokens that would be used to signify an element.
    /// </summary>
    public class ElementTokens
    {

        public const string Rectangle = "rect";
        public const string Line = "line";
        public const string Circle = "circle";
        public const string Ellipse = "ellipse";
        public const string Path = "path";
        public const string Svg = "svg";
        public const string Group = "g";
        public const string Defs = "defs";
        public const string Title = "title";
        public const string Description = "desc";
        public const string Stop = "stop";
    }
}
