using System;
using UnityEngine;

namespace DormeNix.Common.Behaviours {
    public abstract class WhileBehaviour<T> : BaseBehaviour<T> where T : Component
    {
        private Func<bool> whileCondition;

        /// <summary>
        /// Update is overriden which we let sub behaviours implement
        /// to know when the behaviour is over when we need to check the state
        /// of something.
        /// </summary>
        public abstract void WhileUpdate();

        /// <summary>
        /// Starts the behaviour, running while the given condition holds.
        /// </summary>
        public void StartBehaviour(Func<bool> condition)
        {
            whileCondition = condition;
            OnStartBehaviour();
            enabled = true;
        }

        // Update is called once per frame
        void LateUpdate()
        {
            // The condition is checked before each WhileUpdate, so a condition that is false at
            // start produces an immediate OnComplete with no update.
            bool value = whileCondition();
            if (value == false)
            {
                // Disabled before OnComplete, as in the timed behaviours, so the callback can
                // restart the behaviour.
                enabled = false;
                OnComplete();
            }
            else
                WhileUpdate();
        }
    }
}
