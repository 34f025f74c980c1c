using UnityEngine;

namespace DormeNix.Common.Behaviours {
    public abstract class BaseBehaviour<T> : MonoBehaviour where T : Component {
        protected T mainController;

        // Callback for when the timed event is over.
        protected abstract void OnComplete();

        // OnStartBehaviour is called when we start the behaviour.
        protected abstract void OnStartBehaviour();

        /// <summary>
        /// Behaviours start disabled so Update and LateUpdate do not run until StartBehaviour turns
        /// them on.
        /// </summary>
        protected virtual void Awake() {
            // Null when the GameObject has no T component; subclasses must not assume it is
            // present.
            mainController = GetComponent<T>();
            enabled = false;
        }
    }
}
