/*
 * String constants shared by cube code: shader property names, names of the four corner targets,
 * compass direction labels, and resource, tag and object names for platforms, barriers, void cubes
 * and exploding cubes. Each one is a compile-time constant, so its value is copied into every
 * assembly that uses it. A change only reaches those assemblies once they are rebuilt.
 */
namespace CubeJumper.Scripts.Constants
{
	public class CubeToken
	{
        public const string SideColor = "_Color";
        /// <summary>
        /// Holds the same text as SideColor, so both names address the same shader property.
        /// </summary>
        public const string TopColor = "_Color";
        public const string Alpha = "_ALPHA";
        public const string ComboIconNode = "ComboIconNode";
        public const string ButtonTop = "ButtonTop";
        public const string ButtonBottom = "ButtonBottom";
        public const string TopLeftTargetName = "TopLeft";
        public const string TopRightTargetName = "TopRight";
        public const string BottomLeftTargetName = "BottomLeft";
        public const string BottomRightTargetName = "BottomRight";
        /// <summary>
        /// Direction labels are upper case, so a case-sensitive comparison will not match other
        /// casings.
        /// </summary>
        public const string SouthDirection = "SOUTH";
        public const string NorthDirection = "NORTH";
        public const string WestDirection = "WEST";
        public const string EastDirection = "EAST";
        public const string SpringboardPlatformPrefabPath = "SpringboardPlatform";
        public const string TravelingPlatformPrefabPath = "TravelingPlatform";
        public const string SpringboardPlatformSetupName = "SpringboardPlatformSetup";
        public const string TravelingPlatformSetupName = "TravelingPlatformSetup";
        public const string TargetTopName = "TargetTop";
        public const string VoidCubeResourceName = "VoidCube";
        public const string ScoringCubeTagName = "ScoringCube";
        public const string BarrierName = "Barrier";
        public const string SlinkySpawnNormalAnchor = "SlinkySpawnNormalAnchor";
        public const string SlinkySpawnTargetAnchor = "SlinkySpawnTargetAnchor";
        public const string DestructableCubeName = "NeverEndingExplodingCube";
	}
}
