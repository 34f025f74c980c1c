using UnityEngine;

namespace DormeNix.Common.GameManager {
    public interface IState {
        GameObject GetGameObject();

        /// <summary>
        /// Call to enter the state.
        /// </summary>
        void EnterState();

        /// <summary>
        /// Call to exit the state.
        /// </summary>
        void ExitState();

        /// <summary>
        /// Returns an IState, which lets callers work with the state through the interface.
        /// </summary>
        IState StateInstance();

        void SetActive(bool active);
    }
}
