/*
 * Ends a failed level: on entering, it cleans up the level, restores the time scale so the scaled
 * 1.3-second wait can pass, then shows the intermission screen.
 */
using System.Collections;

using DormeNix.Common.GameManager;

using CubeJumper.Scripts.LevelXml;

using UnityEngine;

namespace CubeJumper.Scripts.States
{
  public class GameOverState : MonoState
  {
    public override void EnterState()
    {
      base.EnterState();

      GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.CleanUpLevel();

      GameManagerController<CubeJumperGameManager>.Instance.ResumeTimeScale();

      StartCoroutine(WaitAndShowIntermission());
    }

    IEnumerator WaitAndShowIntermission()
    {
      yield return new WaitForSeconds (1.3f);
      GameManagerController<CubeJumperGameManager>.Instance.LevelHud.ShowIntermission();
    }
  }
}
