/*
 * Pulses a beacon and a connected scoring cube's side color while a jumper stays on that cube. Two
 * states, each with a TotalTime of 0.75, fade the beacon alpha and the green tint in and then out.
 * OnComplete restarts the cycle while the Jumper flag holds, and each state update stops
 * everything once the flag clears. Beacon must be set before Awake, and Connection before the
 * behaviour starts.
 */
using DormeNix.Common.Behaviours;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Cube.Behaviours
{
    public class PlatformNotifyBehaviour : StateTimedBehaviour<RotationPlatformController>
    {
        public ScoringCube Connection;
        public Renderer Beacon;

        private PlayPauseHandlingBehaviour playPauseHandlingBehaviour;
        private const float timeIncrement  = .25f;
        private MaterialPropertyBlock propertyBlock;
        private Color beaconColor;

        protected override void Awake()
        {
            base.Awake();
            playPauseHandlingBehaviour = GetComponent<PlayPauseHandlingBehaviour>();
            // The beacon starts hidden, but its green tint is stored in the block now so later
            // alpha writes keep it.
            beaconColor = new Color(0,.9f,0);
            propertyBlock = new MaterialPropertyBlock();
            Beacon.GetPropertyBlock(propertyBlock);
            propertyBlock.SetColor("_Color", beaconColor);
            Beacon.SetPropertyBlock(propertyBlock);
            ToggleNotificationBeacon(false);
        }

        protected override StateFunction[] CreateStateFunctions()
        {
            return new StateFunction[]
            { 
                new StateFunction{TotalTime = .75f, Function = OnTurnBeaconOnUpdate},
                new StateFunction{TotalTime = .75f, Function = OnTurnBeaconOffUpdate}
            };
        }

        protected override void OnStartBehaviour()
        {
            ToggleNotificationBeacon(true);
            UseScaledTime = false;
        }

        private void OnTurnBeaconOnUpdate(float progress)
        {
            // Scaled time is used exactly while the game reports a pause.
            UseScaledTime = playPauseHandlingBehaviour.IsPaused;
            if (CheckIfConnectionIsStillAvailable())
            {
                Connection.SideColor = Color.Lerp(Connection.OriginalSideColor, beaconColor, progress);
                Connection.UpdateSideColor();
                // Alpha follows progress directly, so at 0.25 the beacon shows at 0.25 and the
                // side color is a quarter of the way to green. The off state writes 1 minus
                // progress, which is 0.75.
                propertyBlock.SetFloat(CubeToken.Alpha, progress);
                Beacon.SetPropertyBlock(propertyBlock);
            }
        }

        private void OnTurnBeaconOffUpdate(float progress)
        {
            UseScaledTime = playPauseHandlingBehaviour.IsPaused;
            if (CheckIfConnectionIsStillAvailable())
            {
                Connection.SideColor = Color.Lerp(beaconColor, Connection.OriginalSideColor, progress);
                Connection.UpdateSideColor();
                propertyBlock.SetFloat(CubeToken.Alpha, 1 - progress);
                Beacon.SetPropertyBlock(propertyBlock);
            }
        }


        /// <summary>
        /// When the Jumper flag is gone, this hides the beacon, restores the side color and
        /// disables the behaviour. It returns enabled, so it is also false if the behaviour was
        /// already off.
        /// </summary>
        private bool CheckIfConnectionIsStillAvailable()
        {
            if ((Connection.Occupant & (int)CubeOccupantType.Jumper) != (int)CubeOccupantType.Jumper)
            {
                ToggleNotificationBeacon(false);
                enabled = false;
            }

            return enabled;
        }

        protected override void OnComplete()
        {
            if ((Connection.Occupant & (int)CubeOccupantType.Jumper) == (int)CubeOccupantType.Jumper)
            {
                StartBehaviour();
            }
            else
            {
                ToggleNotificationBeacon(false);
            }
        }

        private void ToggleNotificationBeacon(bool value)
        {
            // Restores the side color only when hiding, and skips the write when the beacon is
            // already in the requested state.
            if (!value && Connection != null)
            {
                Connection.SideColor = Connection.OriginalSideColor;
                Connection.UpdateSideColor();
            }
            if (value == Beacon.enabled)
                return;
            Beacon.enabled = value;
        }
    }
}
