/*
 * Names for the rascal prefab, object, mesh and animations, plus integer bounds for the rascal
 * interval.
 */
namespace CubeJumper.Scripts.Constants
{
    public class RascalToken
    {
        public const string RascalPrefabPath = "Rascal";
        public const string JumpAnimationName = "Jump";
        public const string ImAboutToGetCrushedAnimationName = "ImAboutToGetCrushed";
        public const string GameObjectName = "Rascal";
        public const string MeshName = "RascalMesh";
        public const string DestructableRascalName = "DestructableRascal";

    }

    /// <summary>
    /// Min 3 and Max 7 are ints, unlike the float bounds for the bomber's shots.
    /// </summary>
    public class RascalInterval
    {
        public const int Min = 3;
        public const int Max = 7;
    }
}
