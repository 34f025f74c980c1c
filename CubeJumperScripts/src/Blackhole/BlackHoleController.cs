using DormeNix.Common.GameManager;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Blackhole
{
   /// <summary>
   /// Controls the whole black hole
   /// </summary>
   public class BlackHoleController : MonoBehaviour
   {
      /// <summary>
      /// Resource for the particle prefab
      /// </summary>
      GameObject particleResource;

      /// <summary>
      /// Resource for the arm prefab
      /// </summary>
      GameObject armResource;

      /// <summary>
      /// Audio source for the singularity
      /// </summary>
      AudioSource audioSource;

      /// <summary>
      /// The number of arms needed
      /// </summary>
      public int ArmCount;

      /// <summary>
      /// The number of particles per arm
      /// </summary>
      public int ParticleCountPerArm;

      /// <summary>
      /// The total time it takes for a particle to make it 3-quarters of the way through the arm
      /// </summary>
      public float ParticleCycleTime;

      /// <summary>
      /// The outer event horizon of the black hole
      /// </summary>
      public SphereCollider OuterEventHorizon;

      /// <summary>
      /// The inner event horizon of the black hole
      /// </summary>
      public SphereCollider InnerEventHorizon;

      /// <summary>
      /// The ergo spere that surrounds the blackhole
      /// </summary>
      public SphereCollider ErgoSphere;

      /// <summary>
      /// Used in the level xml for specific story purposes
      /// </summary>
      public bool HasJumperBeenConsumed;

      /// <summary>
      /// The black hole arrams in this black hole
      /// </summary>
      BlackholeArm[] arms;

      /// <summary>
      /// The largest scale of a particle
      /// </summary>
      internal Vector3 MaxParticleScale;

      /// <summary>
      /// Sets up
      /// </summary>
      void Awake()
      {
         // Both prefabs must sit in a Resources folder under exactly these names. A wrong name
         // gives null, and Start then fails on Instantiate.
         particleResource = Resources.Load(BlackholeToken.BlackholeParticleName) as GameObject;
         armResource = Resources.Load(BlackholeToken.BlackholeArmName) as GameObject;

         MaxParticleScale = new Vector3(1.1f, 1.1f, 1.1f);

         audioSource = GetComponent<AudioSource>();
         HasJumperBeenConsumed = false;
      }

      /// <summary>
      /// Starts the level
      /// </summary>
      void Start()
      {
         // ArmCount must be above zero, since it divides 360. With 6 arms, the arms sit 60 degrees
         // apart.
         arms = new BlackholeArm[ArmCount];
         float angle = 360.0f / ArmCount;
         float current = 0.0f;

         for (int a = 0; a < ArmCount; a++)
         {
            GameObject go = Instantiate(armResource);
            go.transform.position = transform.position;
            go.transform.SetParent(transform);

            arms[a] = go.GetComponent<BlackholeArm>();
            arms[a].Particles = new GameObject[ParticleCountPerArm];
            arms[a].TimeOffsets = new float[ParticleCountPerArm];

            for (int p = 0; p < ParticleCountPerArm; p++)
            {
               arms[a].Particles[p] = Instantiate(particleResource);
               arms[a].Particles[p].transform.SetParent(go.transform);

               // The particles start 10% of a cycle apart, so a spread over the whole cycle needs
               // 10 particles per arm. Any more start past the end of the cycle and wrap on their
               // first update.
               float pct = p * 0.1f;
               arms[a].Particles[p].transform.localScale = Vector3.Lerp(Vector3.zero, MaxParticleScale, pct);
               arms[a].TimeOffsets[p] = ParticleCycleTime * pct;
            }
            arms[a].Angle = current;
            arms[a].transform.rotation = Quaternion.AngleAxis(current, transform.up);
            current += angle;
         }

         // The arms' Awake has already run during Instantiate, so ArmCurve exists at this point.
         CalculateCurve();
      }

      /// <summary>
      /// Calculates the position of the curve
      /// </summary>
      void CalculateCurve()
      {
         // Each arm's outer end is tied to the end point of the arm eight places back, which
         // twists the spiral; with fewer than 8 arms the count wraps round more than once.
         int delta = 8;

         for (int a = 0; a < ArmCount; a++)
         {
            BlackholeArm arm = arms[a];

            arm.ArmCurve[3] = arm.Origin.position;
            arm.ArmCurve[2] = arm.Origin.position + Vector3.up * 5.0f;

            int newIndex = a - delta;

            while (newIndex < 0)
            {
               newIndex = ArmCount + newIndex;
            }

            arm.ArmCurve[1] = arm.EndPoint.position + Vector3.up * -1.0f;
            arm.ArmCurve[0] = arms[newIndex].EndPoint.position;
         }
      }

      /// <summary>
      /// Rotates the black hole and recalculates the curves
      /// </summary>
      void Update()
      {
         // The curves are rebuilt every frame because the arm transforms move as the black hole
         // rotates.
         CalculateCurve();
         // Spins the black hole at 20 degrees per second around its own y axis.
         transform.Rotate(new Vector3(0, -20 * Time.deltaTime, 0));
         if (!HasJumperBeenConsumed)
         {
            float dist = Vector3.Distance(GameManagerController<CubeJumperGameManager>.Instance.Jumper.transform.position, ErgoSphere.transform.position);

            if (dist < ErgoSphere.radius)
            {
               float distFromErgoSphere = ErgoSphere.radius - dist;

               // Volume goes from 0 at the ergosphere edge to full at the inner horizon. With
               // radii 20 and 5 and a distance of 12.5, the volume is 0.5.
               float audioPct = Mathf.Clamp01(distFromErgoSphere / (ErgoSphere.radius - InnerEventHorizon.radius));

               audioSource.volume = audioPct * GameManagerController<CubeJumperGameManager>.Instance.UserSettings.SoundEffectsVolume;
            }
            else if (audioSource.volume > 0.0f)
            {
               // Outside the ergosphere, each frame the volume is multiplied by half the effects
               // volume, so it falls off quickly. A volume of 1 reaches about 0.001 after 10
               // frames.
               audioSource.volume *= 0.5f * GameManagerController<CubeJumperGameManager>.Instance.UserSettings.SoundEffectsVolume;
            }
            else
            {
               audioSource.volume = 0.0f;
            }
         }
         else
         {
            // Once the jumper has been consumed, the sound plays at full volume and ignores the
            // user setting.
            audioSource.volume = 1.0f;
         }
      }
   }
}
