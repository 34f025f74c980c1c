using CubeJumper.Scripts.States;
using DormeNix.Common.GameManager;

namespace CubeJumper.Scripts.Level
{
  // Sitting Ducks
  // Avoid electrons as long as possible.
  public class HighVoltageLevelController : TimedSurvivalTrainingLevelController
  {
    // this level can never use rascal.
    public override bool IsRascalAllowed { get { return false; } }

    /// <summary>
    /// The timer waits for the first electron. OnElectronSpawn starts it through the base class.
    /// </summary>
    public override void SetAndStartTimer()
    {
      // do nothing because its going to hook into the electron spawned event
    }

    /// <summary>
    /// Restarting only makes the level active again and clears the HUD; the timer itself waits for
    /// the next electron spawn.
    /// </summary>
    public override void ReStartTimer()
    {
      IsLevelActive = true;
      gameManager.LevelHud.UpdateProgress(string.Empty);
    }

    public override void OnElectronSpawn()
    {
      base.SetAndStartTimer();
    }

    protected override float CalculateBomberShotInterval()
    {
      return 2.0f;
    }
  }
}
