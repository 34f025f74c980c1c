/*
 * Pans the camera across currentLevel, which must be set before Pan is called. When the pan
 * finishes, it releases the jumper at the spawn point, switches to StartGameState, shows the live
 * HUD and starts the level timer.
 */
using DormeNix.Common.GameManager;
using DormeNix.Common.CameraManager;

using CubeJumper.Scripts.LevelXml;

using UnityEngine;


namespace CubeJumper.Scripts.States
{
  public class PanLevelState : MonoState
  {
    public LevelXml.Level currentLevel;

    public void Pan()
    {
      CameraController<CubeJumperCameraController>.Instance.PanLevel(this.currentLevel, OnComplete);
    }

    public void OnComplete()
    {
      // The level's spawn point is handed to the release, so the spawn starts from it.
      GameManagerController<CubeJumperGameManager>.Instance.Jumper.ReleaseToStartLevel(this.currentLevel.JumperSpawnPoint);

      GameManagerController<CubeJumperGameManager>.Instance.SetMonoState<StartGameState>();

      GameManagerController<CubeJumperGameManager>.Instance.LevelHud.ActivateLiveGameLevelHud();

      GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.SetAndStartTimer();
    }
  }
}
