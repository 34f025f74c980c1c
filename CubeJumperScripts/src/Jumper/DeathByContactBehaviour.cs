using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Jumper
{
    /// <summary>
    /// A behaviour that is run when a jumper dies by contact with the floating bomber or the canon
    /// </summary>
    class DeathByContactBehaviour : TimedBehaviour<JumperMainController>
    {
        /// <summary>
        /// Is the function that will be called when this function is activated.
        /// </summary>
        protected override void OnStartBehaviour()
        {
            // The life is taken and the level cleaned up at once; the death animation then plays
            // for TotalTime before OnDeathComplete.
            GameManagerController<CubeJumperGameManager>.Instance.Lives--;
            GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.CleanUpLevel();
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(mainController.AudioSources[4], 1f);
            mainController.AnimationController.Play(JumperTokens.DeathAnimationName, -1);
        }
        protected override void TimedUpdate(float pct)
        {
        }

        /// <summary>
        /// The method that is being called when this state of the behaviour is complete.
        /// </summary>
        protected override void OnComplete()
        {
            mainController.OnDeathComplete();
        }

    }
}
