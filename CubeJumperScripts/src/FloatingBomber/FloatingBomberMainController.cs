/*
 * Runs the floating bomber. It owns the behaviour components for spawning, idling, aiming and
 * shooting, throwing the cannon, and moving between stopping points and cube groups. A coroutine
 * cycle picks a shot type and a free target cube on the active group, then starts the
 * aim-and-shoot behaviour; the cannon relay calls OnShotFired to launch the pill. The canShoot
 * flag keeps OnReadyToShoot from starting a second cycle while one waits out its interval.
 * IsFlyingToNewCubeGroup tells the aim behaviour not to start a stopping-point move during a group
 * change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.LevelXml;
using CubeJumper.Scripts.Pill;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.FloatingBomber {

    public class FloatingBomberMainController : MonoBehaviour {
        private SpawnBehaviour spawnBehaviour;
        private AimAndShootBehaviour aimAndShootBehaviour;
        private MoveToNextGroupBehaviour moveToNextGroupBehaviour;
        private IdleOsicilationBehaviour idleOsicilationBehaviour;
        private ThrowCannonBehaviour throwCannonBehaviour;
        private MoveToNextStoppingPointBehaviour moveToNextStoppingPointBehaviour;
        private Coroutine shotIntervalCoroutine;
        /// <summary>
        /// Built once in Spawn from Parameters.ShotInterval and yielded by every cycle.
        /// </summary>
        private WaitForSeconds shotInterval;
        /// <summary>
        /// Counts launched shots of both kinds; used only to give each launched object a distinct
        /// name.
        /// </summary>
        private int pillCounter;
        private FloatingBomberSide currentSide;
        /// <summary>
        /// Cleared when a cycle starts. It is set again after that cycle's interval, or when a
        /// group change stops the cycle.
        /// </summary>
        private bool canShoot;
        private List<ScoringCube> possibleTargets;

        /// <summary>
        /// Index into the active group's BomberPositions; the aim, idle and move code all find the
        /// current stopping point through it.
        /// </summary>
        internal int CurrentStoppingPointIndex;
        internal Transform LeftCatchTransform;
        internal Transform RightCatchTransform;
        /// <summary>
        /// While true, Update stops pinning the cannon to the hands; the catch handlers clear it.
        /// </summary>
        internal bool IsCannonAirBorne;
        /// <summary>
        /// Vertical bounds of the idle bob, 0.1 below and above the position where
        /// CalculateOsicilation last ran.
        /// </summary>
        internal Vector3 OsicilationMin;
        internal Vector3 OsicilationMax;

        internal Animator BomberAnimation;
        internal Animator CannonAnimation;

        internal AudioSource[] AudioSources;
        internal FloatingBomberShotType CurrentShotType;
        internal ScoringCube CurrentShotTarget;
        internal FloatingBomberSetup Parameters;
        /// <summary>
        /// Set when a group change starts and cleared by MoveToNextGroupBehaviour on arrival;
        /// AimAndShootBehaviour reads it to skip its stopping-point move.
        /// </summary>
        internal bool IsFlyingToNewCubeGroup;

        public Transform HandsNormalTransform;
        public GameObject Bomber;
        public GameObject Cannon;
        public GameObject Hoverboard;
        public Transform CannonTopHandle;
        public Transform CannonBackHandle;
        public Transform CannonBarrell;
        public Vector3 SpawnPoint;
        public FloatingBomberSide DebugSide;
        
        private GameObject resourceBarrier;
        
        /// <summary>
        /// Setting the side also mirrors it to DebugSide. It gives the matching animator layer full
        /// weight and the other none: layer 0 for Right, layer 1 for Left, the same layers the fire
        /// clip plays on.
        /// </summary>
        internal FloatingBomberSide CurrentSide {
            get {
                return currentSide;
            }
            set {
                currentSide = value;
                DebugSide = value;
                if (currentSide == FloatingBomberSide.Right) {
                    BomberAnimation.SetLayerWeight(1, 0.0f);
                    BomberAnimation.SetLayerWeight(0, 1.0f);
                }
                else {
                    BomberAnimation.SetLayerWeight(0, 0.0f);
                    BomberAnimation.SetLayerWeight(1, 1.0f);
                }
            }
        }

        private void Awake() {
            resourceBarrier = Resources.Load(CubeToken.BarrierName) as GameObject;
            
            pillCounter = 0;
            
            spawnBehaviour = GetComponent<SpawnBehaviour>();
            aimAndShootBehaviour = GetComponent<AimAndShootBehaviour>();
            moveToNextGroupBehaviour = GetComponent<MoveToNextGroupBehaviour>();
            idleOsicilationBehaviour = GetComponent<IdleOsicilationBehaviour>();
            throwCannonBehaviour = GetComponent<ThrowCannonBehaviour>();
            moveToNextStoppingPointBehaviour = GetComponent<MoveToNextStoppingPointBehaviour>();

            BomberAnimation = Bomber.GetComponent<Animator>();
            CannonAnimation = Cannon.GetComponent<Animator>();

            AudioSources = GetComponents<AudioSource>();

            LeftCatchTransform = transform.Find(FloatingBomberToken.RightToLeftCatchTransformName);
            RightCatchTransform = transform.Find(FloatingBomberToken.LeftToRightCatchTransformName);

            // Must follow the Animator lookup above, because the CurrentSide setter changes layer
            // weights on BomberAnimation.
            CurrentSide = FloatingBomberSide.Right;
            IsCannonAirBorne = false;
            canShoot = true;
        }

        private void Start() {
            spawnBehaviour.StartBehaviour();
        }

        internal void SetCannonToHandsNormal() {
            Cannon.transform.position = HandsNormalTransform.transform.position;
            Cannon.transform.rotation = HandsNormalTransform.transform.rotation;
        }
        private void Update() {
            // Idling and cannon pinning happen only when no action behaviour is enabled, since
            // each of those moves the bomber itself.
            if (aimAndShootBehaviour.enabled || moveToNextGroupBehaviour.enabled || moveToNextStoppingPointBehaviour.enabled || spawnBehaviour.enabled || throwCannonBehaviour.enabled) return;

            // While the group moves, the bomber is snapped to its stopping point every frame and
            // the idle is restarted below around the new position, so the bob follows the group.
            if (GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup != null && GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.IsMoving) {
                idleOsicilationBehaviour.enabled = false;
                var stoppingTransform = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.BomberPositions[CurrentStoppingPointIndex].transform;
                transform.position = stoppingTransform.position;
                transform.rotation = stoppingTransform.rotation;
                CalculateOsicilation();
            }

            if (!idleOsicilationBehaviour.enabled) {
                // Bounds are recomputed from the current position before each new idle leg, so the
                // bob stays centred on where the bomber now is.
                CalculateOsicilation();
                idleOsicilationBehaviour.StartBehaviour();
            }

            if (!IsCannonAirBorne) {
                SetCannonToHandsNormal();
            }
        }

        public void Spawn(FloatingBomberSetup parameters) {
            Parameters = parameters;
            shotInterval = new WaitForSeconds(Parameters.ShotInterval);
            spawnBehaviour.enabled = true;
        }

        /// <summary>
        /// Measures from the active group's centre, flattened to the bomber's height, to each catch
        /// point. On the Right side with the right catch nearer, or on the Left side with the left
        /// catch nearer, the jump to the other side plays. Otherwise, equal distances included,
        /// shooting starts at once. Example: on the Right side, a left catch 5 away and a right
        /// catch 3 away play the right-to-left jump.
        /// </summary>
        internal void OnMoveToNewPositionComplete() {
            var fromPosition = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.transform.position;
            fromPosition.y = transform.position.y;

            var leftCatch = Vector3.Distance(fromPosition, LeftCatchTransform.position);
            var rightCatch = Vector3.Distance(fromPosition, RightCatchTransform.position);
            if ((CurrentSide == FloatingBomberSide.Right && leftCatch > rightCatch) ||
                (CurrentSide == FloatingBomberSide.Left && rightCatch > leftCatch)) {
                if (CurrentSide == FloatingBomberSide.Right) {
                    BomberAnimation.Play(FloatingBomberToken.JumpRightToLeftAnimationName);
                }
                else {
                    BomberAnimation.Play(FloatingBomberToken.JumpLeftToRightAnimationName);
                }
            }
            else {
                OnReadyToShoot();
            }
        }

        /// <summary>
        /// Repeated calls do nothing while a cycle is waiting. The bounds are recomputed so the
        /// idle bob centres on the spot the bomber shoots from.
        /// </summary>
        internal void OnReadyToShoot() {
            if (!canShoot) return;

            canShoot = false;
            CalculateOsicilation();
            shotIntervalCoroutine = StartCoroutine(RunShootingCycle());
        }

        private void CalculateOsicilation() {
            var position = transform.position;
            // Example: y = 5 gives bounds 4.9 and 5.1, the 0.2 range that IdleOsicilationBehaviour
            // divides by.
            OsicilationMin = new Vector3(position.x, position.y - 0.1f, position.z);
            OsicilationMax = new Vector3(position.x, position.y + 0.1f, position.z);
        }

        public void StartMovingToNewCubeGroup() {
            // Stopping a waiting cycle would leave canShoot false, so it is set true first to let
            // the next OnReadyToShoot start a cycle.
            if (shotIntervalCoroutine != null) {
                canShoot = true;
                StopCoroutine(shotIntervalCoroutine);
            }

            IsFlyingToNewCubeGroup = true;

            // A running aim or cannon throw is allowed to finish first; the coroutine checks once
            // per frame until both are disabled.
            if (aimAndShootBehaviour.enabled || throwCannonBehaviour.enabled) {
                StartCoroutine(WaitOnCannonActions());
            }
            else {
                moveToNextGroupBehaviour.StartBehaviour();
            }
        }

        private IEnumerator WaitOnCannonActions() {
            while (aimAndShootBehaviour.enabled || throwCannonBehaviour.enabled) {
                yield return null;
            }
            moveToNextGroupBehaviour.StartBehaviour();
        }

        private IEnumerator RunShootingCycle() {
            // The shot total rises before anything is decided, so cycles that fire nothing still
            // move the rascal timing forward.
            GameManagerController<CubeJumperGameManager>.Instance.FloatingBomberShotCount++;
            CurrentShotType = FloatingBomberShotType.Pill;

            // A rascal shot falls on every RascalInterval-th cycle in levels that allow it, but
            // the check below turns it back into a pill while any rascal is out. Example: with an
            // interval of 4, cycle 8 is a rascal shot only if RascalCount is 0.
            if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.IsRascalAllowed && GameManagerController<CubeJumperGameManager>.Instance.FloatingBomberShotCount%Parameters.RascalInterval == 0) {
                CurrentShotType = FloatingBomberShotType.Rascal;
            }

            if (GameManagerController<CubeJumperGameManager>.Instance.RascalCount > 0) {
                CurrentShotType = FloatingBomberShotType.Pill;
            }

            // With two or more pills already out, this cycle fires nothing: it waits one interval
            // and re-arms shooting.
            if (CurrentShotType == FloatingBomberShotType.Pill &&
                GameManagerController<CubeJumperGameManager>.Instance.PillCount >= 2) {
                yield return shotInterval;
                canShoot = true;
            }
            else {
                // If a group change happens during this wait, the coroutine is stopped here and
                // nothing after it runs.
                yield return shotInterval;
                canShoot = true;
                possibleTargets = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.GetBomberTargets(CurrentShotType);
            
                // Keeps only cubes whose Occupant is 0 or below. Stepping i back after RemoveAt
                // makes the element that shifted into slot i get checked too.
                for (var i = 0; i < possibleTargets.Count; i++) {
                    var cube = possibleTargets[i];
                    if (cube.Occupant <= 0)
                        continue;
                
                    possibleTargets.RemoveAt(i);
                    i--;
                }

                if (possibleTargets.Count > 0) {
                    // The int overload of Random.Range excludes its upper bound, so the index is
                    // always within the list.
                    var nextTarget = possibleTargets[UnityEngine.Random.Range(0, possibleTargets.Count)];
                    // Fires only at a cube of the group that is active now, compared by object
                    // name.
                    if (nextTarget.Group.name.Equals(GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.name)) {
                        CurrentShotTarget = nextTarget;
                        // The cube is marked with the pill or rascal-pill flag as soon as it is
                        // chosen, before the shot is even aimed.
                        CurrentShotTarget.Occupant |= CurrentShotType == FloatingBomberShotType.Pill ? (int)CubeOccupantType.Pill : (int)CubeOccupantType.RascalPill;
 
                        if ((CurrentShotTarget.Occupant & (int)CubeOccupantType.RascalPill) == (int)CubeOccupantType.RascalPill) {
                            setupRascalGuard(CurrentShotTarget, resourceBarrier);
                        }
                    
                        aimAndShootBehaviour.StartBehaviour();
                    }                    
                }
            }

            // A cycle that fired nothing starts the next one, so a skipped cycle does not stop the
            // bomber for good.
            if (!aimAndShootBehaviour.enabled) {
                OnReadyToShoot();
            }
        }

        /// <summary>
        /// Places a barrier at each of the cube's four corner targets, marks each one as a rascal
        /// guard, and registers it with the level for cleanup.
        /// </summary>
        private void setupRascalGuard(ScoringCube cube, GameObject resource) {
            // cube might have disappeared by the time this get called, just return if so.
            if (cube == null || cube.gameObject == null) return;
            
            cube.BottomLeftBarrier = BaseCube.SetupBarrier(resource, cube, cube.BottomLeft.ActiveTarget.transform.position);
            cube.BottomLeftBarrier.IsRascalGuard = true;
            GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.AddCleanUpObject(cube.BottomLeftBarrier.gameObject);

            cube.BottomRightBarrier = BaseCube.SetupBarrier(resource, cube, cube.BottomRight.ActiveTarget.transform.position);
            cube.BottomRightBarrier.IsRascalGuard = true;
            GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.AddCleanUpObject(cube.BottomRightBarrier.gameObject);

            cube.TopLeftBarrier = BaseCube.SetupBarrier(resource, cube, cube.TopLeft.ActiveTarget.transform.position);
            cube.TopLeftBarrier.IsRascalGuard = true;
            GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.AddCleanUpObject(cube.TopLeftBarrier.gameObject);

            cube.TopRightBarrier = BaseCube.SetupBarrier(resource, cube, cube.TopRight.ActiveTarget.transform.position);
            cube.TopRightBarrier.IsRascalGuard = true;
            GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.AddCleanUpObject(cube.TopRightBarrier.gameObject);
        }
        
        /// <summary>
        /// Sets up the move from the current stopping point to the next, wrapping to the first
        /// after the last. Example: with three positions, index 2 becomes 3 and wraps to 0.
        /// </summary>
        internal void ChangePositions() {
            moveToNextStoppingPointBehaviour.Source = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.BomberPositions[CurrentStoppingPointIndex].transform;

            CurrentStoppingPointIndex++;
            if (GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup == null ||
                CurrentStoppingPointIndex >= GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.BomberPositions.Length)
                CurrentStoppingPointIndex = 0;

            moveToNextStoppingPointBehaviour.Target = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.BomberPositions[CurrentStoppingPointIndex].transform;
            moveToNextStoppingPointBehaviour.StartBehaviour();
        }

        /// <summary>
        /// Both throw directions do the same here: the throw lasts the time the caller passes until
        /// the catch.
        /// </summary>
        public void OnThrowCannonRightToLeft(float timeUntilCatch) {
            throwCannonBehaviour.TotalTime = timeUntilCatch;
            throwCannonBehaviour.StartBehaviour();
        }
        
        public void OnThrowCannonLeftToRight(float timeUntilCatch) {
            throwCannonBehaviour.TotalTime = timeUntilCatch;
            throwCannonBehaviour.StartBehaviour();
        }

        /// <summary>
        /// A catch ends the cannon's flight, so Update resumes pinning it to the hands.
        /// </summary>
        public void OnCatchCannonRightToLeft() {
            IsCannonAirBorne = false;
        
        }

        public void OnCatchCannonLeftToRight() {
            IsCannonAirBorne = false;       
        }

        /// <summary>
        /// Plays the first audio source, then launches the object for CurrentShotType from the
        /// barrel toward CurrentShotTarget and registers it with the level for cleanup.
        /// </summary>
        public void OnShotFired() {         
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(AudioSources[0],1);

            pillCounter++;

            switch (CurrentShotType) {
                case FloatingBomberShotType.Pill:
                    // PillCount rises at launch; with two or more out, RunShootingCycle skips pill
                    // shots.
                    GameManagerController<CubeJumperGameManager>.Instance.PillCount++;
                    var pillResource = Resources.Load(PillToken.PillPrefabPath) as GameObject;
                    var launchedPill = Instantiate(pillResource);
                    launchedPill.name = string.Format(PillToken.NameFormat, pillCounter);

                    GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.AddCleanUpObject(launchedPill);

                    launchedPill.transform.position = CannonBarrell.position;
                    var pillController = launchedPill.GetComponent<PillMainController>();
                    pillController.Launch(Cannon.transform.position, CurrentShotTarget, Parameters);

                    break;
                case FloatingBomberShotType.Rascal:
                    GameManagerController<CubeJumperGameManager>.Instance.RascalCount++;
                    // A rascal pill is a pill too, and its OnDestroy lowers PillCount.
                    GameManagerController<CubeJumperGameManager>.Instance.PillCount++;
                    var pillPopperResource = Resources.Load(PillToken.RascalSpawnPillPrefabPath) as GameObject;
                    var launchedPopper = Instantiate(pillPopperResource);
                    launchedPopper.name = string.Format(PillToken.NameFormat, pillCounter);
                    launchedPopper.transform.position = CannonBarrell.position;
                    
                    GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.AddCleanUpObject(launchedPopper);

                    var pillPopperController = launchedPopper.GetComponent<RascalSpawnPillMainController>();
                    pillPopperController.Launch(Cannon.transform.position, CurrentShotTarget, Parameters);
                    break;
            }
        }
    }
}
