/*
 * Names of power-up prefabs and effect objects. BombPowerUpName and BombPrefabName hold the same
 * text, so either one finds the same bomb object.
 */
namespace CubeJumper.Scripts.Constants
{
    public class PowerUpToken
    {
        public const string BombPowerUpName = "BombPowerUp";
        public const string ExplodeParticleName = "ExplodeParticle";
        public const string ExplodeSmokeName = "ExplodeSmoke";
        public const string TimeWarp = "TimeWarp";
        public const string TimeWarpPrefabName = "TimeWarpPowerUpItem";
        public const string BombPrefabName = "BombPowerUp";
        public const string FireworkPrefabName = "FireworkPowerUpItem";
    }
}
