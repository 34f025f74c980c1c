/*
 * Shakes a never-ending cube harder the deeper it sits between the blackhole's outer and inner
 * spheres. OnEnable measures both radii, using only the x scale, and stores the cube's position as
 * its origin. Update then offsets the cube from that origin each frame until it is ripped away,
 * and then disables itself.
 */
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Cube.Behaviours
{
    internal class ErgoSphereShakeBehaviour : MonoBehaviour
    {
        private NeverEndingCubeGroup cubeGroup;
        private NeverEndingScoringCube main;
        private float ergoSphereRadius;
        private float eventHorizonRadius;
        private Transform eventHorizonTransform;
        private float shakeDistance;
        private Vector3 origin;
        void Awake()
        {
            main = GetComponent<NeverEndingScoringCube>();
            // The cube group sits two levels up. The behaviour starts disabled and does its setup
            // when another script enables it.
            cubeGroup = transform.parent.transform.parent.gameObject.GetComponent<NeverEndingCubeGroup>();
            enabled = false;
        }
        void OnEnable()
        {
            var blackholeObject = GameObject.Find(BlackholeToken.GameObjectName);
            var ergo = blackholeObject.transform.Find(BlackholeToken.OuterEventHorizonName).GetComponent<SphereCollider>();
            var eventHorizon = blackholeObject.transform.Find(BlackholeToken.InnerEventHorizonName).GetComponent<SphereCollider>();
            ergoSphereRadius = ergo.radius * ergo.transform.localScale.x;
            eventHorizonRadius = eventHorizon.radius * eventHorizon.transform.localScale.x;
            eventHorizonTransform = eventHorizon.transform;
            shakeDistance = ergoSphereRadius - eventHorizonRadius;
            origin = transform.position;
            // Raised on each enable and never lowered here.
            cubeGroup.CubeShakingCount++;
        }

        void Update()
        {
            if (!main.HasBeenRippedAway)
            {
                // While the Flipping flag is set, the position is left alone.
                if ((main.Occupant & (int)CubeOccupantType.Flipping) != (int)CubeOccupantType.Flipping)
                {
                    var distance = Vector3.Distance(eventHorizonTransform.position, transform.position) -
                                   eventHorizonRadius;
                    // For example, outer 10 and inner 4 give a shakeDistance of 6. A cube 7 from
                    // the centre sits 3 from the inner surface, so 6-3=3 and the factor is 0.5.
                    // Beyond the outer sphere the factor clamps to 0.
                    distance = shakeDistance - distance;
                    var normalizedDistance = Mathf.Clamp01(distance / shakeDistance);
                    var amount = Time.deltaTime * 3;
                    var shake = (Random.onUnitSphere * amount) * normalizedDistance;
                    // Offsets are applied to the origin rather than accumulated, so at 60 fps with
                    // factor 0.5 the cube never moves more than 0.025 from it.
                    transform.position = origin + shake;
                }
            }
            else
            {
                enabled = false;
            }
        }

    }
}
