using UnityEngine;

namespace DormeNix.Common.Behaviours {
    public abstract class TimedBehaviour<T> : BaseBehaviour<T> where T : Component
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
            totalDeltaTime = 0;
        }

        public void StartBehaviour()
        {
            OnStartBehaviour();
            // A start while already running restarts the clock too; OnEnable only runs on a
            // disabled behaviour.
            totalDeltaTime = 0;
            enabled = true;
        }

        // Update is called once per frame
        void Update()
        {
            totalDeltaTime += UnScaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            TimedUpdate(CalculatePercentage(totalDeltaTime));
            // Strictly greater, so the final call to TimedUpdate with 1 happens on the frame that
            // crosses TotalTime.
            if (totalDeltaTime > TotalTime)
            {
                // Disabling before OnComplete lets the callback restart the behaviour.
                enabled = false;
                OnComplete();
            }
        }

        /// <summary>
        /// The hook for easing; the returned value is passed directly to TimedUpdate.
        /// </summary>
        internal virtual float CalculatePercentage(float totalDeltaTime)
        {
            // Linear: 0.5s of a 2s TotalTime gives 0.25.
            return Mathf.Clamp01(totalDeltaTime / TotalTime);
        }
    }
}
