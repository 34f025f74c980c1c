using System;
using UnityEngine;

namespace DormeNix.Common.Behaviours
{
    public abstract class StateTimedBehaviour<T> : BaseBehaviour<T> where T : Component
    {
        float totalTime = 0;
        float time = 0;
        float currentProgress;
        int currentFunctionIndex;

        protected StateFunction[] functions;
        protected bool UseScaledTime;

        protected override void Awake()
        {
            base.Awake();
            UseScaledTime = true;
        }

        // The behaviours update methods are saved in an array
        // and allows us to create state machines that will fire of different callbacks
        // based on the progress of the time.
        protected abstract StateFunction[] CreateStateFunctions();

        public void StartBehaviour()
        {
            // The stages are created once and reused on every later start. An empty array throws
            // on the index below.
            if (functions == null) functions = CreateStateFunctions();
            time = 0;
            currentProgress = 0;
            currentFunctionIndex = 0;
            totalTime = functions[currentFunctionIndex].TotalTime;
            OnStartBehaviour();
            enabled = true;
        }

        protected void Update()
        {
            // Scaled time is the default here (set in Awake), unlike the timed behaviours, which
            // default to scaled because UnScaledTime starts false.
            time += UseScaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
            if (totalTime > 0)
            {
                currentProgress = Mathf.Clamp01(time / totalTime);
            }
            else
            {
                // A stage with zero or negative TotalTime finishes on the frame it is reached,
                // after being called once with 1.
                currentProgress = 1; //If the total time is 0 we should just set it to 1 to call it done.
            }

            RunStage(StateFunctionType.Update);
        }

        //We need late update to be able to apply any movement to the camera 
        //because if we were to move the camera in the Update cycle it would conflict and cause 
        //juddery motion.
        protected void LateUpdate()
        {
            RunStage(StateFunctionType.LateUpdate);
        }

        // Update-type stages are called from Update, LateUpdate-type stages from LateUpdate; each
        // stage moves on only after it has been called with its own progress of 1.
        private void RunStage(StateFunctionType functionType)
        {
            var stage = functions[currentFunctionIndex];
            if (stage.FunctionType != functionType)
            {
                return;
            }

            stage.Function(currentProgress);

            if (currentProgress >= 1)
            {
                // Leftover time beyond a stage's length is discarded; the next stage starts again
                // at 0.
                currentFunctionIndex++;
                if (currentFunctionIndex >= functions.Length)
                {
                    enabled = false;
                    OnComplete();
                }
                else
                {
                    time = 0;
                    currentProgress = 0;
                    totalTime = functions[currentFunctionIndex].TotalTime;
                }
            }
        }
    }

    public struct StateFunction
    {
        public Action<float> Function;
        public float TotalTime;
        public StateFunctionType FunctionType;
    }

    public enum StateFunctionType
    {
        Update,
        LateUpdate
    }
}
