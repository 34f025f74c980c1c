/*
 * Runs a level whose goal is for the player to use three power-ups: TimeWarp, then Bomb, then
 * Firework. Each power-up's completion sets its flag and refreshes the HUD count, and the level
 * completes once, when all three flags are set. A firework counts only after as many pieces have
 * landed as the active group has cubes, reported through a subscribed event. Before the firework
 * is offered, a coroutine resets the active group's cubes left complete by the earlier TimeWarp.
 * New power-ups are offered on a timer, and only while no earlier power-up object is still in the
 * scene.
 */
using System;
using System.Collections;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.PowerUp;
using CubeJumper.Scripts.PowerUp.FireWorks;
using CubeJumper.Scripts.PowerUp.FireWorks.RomanCandle;
using CubeJumper.Scripts.States;
using DormeNix.Common.Events;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.Level
{
  // Helping Hand
  // Use the Timewarp, Bomb and Firework to complete the goal.
  // Ball Rascal is included in this level.
  public class FallingHelpersLevelController : PowerUpLevelController
  {
    public override bool IsRascalAllowed { get { return true; } }

    private WaitForSeconds undoCubeWait;
    /// <summary>
    /// Kept so OnDestroy can remove the same subscription.
    /// </summary>
    private Guid fireworkLandedEventToken;

    /// <summary>
    /// Counts landed firework pieces; reset to 0 once it reaches the active group's size.
    /// </summary>
    private int fireworkLandingCount;
    private bool hasTimewarpBeenUsed;
    private bool hasBombBeenUsed;
    private bool hasFireworkBeenUsed;

    private float totalTimeBetweenPowerUps;
    private float powerUpDeltaTime;

    protected override void Awake()
    {
      base.Awake();
      undoCubeWait = new WaitForSeconds(0.1f);
      fireworkLandedEventToken = EventManager.Subscribe(EventKey.FireworkPieceLandedEvent, OnFireworkLanded);
    }

    protected override void SetPowerUpParameters()
    {
      base.SetPowerUpParameters();
      nextType = PowerUpType.None;
      // Starting at 5 against a 6.5 threshold means the first power-up comes after 1.5 s of active
      // time.
      powerUpDeltaTime = 5f;
      totalTimeBetweenPowerUps = 6.5f;
    }

    protected override void SetNextPowerUpType()
    {
      if(OverridePowerUpType != PowerUpType.None)
      {
        nextType = OverridePowerUpType;
        return;
      }

      // These checks fix the order TimeWarp, Bomb, Firework; once all are used nextType is left
      // unchanged.
      if (!hasTimewarpBeenUsed)
      {
        nextType = PowerUpType.TimeWarp;
        return;
      }
      if (!hasBombBeenUsed)
      {
        nextType = PowerUpType.Bomb;
        return;
      }
      if (!hasFireworkBeenUsed)
      {
        nextType = PowerUpType.Firework;
        
        if(fireworkLandingCount == 0)
        {
          // since the timewarp has already been used on the same active group and is not ready to be used again, turn it back to incomplete
          StartCoroutine(UndoAllCubeProgress());
        }

        return;
      }
    }

    private IEnumerator UndoAllCubeProgress()
    {
      // The count is read on every pass, so it follows the active group as it stands during the
      // coroutine.
      for (int i = 0; i < gameManager.ActiveGroup.Count; i++)
      {
        ScoringCube cube = gameManager.ActiveGroup[i];

        // if the player occupies the cube, skip over
        if((cube.Occupant & (int)CubeOccupantType.Jumper) == (int)CubeOccupantType.Jumper)
        {
          continue;
        }

        // A completed cube gives back its count and score, so completing it again counts once.
        if (cube.StepsCompleted > 0 && cube.IsCubeComplete)
        {
          CompletedCubeCount--;
          LevelScore.TotalCubeScore -= cube.ScoringValue;
          gameManager.TotalScore.TotalCubeScore -= cube.ScoringValue;
          gameManager.TotalScore.TotalCompletedCubeCount--;
        }

        // Progress and top colour go back to the step-0 colour for every cube not occupied by the
        // jumper.
        cube.StepsCompleted = 0;
        cube.TopColor = GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.GenericTheme.GetCubeCompletedColor(0);
        cube.UpdateTopColor();

        // Cubes clear one at a time, 0.1 s apart; skipped cubes add no wait.
        yield return undoCubeWait;
      }
    }

    private void OnFireworkLanded()
    {
      fireworkLandingCount++;

      // With a 9-cube active group, the 9th landing marks the firework used.
      if (fireworkLandingCount >= gameManager.ActiveGroup.Count)
      {
        fireworkLandingCount = 0;
        hasFireworkBeenUsed = true;
        UpdateLevelProgress();
      }
    }

    protected override void OnTimewarpCompleted()
    {
      hasTimewarpBeenUsed = true;
      UpdateLevelProgress();
    }

    protected override void OnEnemiesExplodedComplete()
    {
      base.OnEnemiesExplodedComplete();
      hasBombBeenUsed = true;
      UpdateLevelProgress();
    }

    public override void UpdateLevelProgress()
    {
      int numberOfPowerUpsUsed = 0;

      if (hasTimewarpBeenUsed)
      {
        numberOfPowerUpsUsed += 1;
      }
      if (hasBombBeenUsed)
      {
        numberOfPowerUpsUsed += 1;
      }
      if (hasFireworkBeenUsed)
      {
        numberOfPowerUpsUsed += 1;
      }

      string message = string.Format(UITokens.FallingHelpersProgressFormat, numberOfPowerUpsUsed);
      GameManagerController<CubeJumperGameManager>.Instance.LevelHud.UpdateProgress(message);

      // isLevelComplete makes the switch to CompleteLevelState happen only once.
      if (CheckIfGoalIsComplete() && !isLevelComplete)
      {
        isLevelComplete = true;
        GameManagerController<CubeJumperGameManager>.Instance.SetMonoState<CompleteLevelState>();
      }
    }

    protected override bool CheckIfNextPowerUpIsAvailable()
    {
      if (IsLevelActive)
      {
        // The timer only runs while the level is active.
        powerUpDeltaTime += Time.deltaTime;

        // Besides the elapsed time, no power-up behaviour, firework item or roman candle launcher
        // may still exist in the scene.
        if (powerUpDeltaTime >= totalTimeBetweenPowerUps && FindObjectOfType<BasePowerUpBehaviour>() == null
                                                         && FindObjectOfType<FireworkPowerUpItem>() == null
                                                         && FindObjectOfType<RomanCandleLaunchController>() == null)
        {
          powerUpDeltaTime = 0f;
          return true;
        }
      }
      else
      {
        // Any inactive frame resets the wait, so play resumes 1.5 s before the next offer.
        powerUpDeltaTime = 5f;
      }

      return false;
    }

    public override bool CheckIfGoalIsComplete()
    {
      return hasFireworkBeenUsed && hasTimewarpBeenUsed && hasBombBeenUsed;
    }

    protected override void OnDestroy()
    {
      // The token has to match the one returned in Awake.
      EventManager.UnSubscribe(EventKey.FireworkPieceLandedEvent, fireworkLandedEventToken);
      base.OnDestroy();
    }

    protected override float CalculateBomberShotInterval()
    {
      return 2f;
    }

    protected override int CalculateRascalInterval()
    {
      return 3;
    }
  }
}
