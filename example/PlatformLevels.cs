using System.Collections.Generic;
using CubeJumper.Scripts;
using CubeJumper.Scripts.CameraEffects;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Cube.Behaviours;
using CubeJumper.Scripts.Level;
using CubeJumper.Scripts.Level.ThatButtonDoesStuff;
using UnityEngine;

namespace CubeJumper.Example
{
    /// <summary>
    /// The training levels with platforms, and the platform prefabs. A platform stands in a free
    /// cell beside the cubes it joins; the scene points those cubes' sides at it.
    /// </summary>
    public static partial class Scenes
    {
        private static void RegisterPlatformLevels()
        {
            Host.RegisterScene("LeapOfFaithLevel", () => BuildLevel<LeapOfFaithLevelController>(3, 3, BuildLeapOfFaith));
            Host.RegisterScene("SurfTheGapLevel", () => BuildLevel<SurfTheGapLevelController>(3, 3, BuildSurfTheGap));
            Host.RegisterScene("ThatButtonDoesStuffLevel", () => BuildLevel<ThatButtonDoesStuffLevelController>(4, 4, BuildThatButtonDoesStuff));
            // The second standard level: Group2 a step up and beyond a gap; Levels.xml puts the
            // springboard between Group1's cube 2 and Group2's cube 0. 21 cubes: its power up comes
            // at 180 points, 18 cubes, with cubes still to go.
            Host.RegisterScene("StaircaseLevel", () => BuildLevel<StaircaseController>(3, 3, (controller, group) =>
                BuildGroup("Group2", Grid(3, 4), controller.transform).transform.localPosition = new Vector3(0, 3, 9)));
            Host.RegisterAsset("SpringboardPlatform", MakeSpringboard(null, Vector3.zero).gameObject);
            var traveling = MakePlatform<TravelingPlatformController>("TravelingPlatform", null, Vector3.zero);
            traveling.gameObject.AddComponent<TravelingPlatformTravelBehaviour>().Speed = 6f;
            Host.RegisterAsset("TravelingPlatform", traveling.gameObject);
        }

        /// <summary>
        /// Group1 (left facing, 3x3, guarded) and Group2 (right facing, 4x4; its cubes from 9 on
        /// unguarded), joined only by the springboard between Group1's cube 0 and Group2's cube 15.
        /// </summary>
        private static void BuildLeapOfFaith(LeapOfFaithLevelController controller, CubeGroup left)
        {
            CubeGroup right = BuildGroup("Group2", Grid(4, 4), controller.transform);
            right.transform.localPosition = new Vector3(-10.5f, 0, -4.5f);
            SpringboardPlatformController springboard = MakeSpringboard(controller.transform, new Vector3(-3, 0, 0));
            left[0].BottomRight = springboard;
            right[15].TopLeft = springboard;
            springboard.TargetCubes.Add(left[0]);
            springboard.TargetCubes.Add(right[15]);
            Inspector.Set(controller, "leftFacingGroup", left);
            Inspector.Set(controller, "rightFacingGroup", right);
            Inspector.Set(controller, "springboardPlatform", springboard);

            GameObject message = Make("UnlockMainGameMessage", controller.transform);
            MakeButton("OkButton", message.transform, controller.OnUnlockMessageOkButtonClicked);
            message.SetActive(false);
            Inspector.Set(controller, "unlockMainGameMessage", message);
        }

        /// <summary>Group2 lies beyond a 7.5 gap on +z; the level's traveling platform crosses it (Levels.xml).</summary>
        private static void BuildSurfTheGap(SurfTheGapLevelController controller, CubeGroup group1)
        {
            BuildGroup("Group2", Grid(3, 3), controller.transform).transform.localPosition = new Vector3(0, 0, 12);
        }

        /// <summary>
        /// The stationary 4x4 group, the push button beside its cube 12, the springboard beside its
        /// cube 15, and the wheel beyond with two 2x2 groups: the upper one faces the springboard,
        /// the lower one hangs upside down until the wheel turns half a revolution.
        /// </summary>
        private static void BuildThatButtonDoesStuff(ThatButtonDoesStuffLevelController controller, CubeGroup stationary)
        {
            controller.gameObject.AddComponent<AudioSource>().clip = AudioClip.Create("WheelTurning", 2f);
            controller.StationaryCubeGroup = stationary;
            controller.RotationWheel = Make("RotationWheel", controller.transform).transform;
            controller.RotationWheel.localPosition = new Vector3(9, -3, 4.5f);
            controller.WheelGroups = new CubeGroup[2];
            for (int i = 0; i < 2; i++)
            {
                controller.WheelGroups[i] = BuildGroup("WheelGroup" + i, Grid(2, 2), controller.RotationWheel);
                controller.WheelGroups[i].transform.localPosition = new Vector3(0, i == 0 ? 3 : -3, 0);
                controller.WheelGroups[i].transform.localRotation = Quaternion.Euler(i * 180, 0, 0);
            }

            controller.SpringBoard = MakeSpringboard(controller.transform, new Vector3(6, 0, 4.5f));
            stationary[15].TopLeft = controller.SpringBoard;
            controller.WheelGroups[0][0].BottomRight = controller.SpringBoard;
            controller.WheelGroups[1][0].BottomRight = controller.SpringBoard;
            controller.SpringBoard.TargetCubes.Add(stationary[15]);
            controller.SpringBoard.TargetCubes.Add(controller.WheelGroups[0][0]);

            controller.PushButtonPlatform = MakePushButton(controller.transform, new Vector3(6, 0, 0));
            stationary[12].TopLeft = controller.PushButtonPlatform;
            controller.PushButtonPlatform.BottomRight = stationary[12];

            // The camera flies out beside the wheel and back while it turns.
            controller.CameraTransform = levelCamera.transform;
            controller.PointToTargetCameraEffect = levelCamera.GetComponent<PointToTarget>();
            var panTargets = new[] { new Vector3(2, 8, -6), new Vector3(8, 10, -9), new Vector3(15, 6, -6) };
            controller.RotateWheelCameraPanTargets = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                Transform target = Make("WheelCameraPanTarget." + i, controller.transform).transform;
                target.localPosition = panTargets[i];
                target.localRotation = Quaternion.LookRotation(controller.RotationWheel.localPosition - panTargets[i], Vector3.up);
                controller.RotateWheelCameraPanTargets[i] = target;
            }
            // The turn lasts as long as the pan beside it: 2 s out, 2 s watching, 2 s back.
            controller.gameObject.AddComponent<RotateWheelBehaviour>().TotalTime = 6f;
            controller.gameObject.AddComponent<CameraPanRotatingWheelBehaviour>();
        }

        /// <summary>
        /// A hovering platform: a unit box on the default layer, its propeller (three materials),
        /// the piece that turns, the beacon that shows a connection, and a landing target.
        /// </summary>
        private static T MakePlatform<T>(string name, Transform parent, Vector3 position) where T : RotationPlatformController
        {
            GameObject platform = Make(name, parent);
            platform.transform.localPosition = position;
            platform.AddComponent<BoxCollider>();
            platform.AddComponent<AudioSource>().clip = AudioClip.Create(name + "Sound", 1f);
            platform.AddComponent<PlayPauseHandlingBehaviour>();
            GameObject propeller = Make("Propeller", platform.transform);
            propeller.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null), new Material((Shader)null) };
            GameObject piece = Make("Platform", platform.transform);
            piece.AddComponent<MeshRenderer>();
            GameObject target = Make("Target", platform.transform);
            target.transform.localPosition = new Vector3(0, 0.8f, 0);
            platform.AddComponent<PlatformNotifyBehaviour>().Beacon = Make("Beacon", platform.transform).AddComponent<MeshRenderer>();
            var controller = platform.AddComponent<T>();
            controller.Propeller = propeller;
            controller.Platform = piece;
            controller.ActiveTarget = target;
            return controller;
        }

        private static SpringboardPlatformController MakeSpringboard(Transform parent, Vector3 position)
        {
            var springboard = MakePlatform<SpringboardPlatformController>("SpringboardPlatform", parent, position);
            springboard.TopBoard = Make("TopBoard", springboard.transform).transform;
            springboard.TopBoard.localPosition = new Vector3(0, 0.5f, 0);
            springboard.Spring = Make("Spring", springboard.transform).transform;
            springboard.TargetCubes = new List<BaseCube>();
            springboard.gameObject.AddComponent<SpringboardBehaviour>();
            return springboard;
        }
    }
}
