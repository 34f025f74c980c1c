/*
 * Level controller that builds on timed survival training, disables the rascal and fixes the
 * bomber's shot interval at 0.5.
 */
using CubeJumper.Scripts.LevelXml;
using UnityEngine;

namespace CubeJumper.Scripts.Level
{
    public class LookOutFromAboveLevelController : TimedSurvivalTrainingLevelController
    {
        public override bool IsRascalAllowed
        {
            get { return false; }
        }

        protected override float CalculateBomberShotInterval()
        {
            return 0.5f;
        }
    }
}
