/*
 * Records the camera's current height when entered, and requests MainGameState whenever it is
 * exited.
 */
using DormeNix.Common.GameManager;
using DormeNix.Common.CameraManager;

using CubeJumper.Scripts.LevelXml;

namespace CubeJumper.Scripts.States
{
  public class StartGameState : MonoState
  {
    public override void ExitState()
    {
      GameManagerController<CubeJumperGameManager>.Instance.SetMonoState<MainGameState>();
    }

    public override void EnterState()
    {
      base.EnterState();

      if (CameraController<CubeJumperCameraController>.Instance != null)
      {
        CameraController<CubeJumperCameraController>.Instance.height = CameraController<CubeJumperCameraController>.Instance.transform.position.y;
      }
    }
  }
}
