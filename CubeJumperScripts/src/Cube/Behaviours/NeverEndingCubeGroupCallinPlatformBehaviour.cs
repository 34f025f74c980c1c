/*
 * Flies the group's traveling platform to the first point of its curve while a beacon is lit.
 * Start builds four control points, and each timed update places the platform at Curve.Bezier of
 * those points for pct. On completion the group assigns the platform, and the beacon color is
 * reset and the beacon hidden.
 */
using DormeNix.Common.Behaviours;
using DormeNix.Common.Math.Curves;
using UnityEngine;

namespace CubeJumper.Scripts.Cube.Behaviours
{
    internal class NeverEndingCubeGroupCallinPlatformBehaviour : TimedBehaviour<NeverEndingCubeGroup>
    {

        [SerializeField]
        private Renderer platformBeacon;

        private Vector3[] curve;
        private MaterialPropertyBlock beaconPropertyBlock;


        protected override void OnStartBehaviour()
        {
            UnScaledTime = true;
            curve = new Vector3[4];
            var sourcePosition = mainController.TravelingPlatform.transform.position;
            var targetPosition = mainController.TravelingPlatformCurve[0].position;
            curve[0] = sourcePosition;
            // The inner points drop 30 below the start and rise 10 above the target. For example,
            // start (0,50,0) and target (20,5,0) give (0,20,0) and (20,15,0).
            curve[1] = new Vector3(sourcePosition.x, sourcePosition.y - 30f, sourcePosition.z);
            curve[2] = new Vector3(targetPosition.x, targetPosition.y + 10f, targetPosition.z);
            curve[3] = targetPosition;
            platformBeacon.enabled = true;
            beaconPropertyBlock = new MaterialPropertyBlock();
            platformBeacon.GetPropertyBlock(beaconPropertyBlock);
            beaconPropertyBlock.SetColor("_Color", new Color32(255, 100, 100, 255));
            platformBeacon.SetPropertyBlock(beaconPropertyBlock);
        }

        protected override void TimedUpdate(float pct)
        {
            mainController.TravelingPlatform.transform.position = Curve.Bezier(curve, pct);
        }

        protected override void OnComplete()
        {
            mainController.AssignTravelingPlatform();
            beaconPropertyBlock.SetColor("_Color", new Color32(190,190,190,255));
            platformBeacon.SetPropertyBlock(beaconPropertyBlock);
            platformBeacon.enabled = false;
        }
    }
}
