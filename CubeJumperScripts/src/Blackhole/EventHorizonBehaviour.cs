using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Blackhole
{
   /// <summary>
   /// Controls the behaviour of an object that is approaching the blackhole
   /// </summary>
   public class EventHorizonBehaviour : MonoBehaviour
   {
      /// <summary>
      /// The mass of the black hole being called
      /// </summary>
      public float BlackholeMass;

      /// <summary>
      /// The name of the resource that is being used when the black hole consumes
      /// this object
      /// </summary>
      public string ResourceName;

      /// <summary>
      /// The rigidbody being controlled
      /// </summary>
      Rigidbody body;

      /// <summary>
      /// Has the object hit the singularity
      /// </summary>
      protected bool hasHitSingularity;

      /// <summary>
      /// The blackhole the object is attached to
      /// </summary>
      protected BlackHoleController blackhole;

      #region Mono

      /// <summary>
      /// Sets up the object controller
      /// </summary>
      protected virtual void Awake()
      {
         // Starts disabled, so no pull is applied until something enables this component.
         enabled = false;

         body = GetComponent<Rigidbody>();
         // A zero mass from the inspector falls back to a default pull strength.
         if (BlackholeMass == 0)
         {
            BlackholeMass = 400000;
         }
      }

      /// <summary>
      /// Resets the whole object when activated
      /// </summary>
      protected virtual void OnEnable()
      {
         hasHitSingularity = false;

         body.isKinematic = false;
         body.useGravity = true;

         // Needs an object named exactly "BlackHole" with a BlackHoleController, or this line
         // throws.
         blackhole = GameObject.Find(BlackholeToken.GameObjectName).GetComponent<BlackHoleController>();
      }

      /// <summary>
      /// Applies the gravitational pull of the black hole to the object
      /// </summary>
      protected virtual void Update()
      {
         if (!hasHitSingularity)
         {
            // Update's AddForce uses the default force mode, and GetForce already multiplies by
            // deltaTime.
            body.AddForce(GetForce(transform));
         }
      }

      #endregion

      #region Public Methods

      /// <summary>
      /// The force being applied to the objects
      /// </summary>
      protected Vector3 GetForce(Transform piece)
      {
         Vector3 distance = blackhole.transform.position - piece.position;
         // Inverse-square pull. At 20 units a mass of 400000 gives a strength of 1000.
         float strength = BlackholeMass / distance.sqrMagnitude;
         return distance.normalized * strength * Time.deltaTime;
      }

      #endregion

      #region Private Methods

      /// <summary>
      /// Tests for when the object hits the singularity
      /// </summary>
      /// <param name="collision"></param>
      void OnTriggerEnter(Collider collision)
      {
         // Only triggers on the singularity plane's layer count as the singularity.
         if (collision != null && collision.gameObject.layer == (int)Layer.BlackholeSingularityPlane)
         {
            if (!enabled)
            {
               // This can fire while the component is disabled, so it is re-enabled here; that
               // runs OnEnable, which also re-finds the black hole.
               enabled = true;
            }
            hasHitSingularity = true;
            GetConsumedByBlackhole();
         }
      }

      #endregion

      /// <summary>
      /// Controls what happens when the blackhole consumes the object
      /// </summary>
      protected virtual void GetConsumedByBlackhole()
      {
         if (!string.IsNullOrEmpty(ResourceName))
         {
            // The resource must contain a DestructableItem, otherwise GetComponent returns null
            // and Explode fails.
            var explode = Resources.Load(ResourceName);
            var chunk = Instantiate(explode) as GameObject;

            DestructableItem item = chunk.GetComponent<DestructableItem>();
            item.transform.position = blackhole.transform.position;
            item.transform.localScale = transform.localScale;
            item.enabled = true;
            item.Explode();
         }
         enabled = false;
         Destroy(gameObject);
      }
   }
}
