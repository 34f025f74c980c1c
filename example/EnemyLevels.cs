using System.Linq;
using CubeJumper.Scripts.AtomMan;
using CubeJumper.Scripts.Blackhole;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Level;
using CubeJumper.Scripts.Slinky;
using CubeJumper.Scripts.Pill;
using CubeJumper.Scripts.PowerUp.BombPowerUp;
using CubeJumper.Scripts.Rascal;
using UnityEngine;

namespace CubeJumper.Example
{
    /// <summary>
    /// The training levels with the floating bomber's shots, and the pill and rascal prefabs.
    /// </summary>
    public static partial class Scenes
    {
        private static void RegisterEnemyLevels()
        {
            Host.RegisterScene("LookOutFromAboveLevel", () => BuildLevel<LookOutFromAboveLevelController>(3, 3,
                (controller, group) => Inspector.Set(controller, "survivalTime", 30f)));
            Host.RegisterScene("StompThatRascalLevel", () => BuildLevel<StompThatRascalLevelController>(3, 3, (controller, group) => { }));
            Host.RegisterScene("HighVoltageLevel", () => BuildLevel<HighVoltageLevelController>(3, 3,
                (controller, group) => Inspector.Set(controller, "survivalTime", 30f)));
            Host.RegisterScene("SlinkyOnTheHuntLevel", () => BuildLevel<SlinkyOnTheHuntLevelController>(5, 5, (controller, group) =>
            {
                Inspector.Set(controller, "survivalTime", 20f);
                // A slinky may rise out of a cube on the top edge and come down the group.
                foreach (ScoringCube cube in group.Cubes.Where(c => c.IsBomberTarget))
                {
                    cube.CanSpawnSlinky = true;
                    cube.gameObject.AddComponent<SpawnSlinkyBehavior>();
                }
            }));

            GameObject pill = BuildPill<PillMainController>("Pill");
            pill.AddComponent<FlattenOnImpactBehaviour>();
            AddExplosion(pill, EnemyExplodeBehavior.ExplodeEnemyType.Pill, 5);
            Host.RegisterAsset("Pill", pill);
            GameObject rascalPill = BuildPill<RascalSpawnPillMainController>("RascalSpawnPill");
            rascalPill.AddComponent<ParticleSystem>();
            rascalPill.AddComponent<EggHatchBehavior>();
            AddExplosion(rascalPill, EnemyExplodeBehavior.ExplodeEnemyType.Pill, 5);
            Host.RegisterAsset("RascalSpawnPill", rascalPill);
            Host.RegisterAsset("Rascal", BuildRascal());
            Host.RegisterAsset("DestructableRascal", BuildDestructable("DestructableRascal"));
            Host.RegisterAsset("Atom", BuildAtom());
            GameObject electron = Make("ElectronParticle");
            electron.AddComponent<BoxCollider>().isTrigger = true;
            electron.AddComponent<TrailRenderer>();
            electron.AddComponent<ParticleSystem>();
            electron.AddComponent<Electron>();
            Host.RegisterAsset("ElectronParticle", electron);
            RegisterSlinkyParts();
        }

        /// <summary>
        /// AtomMan: a trigger box that shocks the player it touches, its spawn lightning, and the
        /// clips whose events drive it: the spawn, then an idle loop in which it looks for the
        /// player and hops toward it, and the shock.
        /// </summary>
        private static GameObject BuildAtom()
        {
            GameObject atom = Make("Atom");
            atom.AddComponent<SkinnedMeshRenderer>();
            atom.AddComponent<BoxCollider>().isTrigger = true;
            for (int i = 0; i < 2; i++) atom.AddComponent<AudioSource>().clip = AudioClip.Create("AtomSound." + i, 1f);
            var animator = atom.AddComponent<Animator>();
            animator.runtimeAnimatorController = Controller(
                Clip("LightningSpawn", 2f, Event("PlayParticleSystem", 0f), Event("ShockSound", 0.1f), Event("LightningOn", 0.2f), Event("LightningOff", 1.8f)),
                new AnimationClip { name = "Idle", length = 5f, isLooping = true, events = new[] { Event("OnLookAtPlayer", 0.2f), Event("OnMoveToTarget", 2f, 1.5f) } },
                Clip("Shock", 3f, Event("ResetBehaviours", 0.1f), Event("ElectricMeshOn", 0.2f), Event("DisableRender", 2f), Event("ElectricMeshOff", 2.5f), Event("ShockComplete", 2.9f)));
            animator.runtimeAnimatorController.nextStates["LightningSpawn"] = "Idle";
            atom.AddComponent<DigitalRuby.ThunderAndLightning.LightningMeshSurfaceScript>();
            GameObject field = Make("LightningField", atom.transform);
            field.AddComponent<DigitalRuby.ThunderAndLightning.LightningFieldScript>().enabled = false;
            atom.AddComponent<CubeJumper.Scripts.AtomMan.SpawnBehaviour>().LightningField = field;
            atom.AddComponent<ShockBehaviour>();
            atom.AddComponent<CubeJumper.Scripts.AtomMan.MoveBehaviour>().enabled = false;
            atom.AddComponent<LookForPlayerBehaviour>();
            atom.AddComponent<OrbitBehaviour>();
            atom.AddComponent<OrbitExpandBehaviour>();
            atom.AddComponent<AtomManMainController>().OrbitRadius = 0.5f;
            AddExplosion(atom, EnemyExplodeBehavior.ExplodeEnemyType.Electron, 25);
            return atom;
        }

        private static AnimationEvent Event(string function, float time, float parameter = 0f)
        {
            return new AnimationEvent { functionName = function, time = time, floatParameter = parameter };
        }

        /// <summary>
        /// The slinky's parts: the head carries its controller and behaviours; head and feet are
        /// triggers on the enemy layer tagged Slinky, so touching the player kills it.
        /// </summary>
        private static void RegisterSlinkyParts()
        {
            foreach (string name in new[] { "SlinkyHead", "SlinkyFeet", "SlinkySpine", "SlinkyHands" })
            {
                GameObject part = Make(name);
                part.AddComponent<MeshRenderer>();
                var body = part.AddComponent<Rigidbody>();
                body.isKinematic = true;
                body.useGravity = false;
                if (name == "SlinkyHead" || name == "SlinkyFeet")
                {
                    part.layer = 12;
                    part.tag = "Slinky";
                    var touch = part.AddComponent<SphereCollider>();
                    // The head's sphere fills its unit box; the feet's is smaller than theirs.
                    touch.radius = name == "SlinkyHead" ? 0.5f : 0.3f;
                    touch.isTrigger = true;
                }
                if (name == "SlinkyHead")
                {
                    part.AddComponent<AudioSource>().clip = AudioClip.Create("SlinkySound", 1f);
                    part.AddComponent<SlinkyMainController>();
                    part.AddComponent<SlinkingBehaviour>();
                    part.AddComponent<RotateToTargetBehaviour>().enabled = false;
                    part.AddComponent<HopBehaviour>().enabled = false;
                    part.AddComponent<SlinkyEventHorizonBehaviour>();
                    AddExplosion(part, EnemyExplodeBehavior.ExplodeEnemyType.Slinky, 25);
                }
                Host.RegisterAsset(name, part);
            }
        }

        /// <summary>
        /// A pill: a trigger ball on the enemy layer (12) tagged Pill, so it kills the jumper it
        /// touches, with its landing sound.
        /// </summary>
        private static GameObject BuildPill<T>(string name) where T : PillMainController
        {
            GameObject pill = Make(name);
            pill.layer = 12;
            pill.tag = "Pill";
            pill.AddComponent<MeshRenderer>();
            var ball = pill.AddComponent<SphereCollider>();
            // Low on the ball, so it stays in the cube while the pill flattens on it.
            ball.center = new Vector3(0, -0.3f, 0);
            ball.radius = 0.45f;
            ball.isTrigger = true;
            pill.AddComponent<Rigidbody>();
            pill.AddComponent<AudioSource>().clip = AudioClip.Create(name + "Landing", 0.3f);
            pill.AddComponent<T>();
            pill.AddComponent<CubeJumper.Scripts.Pill.JumpBehaviour>();
            pill.AddComponent<EventHorizonBehaviour>();
            return pill;
        }

        /// <summary>
        /// The rascal: its hop clip loops and carries the idle events it moves by, and its mesh is
        /// the child the explosion hides.
        /// </summary>
        private static GameObject BuildRascal()
        {
            GameObject rascal = Make("Rascal");
            Make("RascalMesh", rascal.transform).AddComponent<SkinnedMeshRenderer>();
            rascal.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
            rascal.AddComponent<Rigidbody>();
            rascal.AddComponent<Animator>().runtimeAnimatorController = Controller(
                new AnimationClip
                {
                    name = "Jump", length = 1f, isLooping = true,
                    events = new[] { new AnimationEvent { functionName = "OnStartIdle", time = 0.3f }, new AnimationEvent { functionName = "OnIdleComplete", time = 0.9f } }
                },
                Clip("ImAboutToGetCrushed", 1f));
            // Hop and explosion sounds.
            for (int i = 0; i < 2; i++) rascal.AddComponent<AudioSource>().clip = AudioClip.Create("RascalSound." + i, 0.4f);
            rascal.AddComponent<RascalMainController>();
            rascal.AddComponent<TurnToTargetBehaviour>();
            rascal.AddComponent<CubeJumper.Scripts.Rascal.JumpBehaviour>();
            rascal.AddComponent<ExplodeBehaviour>();
            rascal.AddComponent<EventHorizonBehaviour>();
            AddExplosion(rascal, EnemyExplodeBehavior.ExplodeEnemyType.Rascal, 15);
            return rascal;
        }
    }
}
