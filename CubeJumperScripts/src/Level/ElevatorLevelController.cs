/*
 * Level controller for the elevator level: it holds the scene references that ElevatorBehaviour
 * and ElevatorCameraPanBehaviour read, and tracks which floor the elevator is on. Pressing the
 * push button platform starts both behaviours together, and ElevatorBehaviour flips CurrentFloor
 * when a ride ends. It also swaps a TimeWarp power-up for a Bomb while the jumper's active group
 * is the elevator group, and unlocks the level achievement.
 */
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Level.Elevator;
using DormeNix.Common.Behaviours;
using UnityEngine;

namespace CubeJumper.Scripts.Level
{
  // Extreme Elevator
  public class ElevatorLevelController : PowerUpLevelController
  {
    internal enum ElevatorFloorLevel
    {
      Bottom,
      Top
    }

    public Transform BottomGear;
    public Transform TopGear;
    public Transform Elevator;
    public Transform BottomAnchor;
    public Transform TopAnchor;

    public SpringboardPlatformController BottomSpringboardPlatform;
    public SpringboardPlatformController TopSpringboardPlatform;
    public PushButtonPlatformController PushButtonPlatform;

    public CubeGroup BottomFloor;
    public CubeGroup TopFloor;
    public CubeGroup ElevatorGroup;
    /// <summary>
    /// Starts at Bottom in Awake; only ElevatorBehaviour changes it, at the end of each ride.
    /// </summary>
    internal ElevatorFloorLevel CurrentFloor;
    /// <summary>
    /// Collected from this GameObject; index 0 is played when a ride starts.
    /// </summary>
    internal AudioSource[] AudioSources;

    private ElevatorBehaviour elevatorBehaviour;
    private ElevatorCameraPanBehaviour cameraPanOutBehaviour;

    protected override void Awake()
    {
      base.Awake();
      AudioSources = GetComponents<AudioSource>();
      // Both behaviours are expected on this same GameObject.
      elevatorBehaviour = GetComponent<ElevatorBehaviour>();
      cameraPanOutBehaviour = GetComponent<ElevatorCameraPanBehaviour>();
      
      CurrentFloor = ElevatorFloorLevel.Bottom;
      PushButtonPlatform.SetPressedAction(MoveElevator);
      // Sets the elevator's starting turn of 45° about the bottom gear's vertical axis.
      Elevator.transform.RotateAround(new Vector3(BottomGear.position.x, Elevator.position.y, BottomGear.position.z), Vector3.up, 45f);
    }

    protected override void SetNextPowerUpType()
    {
      base.SetNextPowerUpType();

      // The groups are matched by GameObject name, and a null active group keeps the TimeWarp
      // choice.
      if(nextType == Constants.PowerUpType.TimeWarp && (gameManager.ActiveGroup != null && gameManager.ActiveGroup.gameObject.name == ElevatorGroup.name))
      {
        nextType = Constants.PowerUpType.Bomb;
      }
    }

    private void MoveElevator()
    {
      elevatorBehaviour.StartBehaviour();
      cameraPanOutBehaviour.StartBehaviour();
    }

    public override void UpdateAchievementProgress()
    {
      if (gameManager.AchievementsService.IsSignedIn
          && !gameManager.AchievementsService.CheckIfAchievementIsUnlocked(Constants.AchievementToken.ElevatorLevel))
      {
        // Unlocking only runs for a signed-in player whose achievement is still locked.
        gameManager.AchievementsService.UnlockAchievement(Constants.AchievementToken.ElevatorLevel);
      }
    }
  }
}
