using System.Collections.Generic;
using System.Linq;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Level;
using CubeJumper.Scripts.Cube.Behaviours;
using CubeJumper.Scripts.Level.CogLevel;
using CubeJumper.Scripts.Level.DoubleSwitch;
using CubeJumper.Scripts.Level.Elevator;
using UnityEngine;

namespace CubeJumper.Example
{
    /// <summary>
    /// The standard levels after UpsideDownPyramid and Staircase: the groups, platforms and
    /// behaviours their controllers read, at the cube indices their code names.
    /// </summary>
    public static partial class Scenes
    {
        private static void RegisterStandardLevels()
        {
            Host.RegisterScene("CogLevel", () => BuildLevel<CogLevelController>(4, 7, BuildCog));
            // Two floors of 12 and the elevator's 4: 28 cubes, so its power up at 250 points comes
            // with cubes still to go.
            Host.RegisterScene("ElevatorLevel", () => BuildLevel<ElevatorLevelController>(3, 4, BuildElevator));
            Host.RegisterScene("DoubleSwitchLevel", () => BuildLevel<DoubleSwitchLevelController>(5, 7, BuildDoubleSwitch));
        }

        /// <summary>Moves the void beside a cube to the place in its group's list where the level's code restores it from.</summary>
        private static void PlaceVoid(CubeGroup group, BaseCube voidCube, int index)
        {
            int at = group.VoidCubes.IndexOf((VoidCube)voidCube);
            (group.VoidCubes[at], group.VoidCubes[index]) = (group.VoidCubes[index], group.VoidCubes[at]);
        }

        /// <summary>Moves the group's pivot to that point and leaves its cubes where they stand, so it turns about the point.</summary>
        private static void PivotAt(CubeGroup group, Vector3 pivot)
        {
            Vector3 shift = pivot - group.transform.localPosition;
            foreach (Transform child in group.transform) child.localPosition -= shift;
            group.transform.localPosition = pivot;
        }

        /// <summary>
        /// Group1 is the right hand (4x7), then the control group (2x2) with the push button beside
        /// its cube 0, and the left hand (2x7); all three turn about the control group's centre, so
        /// each turn swaps the hands. The springboard joins the control group's cube 3 to the right
        /// hand's cube 21; each turn carries it along its curve to where the left hand's cube 13
        /// has come round, and back.
        /// </summary>
        private static void BuildCog(CogLevelController controller, CubeGroup right)
        {
            controller.gameObject.AddComponent<AudioSource>().clip = AudioClip.Create("CogsTurning", 3f);
            Vector3 centre = new Vector3(9.75f, 0, 4.5f);
            CubeGroup control = BuildGroup("ControlGroup", new List<(int x, int z)> { (0, 0), (0, -1), (-1, 0), (-1, -1) }, controller.transform);
            control.transform.localPosition = new Vector3(10.5f, 0, 5.25f);
            CubeGroup left = BuildGroup("LeftHandGroup", Grid(2, 7), controller.transform);
            left.transform.localPosition = new Vector3(15, 0, 0);
            foreach (CubeGroup group in new[] { right, control, left }) PivotAt(group, centre);
            controller.RightHandGroup = right.gameObject;
            controller.ControlGroup = control.gameObject;
            controller.LeftHandGroup = left.gameObject;
            PlaceVoid(right, right[21].TopRight, 17);
            PlaceVoid(left, left[13].BottomLeft, 10);

            Transform curve = Make("SpringboardPlatformCurve", controller.transform).transform;
            var points = new[] { new Vector3(4.5f, 0, -1.5f), new Vector3(5, 4, -5), new Vector3(2.5f, 4, -5), new Vector3(3, 0, -1.5f) };
            for (int i = 0; i < 4; i++) Make("Point." + i, curve).transform.localPosition = points[i];
            controller.SpringboardPlatform = MakeSpringboard(controller.transform, points[0]);
            right[21].TopRight = controller.SpringboardPlatform;
            control[3].TopRight = controller.SpringboardPlatform;
            controller.SpringboardPlatform.TargetCubes.Add(right[21]);
            controller.SpringboardPlatform.TargetCubes.Add(control[3]);

            // The button turns with the control group, carrying the jumper that presses it.
            controller.PushButtonController = MakePushButton(control.transform, new Vector3(2.25f, 0, 0.75f));
            control[0].TopLeft = controller.PushButtonController;
            controller.PushButtonController.BottomRight = control[0];

            controller.gameObject.AddComponent<RotateGroupsBehaviour>().TotalTime = 3f;
            var pan = controller.gameObject.AddComponent<CameraPanOutBehaviour>();
            Inspector.Set(pan, "controlCubeGroup", control);
            Inspector.Set(pan, "panOutTarget", MakePoint("CogPanOutTarget", controller.transform, new Vector3(8, 22, -24)));
            Inspector.Set(pan, "panOutHandles", new[] { MakePoint("CogPanOutHandle.0", controller.transform, new Vector3(0, 14, -14)), MakePoint("CogPanOutHandle.1", controller.transform, new Vector3(4, 20, -20)) });
        }

        /// <summary>
        /// Group1 is the bottom floor; the elevator group rides on the Elevator between the bottom
        /// and top anchors, its cube 0 reaching the bottom floor's cube 8 by the bottom springboard
        /// and the top floor's cube 0 by the top one. The push button rides beside its cube 3.
        /// </summary>
        private static void BuildElevator(ElevatorLevelController controller, CubeGroup bottom)
        {
            controller.gameObject.AddComponent<AudioSource>().clip = AudioClip.Create("ElevatorMoving", 3f);
            controller.BottomFloor = bottom;
            controller.BottomGear = MakePoint("BottomGear", controller.transform, new Vector3(7.5f, 0, 1.5f));
            controller.TopGear = MakePoint("TopGear", controller.transform, new Vector3(7.5f, 8, 1.5f));
            controller.BottomAnchor = MakePoint("BottomAnchor", controller.transform, new Vector3(7.5f, 0, 1.5f));
            controller.TopAnchor = MakePoint("TopAnchor", controller.transform, new Vector3(7.5f, 8, 1.5f));
            controller.Elevator = Make("Elevator", controller.transform).transform;
            controller.Elevator.localPosition = new Vector3(7.5f, 0, 1.5f);
            // Cube 0's BottomLeft, the side the springboards take, and cube 3's TopLeft, the push
            // button's, face the void.
            controller.ElevatorGroup = BuildGroup("ElevatorGroup", new List<(int x, int z)> { (0, 1), (0, 0), (1, 1), (1, 0) }, controller.Elevator);
            controller.TopFloor = BuildGroup("TopFloor", Grid(3, 4), controller.transform);
            controller.TopFloor.transform.localPosition = new Vector3(12, 8, 0);

            controller.BottomSpringboardPlatform = MakeSpringboard(controller.transform, new Vector3(4.5f, 0, 4.5f));
            // Beyond the elevator group's cube 0 at the top, so a pill flung toward it from there
            // goes out over the void, and clear of the circle the push button sweeps round the
            // Elevator with the jumper on it.
            controller.TopSpringboardPlatform = MakeSpringboard(controller.transform, new Vector3(11, 8, 5));
            bottom[8].TopLeft = controller.BottomSpringboardPlatform;
            controller.ElevatorGroup[0].BottomLeft = controller.BottomSpringboardPlatform;
            controller.BottomSpringboardPlatform.TargetCubes.Add(bottom[8]);
            controller.BottomSpringboardPlatform.TargetCubes.Add(controller.ElevatorGroup[0]);
            controller.TopFloor[0].BottomRight = controller.TopSpringboardPlatform;
            controller.TopSpringboardPlatform.TargetCubes.Add(controller.TopFloor[0]);
            controller.TopSpringboardPlatform.TargetCubes.Add(controller.ElevatorGroup[0]);

            controller.PushButtonPlatform = MakePushButton(controller.Elevator, new Vector3(3, 0, 0));
            controller.ElevatorGroup[3].TopLeft = controller.PushButtonPlatform;
            controller.PushButtonPlatform.BottomRight = controller.ElevatorGroup[3];

            var ride = controller.gameObject.AddComponent<ElevatorBehaviour>();
            ride.TotalTime = 3f;
            Inspector.Set(ride, "bottomSpringboardNormalPosition", MakePoint("BottomSpringboardNormal", controller.transform, new Vector3(4.5f, 0, 4.5f)));
            Inspector.Set(ride, "bottomSpringboardMovePosition", MakePoint("BottomSpringboardMoved", controller.transform, new Vector3(3, -2, 6)));
            Inspector.Set(ride, "bottomSpringboard", controller.BottomSpringboardPlatform.transform);
            var pan = controller.gameObject.AddComponent<ElevatorCameraPanBehaviour>();
            Inspector.Set(pan, "goingUpTarget", MakePoint("ElevatorPanUp", controller.transform, new Vector3(0, 14, -10)));
            Inspector.Set(pan, "goingDownTarget", MakePoint("ElevatorPanDown", controller.transform, new Vector3(0, 6, -10)));
        }

        /// <summary>
        /// Group1 is the master group (5x7) with both wheel buttons beside it. The springboard joins
        /// its cube 32 to cube 0 of the vertical group the vertical wheel has up; the traveling
        /// platform, once a wheel has turned, joins that group's cube 18 to cube 21 of the
        /// horizontal group the horizontal wheel has turned toward it. Each of those two cubes stands
        /// alone at the end of its group's first row, the platform waiting at its TopRight side.
        /// </summary>
        private static void BuildDoubleSwitch(DoubleSwitchLevelController controller, CubeGroup master)
        {
            for (int i = 0; i < 2; i++) controller.gameObject.AddComponent<AudioSource>().clip = AudioClip.Create("WheelSound." + i, 3f);
            Transform verticalWheel = MakePoint("VerticalWheel", controller.transform, new Vector3(16, -6, 6));
            Transform horizontalWheel = MakePoint("HorizontalWheel", controller.transform, new Vector3(16, 0, 24));
            var vertical = new CubeGroup[2];
            var horizontal = new CubeGroup[2];
            for (int i = 0; i < 2; i++)
            {
                vertical[i] = BuildGroup("VerticalGroup" + i, Grid(3, 6).Append((3, 0)).ToList(), verticalWheel);
                vertical[i].transform.localPosition = new Vector3(0, i == 0 ? 6 : -6, 0);
                vertical[i].transform.localRotation = Quaternion.Euler(0, 0, i * 180);
                horizontal[i] = BuildGroup("HorizontalGroup" + i, Grid(3, 7).Append((3, 0)).ToList(), horizontalWheel);
                horizontal[i].transform.localPosition = new Vector3(0, i == 0 ? 0 : -3, i == 0 ? -6 : 6);
                horizontal[i].transform.localRotation = Quaternion.Euler(0, i * 180, 0);
            }
            Inspector.Set(controller, "masterCubeGroup", master);
            Inspector.Set(controller, "verticalGroups", vertical);
            Inspector.Set(controller, "horizontalGroups", horizontal);

            var springboard = MakeSpringboard(controller.transform, new Vector3(9, 0, 6));
            master[32].TopLeft = springboard;
            vertical[0][0].BottomRight = springboard;
            vertical[1][0].BottomRight = springboard;
            springboard.TargetCubes.Add(master[32]);
            springboard.TargetCubes.Add(vertical[0][0]);
            Inspector.Set(controller, "verticalConnectingSpringboard", springboard);

            var platform = MakePlatform<TravelingPlatformController>("TravelingPlatform", controller.transform, new Vector3(20.5f, 0, 4.5f));
            var travel = platform.gameObject.AddComponent<TravelingPlatformTravelBehaviour>();
            travel.Speed = 6f;
            travel.Level = controller;
            Inspector.Set(controller, "travelingPlatform", platform);
            Inspector.Set(controller, "travelPath", new[]
            {
                MakePoint("TravelPath.0", controller.transform, new Vector3(20.5f, 0, 4.5f)),
                MakePoint("TravelPath.1", controller.transform, new Vector3(23.5f, 4, 4.5f)),
                MakePoint("TravelPath.2", controller.transform, new Vector3(23.5f, 4, 16.5f)),
                MakePoint("TravelPath.3", controller.transform, new Vector3(20.5f, 0, 16.5f))
            });

            var verticalButton = MakePushButton(controller.transform, new Vector3(0, 0, -1.5f));
            master[0].TopRight = verticalButton;
            verticalButton.BottomLeft = master[0];
            var horizontalButton = MakePushButton(controller.transform, new Vector3(6, 0, -1.5f));
            master[28].TopRight = horizontalButton;
            horizontalButton.BottomLeft = master[28];
            Inspector.Set(controller, "verticalWheelButton", verticalButton);
            Inspector.Set(controller, "horizontalWheelButton", horizontalButton);

            AddWheel<VerticalWheelRotationBehaviour>(controller, verticalWheel, verticalButton, vertical, Quaternion.identity, Quaternion.Euler(0, 0, 180), 0);
            AddWheel<HorizontalWheelRotationBehaviour>(controller, horizontalWheel, horizontalButton, horizontal, Quaternion.identity, Quaternion.Euler(0, 180, 0), -3);
        }

        private static void AddWheel<T>(DoubleSwitchLevelController controller, Transform wheel, PushButtonPlatformController button, CubeGroup[] groups, Quaternion connecting, Quaternion abandoned, float abandonedHeight) where T : WheelRotationBehaviour
        {
            var turn = controller.gameObject.AddComponent<T>();
            turn.TotalTime = 3f;
            Transform connectingPosition = MakePoint(wheel.name + "Connecting", controller.transform, new Vector3(0, 0, 0));
            connectingPosition.rotation = connecting;
            Transform abandonedPosition = MakePoint(wheel.name + "Abandoned", controller.transform, new Vector3(0, abandonedHeight, 0));
            abandonedPosition.rotation = abandoned;
            Inspector.Set(turn, "connectingPosition", connectingPosition);
            Inspector.Set(turn, "abandonedPosition", abandonedPosition);
            Inspector.Set(turn, "wheel", wheel);
            Inspector.Set(turn, "pushButtonPlatform", button);
            Inspector.Set(turn, "groupTransforms", new[] { groups[0].transform, groups[1].transform });
        }

        private static Transform MakePoint(string name, Transform parent, Vector3 position)
        {
            Transform point = Make(name, parent).transform;
            point.localPosition = position;
            return point;
        }

        private static PushButtonPlatformController MakePushButton(Transform parent, Vector3 position)
        {
            var button = MakePlatform<PushButtonPlatformController>("PushButtonPlatform", parent, position);
            button.PushButton = Make("PushButton", button.transform);
            button.PushButton.transform.localPosition = new Vector3(0, 0.3f, 0);
            button.PushButton.AddComponent<MeshRenderer>();
            button.gameObject.AddComponent<CubeJumper.Scripts.Cube.Behaviours.PressButtonBehaviour>();
            return button;
        }
    }
}
