namespace CubeJumper.Scripts.Cube
{
    using Blackhole;
    using UnityEngine;
    using CubeJumper.Scripts.Cube.Behaviours;

    /// <summary>
    /// Controls entity association with Barrier cube
    /// By Floating Barriers
    /// By Blackhole Types
    /// </summary>
    public class CubeBarrierMainController : MonoBehaviour
    {
        /// <summary>
        /// The flag is not read inside this class.
        /// </summary>
        public bool IsRascalGuard { get; set; }

        #region Components
        /// <summary>
        /// defines the behavior of the ChromeExplode barrier
        /// </summary>
        public BarrierExplodeBehaviour explodeBehaviour;

        private ChangeBarrierColorBehaviour warnBehaviour;

        /// <summary>
        /// defines the behavior of the EventHorizion barrier
        /// </summary>
        private EventHorizonBehaviour eventHorizonBehaviour;

        private MeshRenderer meshRenderer;
        #endregion

        #region Unity Components
        private void Awake()
        {
            meshRenderer = GetComponent<MeshRenderer>();

            warnBehaviour = GetComponent<ChangeBarrierColorBehaviour>();
            eventHorizonBehaviour = GetComponent<EventHorizonBehaviour>();

        }
        #endregion
        #region Events
        /// <summary>
        /// Hides the barrier and starts its explode behaviour
        /// </summary>
        public void Explode()
        {
            // remove the appearance of the barrier
            if (meshRenderer != null)
            {
                meshRenderer.enabled = false;
            }

            if (explodeBehaviour == null)
                return;

            explodeBehaviour.StartBehaviour();
        }

        /// <summary>
        /// Tells the barrier to warn jumper by
        /// turning white
        /// </summary>
        public void WarnJumper()
        {
            // This expects a ChangeBarrierColorBehaviour on the same object; otherwise it throws.
            warnBehaviour.StartBehaviour();
        }

        /// <summary>
        /// Turn the barrier into a EventHorizon barrier
        /// </summary>
        public void RipAwayIntoEventHorizon()
        {
            // This expects an EventHorizonBehaviour on the same object.
            eventHorizonBehaviour.enabled = true;
        }
        #endregion
    }
}
