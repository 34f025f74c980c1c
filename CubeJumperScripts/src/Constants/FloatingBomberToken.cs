/*
 * Names of the floating bomber object, its animation clips and its child transforms, plus the
 * range for the interval between its shots.
 */
namespace CubeJumper.Scripts.Constants
{
    public class FloatingBomberToken
    {
        public const string GameObjectName = "FloatingBomber";
        public const string CannonFireAnimationName = "Fire";
        public const string FireFromRightSideAnimationName = "FireFromRightSide";
        public const string FireFromLeftSideAnimationName = "FireFromLeftSide";
        public const string JumpRightToLeftAnimationName = "JumpRightToLeft";
        public const string JumpLeftToRightAnimationName = "JumpLeftToRight";
        public const string IdleRightAnimationName = "IdleRight";
        public const string IdleLeftAnimationName = "IdleLeft";
        public const string RightToLeftCatchTransformName = "RightCatchPosition";
        public const string LeftToRightCatchTransformName = "LeftCatchPosition";
        public const string HandsNormalTransformName = "HandsNormal";

    }

    /// <summary>
    /// Lower and upper bounds for the interval between shots, as floats. Min 0.5 stays below Max 6.
    /// </summary>
    public class FloatingBomberShotInterval
    {
        public const float Min = 0.5f;
        public const float Max = 6f;
    }
}
