/*
 * Throws the slinky's body into a black hole. SetParts must run before the component is enabled:
 * it collects the Rigidbody of every non-Empty part and of the hands. OnEnable finds the black
 * hole by name, switches the bodies to physics with gravity, and launches them toward a point 16
 * units above the black hole. After a one-second wait, Update pulls each body with the inherited
 * GetForce every frame until the singularity is hit. Being consumed disables the component and
 * destroys the whole slinky object.
 */
using System;
using System.Linq;
using CubeJumper.Scripts.Blackhole;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using DormeNix.Common;
using DormeNix.Common.Math.Trajectory;
using UnityEngine;

namespace CubeJumper.Scripts.Slinky
{
    public class SlinkyEventHorizonBehaviour : EventHorizonBehaviour
    {

        private SlinkyMainController main;
        private Rigidbody[] parts;
        private Rigidbody hands;
        private float time;
        private float waitTime;
        // Use this for initialization
        internal void SetParts()
        {

            main = GetComponent<SlinkyMainController>();
            // Empty parts are left out, so only parts with their own Rigidbody are driven by
            // physics here.
            SlinkyBodyPart[] p = main.GetBodyParts().Where(s => s.Type != SlinkyPartType.Empty).ToArray();
            parts = new Rigidbody[p.Length];

            for (int i = 0; i < parts.Length; i++)
            {
                parts[i] = p[i].Transform.gameObject.GetComponent<Rigidbody>();
            }

            hands = main.GetHands().transform.gameObject.GetComponent<Rigidbody>();

            waitTime = 1f;
        }

        protected override void OnEnable()
        {
            time = 0;
            blackhole = GameObject.Find(BlackholeToken.GameObjectName).GetComponent<BlackHoleController>();
            hasHitSingularity = false;

            Vector3 position = blackhole.transform.position + Vector3.up*16;

            for (int i = 0; i < parts.Length; i++)
            {
                Rigidbody part = parts[i];

                part.isKinematic = false;
                part.useGravity = true;
                // The launch force is computed per part from its own position, aimed at the shared
                // point above the black hole.
                Vector3 force = TrajectoryCalculation.GetForce(part.transform.position, position, 0.1f);
                part.AddForce(force, ForceMode.Acceleration);

                // The hands have no slot in parts, so they get the last part's launch force once
                // the loop reaches that part.
                if (i == parts.Length - 1)
                {
                    hands.isKinematic = false;
                    hands.useGravity = true;
                    hands.AddForce(force, ForceMode.Acceleration);
                }
            }
            
        }

        protected override void Update()
        {
            time += Time.deltaTime;
            // Gives the launch one second to act before the pull begins. The pull stops once
            // hasHitSingularity is set.
            if (!hasHitSingularity && time >= waitTime)
            {
                Vector3 force = Vector3.zero;
                for (int i = 0; i < parts.Length; i++)
                {
                    force = GetForce(parts[i].transform);
                    parts[i].AddForce(force);
                }

                force = GetForce(hands.transform);
                hands.AddForce(force);
            }
        }

        protected override void GetConsumedByBlackhole()
        {
            enabled = false;
            Destroy(gameObject);
        }
    }
}
