/*
 * Prefab and object names for pills. NameFormat with 4 gives Pill.4.
 */
namespace CubeJumper.Scripts.Constants
{
	public class PillToken
	{
        public const string PillPrefabPath = "Pill";
        public const string NameFormat = "Pill.{0}";
        public const string RascalSpawnPillPrefabPath = "RascalSpawnPill";
        public const string DestructablePillName = "DestructablePill";
	}
}
