/*
 * Base for collectible power ups that bounce across the cube grid and run a subclass action when
 * the jumper touches them. OnCollisionEnter handles each cube contact: it stops the item, picks
 * the next cube, shrinks bounceTime and raises the bounce flag. OnCollisionStay consumes that flag
 * to launch once toward the chosen cube's ActiveTarget, and it restarts a three second removal.
 * Touching the jumper layer freezes the body, sets isPickedUp so that removal spares it, and calls
 * Trigger. A NeverEnding cube with Void on both bottom sides, or one ripped away, hands the item
 * to the EventHorizonBehaviour instead.
 */
using System;
using CubeJumper.Scripts.Blackhole;
using CubeJumper.Scripts.Cube;
using DormeNix.Common.GameManager;
using UnityEngine;
using CubeJumper.Scripts.Constants;
using Random = UnityEngine.Random;

namespace CubeJumper.Scripts.PowerUp
{
    public abstract class BasePowerUpItem : MonoBehaviour
    {
        /// <summary>
        /// Reused on every cube contact: slot 0 holds a free BottomLeft neighbour and slot 1 a free
        /// BottomRight one.
        /// </summary>
        private ScoringCube[] possibleTargets = new ScoringCube[2];

        private Rigidbody rigid;

        /// <summary>
        /// Cube of the contact being handled. A repeat enter on it is ignored until OnCollisionStay
        /// launches and clears this.
        /// </summary>
        private GameObject lastCube;

        private float bounceTime = 2.5f;

        /// <summary>
        /// Set by a cube contact and cleared by the launch, so each contact gives one launch.
        /// </summary>
        private bool bounce;

        private int bounceCount = 0;

        private bool isPickedUp;

        private Coroutine removal;

        private EventHorizonBehaviour eventHorizonBehaviour;

        protected ParticleSystem ps;
        
        public Action LevelCallback;

        /// <summary>
        /// The location the prefab will spawn.
        /// </summary>
        public Vector3 SpawnPoint;

        //Play when pick up
        public AudioSource Pickup;
        
        public AudioSource BounceAudio;

        public MeshRenderer meshRender;

        public Collider colliderComponent;
        
        public CubeJumper.Scripts.Cube.ScoringCube CurrentCube { get; set; }
        
        public CubeJumper.Scripts.Cube.ScoringCube TargetCube { get; set; }
        
        /// <summary>
        /// Called when the player picks up the power up. Each derived power up implements its own action.
        /// </summary>
        protected abstract void Trigger();
        
        protected virtual void Awake()
        {
            eventHorizonBehaviour = GetComponent<EventHorizonBehaviour>();

            colliderComponent = GetComponent<Collider>();
            
            rigid = GetComponent<Rigidbody>();

            ps = GetComponent<ParticleSystem>();
        }

        private void OnEnable()
        {
            // SpawnPoint is read here, so it has to be set before the object is enabled.
            transform.position = SpawnPoint;
        }
        
        private void OnCollisionEnter(Collision collision)
        {
            bounceCount++;
            
            if (collision.gameObject.layer == 9)
            {
                ScoringCube sc = collision.gameObject.GetComponent<ScoringCube>();

                if (sc.JumperCubeType == BaseCube.CubeType.NeverEnding)
                {
                    // With no ground under the NeverEnding cube, or with the cube ripped away, the
                    // item is pushed toward BottomLeft's target with a fixed 0.5. Its collider is
                    // then switched off, so no further contacts reach it.
                    if (sc.BottomLeft.JumperCubeType == BaseCube.CubeType.Void &&
                        sc.BottomRight.JumperCubeType == BaseCube.CubeType.Void)
                    {
                        eventHorizonBehaviour.enabled = true;
                    }
                    
                    if (((NeverEndingScoringCube)sc).HasBeenRippedAway)
                    {
                        eventHorizonBehaviour.enabled = true;
                    }

                    if (eventHorizonBehaviour.enabled)
                    {
                        //Set Max Mass for blackhole
                        eventHorizonBehaviour.BlackholeMass = 275000f;
                        rigid.AddForce(
                            DormeNix.Common.Math.Trajectory.TrajectoryCalculation.GetForce(transform.position,
                                sc.BottomLeft.ActiveTarget.transform.position, .5f), ForceMode.VelocityChange);
                        
                        colliderComponent.enabled = false;
                    }
                }

                

                // A repeat enter on the same cube before the launch is ignored, so there is no
                // second sound, retarget or bounceTime shrink.
                if (lastCube !=null && collision.gameObject == lastCube)
                    return;
                
                CubeJumperGameManager.Instance.PlayAudio(BounceAudio, 1f);
                
                bounce = true; // set bounce to true so that it will only bounce in the first frame of collision
                
                possibleTargets[0] = null;
                possibleTargets[1] = null;
                
                // Dropping the incoming fall lets the VelocityChange force in OnCollisionStay set
                // the launch speed.
                rigid.velocity = Vector3.zero;
                
                TargetCube = sc;

                // bounceCount counts every collision. While it is 1, the item bounces on the cube
                // it hit; after that it moves to a bottom neighbour whose occupant is None or
                // Jumper. If both are free, one is picked at random; if only BottomRight is free,
                // that one is used; if neither is, TargetCube ends null and no launch happens.
                if (bounceCount > 1)
                {
                    if (sc.BottomLeft.Occupant == (int)Constants.CubeOccupantType.None || sc.BottomLeft.Occupant == (int)Constants.CubeOccupantType.Jumper)
                    {
                        possibleTargets[0] = sc.BottomLeft as ScoringCube;
                    }
                    if (sc.BottomRight.Occupant == (int)Constants.CubeOccupantType.None || sc.BottomRight.Occupant  == (int)Constants.CubeOccupantType.Jumper)
                    {
                        possibleTargets[1] = sc.BottomRight as ScoringCube;
                    }


                    if (possibleTargets[0] != null && possibleTargets[1] != null)
                    {
                        TargetCube = possibleTargets[Random.Range(0, 2)];
                    }
                    else if(possibleTargets[0] != null)
                    {
                        TargetCube = possibleTargets[0];
                    }
                    else
                    {
                        TargetCube = possibleTargets[1];
                    }
                    
                    // A neighbour holding the jumper overrides the random pick, and BottomRight
                    // wins if both hold it.
                    if (possibleTargets[0] != null && possibleTargets[0].Occupant == (int)Constants.CubeOccupantType.Jumper)
                    {
                        TargetCube = possibleTargets[0];
                    }
                    
                    if (possibleTargets[1] != null && possibleTargets[1].Occupant == (int)Constants.CubeOccupantType.Jumper)
                    {
                        TargetCube = possibleTargets[1];
                    }
                }
                

                lastCube = sc.gameObject;
                
                // Example: 2.5 times 0.9 gives 2.25, which is clamped to 2; further contacts give
                // about 1.8, then 1.62, and so on, never going below 0.85.
                bounceTime = Mathf.Clamp(bounceTime * Random.Range(.85f, .95f), .85f, 2f);
                
                ps.Play();
            }
        }

        private void OnCollisionStay(Collision collision)
        {
            // Clearing lastCube lets a later enter on the same cube count as a new contact.
            if (collision.gameObject.layer == 9 && TargetCube !=null && bounce)
            {
                bounce = false; // set to false since we don't want it to bounce every frame collsion stays.

                lastCube = null;
                
                rigid.AddForce(
                    DormeNix.Common.Math.Trajectory.TrajectoryCalculation.GetForce(transform.position,
                        TargetCube.ActiveTarget.transform.position, bounceTime), ForceMode.VelocityChange);

                // Each bounce replaces the removal before it, so the item goes 3 s after its last
                // bounce unless it is picked up by then; a bounce toward a Bonus or NeverEnding
                // cube keeps it alive.
                if (removal != null)
                {
                    StopCoroutine(removal);
                }
                if (TargetCube.JumperCubeType != BaseCube.CubeType.Bonus &&
                    TargetCube.JumperCubeType != BaseCube.CubeType.NeverEnding)
                {
                    removal = StartCoroutine(RemoveUnlessPickedUp());
                }

            }

            // On collection, the collider is switched off and the body made kinematic, which keeps
            // the item still and out of further contacts. isPickedUp is set before Trigger so the
            // pending removal leaves the object to the subclass.
            if (collision.gameObject.layer == (int)Layer.Jumper)
            {
                colliderComponent.enabled = false;

                rigid.velocity = Vector3.zero;
                rigid.useGravity = false;
                rigid.isKinematic = true;
                
                CubeJumperGameManager.Instance.PlayAudio(Pickup, 1f);

                isPickedUp = true;
                Trigger();
            }
        }

        private System.Collections.IEnumerator RemoveUnlessPickedUp()
        {
            yield return new WaitForSeconds(3f);
            // A picked-up power up runs on this object, and removes itself when done.
            if (!isPickedUp)
            {
                Destroy(gameObject);
            }
        }

        public void SetTargetCubeOccupant()
        {
            // TargetCube has to be set before this is called.
            TargetCube.Occupant = (int)Constants.CubeOccupantType.PowerUp;
        }
        
        public void SetCurrentCubeOccupant()
        {
            // Frees CurrentCube, which has to be set before this is called.
            CurrentCube.Occupant = (int)Constants.CubeOccupantType.None;
        }
    }
}
