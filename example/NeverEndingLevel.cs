using System.Collections.Generic;
using System.Linq;
using CubeJumper.Scripts;
using CubeJumper.Scripts.Blackhole;
using CubeJumper.Scripts.CameraEffects;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Cube.Behaviours;
using CubeJumper.Scripts.Level;
using CubeJumper.Scripts.Level.NeverEndingVortex;
using UnityEngine;

namespace CubeJumper.Example
{
    /// <summary>
    /// The never-ending level: three flights of stairs in the controller's ring of groups, placed
    /// where the controller places the flights it adds, the black hole rising beneath them, the
    /// three wall segments, and the prefabs the vortex loads by name.
    /// </summary>
    public static partial class Scenes
    {
        private static void RegisterNeverEndingLevel()
        {
            Host.RegisterScene("NeverEndingLevel", BuildNeverEndingLevel);
            Host.RegisterAsset("BlackholeStaircaseGroup", BuildFlight("BlackholeStaircaseGroup", null).gameObject);
            GameObject arm = Make("BlackHoleArm");
            var blackholeArm = arm.AddComponent<BlackholeArm>();
            blackholeArm.Origin = Make("Origin", arm.transform).transform;
            blackholeArm.EndPoint = Make("EndPoint", arm.transform).transform;
            blackholeArm.EndPoint.localPosition = new Vector3(12, 0, 0);
            Host.RegisterAsset("BlackHoleArm", arm);
            GameObject particle = Make("BlackHoleParticle");
            particle.AddComponent<MeshRenderer>();
            Host.RegisterAsset("BlackHoleParticle", particle);
            var explodingCube = BuildDestructable<DestructableCube>("NeverEndingExplodingCube");
            explodingCube.TopRenderers = new[] { explodingCube.RigidBodies[0].GetComponent<Renderer>() };
            explodingCube.SideRenderers = explodingCube.RigidBodies.Skip(1).Select(p => p.GetComponent<Renderer>()).ToArray();
            Host.RegisterAsset("NeverEndingExplodingCube", explodingCube.gameObject);
        }

        private static void BuildNeverEndingLevel()
        {
            EnsureGameManager();
            GameObject structure = Make("LevelStructure");
            var controller = structure.AddComponent<NeverEndingVortexLevelController>();
            structure.AddComponent<LerpThemeBehaviour>();
            controller.BlackholeSpeed = 0.005f;
            controller.Groups = new NeverEndingCubeGroup[3];
            for (int i = 0; i < 3; i++)
            {
                NeverEndingCubeGroup flight = controller.Groups[i] = BuildFlight("Flight." + i, structure.transform);
                flight.FlightIndex = i;
                // Odd flights turn half round, as the controller turns the flights it adds.
                flight.transform.localPosition = i % 2 == 1 ? new Vector3(0, 8 * i, 4) : new Vector3(-1, 8 * i, -5);
                flight.transform.localRotation = Quaternion.Euler(0, i % 2 * 180, 0);
            }

            var roots = new List<GameObject> { structure, BuildBlackHole(), BuildJumper(), BuildHud() };
            controller.BlackholeTransform = roots[1].transform;
            roots.Add(BuildCamera<NeverEndingCameraController, NeverEndingPlatformTransitionEffect>());
            controller.WallTransforms = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject walls = Make("BackdropWalls." + i);
                walls.transform.position = new Vector3(0, -24 + 16 * i, 0);
                for (int j = 0; j < 4; j++) Make("Backdrop." + j, walls.transform).AddComponent<MeshRenderer>();
                controller.WallTransforms[i] = walls.transform;
                roots.Add(walls);
            }
            foreach (GameObject root in roots) root.SetActive(true);
        }

        /// <summary>
        /// The black hole 16 below the first flight: the outer horizon shakes the cubes it reaches
        /// (and is the ergosphere of its sound), the inner one tears them away, and what reaches the
        /// singularity (layer 16) is consumed.
        /// </summary>
        private static GameObject BuildBlackHole()
        {
            GameObject hole = Make("BlackHole");
            hole.transform.position = new Vector3(0, -16, 0);
            hole.AddComponent<AudioSource>().clip = AudioClip.Create("Singularity", 5f);
            hole.AddComponent<Rigidbody>().isKinematic = true;
            SphereCollider Horizon(string name, float radius, int layer)
            {
                GameObject sphere = Make(name, hole.transform);
                sphere.layer = layer;
                var collider = sphere.AddComponent<SphereCollider>();
                collider.radius = radius;
                collider.isTrigger = true;
                return collider;
            }
            var controller = hole.AddComponent<BlackHoleController>();
            controller.ArmCount = 6;
            controller.ParticleCountPerArm = 5;
            controller.ParticleCycleTime = 4f;
            controller.OuterEventHorizon = controller.ErgoSphere = Horizon("OuterEventHorizon", 16f, 0);
            controller.InnerEventHorizon = Horizon("InnerEventHorizon", 7f, 0);
            // Wide enough that a flight's platform, falling beside the vortex's axis, reaches it
            // there and when a continue puts the black hole below a rebuilt flight's origin.
            Horizon("Singularity", 5f, 16);
            Make("Lighting", hole.transform).AddComponent<BlackholeLighting>();
            return hole;
        }

        /// <summary>
        /// A flight of stairs: rows of 4, 5, 4, 5 and 4 cubes, each row a step up (cube 3 ends the
        /// first row, cube 18 starts the last), its platform parked aside until it is called in, and
        /// the curves it and the camera take to the next flight.
        /// </summary>
        private static NeverEndingCubeGroup BuildFlight(string name, Transform parent)
        {
            var cells = new List<(int x, int z)>();
            for (int row = 0; row < 5; row++) cells.AddRange(Enumerable.Range(0, 4 + row % 2).Select(z => (row, z)));
            var flight = BuildGroup<NeverEndingCubeGroup, NeverEndingScoringCube>(name, cells, parent, "Cubes");
            foreach (BaseCube cube in flight.Cubes.Cast<BaseCube>().Concat(flight.VoidCubes))
            {
                cube.transform.localPosition += Vector3.up * cube.transform.localPosition.x / Spacing;
            }
            foreach (NeverEndingScoringCube cube in flight.Cubes)
            {
                var body = cube.gameObject.AddComponent<Rigidbody>();
                body.isKinematic = true;
                body.useGravity = false;
                cube.gameObject.AddComponent<ErgoSphereShakeBehaviour>();
                cube.gameObject.AddComponent<CubeEventHorizonBehaviour>();
                // A slinky may rise out of a cube on the top step, cubes 18 to 21.
                cube.CanSpawnSlinky = flight.Cubes.IndexOf(cube) >= 18;
                if (cube.CanSpawnSlinky) cube.gameObject.AddComponent<SpawnSlinkyBehavior>();
            }
            for (int i = 0; i < 2; i++) flight.gameObject.AddComponent<AudioSource>().clip = AudioClip.Create(i == 0 ? "Rumbling" : "RippedAway", 1f);

            var platform = MakePlatform<NeverEndingTravelingPlatformController>("TravelingPlatform", flight.transform, new Vector3(20, -4, 0));
            platform.Group = flight;
            platform.NeverEndingGroup = flight;
            platform.gameObject.AddComponent<TravelingPlatformTravelBehaviour>().Speed = 6f;
            foreach (GameObject piece in new[] { platform.gameObject, platform.Platform, platform.Propeller })
            {
                piece.AddComponent<Rigidbody>().isKinematic = true;
            }
            Renderer beaconRenderer = platform.GetComponent<PlatformNotifyBehaviour>().Beacon;
            GameObject beacon = beaconRenderer.gameObject;
            platform.BeaconRigidBody = beacon.AddComponent<Rigidbody>();
            platform.BeaconRigidBody.isKinematic = true;
            // A trigger, so the falling beacon does not push the platform it falls from.
            platform.BeaconBoxCollider = beacon.AddComponent<BoxCollider>();
            platform.BeaconBoxCollider.isTrigger = true;
            flight.TravelingPlatform = platform;
            var callin = flight.gameObject.AddComponent<NeverEndingCubeGroupCallinPlatformBehaviour>();
            callin.TotalTime = 2f;
            Inspector.Set(callin, "platformBeacon", beaconRenderer);

            // The platform stops beside the next flight's cube 3, the same place in every flight's own frame.
            var platformCurve = new[] { new Vector3(7.5f, 4, 0), new Vector3(9, 8, 3), new Vector3(5, 11, 6), new Vector3(2.5f, 8, 4.5f) };
            flight.TravelingPlatformCurve = platformCurve.Select((p, i) => MakePoint("TravelingPlatformCurve." + i, flight.transform, p)).ToArray();
            // The camera ends looking at the middle of the next flight.
            var cameraCurve = new[] { new Vector3(12, 10, -4), new Vector3(8, 16, -6), new Vector3(6, 18, -6) };
            flight.TravelingPlatformCameraCurve = cameraCurve.Select((p, i) => MakePoint("TravelingPlatformCameraCurve." + i, flight.transform, p)).ToArray();
            foreach (Transform point in flight.TravelingPlatformCameraCurve)
            {
                point.localRotation = Quaternion.LookRotation(new Vector3(-2, 10, 6) - point.localPosition, Vector3.up);
            }
            return flight;
        }
    }
}
