using DormeNix.Common.Math.Curves;
using UnityEngine;

namespace CubeJumper.Scripts.Blackhole
{
   /// <summary>
   /// Creates particles in an arm and moves them along a bezier curve
   /// </summary>
   public class BlackholeArm : MonoBehaviour
   {
      /// <summary>
      /// The black hole controller for this arm
      /// </summary>
      BlackHoleController main;

      /// <summary>
      /// The angle this arm spans (used for rotation)
      /// </summary>
      public float Angle;

      /// <summary>
      /// The origin point of the arm
      /// </summary>
      public Transform Origin;

      /// <summary>
      /// The end point of the arm
      /// </summary>
      public Transform EndPoint;

      /// <summary>
      /// The particles in this arm
      /// </summary>
      public GameObject[] Particles;

      /// <summary>
      /// The curve for the arm
      /// </summary>
      public Vector3[] ArmCurve;

      /// <summary>
      /// Used for debugging
      /// </summary>
      public bool Debugging;

      /// <summary>
      /// Seconds each particle has travelled in its current cycle, one per particle; filled by
      /// BlackHoleController, so it stays null until that controller's Start has run.
      /// </summary>
      internal float[] TimeOffsets;

      /// <summary>
      /// Sets up the arm curve
      /// </summary>
      void Awake()
      {
         // Four points make a cubic bezier; index 0 is the arm's outer end and index 3 is the
         // origin.
         ArmCurve = new Vector3[4];
      }

      /// <summary>
      /// Sets up the arm curve
      /// </summary>
      void CalculateCurve()
      {
         if (main == null)
         {
            main = transform.parent.gameObject.GetComponent<BlackHoleController>();
         }

         // The control points sit one unit below the end and five units above the origin, which
         // bends the arm up into the centre.
         ArmCurve[1] = EndPoint.position + Vector3.up * -1.0f;
         ArmCurve[0] = EndPoint.position;

         ArmCurve[3] = Origin.position;
         ArmCurve[2] = Origin.position + Vector3.up * 5.0f;

         // Loops over TimeOffsets but indexes Particles, so both arrays must be the same length.
         for (int i = 0; i < TimeOffsets.Length; i++)
         {
            Particles[i].transform.position = Curve.Bezier(ArmCurve, TimeOffsets[i]);
         }
      }

      /// <summary>
      /// Updates the arms
      /// </summary>
      void Update()
      {
         if (main == null)
         {
            main = transform.parent.gameObject.GetComponent<BlackHoleController>();
         }

         // Each particle moves along the curve as its own timer runs, and wraps back to the start
         // once a full cycle has passed.
         for (int i = 0; i < Particles.Length; i++)
         {
            TimeOffsets[i] += Time.deltaTime;
            float pct = Mathf.Clamp01(TimeOffsets[i] / main.ParticleCycleTime);
            if (TimeOffsets[i] > main.ParticleCycleTime)
            {
               TimeOffsets[i] = 0.0f;
               pct = 0.0f;
            }

            // Only the first 75% of the curve is used. With a cycle of 4s, a particle at 2s sits
            // at t = 0.5 * 0.75 = 0.375.
            Particles[i].transform.position = Curve.Bezier(ArmCurve, pct * 0.75f);

            // The particle grows over the first 10% of the cycle and then shrinks for the rest, so
            // it is invisible when it wraps. At pct 0.05 its scale is 0.55.
            if (pct < 0.1f)
            {
               Particles[i].transform.localScale = Vector3.Lerp(Vector3.zero, new Vector3(1.1f, 1.1f, 1.1f), Mathf.Clamp01(pct * 10.0f));
            }
            else
            {
               // This lerps on the full pct rather than the part left after 0.1, so at pct 0.1 the
               // scale drops straight from 1.1 to 0.99.
               Particles[i].transform.localScale = Vector3.Lerp(new Vector3(1.1f, 1.1f, 1.1f), Vector3.zero, pct);
            }
         }
      }
   }
}
