/*
 * Drives one elevator ride between the two floors as a timed, smoothed behaviour owned by
 * ElevatorLevelController. When a ride starts, the controller's CurrentFloor picks the direction
 * and the springboard path, IsMoving is set and the first audio source plays. Each update moves
 * the elevator vertically, spins it and both gears by the same angle, and slides the bottom
 * springboard, all from the same progress value. On completion it links element 0 of the elevator
 * group to the arrival floor's springboard platform, flips CurrentFloor and releases the jumper
 * from the push button platform.
 */
using CubeJumper.Scripts.Cube;
using DormeNix.Common.Behaviours.Movement;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.Level.Elevator
{
  class ElevatorBehaviour : SmoothTimedBehaviour<ElevatorLevelController>
  {
    [SerializeField]
    private Transform bottomSpringboardNormalPosition;
    [SerializeField]
    private Transform bottomSpringboardMovePosition;
    [SerializeField]
    private Transform bottomSpringboard;

    private Vector3 start;
    private Vector3 end;
    private float time;
    private float targetTime;
    private float angle;
    private float lastAngle;
    private float angleTarget;
    private Vector3[] springboardPath;

    protected override void Awake()
    {
      base.Awake();
      // One full turn is spread over each ride, because the per-frame angle is scaled from
      // progress against this target.
      angleTarget = 360f;
      springboardPath = new Vector3[2];
    }

    protected override void OnStartBehaviour()
    {
      if (mainController.CurrentFloor == ElevatorLevelController.ElevatorFloorLevel.Bottom)
      {
        start = mainController.BottomAnchor.position;
        end = mainController.TopAnchor.position;
        // Going up slides the springboard from its normal spot to its move spot; going down runs
        // the same two points in reverse.
        springboardPath[0] = bottomSpringboardNormalPosition.position;
        springboardPath[1] = bottomSpringboardMovePosition.position;
      }
      else
      {
        start = mainController.TopAnchor.position;
        end = mainController.BottomAnchor.position;
        springboardPath[0] = bottomSpringboardMovePosition.position;
        springboardPath[1] = bottomSpringboardNormalPosition.position;
      }
      
      angle = 0f;

      mainController.ElevatorGroup.IsMoving = true;
      GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(mainController.AudioSources[0], 1f);
    }

    protected override void OnComplete()
    {
      if (mainController.CurrentFloor == ElevatorLevelController.ElevatorFloorLevel.Bottom)
      {
        // The arrival floor is the opposite of CurrentFloor, so CurrentFloor is only flipped after
        // the platform link is set.
        mainController.ElevatorGroup[0].BottomLeft = mainController.TopSpringboardPlatform;
        mainController.CurrentFloor = ElevatorLevelController.ElevatorFloorLevel.Top;
      }
      else
      {
        mainController.ElevatorGroup[0].BottomLeft = mainController.BottomSpringboardPlatform;
        mainController.CurrentFloor = ElevatorLevelController.ElevatorFloorLevel.Bottom;
      }

      mainController.PushButtonPlatform.ChangeOscilationTarget();
      mainController.PushButtonPlatform.ReleaseJumper();
      mainController.ElevatorGroup.IsMoving = false;
    }

    protected override void TimedUpdate(float progress)
    {
      // Turns cumulative rotation into a per-frame delta: the target so far minus what was already
      // applied, e.g. progress 0.25 gives 90°, and with 60° applied earlier this frame rotates
      // 30°.
      angle = progress * angleTarget;
      angle -= lastAngle;
      // Only y is interpolated; x and z are re-read each frame, so the rotation below can shift
      // them without being undone.
      mainController.Elevator.position = Vector3.Lerp(new Vector3(mainController.Elevator.position.x, start.y, mainController.Elevator.position.z), new Vector3(mainController.Elevator.position.x, end.y, mainController.Elevator.position.z), progress);
      // Spins about a vertical axis through the bottom gear's x and z at the elevator's current
      // height, so it orbits the gear while rising.
      mainController.Elevator.transform.RotateAround(new Vector3(mainController.BottomGear.position.x, mainController.Elevator.position.y, mainController.BottomGear.position.z), mainController.Elevator.transform.up, angle);
      mainController.BottomGear.Rotate(new Vector3(0, angle, 0));
      mainController.TopGear.Rotate(new Vector3(0, angle, 0));
      bottomSpringboard.position = Vector3.Lerp(springboardPath[0], springboardPath[1], progress);
      lastAngle += angle;
    }
  }
}
