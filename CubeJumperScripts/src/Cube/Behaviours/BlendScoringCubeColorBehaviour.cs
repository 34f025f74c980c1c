/*
 * Fades a scoring cube's top color. The source and target colors are read once at start. Each
 * timed update then sets the Color.Lerp mix, so pct 0.5 gives the midpoint, and calls
 * UpdateTopColor.
 */
using DormeNix.Common.Behaviours;
using UnityEngine;

namespace CubeJumper.Scripts.Cube.Behaviours
{
    internal class BlendScoringCubeColorBehaviour : TimedBehaviour<ScoringCube>
    {
        private Color targetColor;
        private Color sourceColor;
        protected override void OnStartBehaviour()
        {
            sourceColor = mainController.GetSourceColorForBlend();
            targetColor = mainController.GetTargetColorForBlend();
        }

        protected override void TimedUpdate(float pct)
        {
            mainController.TopColor = Color.Lerp(sourceColor, targetColor, pct);
            mainController.UpdateTopColor();
        }

        protected override void OnComplete()
        {
            
        }

    }
}
