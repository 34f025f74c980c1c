/*
 * Declares an abstract state-timed behaviour bound to the double-switch level controller, as a
 * base for a camera pan during wheel rotation.
 */
namespace CubeJumper.Scripts.Level.DoubleSwitch
{
    using CubeJumper.Scripts.CameraEffects;
    using DormeNix.Common.Behaviours;
    using DormeNix.Common.CameraManager;
    using UnityEngine;

    public abstract class CameraPanOutOnRotateBehaviour : StateTimedBehaviour<DoubleSwitchLevelController>
    {
        private void OnPanOutUpdate(float progress)
        {
        }

        private void OnSitStillUpdate()
        {
        }
    }
}
