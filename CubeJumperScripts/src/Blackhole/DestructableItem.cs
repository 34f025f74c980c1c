using System.Collections;
using DormeNix.Common.Math.Trajectory;
using UnityEngine;

namespace CubeJumper.Scripts.Blackhole
{
   /// <summary>
   /// Represents an item that can be destroyed
   /// </summary>
   public class DestructableItem : MonoBehaviour
   {
      [Range(1.5f, 10.0f)] public float BlastRadius = 3.38f;
      [Range(1.5f, 5.0f)] public float BlastHeight = 2.76f;
      [Range(0.05f, 1.0f)] public float BlastTime = 0.529f;
      [Range(2.5f, 5.0f)] public float CleanupWaitTime = 2.5f;

      /// <summary>
      /// The pieces that make up the destructable item
      /// </summary>
      public Rigidbody[] RigidBodies;

      /// <summary>
      /// The spot on the sphere the explosion emanates from
      /// </summary>
      Vector3 explosionAim;

      /// <summary>
      /// The original positions of the items
      /// </summary>
      Vector3[] originalPositions;

      /// <summary>
      /// The original rotations of the items
      /// </summary>
      Quaternion[] originalRotations;

      #region Mono

      /// <summary>
      /// Records the original rotations of the item
      /// </summary>
      protected virtual void OnEnable()
      {
         // Records the rest pose every time the object is enabled; Reset puts each piece back to
         // this pose.
         originalPositions = new Vector3[RigidBodies.Length];
         originalRotations = new Quaternion[RigidBodies.Length];
         for (int a = 0; a < RigidBodies.Length; a++)
         {
            originalRotations[a] = RigidBodies[a].transform.rotation;
            originalPositions[a] = RigidBodies[a].transform.position;
         }
      }

      /// <summary>
      /// Updates the object for debugging - Temp
      /// </summary>
      void Update()
      {
         // These keys explode and reset the object in a debug build while it is active.
         if (!Debug.isDebugBuild)
         {
            return;
         }
         if (Input.GetKeyUp(KeyCode.E))
         {
            Explode();
         }
         if (Input.GetKeyUp(KeyCode.R))
         {
            Reset();
         }
      }

      #endregion

      #region Public Methods

      /// <summary>
      /// Resets the rigidbodies back to their origianl positions and rotations
      /// </summary>
      public void Reset()
      {
         // A clean-up that Explode started would destroy the reset pieces.
         StopAllCoroutines();
         for (int a = 0; a < RigidBodies.Length; a++)
         {
            Rigidbody body = RigidBodies[a];
            //Change RigidBody State
            body.useGravity = false;
            body.isKinematic = true;
            body.transform.rotation = originalRotations[a];
            body.transform.position = originalPositions[a];
         }
      }

      /// <summary>
      /// Explodes all the pieces of the destructable object
      /// </summary>
      public void Explode()
      {
         // The blast aims at a point BlastHeight above the centre, so the pieces arc upward.
         explosionAim = transform.position;
         explosionAim.y += BlastHeight;
         for (int a = 0; a < RigidBodies.Length; a++)
         {
            Rigidbody body = RigidBodies[a];
            //Change RigidBody State
            body.useGravity = true;
            body.isKinematic = false;
            //Calculate Explosion End point
            Vector3 force = Vector3.LerpUnclamped(transform.position, body.transform.position, BlastRadius);
            force += Random.onUnitSphere;
            // Blends 80% of the way toward that outward target, starting from the aim point above
            // the centre.
            force = Vector3.Lerp(explosionAim, force, 0.8f);
            //Calculate Trajectory
            Vector3 velocity = TrajectoryCalculation.GetForce(body.transform.position, force, BlastTime);
            //Apply Forces
            body.AddTorque(force, ForceMode.VelocityChange);
            // VelocityChange ignores mass, so every piece reaches its target in BlastTime seconds
            // whatever its weight.
            body.AddForce(velocity, ForceMode.VelocityChange);
         }
         StartCoroutine(CleanUp());
      }

      #endregion

      #region Protected Methods

      /// <summary>
      /// Removes every piece of the destructable object after a set time
      /// </summary>
      /// <returns></returns>
      protected virtual IEnumerator CleanUp()
      {
         // The pieces are destroyed one per frame after the wait, and the root object is destroyed
         // last.
         yield return new WaitForSeconds(CleanupWaitTime);
         //Clean up pieces from game
         for (int i = 0; i < RigidBodies.Length; i++)
         {
            Destroy(RigidBodies[i].gameObject);
            yield return new WaitForEndOfFrame();
         }
         Destroy(gameObject);
      }

      #endregion
   }
}
