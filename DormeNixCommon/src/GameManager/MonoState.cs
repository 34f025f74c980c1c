/*
 * A base component for states that are shown and hidden by toggling their own GameObject: entering
 * activates it, exiting deactivates it, and StateInstance returns the component itself.
 */
using UnityEngine;
namespace DormeNix.Common.GameManager
{


    /// <summary>
    /// A component-based state: entering shows its object and exiting hides it.
    /// </summary>
    public abstract class MonoState : MonoBehaviour, IState
    {
        public GameObject GetGameObject()
        {
            return this.gameObject;
        }

        public virtual void EnterState()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Exiting only deactivates the object without destroying it, so EnterState or
        /// SetActive(true) can show it again.
        /// </summary>
        public virtual void ExitState()
        {
            gameObject.SetActive(false);
        }

        public virtual void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public virtual IState StateInstance()
        {
            return this;
        }
    }


}
