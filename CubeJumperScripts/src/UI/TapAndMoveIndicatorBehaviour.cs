/*
 * Pulses a white indicator image. The first state raises its alpha from 0 to 1 over 1.5 seconds,
 * the second lowers it back over 1.5 seconds, and OnComplete restarts the sequence, so it repeats
 * every 3 seconds. IndicatorImage must be assigned before the behaviour starts.
 */
using CubeJumper.Scripts.Level;
using DormeNix.Common.Behaviours;
using UnityEngine;
using UnityEngine.UI;

namespace CubeJumper.Scripts.UI
{
    public class TapAndMoveIndicatorBehaviour : StateTimedBehaviour<TapAndMoveLevelController>
    {
        public Image IndicatorImage
        { get; set; }

        protected override void OnStartBehaviour()
        {
        }

        protected override StateFunction[] CreateStateFunctions()
        {
            return new []
            { 
                new StateFunction { Function = OnTurnVisibleUpdate, TotalTime = 1.5f, FunctionType = StateFunctionType.Update },
                new StateFunction { Function = OnFadeVisibilityUpdate, TotalTime = 1.5f, FunctionType = StateFunctionType.Update }
            };
        }

        private void OnTurnVisibleUpdate(float progress)
        {
            // The whole color is overwritten, so any tint on the image is lost. Progress 0.5 gives
            // alpha 0.5, and Mathf.Lerp clamps progress to 0..1.
            this.IndicatorImage.color = new Color(1.0f, 1.0f, 1.0f, Mathf.Lerp(0.0f, 1.0f, progress));
        }

        private void OnFadeVisibilityUpdate(float progress)
        {
            this.IndicatorImage.color = new Color(1.0f, 1.0f, 1.0f, Mathf.Lerp(1.0f, 0.0f, progress));
        }

        protected override void OnComplete()
        {
            this.StartBehaviour();
        }
    }
}
