/*
 * Pans the camera during an elevator ride, started alongside ElevatorBehaviour by the level
 * controller. At start it turns off the camera's point-to-target mode, records the camera position
 * and picks the up or down target from the current floor. Two state functions run in LateUpdate: a
 * 1.25 s pan toward that target that keeps looking at the jumper, then a 2.5 s phase that only
 * keeps looking at the jumper. Completion turns point-to-target back on.
 */
using CubeJumper.Scripts.States;
using DormeNix.Common.Behaviours;
using DormeNix.Common.CameraManager;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.Level.Elevator
{
  public class ElevatorCameraPanBehaviour : StateTimedBehaviour<ElevatorLevelController>
  {
    [SerializeField]
    private Transform goingUpTarget;
    [SerializeField]
    private Transform goingDownTarget;
    
    private Vector3 panOutSource;
    private Vector3 panOutTarget;

    protected override StateFunction[] CreateStateFunctions()
    {
      return new[]
      {
        new StateFunction
        {
          Function = OnPanOutUpdate,
          FunctionType = StateFunctionType.LateUpdate,
          TotalTime = 1.25f
        },
        new StateFunction
        {
          Function = OnWatchUpdate,
          FunctionType = StateFunctionType.LateUpdate,
          TotalTime = 2.5f
        }
      };
    }

    protected override void OnStartBehaviour()
    {
      CameraController<CubeJumperCameraController>.Instance.TurnOffPointToTarget();
      // The pan starts from wherever the camera is at this moment, not from a fixed point.
      panOutSource = CameraController<CubeJumperCameraController>.Instance.transform.position;

      if (mainController.CurrentFloor == ElevatorLevelController.ElevatorFloorLevel.Bottom)
      {
        panOutTarget = goingUpTarget.position;
      }
      else
      {
        panOutTarget = goingDownTarget.position;
      }
    }

    private void OnPanOutUpdate(float progress)
    {
      // SmoothStep applied twice flattens both ends further; progress 0.25 gives about 0.156 after
      // one pass and about 0.066 after the second.
      var t = Mathf.SmoothStep(0f, 1f, progress);
      t = Mathf.SmoothStep(0f, 1f, t);
      CameraController<CubeJumperCameraController>.Instance.transform.position = Vector3.Lerp(panOutSource, panOutTarget, t);
      CameraController<CubeJumperCameraController>.Instance.transform.LookAt(GameManagerController<CubeJumperGameManager>.Instance.Jumper.transform);
    }

    private void OnWatchUpdate(float progress)
    {
      // Keeps tracking the jumper while the elevator finishes moving, with the camera left at the
      // pan target.
      CameraController<CubeJumperCameraController>.Instance.transform.LookAt(GameManagerController<CubeJumperGameManager>.Instance.Jumper.transform);
    }

    protected override void OnComplete()
    {
      CameraController<CubeJumperCameraController>.Instance.TurnOnPointToTarget();
    }
  }
}
