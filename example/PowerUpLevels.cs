/*
 * Registers the FallingHelpers scene and builds the power-up prefabs, each registered with Host by
 * name. MakePowerUpItem gives every item the same base of collider, body, event-horizon behaviour,
 * burst and two sounds wired into the item component, and each caller then adds its own parts.
 * BuildFireworkBox registers the box and its four roman candles itself, so building the firework
 * item registers five more assets as a side effect. AddExplosion attaches the bomb's explosion to
 * an enemy, as the floating bomber gets in the level scenes.
 */
using System.Collections.Generic;
using CubeJumper.Scripts.Blackhole;
using CubeJumper.Scripts.Level;
using CubeJumper.Scripts.PowerUp;
using CubeJumper.Scripts.PowerUp.BombPowerUp;
using CubeJumper.Scripts.PowerUp.FireWorks;
using CubeJumper.Scripts.PowerUp.FireWorks.RomanCandle;
using CubeJumper.Scripts.PowerUp.TimeWarp;
using UnityEngine;

namespace CubeJumper.Example
{
    /// <summary>
    /// FallingHelpers, the power-up prefabs, and the explosion every enemy carries for the bomb.
    /// </summary>
    public static partial class Scenes
    {
        private static void RegisterPowerUpLevels()
        {
            // Three by three cubes with no level-specific parts.
            Host.RegisterScene("FallingHelpersLevel", () => BuildLevel<FallingHelpersLevelController>(3, 3, (controller, group) => { }));

            GameObject timeWarp = MakePowerUpItem<TimeWarpPowerUpItem>("TimeWarpPowerUpItem");
            timeWarp.AddComponent<TrailRenderer>();
            timeWarp.AddComponent<TimeWarpController>();
            // A third AudioSource, added after the two from MakePowerUpItem, so it is index 2 in
            // GetComponents order and separate from Pickup and BounceAudio.
            timeWarp.GetComponent<TimeWarpPowerUpItem>().ActivateSound = timeWarp.AddComponent<AudioSource>();
            Host.RegisterAsset("TimeWarpPowerUpItem", timeWarp);

            GameObject bomb = MakePowerUpItem<BombPowerUpItem>("BombPowerUp");
            bomb.AddComponent<BombPowerUpMainController>();
            Host.RegisterAsset("BombPowerUp", bomb);

            GameObject firework = MakePowerUpItem<FireworkPowerUpItem>("FireworkPowerUpItem");
            var fireworkItem = firework.GetComponent<FireworkPowerUpItem>();
            fireworkItem.FireworkParticles = Make("FireworkParticles", firework.transform).AddComponent<ParticleSystem>();
            // Also registers Fireworks and the four RomanCandle assets.
            fireworkItem.Fireworks = BuildFireworkBox();
            Host.RegisterAsset("FireworkPowerUpItem", firework);

            // The piece and smoke objects of an explosion, registered as ExplodeParticle and
            // ExplodeSmoke.
            GameObject piece = Make("ExplodeParticle");
            piece.AddComponent<SkinnedMeshRenderer>();
            piece.AddComponent<Rigidbody>();
            piece.AddComponent<ExplodePieceController>();
            Host.RegisterAsset("ExplodeParticle", piece);
            GameObject smoke = Make("ExplodeSmoke");
            smoke.AddComponent<ParticleSystem>();
            smoke.AddComponent<ExplodeSmoke>();
            Host.RegisterAsset("ExplodeSmoke", smoke);
        }

        /// <summary>
        /// A power-up item: a ball with a body that falls and bounces down the cubes, its pickup and
        /// bounce sounds and its burst.
        /// </summary>
        private static GameObject MakePowerUpItem<T>(string name) where T : BasePowerUpItem
        {
            GameObject item = Make(name);
            item.AddComponent<MeshRenderer>();
            item.AddComponent<SphereCollider>().radius = 0.3f;
            item.AddComponent<Rigidbody>();
            item.AddComponent<EventHorizonBehaviour>();
            item.AddComponent<ParticleSystem>();
            for (int i = 0; i < 2; i++) item.AddComponent<AudioSource>().clip = AudioClip.Create(name + "Sound." + i, 0.5f);
            var powerUp = item.AddComponent<T>();
            // Pickup is the first source added and BounceAudio the second, indexed in the order
            // AddComponent put them on.
            powerUp.Pickup = item.GetComponents<AudioSource>()[0];
            powerUp.BounceAudio = item.GetComponents<AudioSource>()[1];
            // meshRender gets the renderer added at the top.
            powerUp.meshRender = item.GetComponent<MeshRenderer>();
            return item;
        }

        /// <summary>The firework box dropped on a cube, and its four roman candles, one a colour.</summary>
        private static GameObject BuildFireworkBox()
        {
            GameObject box = Make("Fireworks");
            box.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            box.AddComponent<Rigidbody>();
            box.AddComponent<ParticleSystem>();
            box.AddComponent<Animator>().runtimeAnimatorController = Controller(Clip("Launch", 1f));
            var controller = box.AddComponent<FireworkMainController>();
            box.AddComponent<RomanCandleLaunchController>();
            var candles = new List<GameObject>();
            foreach (string colour in new[] { "Red", "White", "Blue", "Green" })
            {
                // The names are RomanCandleRed, RomanCandleWhite, RomanCandleBlue and
                // RomanCandleGreen, which also serve as their asset names.
                GameObject candle = Make("RomanCandle" + colour);
                // Layer 20: a cube it lands on counts a firework step. Saved far below the scene,
                // where it waits until it is shot.
                candle.layer = 20;
                candle.transform.position = new Vector3(0, -100, 0);
                candle.AddComponent<SphereCollider>().radius = 0.35f;
                candle.AddComponent<Rigidbody>();
                candle.AddComponent<ParticleSystem>();
                candle.AddComponent<TrailRenderer>();
                for (int i = 0; i < 2; i++) candle.AddComponent<AudioSource>().clip = AudioClip.Create("RomanCandleSound." + i, 0.5f);
                var flight = candle.AddComponent<RomanCandleFlightBehaviour>();
                flight.explode = Make("Explode", candle.transform).AddComponent<ParticleSystem>();
                flight.Trail = Make("Trail", candle.transform).AddComponent<ParticleSystem>();
                // The flight behaviour starts disabled, so the candle does not fly until something
                // enables it.
                flight.enabled = false;
                candle.AddComponent<RomanCandleMainController>();
                candle.AddComponent<FireworkPiece>();
                Host.RegisterAsset(candle.name, candle);
                candles.Add(candle);
            }
            // Field order follows the colour array: index 0 Red, 1 White, 2 Blue, 3 Green.
            controller.RomanCandleRed = candles[0];
            controller.RomanCandleWhite = candles[1];
            controller.RomanCandleBlue = candles[2];
            controller.RomanCandleGreen = candles[3];
            Host.RegisterAsset("Fireworks", box);
            return box;
        }

        /// <summary>What the bomb turns an enemy into; only enemies worth points count in the score.</summary>
        private static void AddExplosion(GameObject enemy, EnemyExplodeBehavior.ExplodeEnemyType type, int points)
        {
            // Each call adds a new EnemyExplodeBehavior, so calling it twice on one enemy leaves
            // two.
            var explosion = enemy.AddComponent<EnemyExplodeBehavior>();
            explosion.EnemyType = type;
            explosion.ExplodePoint = points;
            // One material entry with a count of 3, its material made with a null shader.
            explosion.partInfo = new List<ExplodeMaterialInfo> { new ExplodeMaterialInfo { material = new Material((Shader)null), count = 3 } };
        }
    }
}
