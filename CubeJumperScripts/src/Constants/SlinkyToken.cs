/*
 * Layout values, including a spine count of 7 and several spacings, plus resource and object names
 * for the slinky's head, feet, hands, spine and empty part. SpineNameFormat with 0 gives
 * SlinkySpine.0.
 */
namespace CubeJumper.Scripts.Constants
{
    public class SlinkyToken
    {
        public const int SpineCount = 7;
        public const float SpineSpacing = 0.15f;
        public const float ExtraHeadSpacing = 0.12f;
        public const float EmptySpacing = 0.4f;
        public const string GameObjectName = "Slinky";
        public const string HeadPrefabPath = "SlinkyHead";
        public const string FeetPrefabPath = "SlinkyFeet";
        public const string SpinePrefabPath = "SlinkySpine";
        public const string HandsPrefabPath = "SlinkyHands";
        public const string SpineNameFormat = "SlinkySpine.{0}";
        public const string EmptyAboveHeadName = "SlinkyEmptyPart";
    }
}
