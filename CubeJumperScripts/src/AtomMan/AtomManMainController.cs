/*
 * Runs an enemy that sits on a scoring cube with four orbiting electron objects, hops toward the
 * player's cube and shocks the player on contact. Spawn places it above a cube and starts the
 * spawn clip, and SpawnBehaviour.LightningOff later calls OnSpawnComplete, which parents the atom
 * to the cube and puts the electrons in orbit. Animation events call OnLookAtPlayer and
 * OnMoveToTarget, which pick a cube with SetLocation and hand the work to LookForPlayerBehaviour
 * and MoveBehaviour; OrbitExpandBehaviour later makes the target the current cube. OnTriggerEnter
 * starts ShockBehaviour and kills the player, and ShockComplete removes the electrons and cleans
 * up the level.
 */
using System;
using System.Collections.Generic;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Jumper;
using DormeNix.Common.GameManager;
using DormeNix.Common.Math.Curves;
using UnityEngine;
using CubeJumper.Scripts.Constants;
using Random = UnityEngine.Random;

namespace CubeJumper.Scripts.AtomMan
{
    public class AtomManMainController : MonoBehaviour
    {
        /// <summary>
        /// SetupElectrons places electrons by index 0 to 3 in its switch, so any electron past
        /// index 3 would keep its old position and axis.
        /// </summary>
        private const int electronCount = 4;

        /// <summary>
        /// Scratch list reused by SetLocation and cleared at the start of each call.
        /// </summary>
        private readonly List<ScoringCube> possibleTargets = new List<ScoringCube>();
        /// <summary>
        /// Clip lengths keyed by clip name, filled in Awake; Dictionary.Add throws if two clips
        /// share a name.
        /// </summary>
        private readonly Dictionary<string, float> animationTimes = new Dictionary<string, float>();
        /// <summary>
        /// Set while the group under the current or target cube is moving; Update flips it to
        /// switch trail lengths, and SetLocation refuses the direct jump onto the player's cube
        /// while it is set.
        /// </summary>
        private bool isMoving;

        private DigitalRuby.ThunderAndLightning.LightningMeshSurfaceScript lightning;
        private Renderer meshRenderer;
        private BoxCollider boxCollider;
        internal Electron[] Electrons;

        internal Animator Animation;
        internal AudioSource[] AudioSources;
        internal MoveBehaviour moveBehaviour;
        internal LookForPlayerBehaviour lookForPlayerBehaviour;
        internal OrbitBehaviour orbitBehaviour;
        internal OrbitExpandBehaviour orbitExpandBehaviour;
        internal SpawnBehaviour spawnBehaviour;
        internal SkinnedMeshRenderer SkinnedMeshRenderer;
        public ShockBehaviour shockBehaviour;
        public Transform HeadComponent;

        /// <summary>
        /// Distance from the orbit centre at which SetupElectrons places each electron.
        /// </summary>
        public float OrbitRadius;
        /// <summary>
        /// Set by ShockBehaviour.OnEnable and cleared in OnEnable here; while it is set,
        /// OnTriggerEnter ignores the player.
        /// </summary>
        public bool Shocking;

        public CubeGroup Group;
        public JumperMainController Jumper;

        public float Difficulty;

        private void Awake()
        {
            shockBehaviour = GetComponent<ShockBehaviour>();
            spawnBehaviour = GetComponent<SpawnBehaviour>();
            SkinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
            meshRenderer = GetComponent<Renderer>();
            boxCollider = GetComponent<BoxCollider>();
            Electrons = new Electron[electronCount];

            // The game manager instance must already hold the jumper when this runs.
            Jumper = GameManagerController<CubeJumperGameManager>.Instance.Jumper;
            Animation = GetComponent<Animator>();
            AudioSources = GetComponents<AudioSource>();
            moveBehaviour = GetComponent<MoveBehaviour>();
            lookForPlayerBehaviour = GetComponent<LookForPlayerBehaviour>();
            orbitBehaviour = GetComponent<OrbitBehaviour>();
            orbitExpandBehaviour = GetComponent<OrbitExpandBehaviour>();
            lightning = GetComponent<DigitalRuby.ThunderAndLightning.LightningMeshSurfaceScript>();
            shockBehaviour.enabled = false;

            Electrons = new Electron[electronCount];

            // Electrons are created unparented and inactive; OnSpawnComplete activates them, and
            // DestroyAtom or OnDestroy removes them.
            GameObject electronPrefab = Resources.Load(AtomToken.ElectronParticlePrefabPath) as GameObject;

            for (int i = 0; i < Electrons.Length; i++)
            {
                Electron electron = Instantiate(electronPrefab).GetComponent<Electron>();
                Electrons[i] = electron;
                electron.gameObject.SetActive(false);
            }

            for (int i = 0; i < Animation.runtimeAnimatorController.animationClips.Length; i++)
            {
                animationTimes.Add(Animation.runtimeAnimatorController.animationClips[i].name, Animation.runtimeAnimatorController.animationClips[i].length);
            }
        }

        private void OnEnable()
        {
            Shocking = false;
        }


        internal void SetupElectrons(ScoringCube orbit)
        {
            // A null cube leaves orbitBehaviour as it was.
            if (orbit == null)
            {
                return;
            }

            for (int i = 0; i < Electrons.Length; i++)
            {
                Electron electron = Electrons[i];
                // Inactive electrons are skipped and keep their previous OrbitPoint and axis.
                if (!electron.gameObject.activeInHierarchy)
                {
                    continue;
                }

                // Each offset from the centre, 0.5 above the ActiveTarget, is perpendicular to its
                // axis, so RotateAround keeps the electron on a circle of radius OrbitRadius; with
                // OrbitRadius 2, electron 0 starts 2 units forward of the centre and circles about
                // the vertical.
                switch (i)
                {
                    case 0:
                        electron.transform.position = orbit.ActiveTarget.transform.position + Vector3.up * 0.5f + Vector3.forward * OrbitRadius;
                        electron.OrbitAxis = Vector3.up;
                        break;
                    case 1:
                        electron.transform.position = orbit.ActiveTarget.transform.position + Vector3.up * 0.5f + Vector3.up * OrbitRadius;
                        electron.OrbitAxis = Vector3.right;
                        break;
                    case 2:
                        electron.transform.position = orbit.ActiveTarget.transform.position + Vector3.up * 0.5f + (Vector3.forward + Vector3.right).normalized * OrbitRadius;
                        electron.OrbitAxis = Vector3.forward - Vector3.right;
                        break;
                    case 3:
                        electron.transform.position = orbit.ActiveTarget.transform.position + Vector3.up * 0.5f + (Vector3.forward - Vector3.right).normalized * OrbitRadius;
                        electron.OrbitAxis = Vector3.forward + Vector3.right;
                        break;
                }

                electron.OrbitPoint = orbit;
            }

            //turn on orbit mover
            orbitBehaviour.enabled = true;
        }

        
        internal void EnableElectrons(bool value)
        {
            for (int i = 0; i < Electrons.Length; i++)
            {
                Electrons[i].gameObject.SetActive(value);
            }
        }

        //called from animation event
        public void OnLookAtPlayer()
        {
            // Example: Difficulty 0.8 gives 1 s to turn toward the player and another 1 s back,
            // since LookForPlayerBehaviour runs both legs for TotalTime; TotalTime is set before
            // enabling because the behaviour reads it from then on.
            float time = 1.25f * Difficulty;
            Animation.speed = 2f;
            lookForPlayerBehaviour.TotalTime = time;
            lookForPlayerBehaviour.enabled = true;
        }

        //called from animation event
        public void OnMoveToTarget(float time)
        {
            // An event argument of 1 gives a 0.6 s hop.
            time *= 0.6f;
            // The hop goes toward where the player is now.
            SetLocation();

            if (moveBehaviour.TargetCube != null && !moveBehaviour.TargetCube.Group.IsMoving)
            {
                moveBehaviour.TotalTime = time;
                moveBehaviour.StartBehaviour();
            }
        }

        public void Spawn(ScoringCube cube)
        {
            // On a finished level the atom removes itself instead of spawning.
            if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelComplete)
            {
                Destroy(gameObject);
                return;
            }

            spawnBehaviour.enabled = true;

            // ResetAtom passes moveBehaviour.TargetCube here, which is null if SetLocation has
            // never chosen a cube.
            if (cube == null)
            {
                Destroy(gameObject);
                return;
            }

            transform.position = cube.ActiveTarget.transform.position + Vector3.up * 0.5f;
            moveBehaviour.CurrentCube = cube;
            // Overwrites any other occupant flags on the spawn cube with the electron bit.
            moveBehaviour.CurrentCube.Occupant = (int)Constants.CubeOccupantType.Electron;

            // Restarts the spawn clip from its first frame.
            Animation.Play(AtomToken.LightingSpawnName, -1, 0f);
        }

        public void OnSpawnComplete()
        {
            // Reached through SpawnBehaviour.LightningOff once the spawn lightning ends.
            if (moveBehaviour.CurrentCube == null)
            {
                Destroy(gameObject);
                return;
            }

            spawnBehaviour.enabled = false;
            // Parenting to the ActiveTarget makes the atom ride along when that cube moves.
            transform.parent = moveBehaviour.CurrentCube.ActiveTarget.transform;
            transform.position = moveBehaviour.CurrentCube.ActiveTarget.transform.position + Vector3.up * 0.5f;

            // After a shock, ShockBehaviour is still enabled when LightningOff calls here, so the
            // electrons stay hidden.
            if (!shockBehaviour.enabled)
            {
                EnableElectrons(true);
                SetupElectrons(moveBehaviour.CurrentCube);
            }
        }

        /// <summary>
        /// Chooses moveBehaviour.TargetCube before each hop: the player's cube itself when it is
        /// next to the current cube, otherwise a random valid neighbour of the player's cube.
        /// TargetCube stays unchanged if nothing qualifies.
        /// </summary>
        private void SetLocation()
        {
            possibleTargets.Clear();
            ScoringCube currentCube = moveBehaviour.CurrentCube;

            // Groups are matched by name, and the manager's active group replaces Group when they
            // differ.
            if (GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.name != Group.name)
            {
                Group = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup;
            }

            // The cast yields null when the player stands on a cube that is not a ScoringCube;
            // then both branches below are skipped and TargetCube is left as it was.
            ScoringCube currentTarget = GameManagerController<CubeJumperGameManager>.Instance.Jumper.GetCurrentCube() as ScoringCube;

            //allows atomman to jump directly onto the player's current square
            if (!isMoving && isNotLinkedToPlatform(currentTarget) && currentCube != null)
            {
                if (currentCube.TopLeft == currentTarget ||
                currentCube.TopRight == currentTarget ||
                currentCube.BottomLeft == currentTarget ||
                currentCube.BottomRight == currentTarget)
                {
                    moveBehaviour.TargetCube = currentTarget;
                    return;
                }
                else
                {
                    // The player's cube becomes a candidate without the occupancy and step checks
                    // that AddPossibleTarget applies.
                    possibleTargets.Add(currentTarget);
                }
            }


            if (currentTarget != null)
            {
                AddPossibleTarget(currentTarget.TopLeft, possibleTargets);
                AddPossibleTarget(currentTarget.TopRight, possibleTargets);
                AddPossibleTarget(currentTarget.BottomLeft, possibleTargets);
                AddPossibleTarget(currentTarget.BottomRight, possibleTargets);

                // Integer Random.Range excludes its upper bound: with three candidates i is 0, 1
                // or 2, each equally likely; with none i is 0 and the guard below skips the
                // assignment.
                int i = Random.Range(0, possibleTargets.Count);

                if (possibleTargets.Count > 0)
                {
                    moveBehaviour.TargetCube = possibleTargets[i];
                }
            }

        }


        private void AddPossibleTarget(BaseCube mappedCube, List<ScoringCube> targets)
        {
            // A missing neighbour is no target.
            if (mappedCube != null && (mappedCube.JumperCubeType == BaseCube.CubeType.ScoringCube || mappedCube.JumperCubeType == BaseCube.CubeType.NeverEnding))
            {
                ScoringCube cube = mappedCube as ScoringCube;

                // A candidate also needs no push button, traveling platform or springboard among
                // its neighbours, and its steps must be unfinished.
                if (validCube(cube.BottomLeft) &&
                    validCube(cube.BottomRight) &&
                    validCube(cube.TopLeft) &&
                    validCube(cube.TopRight) &&
                    cube.StepsCompleted < cube.StepTargetCount)
                {
                    // The occupant must be empty or include the jumper bit, so a cube holding the
                    // player plus an electron passes but one holding only an electron does not.
                    if (mappedCube.Occupant == (int)Constants.CubeOccupantType.None || (mappedCube.Occupant & (int)Constants.CubeOccupantType.Jumper) == (int)Constants.CubeOccupantType.Jumper)
                        targets.Add(cube);
                }
            }
        }

        private bool validCube(BaseCube cube)
        {
            // A missing neighbour counts as valid.
            if (cube == null)
            {
                return true;
            }
            else if (cube.JumperCubeType == BaseCube.CubeType.PushButton || cube.JumperCubeType == BaseCube.CubeType.TravelingPlatform || cube.JumperCubeType == BaseCube.CubeType.SpringBoard)
            {
                return false;
            }

            return true;
        }

        private bool isNotLinkedToPlatform(BaseCube cube)
        {
            if (cube == null)
            {
                return false;
            }

            bool notLinked = validCube(cube.TopLeft);
            notLinked &= validCube(cube.TopRight);
            notLinked &= validCube(cube.BottomLeft);
            notLinked &= validCube(cube.BottomRight);

            return notLinked;
        }

        //called from animation event
        public void ShockComplete()
        {
            DestroyAtom();
            GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.CleanUpLevel();
        }

        public void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag("Player") && !Shocking)
            {
                // Enabling ShockBehaviour sets Shocking, so later trigger entries are ignored
                // until OnEnable clears it.
                shockBehaviour.enabled = true;
                Animation.Play(AtomToken.ShockAnimationName, -1, 0f);
                other.gameObject.GetComponent<JumperMainController>().RunDeathType(Constants.JumperDeathType.Electron);
            }
        }

        public void ElectricMeshOn()
        {
            lightning.Trigger(2f);
        }

        public void ElectricMeshOff()
        {
            lightning.enabled = false;
        }

        public void DestroyAtom()
        {
            // Destroys the electrons only; the atom object stays.
            for (int i = 0; i < Electrons.Length; i++)
            {
                Destroy(Electrons[i].gameObject);
            }
        }

        private void DisableAtom()
        {
            // Hides everything without destroying it: electrons are deactivated, every behaviour,
            // the animator, renderer and collider are switched off, the spawn lightning goes off
            // and all audio stops.
            for (int i = 0; i < Electrons.Length; i++)
            {
                Electrons[i].gameObject.SetActive(false);
            }

            lookForPlayerBehaviour.enabled = false;
            moveBehaviour.enabled = false;
            orbitBehaviour.enabled = false;
            orbitExpandBehaviour.enabled = false;
            shockBehaviour.enabled = false;
            spawnBehaviour.enabled = false;
            Animation.enabled = false;
            SkinnedMeshRenderer.enabled = false;
            boxCollider.enabled = false;

            spawnBehaviour.Lightning.enabled = false;

            for (int i = 0; i < AudioSources.Length; i++)
            {
                AudioSources[i].Stop();
            }
        }

        private void ResetAtom()
        {
            meshRenderer.enabled = true;
            // SetLocation picks a cube near the player and Spawn places the atom there, or
            // destroys it when TargetCube is null.
            SetLocation();
            this.Animation.enabled = true;
            Spawn(moveBehaviour.TargetCube);
        }



        private void Update()
        {
            // Each pair of checks fires once per change: a moving group shortens electron trails
            // to 0.1 s and sets isMoving, and a stopped group restores 0.8 s and clears it; the
            // target cube's group is checked too, so a hop toward a moving group also shortens the
            // trails.
            if (moveBehaviour.CurrentCube != null && moveBehaviour.CurrentCube.Group != null && moveBehaviour.CurrentCube.Group.IsMoving && !isMoving)
            {
                for (int i = 0; i < Electrons.Length; i++)
                {
                    Electrons[i].ElectronTrail.time = .1f;
                }

                isMoving = true;
            }

            if (moveBehaviour.CurrentCube != null && moveBehaviour.CurrentCube.Group != null && !moveBehaviour.CurrentCube.Group.IsMoving && isMoving)
            {
                for (int i = 0; i < Electrons.Length; i++)
                {
                    Electrons[i].ElectronTrail.time = .8f;
                }

                isMoving = false;
            }


            if (moveBehaviour.TargetCube != null && moveBehaviour.TargetCube.Group != null && moveBehaviour.TargetCube.Group.IsMoving && !isMoving)
            {
                for (int i = 0; i < Electrons.Length; i++)
                {
                    Electrons[i].ElectronTrail.time = .1f;
                }

                isMoving = true;
            }

            if (moveBehaviour.TargetCube != null && moveBehaviour.TargetCube.Group != null && !moveBehaviour.TargetCube.Group.IsMoving && isMoving)
            {
                for (int i = 0; i < Electrons.Length; i++)
                {
                    Electrons[i].ElectronTrail.time = .8f;
                }

                isMoving = false;
            }
        }

        private void OnDestroy()
        {
            Destroy(lightning.gameObject);

            // Electrons are not children of the atom, so they are destroyed here; the null check
            // skips any already destroyed by DestroyAtom.
            for (int i = 0; i < Electrons.Length; i++)
            {
                if (Electrons[i] != null)
                    Destroy(Electrons[i].gameObject);
            }
        }
    }
}
