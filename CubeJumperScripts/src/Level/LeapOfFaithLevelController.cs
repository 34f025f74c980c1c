/*
 * Runs a training level completed by leaving the springboard twice. Setting the level definition
 * resets the count, places barriers on the first nine cubes of both facing groups and shows the
 * progress. Each release from the springboard disables platform notification on cube 15 of the
 * right-facing group and raises the count. When the goal is met, a player who has completed fewer
 * than three training levels gets slowed time and an unlock message, and the level completes only
 * when that message's button is handled. Other players complete at once.
 */
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.States;
using DormeNix.Common.GameManager;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Level
{
  // Watch Your Step
  // Use the spring board
  public class LeapOfFaithLevelController : LevelController
  {
    [SerializeField]
    private CubeGroup leftFacingGroup;
    [SerializeField]
    private CubeGroup rightFacingGroup;
    [SerializeField]
    private SpringboardPlatformController springboardPlatform;
    [SerializeField]
    private GameObject unlockMainGameMessage;

    private int springBoardUseCount;

    protected override void Awake()
    {
      base.Awake();
      // The springboard calls back here each time it releases the jumper.
      springboardPlatform.ReleasedJumperAction = OnJumperReleasedFromSpringboard;
    }

    public override bool IsRascalAllowed { get { return false; } }

		public override void SetLevelDefinition<T>(T level)
		{
      springBoardUseCount = 0;
      base.SetLevelDefinition(level);
      GameObject barrier = Resources.Load(CubeToken.BarrierName) as GameObject;

      // Both groups must hold at least nine cubes.
      for (int i = 0; i < 9; i++)
      {
        ScoringCube cube1 = leftFacingGroup[i];
        SetupBarriers(cube1, barrier);

        ScoringCube cube2 = rightFacingGroup[i];
        SetupBarriers(cube2, barrier);
      }

      UpdateLevelProgress();
		}

    /// <summary>
    /// Left empty so no floating bomber appears in this level.
    /// </summary>
    public override void SpawnFloatingBomber()
    {
    }

    private void OnJumperReleasedFromSpringboard()
    {
      // The right-facing group must hold at least 16 cubes.
      rightFacingGroup[15].EnablePlatformNotification = false;
      springBoardUseCount++;
    }

    public override bool CheckIfGoalIsComplete()
    {
      return springBoardUseCount >= 2;
    }

		public override void UpdateLevelProgress()
		{
      string message = string.Format(UITokens.LeapOfFaithProgressFormat, springBoardUseCount);
      GameManagerController<CubeJumperGameManager>.Instance.LevelHud.UpdateProgress(message);

      if (CheckIfGoalIsComplete() && !isLevelComplete)
      {
        isLevelComplete = true;

        // Time is slowed to 1/20 and the jumper is stopped after its next jump, while the message
        // waits to be dismissed.
        if (gameManager.TrainingLevelsCompleted < 3)
        {
          gameManager.Jumper.OnJumpCompleteAction = OnJumperCompletingLastCube;
          Time.timeScale = 0.05f;
          unlockMainGameMessage.SetActive(true);
        }
        else
        {
          GameManagerController<CubeJumperGameManager>.Instance.SetMonoState<CompleteLevelState>();
        }
      }
		}

    public void OnUnlockMessageOkButtonClicked()
    {
      unlockMainGameMessage.SetActive(false);
      // This call is the only route to CompleteLevelState when the message is shown.
      GameManagerController<CubeJumperGameManager>.Instance.SetMonoState<CompleteLevelState>();
    }

    private void OnJumperCompletingLastCube()
    {
      gameManager.Jumper.CanJump = false;
    }
  }
}
