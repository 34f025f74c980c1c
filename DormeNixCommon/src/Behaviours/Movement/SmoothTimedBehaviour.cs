/*
 * Eases the clamped linear progress of the timed behaviour by passing it through smoothstep twice.
 */
using UnityEngine;

namespace DormeNix.Common.Behaviours.Movement {
    public abstract class SmoothTimedBehaviour<T> : TimedBehaviour<T> where T : Component
    {
        internal override float CalculatePercentage(float totalDeltaTime)
        {
            float pct = base.CalculatePercentage(totalDeltaTime);
            float smoothStep = Mathf.SmoothStep(0f, 1f, pct);
            // The second pass flattens both ends further: 0.25 becomes about 0.156, then about
            // 0.066.
            return Mathf.SmoothStep(0, 1, smoothStep);
        }
    }
}
