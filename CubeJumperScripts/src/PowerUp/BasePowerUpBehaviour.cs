/*
 * Base for power-ups: Activate marks the power-up active, enables it and runs the subclass's
 * ActivatePowerUp. The subclass calls OnComplete when done, which clears both flags, calls
 * LevelCallback if set and destroys the object a second later.
 */
using System;
using UnityEngine;

namespace CubeJumper.Scripts.PowerUp
{
    public abstract class BasePowerUpBehaviour : MonoBehaviour
    {
        public bool isActive;        
        public Action LevelCallback;

        protected abstract void ActivatePowerUp();

        public void Activate()
        {
            isActive = true;
            enabled = true;
            ActivatePowerUp();
        }

        protected virtual void OnComplete()
        {
            isActive = false;
            enabled = false;

            if (LevelCallback != null)
            {
                LevelCallback();
            }

            Destroy(gameObject, 1.0f);
        }
    }
}
