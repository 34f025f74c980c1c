/*
 * Ends a level. On entering, it updates achievement and training progress, restores the time
 * scale, cleans up the level, stops jumping and starts a camera celebration. A coroutine then
 * turns the jumper toward the camera, plays either a times-up animation or one of five random
 * celebrations, waits, and opens the intermission screen.
 */
using System.Collections;

using DormeNix.Common.GameManager;
using DormeNix.Common.CameraManager;

using CubeJumper.Scripts;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Jumper;
using CubeJumper.Scripts.Services;

using UnityEngine;

namespace CubeJumper.Scripts.States
{
  public class CompleteLevelState : BaseJumperState
  {
    string[] celebrations;

    const int celebrationCount = 5;

    Transform cameraTransform;

    float time;

    float totalTime;

    string animationName;

    bool firstPlay;

    public override void EnterState()
    {
      base.EnterState();

      var achievementService = GameManagerController<CubeJumperGameManager>.Instance.AchievementsService;
      // Until DoYouEvenJump is unlocked, it unlocks once the step count reaches the target and
      // otherwise reports the current step count.
      if (achievementService.IsSignedIn && !achievementService.CheckIfAchievementIsUnlocked(AchievementToken.DoYouEvenJump))
      {
        if (achievementService.DoYouEvenJumpSteps >= achievementService.DoYouEvenJumpStepsTarget)
        {
          achievementService.UnlockAchievement(AchievementToken.DoYouEvenJump);
        }
        else
        {
          achievementService.IncrementAchievement(AchievementToken.DoYouEvenJump, achievementService.DoYouEvenJumpSteps);
        }
      }

      // Restoring the time scale first lets Time.deltaTime and WaitForSeconds advance in the
      // celebration coroutine.
      GameManagerController<CubeJumperGameManager>.Instance.ResumeTimeScale();
      GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.CleanUpLevel();

      this.cameraTransform = GameObject.Find(StringTokens.MainCameraName).transform;

      // A timed non-training level that ran out of time gets the times-up animation and no goal or
      // achievement updates.
      if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.IsTimed && GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.TimeRemaining <= 0 && GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType != LevelType.Training)
      {
        animationName = JumperTokens.TimesUpCelebrationAnimationName;
      }
      else
      {
        celebrations = new string[CompleteLevelState.celebrationCount];

        for (int c = 1; c <= CompleteLevelState.celebrationCount; c++)
        {
          celebrations[c - 1] = string.Format(JumperTokens.CelebrationAnimationNameFormat, c);
        }

        // The integer Range excludes its upper bound, so r is 0 to 4, one of the five names.
        int r = UnityEngine.Random.Range(0, 5);
        this.animationName = celebrations[r];

        // Counts only when this level number is above the completed count, so replaying a cleared
        // training level adds nothing.
        if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.Training && GameManagerController<CubeJumperGameManager>.Instance.CurrentLevelNumber > GameManagerController<CubeJumperGameManager>.Instance.TrainingLevelsCompleted)
        {
          if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.CheckIfGoalIsComplete())
          {
            GameManagerController<CubeJumperGameManager>.Instance.TrainingLevelsCompleted++;
            GameManagerController<CubeJumperGameManager>.Instance.SaveUserSettings();

            if (achievementService.IsSignedIn && !achievementService.CheckIfAchievementIsUnlocked(AchievementToken.AllTrainingLevels))
            {
              // Level numbers of 10 or more unlock the achievement outright; earlier ones add one
              // step.
              if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevelNumber >= 10)
              {
                achievementService.UnlockAchievement(AchievementToken.AllTrainingLevels);
              }
              else
              {
                achievementService.IncrementAchievement(AchievementToken.AllTrainingLevels, 1);
              }
            }
          }
        }

        if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.Standard && GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.CheckIfGoalIsComplete())
        {
          GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.UpdateAchievementProgress();
        }
      }

      this.totalTime = 1f;
      this.time = 0f;

      var jumperController = this.jumper.GetComponent<JumperMainController>();
      // Turning off CanJump stops MainGameState from taking jump input during the celebration.
      jumperController.CanJump = false;

      CameraController<CubeJumperCameraController>.Instance.Celebrate(2f);

      StartCoroutine(RunCelebration());
    }

    /// <summary>
    /// Over one second, it slerps from the jumper's current rotation toward the camera, flattened
    /// to the jumper's height so the jumper only turns about the vertical axis. It then plays the
    /// animation and shows the intermission three seconds later.
    /// </summary>
    IEnumerator RunCelebration()
    {
      var cameraPosition = cameraTransform.position;
      var lookAtTarget = new Vector3(cameraPosition.x, jumper.transform.position.y, cameraPosition.z) - jumper.transform.position;
      var lookAtRotation = Quaternion.LookRotation(lookAtTarget, Vector3.up);

      while (this.time < this.totalTime)
      {
        this.time += Time.deltaTime;
        var progress = Mathf.Clamp01(time / totalTime);

        jumper.transform.rotation = Quaternion.Slerp(jumper.transform.rotation, lookAtRotation, progress);

        yield return null;
      }

      this.animationController.Play(this.animationName, -1);

      yield return new WaitForSeconds(3f);

      GameManagerController<CubeJumperGameManager>.Instance.LevelHud.ShowIntermission();
    }
  }
}
