/*
 * Turns the rotation wheel 180 degrees about its local x axis during the behaviour, then points
 * the springboard at the next wheel group. TimedUpdate applies only the part of the target angle
 * not yet applied, so the total stays 180 however the frames fall. For example, at pct 0.25 the
 * target is 45; if lastAngle is 30, it rotates 15 and lastAngle becomes 45.
 */
using CubeJumper.Scripts.Constants;
using DormeNix.Common.Behaviours.Movement;
using DormeNix.Common.GameManager;

namespace CubeJumper.Scripts.Level.ThatButtonDoesStuff
{
    internal class RotateWheelBehaviour : SmoothTimedBehaviour<ThatButtonDoesStuffLevelController>
    {
        private float lastAngle;
        
        protected override void OnComplete()
        {
            // Turned back on here after OnStartBehaviour switched it off for the rotation.
            mainController.PointToTargetCameraEffect.enabled = true;
            mainController.CurrentConnectedGroupIndex++;

            // Wraps past the last group; with three groups the index runs 2, then 3, then back to
            // 0.
            if (mainController.CurrentConnectedGroupIndex >= mainController.WheelGroups.Length)
            {
                mainController.CurrentConnectedGroupIndex = 0;
            }

            mainController.PushButtonPlatform.ReleaseJumper();
            // The springboard then aims at exactly two cubes: cube 15 of the stationary group and
            // cube 0 of the newly connected wheel group.
            mainController.SpringBoard.TargetCubes.Clear();
            mainController.SpringBoard.TargetCubes.Add(mainController.StationaryCubeGroup[15]);
            mainController.SpringBoard.TargetCubes.Add(mainController.WheelGroups[mainController.CurrentConnectedGroupIndex][0]);
        }

        protected override void OnStartBehaviour()
        {
            // Reset on each start so the next 180-degree turn is measured from zero rather than
            // from the previous run's total.
            lastAngle = 0;
            mainController.PointToTargetCameraEffect.enabled = false;
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(mainController.AudioSources[0], 1.0f);
        }

        protected override void TimedUpdate(float pct)
        {
            var angle = 180 * pct;
            angle -= lastAngle;
           
            // Transform.Rotate with a Vector3 turns in local space by default, adding this frame's
            // step to the current rotation.
            mainController.RotationWheel.transform.Rotate(new UnityEngine.Vector3(angle, 0, 0));
            lastAngle += angle;
        }
    }
}
