using CubeJumper.Scripts.Level;
using CubeJumper.Scripts.Pill;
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

            GameObject pill = BuildPill<PillMainController>("Pill");
            pill.AddComponent<FlattenOnImpactBehaviour>();
            Host.RegisterAsset("Pill", pill);
            GameObject rascalPill = BuildPill<RascalSpawnPillMainController>("RascalSpawnPill");
            rascalPill.AddComponent<ParticleSystem>();
            rascalPill.AddComponent<EggHatchBehavior>();
            Host.RegisterAsset("RascalSpawnPill", rascalPill);
            Host.RegisterAsset("Rascal", BuildRascal());
            Host.RegisterAsset("DestructableRascal", BuildDestructable("DestructableRascal"));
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
            return rascal;
        }
    }
}
