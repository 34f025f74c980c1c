/*
 * Holds the string constants for the jumper: the names of its animation clips and states, the name
 * of its mesh and game object, and the asset name of its shattered form. The level scenes build
 * the jumper's clips, object and destructable asset under these same strings.
 */
namespace CubeJumper.Scripts.Constants
{
	public class JumperTokens
	{
        public const string IdleAnimationName = "Idle";
        public const string FrontFlipAnimationName = "FrontFlip";
        public const string BackFlipAnimationName = "BackFlip";
        public const string FrontFlipAndFallAnimationName = "FrontFlipToFall";
        public const string FallingForwardAnimationName = "FallingForward";
        public const string BackFlipAndFallAnimationName = "BackFlipToFall";
        /// <summary>
        /// The value ends in s, unlike the constant's name; the jumper's clip list in the level
        /// scenes uses this same spelling.
        /// </summary>
        public const string FallingBackwardAnimationName = "FallingBackwards";
        /// <summary>
        /// Format for a numbered celebration clip; index 3 gives "Celebration_003", so indices
        /// above 9 gain an extra digit.
        /// </summary>
        public const string CelebrationAnimationNameFormat = "Celebration_00{0}";
        public const string FallingAnimation = "Falling";
        public const string EdgeTippingAnimationName = "EdgeTipping";
        public const string StompAnimationName = "Stomp";
        public const string HardStompAnimationName = "HardStomp";
        public const string DeathAnimationName = "Death";
        public const string ElectricutedAnimationName = "Electricuted";
        public const string SurfingAnimationName = "Surfing";
        public const string BackToLifeAnimationName = "BackToLife";
        public const string BlownForwardsAnimationName = "BlownForwards";
        public const string BlownBackwardsAnimationName = "BlownBackwards";
        public const string StillDeathAnimationName = "StillDeath";
        public const string SpawnAnimationName = "Spawn";
        public const string BarrierReactionAnimationName = "BarrierReaction";
        public const string MeshName = "JumperMesh";
        public const string GameObjectName = "JumperGameObject";
        /// <summary>
        /// Same string the level scenes register the shattered jumper asset under and give the
        /// event-horizon death as its resource name.
        /// </summary>
        public const string DestructableJumperName = "DestructableJumper";
        public const string TimesUpCelebrationAnimationName = "TimesUpCelebration";
	}
}
