/*
 * A pill variant that hatches a rascal instead of jumping on. Its jump marks cubes as RascalPill.
 * Any landing on a scoring cube stops it, records the cube and the active group's name, and starts
 * EggHatchBehavior. When the animation ends, OnEggHatchComplete clears the pill's occupancy flags
 * from the cube. It spawns a rascal there if the active group is unchanged and, on never-ending
 * levels, the cube is still intact. It then explodes the cube's barriers and destroys the pill.
 */
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Rascal;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.Pill
{
    public class RascalSpawnPillMainController : PillMainController
    {
        private ParticleSystem spawnParticles;

        private ScoringCube spawnCube;
        /// <summary>
        /// The landing cube as a never-ending cube, or null for other cube types; EggHatchBehavior
        /// polls it for rip-away.
        /// </summary>
        internal NeverEndingScoringCube NeverEndingSpawnCube;

        private EggHatchBehavior eggHatchBehavior;
        private MeshRenderer meshRenderer;
        private string lastKnownCubeGroup;

        protected override void Awake()
        {
            base.Awake();
            spawnParticles = GetComponent<ParticleSystem>();
            eggHatchBehavior = GetComponent<EggHatchBehavior>();
            meshRenderer = GetComponent<MeshRenderer>();
            GetComponent<JumpBehaviour>().OverrideOccupantType(CubeOccupantType.RascalPill);
        }

        /// <summary>
        /// Unlike the base class, there is no moving-group check and no flatten here; every
        /// scoring-cube landing starts the hatch.
        /// </summary>
        protected override void OnCollisionEnter(Collision collisionObject)
        {
            if (collisionObject != null &&
                collisionObject.collider != null &&
                collisionObject.collider.gameObject.CompareTag(CubeToken.ScoringCubeTagName))
            {
                Rigidbody.velocity = Vector3.zero;
                spawnCube =
                    collisionObject.collider.gameObject.GetComponent<ScoringCube>();

                NeverEndingSpawnCube = spawnCube as NeverEndingScoringCube;
                // Only the group's name is kept, and the hatch outcome compares it against the
                // active group's name when the animation ends.
                lastKnownCubeGroup = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.name;
                eggHatchBehavior.enabled = true;
            }
        }

        protected override void OnTriggerEnter(Collider collisionObject)
        {
            if (collisionObject != null && collisionObject.gameObject.CompareTag(CubeToken.ScoringCubeTagName))
            {
                Rigidbody.velocity = Vector3.zero;
                spawnCube =
                    collisionObject.gameObject.GetComponent<ScoringCube>();

                NeverEndingSpawnCube = spawnCube as NeverEndingScoringCube;
                lastKnownCubeGroup = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.name;
                eggHatchBehavior.enabled = true;
            }
        }

        internal void OnEggHatchComplete()
        {
            // XOR toggles, so each flag is removed only after checking that it is set; without the
            // check, an absent flag would be added.
            if ((spawnCube.Occupant & (int)CubeOccupantType.RascalPill) == (int)CubeOccupantType.RascalPill)
            {
                spawnCube.Occupant ^= (int)CubeOccupantType.RascalPill;
            }

            if ((spawnCube.Occupant & (int)CubeOccupantType.Pill) == (int)CubeOccupantType.Pill)
            {
                spawnCube.Occupant ^= (int)CubeOccupantType.Pill;
            }

            var hatched = false;
            // No rascal unless the active group still has the same name as at landing.
            if (lastKnownCubeGroup == GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.name)
            {
                spawnParticles.Play();
                // The pill's mesh is removed, so only the particle burst shows.
                Destroy(meshRenderer);

                var drawRascal = true;
                if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.NeverEnding)
                {
                    var cube = spawnCube as NeverEndingScoringCube;

                    // Because of timing the m_OnEnable of  NeverEndingPathingBehaviour was not getting all the 
                    // cubes and that caused a NRE in cubeJumper if we did not return.
                    drawRascal = cube != null && !cube.HasBeenRippedAway;
                }

                if (drawRascal)
                {
                    var prefab = Resources.Load(RascalToken.RascalPrefabPath) as GameObject;
                    var newRascal = Instantiate(prefab);
                    newRascal.name = RascalToken.GameObjectName;
                    hatched = true;
                    GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.AddCleanUpObject(newRascal);
                    newRascal.GetComponent<RascalMainController>().SetCubeGroupAndCurrentCube(GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup, spawnCube);                    
                    // The rascal appears 0.1 units above the pill's position.
                    newRascal.transform.position = new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
                }
            }

            // The count was raised when the pill was fired; with no rascal hatched it drops again.
            if (!hatched)
            {
                GameManagerController<CubeJumperGameManager>.Instance.RascalCount--;
            }

            // Barriers explode and the pill is removed whether or not a rascal hatched.
            spawnCube.ExplodeBarriers();
            Destroy(gameObject);
        }
    }
}
