using UnityEngine;

namespace DormeNix.Common.Behaviours {
    //This component should be a base class for components who would like to
    //be primarely time based in the sense of Start() and Stop() with a callback
    //indicating when it is done.

    //One use case for this would be in a CameraMover: StartZoomInto(position, distance, time, onFinished());
    /// <summary>
    /// Timed behaviour which allows us to update stuff in camera class
    /// without it being affected by the transform.
    /// 
    /// This is so that we can do something like zoom into a POI and update the camera
    /// dirctly unlike the movement behaviours which are based on the Time.deltaTime which are applied to the transform
    /// directly.
    /// </summary>
    public abstract class LateTimedBehaviour<T> : BaseBehaviour<T> where T : Component
    {
        public float TotalTime;
        protected float totalDeltaTime;

        public bool UnScaledTime { get; set; }

        // Update the time for the current effect.
        protected abstract void TimedUpdate(float pct);

        protected override void Awake()
        {
            totalDeltaTime = 0;
            base.Awake();
        }

        private void OnEnable()
        {
            // Re-enabling through StartBehaviour restarts the clock from zero.
            totalDeltaTime = 0;
        }

        public void StartBehaviour()
        {
            // OnStartBehaviour runs before the timer is reset, here and in OnEnable, so a start
            // while already running restarts the clock too.
            OnStartBehaviour();
            totalDeltaTime = 0;
            enabled = true;
        }

        // Late update it so that we can update the cameras position.
        void LateUpdate()
        {
            totalDeltaTime += UnScaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            // With TotalTime 2 and 0.5s elapsed this passes 0.25. A TotalTime of 0 makes the
            // division produce NaN or infinity before clamping.
            TimedUpdate(Mathf.Clamp01(totalDeltaTime / TotalTime));
            // Strictly greater, so the frame that reaches exactly TotalTime still runs and
            // completion waits for the next frame after it.
            if (totalDeltaTime > TotalTime)
            {
                // Disabled before OnComplete so the callback can call StartBehaviour again and
                // stay enabled.
                enabled = false;
                OnComplete();
            }
        }
    }
}
