/*
 * A traveling platform for the never-ending level that breaks apart after delivering the jumper.
 * Once a travel path completes, it waits 1.25 s, stops bobbing and hands the beacon, platform,
 * propeller and whole group to physics in steps 0.1 s apart. When its trigger reaches the black
 * hole singularity plane layer, the owning cube group is destroyed, and the level adds the next
 * group.
 */
using System.Collections;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Cube
{
    public class NeverEndingTravelingPlatformController : TravelingPlatformController
    {
        public Rigidbody BeaconRigidBody;
        public BoxCollider BeaconBoxCollider;
        public NeverEndingCubeGroup NeverEndingGroup;

        protected override void Awake()
        {
            base.Awake();
            // The beacon's collider stays off until the beacon is dropped.
            BeaconBoxCollider.enabled = false;
        }

        internal override void OnTravelPathCompleted(BaseCube targetCube)
        {
            base.OnTravelPathCompleted(targetCube);
            // Gives the jumper 1.25 s on the platform before it falls apart.
            StartCoroutine(FallApartAndFall(1.25f));
        }
        
        private IEnumerator FallApartAndFall(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);

            //Stop the group from doing its up and down oscilating
            canOsicilate = false;
            BeaconBoxCollider.enabled = true;
            BeaconRigidBody.useGravity = true;
            BeaconRigidBody.isKinematic = false;
            // Gravity and a small impulse down and back along all three axes knock the beacon off
            // first.
            BeaconRigidBody.AddForce(new Vector3(-.5f, -.5f, -.5f), ForceMode.Impulse);
            yield return new WaitForSeconds(.1f);

            var platformBody = Platform.GetComponent<Rigidbody>();
            // Offsetting the centre of mass makes the platform tumble as the upward impulse of 6
            // pops it loose. The propeller later uses the mirrored offset (1.5, 0, 1.5), so the
            // two pieces spin in opposite senses.
            platformBody.centerOfMass = new Vector3(-1.5f, 0, -1.5f);
            platformBody.useGravity = true;
            platformBody.isKinematic = false;
            platformBody.AddForce(Vector3.up * 6, ForceMode.Impulse);

            yield return new WaitForSeconds(.1f);

            var propellerBody = Propeller.GetComponent<Rigidbody>();
            propellerBody.centerOfMass = new Vector3(1.5f, 0, 1.5f);
            propellerBody.useGravity = true;
            propellerBody.isKinematic = false;
            propellerBody.AddForce(Vector3.up * 6, ForceMode.Impulse);

            // The whole group falls last; its trigger hitting the singularity plane's layer ends the
            // group.
            var groupBody = GetComponent<Rigidbody>();
            groupBody.useGravity = true;
            groupBody.isKinematic = false;
        }

        /// <summary>
        /// Every trigger entry on the singularity plane layer calls DestroyCubeGroup, which asks
        /// the level for the next group and destroys the group object.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == (int)Layer.BlackholeSingularityPlane)
            {
                NeverEndingGroup.DestroyCubeGroup();
            }
        }
    }
}
