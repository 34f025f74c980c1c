/*
 * Hands a picked-up time-warp item over to the TimeWarpController on the same object. On trigger
 * it passes on the level callback, starts the controller and plays the activation sound. It then
 * switches off the item's renderer, trail, collider and this component, and plays ps.
 */
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.PowerUp.TimeWarp
{
    public class TimeWarpPowerUpItem : BasePowerUpItem
    {
        private TimeWarpController mainController;
        private MeshRenderer mr;
        private SphereCollider sc;
        private TrailRenderer tr;
        public AudioSource ActivateSound;

        protected override void Awake()
        {
            base.Awake();

            mainController = GetComponent<TimeWarpController>();
            mr = GetComponent<MeshRenderer>();
            sc = GetComponent<SphereCollider>();          
            tr = GetComponent<TrailRenderer>();
        }

        protected override void Trigger()
        {
            // Assigned before Activate, so the callback is already in place when the controller
            // starts.
            mainController.LevelCallback = LevelCallback;
            mainController.Activate();
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(ActivateSound, 1);
            // The object itself is not destroyed here, so each visible or colliding part is
            // switched off separately and ps can still play.
            mr.enabled = false;
            enabled = false;
            sc.enabled = false;
            tr.enabled = false;
            ps.Play();
        }
    }
}
