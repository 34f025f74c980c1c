/*
 * Coordinates the jumper. Awake gathers the sibling movement and death behaviours, and Start
 * registers this instance with the game manager and subscribes to pause events. JumpToNextTarget
 * routes each jump request to a barrier reaction, a rascal stomp, a void fall or a plain jump,
 * based on the target cube's occupant bits and type. Collisions on layer 9 finish a spawn on the
 * first cube landed on and refresh PossibleMoves, while triggers on layer 12 start deaths.
 * CanJump, dead, IsFalling, IsSpawning and HasLandedOnFirstCube are shared flags that gate input,
 * hazards and landing handling across these paths.
 */
using System;
using CubeJumper.Scripts.Constants;
using DormeNix.Common.Events;
using DormeNix.Common.CameraManager;
using DormeNix.Common.GameManager;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Rascal;
using CubeJumper.Scripts.States;
using DormeNix.Common.Behaviours;
using DormeNix.Common.Behaviours.Movement;
using DormeNix.Common.Math.Trajectory;
using UnityEngine;

namespace CubeJumper.Scripts.Jumper
{
    /// <summary>
    /// Expects an Animator, a Rigidbody, a Renderer, enough AudioSources and each behaviour listed
    /// below on the same GameObject, because Awake fetches them with GetComponent and later code
    /// uses them unchecked.
    /// </summary>
    public class JumperMainController : MonoBehaviour
    {
        private JumpBehaviour jumpBehaviour;
        private MenuCubeBehaviour menuCubeBehaviour;
        private FallToFloorDeathBeahviour fallToFloorDeathBeahviour;
        private StompRascalBehaviour stompRascalBehaviour;
        private DeathByContactBehaviour deathByContactBehaviour;
        private DeathByElectricBehaviour deathByElectricBehaviour;
        private SpawnBehaviour spawnBehaviour;
        private VoidCubeJumpBehaviour voidCubeJumpBehaviour;
        private EventHorizonFallBehaviour eventHorizonFallBehaviour;
        private DeathByEventHorizonBehaviour eventHorizonBehaviour;

        /// <summary>
        /// Tokens returned by EventManager.Subscribe in Start, kept so OnDestroy can unsubscribe
        /// the same two handlers.
        /// </summary>
        private Guid pauseEventToken;
        private Guid unPauseEventToken;
        /// <summary>
        /// Snapshot of CanJump taken when the last pause arrived; OnUnPauseEvent ORs it back in.
        /// </summary>
        private bool canJumpBeforePause;
        private Renderer meshRenderer;
        /// <summary>
        /// Recorded in Awake from the scene placement. ReleaseToStartLevel uses the position when
        /// no group is active and no spawn point is passed, and it uses the rotation whenever no
        /// group is active.
        /// </summary>
        private Vector3 originalSpawnPoint;
        private Quaternion originalSpawnRotation;


        internal Rigidbody RigidBody;
        internal Animator AnimationController;
        internal AudioSource[] AudioSources;

        //Jump Properties
        public float JumpTime;
        /// <summary>
        /// Duration of the jump in progress. JumpToNextTarget sets it from its time argument, and
        /// StompRascalBehaviour overwrites it with 1.3.
        /// </summary>
        public float CurrentJumpTime;

        public bool CanJump;
        public bool CanBeKilled;
        public bool IsCelebrating;
        public bool TargetIsPlatform;

        /// <summary>
        /// Neighbours of the cube last collided with on layer 9, stored in the order TopLeft,
        /// TopRight, BottomLeft, BottomRight; Awake allocates exactly four slots.
        /// </summary>
        public BaseCube[] PossibleMoves;

        /// <summary>
        /// Set by RunDeathType. While it is true, OnTriggerEnter ignores hazards and OnJumpComplete
        /// returns at once.
        /// </summary>
        public bool dead;
        /// <summary>
        /// One-shot callback. OnJumpComplete invokes it and then clears it, but a dead jumper
        /// leaves it pending because that method returns before reaching it.
        /// </summary>
        public Action OnJumpCompleteAction;


        public bool IsJumping { get; internal set; }
        public bool IsFalling { get; private set; }
        public bool IsSpawning { get; private set; }
        public bool HasLandedOnFirstCube { get; set; }

        /// <summary>
        /// Reports whether the DeathByEventHorizonBehaviour component is enabled;
        /// ActivateEventHorizonBehaviour is the switch for it here.
        /// </summary>
        public bool IsEventHorizonBehaviourEnabled
        {
            get { return eventHorizonBehaviour.enabled; }
        }

        private void Awake()
        {
            CanBeKilled = true;
            originalSpawnPoint = transform.position;
            originalSpawnRotation = transform.rotation;

            AnimationController = GetComponent<Animator>();
            // Every AudioSource on the object, in component order. This file and the void fall
            // index entries 5 and 6, so at least seven are expected.
            AudioSources = GetComponents<AudioSource>();
            RigidBody = GetComponent<Rigidbody>();

            jumpBehaviour = GetComponent<JumpBehaviour>();
            menuCubeBehaviour = GetComponent<MenuCubeBehaviour>();
            fallToFloorDeathBeahviour = GetComponent<FallToFloorDeathBeahviour>();
            stompRascalBehaviour = GetComponent<StompRascalBehaviour>();
            deathByContactBehaviour = GetComponent<DeathByContactBehaviour>();
            deathByElectricBehaviour = GetComponent<DeathByElectricBehaviour>();
            spawnBehaviour = GetComponent<SpawnBehaviour>();
            voidCubeJumpBehaviour = GetComponent<VoidCubeJumpBehaviour>();
            eventHorizonFallBehaviour = GetComponent<EventHorizonFallBehaviour>();
            eventHorizonBehaviour = GetComponent<DeathByEventHorizonBehaviour>();

            meshRenderer = GetComponent<Renderer>();

            HasLandedOnFirstCube = false;
            // Refilled by each layer-9 collision in OnCollisionEnter.
            PossibleMoves = new BaseCube[4];
        }

        private void Start()
        {
            // Makes this instance reachable through the game manager's Jumper property before
            // subscribing the pause handlers.
            GameManagerController<CubeJumperGameManager>.Instance.Jumper = this;
            pauseEventToken = EventManager.Subscribe(EventKey.PauseEvent, OnPauseEvent);
            unPauseEventToken = EventManager.Subscribe(EventKey.UnPauseEvent, OnUnPauseEvent);
        }

        private void OnDestroy()
        {
            EventManager.UnSubscribe(EventKey.PauseEvent, pauseEventToken);
            EventManager.UnSubscribe(EventKey.UnPauseEvent, unPauseEventToken);
        }

        /// <summary>
        /// Resets landing state and places the jumper at the spawn point (the level's, when given
        /// and no group is active); the first cube collision afterwards finishes the spawn and
        /// restarts the timer.
        /// </summary>
        public void ReleaseToStartLevel(Vector3? spawnPoint = null)
        {
            HasLandedOnFirstCube = false;
            IsSpawning = true;

            // The renderer may be off when the jumper is released, so it is switched back on to
            // make the spawn visible.
            if (!meshRenderer.enabled)
            {
                meshRenderer.enabled = true;
            }

            // Clearing the target means the first layer-9 collision after the spawn skips the
            // slinky and electron spawn checks, which only run for a landing on the current
            // target.
            jumpBehaviour.TargetCube = null;

            if (GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup != null)
            {
                // With an active group, the spawnPoint argument is ignored. Every group cube
                // flagged IsSpawnTarget is assigned in turn as the start cube, so the last flagged
                // one stays.
                for (var i = 0; i < GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.Count; i++)
                {
                    var scoringCube = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup[i];
                    if (scoringCube.IsSpawnTarget)
                    {
                        jumpBehaviour.StartCube = scoringCube;
                    }
                }
                transform.position = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.SpawnTransform.position;
                transform.rotation = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup.SpawnTransform.rotation;
            }
            else
            {
                // Example: OnDeathComplete calls this with no argument, which puts the jumper back
                // at its Awake position. Passing p uses p for the position, but the rotation still
                // comes from Awake.
                transform.position = spawnPoint ?? originalSpawnPoint;
                transform.rotation = originalSpawnRotation;
            }

            
            // SpawnBehaviour then drops the jumper, and the first cube collision afterwards
            // completes the spawn in OnCollisionEnter.
            menuCubeBehaviour.enabled = false;
            spawnBehaviour.StartBehaviour();
        }

        public void ActivateEventHorizonBehaviour()
        {
            eventHorizonBehaviour.enabled = true;
        }

        public void RunDeathType(JumperDeathType deathType)
        {
            // The timer stops before the death behaviour starts. A death type with no case below
            // only sets dead and stops the timer.
            dead = true;
            GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.StopTimer();
            switch (deathType)
            {
                case JumperDeathType.RegularFall:
                    fallToFloorDeathBeahviour.StartBehaviour();
                    break;
                case JumperDeathType.Slinky:
                case JumperDeathType.Pill:
                    deathByContactBehaviour.StartBehaviour();
                    break;
                case JumperDeathType.Electron:
                    // The electric death is aimed at the cube the jumper currently stands on.
                    deathByElectricBehaviour.SetTargetCube(jumpBehaviour.StartCube);
                    deathByElectricBehaviour.StartBehaviour();
                    break;
            }
        }


        /// <summary>
        /// Puts the body under script control: kinematic, no gravity and zero velocity.
        /// SpawnBehaviour uses this for its scripted drop.
        /// </summary>
        internal void TurnOnIsKinematic()
        {
            RigidBody.isKinematic = true;
            RigidBody.useGravity = false;
            RigidBody.velocity = Vector3.zero;
        }

        /// <summary>
        /// Hands the body back to physics with gravity on; the current velocity is left untouched.
        /// </summary>
        internal void TurnOffIsKinematic()
        {
            RigidBody.isKinematic = false;
            RigidBody.useGravity = true;
        }

        /// <summary>
        /// True when the flat direction to the target's ActiveTarget points nearly straight behind
        /// the jumper. A dot product below -0.9 means within about 25.8 degrees of backwards.
        /// Example: a target directly behind gives -1, so true; a target to the side gives 0, so
        /// false. jumpBehaviour.TargetCube must already be set, as JumpToNextTarget does before
        /// starting the void fall.
        /// </summary>
        internal bool CheckIfJumperShouldDoBackflip()
        {
            var targetPosition = jumpBehaviour.TargetCube.ActiveTarget.transform.position;
            // The target's height is replaced with the jumper's, so a height difference does not
            // affect the angle.
            var directionToTarget = (new Vector3(targetPosition.x, transform.position.y, targetPosition.z) - transform.position).normalized;
            var moveDir = Vector3.Dot(transform.forward, directionToTarget);

            return moveDir < -0.9f;
        }

        public void PlayAnimation(string name)
        {
            // Layer -1 makes the Animator play the first state found with this name on any layer.
            AnimationController.Play(name, -1);
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only objects on layer 12 count, and only while the jumper is not falling, not dead,
            // killable and in a level that is not complete. Any tag other than the three below is
            // ignored, and CanJump is cleared before each death starts.
            if (other.gameObject.layer == 12)
            {
                if (!IsFalling && !dead && CanBeKilled && !GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelComplete)
                {
                    switch (other.gameObject.tag)
                    {
                        case "Slinky":
                            CanJump = false;                            
                            RunDeathType(JumperDeathType.Slinky);
                            break;
                        case "Atom":
                            CanJump = false;
                            RunDeathType(JumperDeathType.Electron);
                            break;
                        case "Pill":
                            CanJump = false;
                            RunDeathType(JumperDeathType.Pill);
                            break;
                    }
                }
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            var gameManager = GameManagerController<CubeJumperGameManager>.Instance;

            // Layer 9 handles cube landings and layer 21 plays audio source 6; collisions on any
            // other layer do nothing.
            switch (collision.gameObject.layer)
            {
                case 9:        
                    // Enemy spawn checks run only when the collided cube is the current jump
                    // target. A slinky or electron spawns when none is active, its trigger value
                    // is above -1, and the target's CubeIndex differs from it. Example: with
                    // SlinkySpawnCubeName 3, landing on cube 5 spawns a slinky, but landing on
                    // cube 3 does not.
                    if(jumpBehaviour.TargetCube != null && jumpBehaviour.TargetCube.gameObject.Equals(collision.gameObject))
                    {
                        if (!gameManager.IsSlinkyActive && gameManager.SlinkySpawnCubeName > -1 && jumpBehaviour.TargetCube.CubeIndex != GameManagerController<CubeJumperGameManager>.Instance.SlinkySpawnCubeName)
                        {
                            gameManager.SpawnSlinky();
                        }

                        if (!gameManager.IsElectronActive && gameManager.ElectronSpawnCubeName > -1 && jumpBehaviour.TargetCube.CubeIndex != GameManagerController<CubeJumperGameManager>.Instance.ElectronSpawnCubeName)
                        {
                            gameManager.SpawnElectron();
                        }
                    }
                    
                    // Every layer-9 object the jumper touches is expected to carry a ScoringCube,
                    // because cube is used unchecked below.
                    var cube = collision.gameObject.GetComponent<ScoringCube>();
                    // First landing after a spawn: this cube becomes the start cube, input opens,
                    // the game enters MainGameState, the camera points at the cube, the timer
                    // restarts and a floating bomber spawns. HasLandedOnFirstCube stops this block
                    // from repeating until ReleaseToStartLevel resets it.
                    if (!HasLandedOnFirstCube)
                    {
                        jumpBehaviour.SetStartingCube(cube);
                        HasLandedOnFirstCube = true;
                        CanJump = true;
                        IsFalling = false;
                        gameManager.SetMonoState<MainGameState>();
                        cube.OnJumperContact();
                        CameraController<CubeJumperCameraController>.Instance.PointToTarget(collision.gameObject, 0f);

                        gameManager.CurrentLevel.ReStartTimer();
                        IsSpawning = false;
                        gameManager.CurrentLevel.SpawnFloatingBomber();
                    }

                    // Refreshed on every layer-9 collision, not only the first.
                    PossibleMoves[0] = cube.TopLeft;
                    PossibleMoves[1] = cube.TopRight;
                    PossibleMoves[2] = cube.BottomLeft;
                    PossibleMoves[3] = cube.BottomRight;
                    break;
                case 21:
                    gameManager.PlayAudio(AudioSources[6], 1f);
                    break;
            }
        }


        /// <summary>
        /// Landing handler, called with the cube now stood on; StompRascalBehaviour reports its
        /// landings here.
        /// </summary>
        internal void OnJumpComplete(BaseCube startCube)
        {
            if (dead)
            {
                return;
            }
            // Undoes the raised centre of mass that VoidCubeJumpBehaviour sets for its fall.
            RigidBody.centerOfMass = Vector3.zero;
            // Landing on a scoring or never-ending cube makes the jumper killable again and
            // notifies the cube. The cast expects never-ending cubes to be ScoringCube instances.
            if (startCube.JumperCubeType == BaseCube.CubeType.ScoringCube || startCube.JumperCubeType == BaseCube.CubeType.NeverEnding)
            {
                if (!CanBeKilled)
                {
                    CanBeKilled = true;
                }
                (startCube as ScoringCube).OnJumperContact();
            }
            // On a never-ending cube that has been ripped away, audio source 5 plays and IsJumping
            // and CanJump are left as they were. Every other landing re-enables jumping.
            if (startCube.JumperCubeType == BaseCube.CubeType.NeverEnding && ((NeverEndingScoringCube)startCube).HasBeenRippedAway)
            {
                GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(AudioSources[5], 1f);
            }
            else
            {
                IsJumping = false;
                CanJump = true;
            }

            if (OnJumpCompleteAction != null)
            {
                OnJumpCompleteAction();
                OnJumpCompleteAction = null;
            }
        }

        internal BaseCube GetTargetCube()
        {
            return jumpBehaviour.TargetCube;
        }

        /// <summary>
        /// The start cube is the cube currently stood on; the void fall launches from its
        /// ActiveTarget.
        /// </summary>
        internal BaseCube GetCurrentCube()
        {
            return jumpBehaviour.StartCube;
        }

        internal void OnInputForJumpComplete(BaseCube targetCube, float time = 0f)
        {
            JumpToNextTarget(targetCube, time);
        }

        internal void OnDeathComplete()
        {
            // The jumper respawns while lives remain, and always on a menu level, even with 0
            // lives. Otherwise the game switches to GameOverState. A respawn also clears both
            // enemy spawn triggers.
            if (GameManagerController<CubeJumperGameManager>.Instance.Lives > 0 || GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.Menu)
            {
                HasLandedOnFirstCube = false;
                ReleaseToStartLevel();

                GameManagerController<CubeJumperGameManager>.Instance.ClearSlinkSpawnTrigger();
                GameManagerController<CubeJumperGameManager>.Instance.ClearElectronSpawnTrigger();
            }
            else
            {
                GameManagerController<CubeJumperGameManager>.Instance.SetMonoState<GameOverState>();
            }
        }

        public void JumpToNextTarget(BaseCube targetCube, float time = 0f)
        {
            // Example: a time of 0 or less uses JumpTime, while 0.8 gives 0.8. This runs before
            // the barrier check, so even a blocked jump updates it.
            CurrentJumpTime = time <= 0f ? JumpTime : time;
            // Occupant is a bit set. The barrier test runs first, so a barrier bit blocks the jump
            // even when rascal bits are also set, and CanJump stays unchanged.
            if ((targetCube.Occupant & (int)CubeOccupantType.Barrier) == (int)CubeOccupantType.Barrier)
            {
                AnimationController.Play(JumperTokens.BarrierReactionAnimationName);
                return;
            }
            // A rascal without a bomber on the same cube is stomped instead of jumped onto. With a
            // bomber present, the request falls through to the cube-type switch.
            if ((targetCube.Occupant & (int)CubeOccupantType.Rascal) == (int)CubeOccupantType.Rascal
                && (targetCube.Occupant & (int)CubeOccupantType.Bomber) != (int)CubeOccupantType.Bomber)
            {
                // The jump checks read the plain jump's target, so the stomp's target is set there too.
                jumpBehaviour.TargetCube = targetCube;
                stompRascalBehaviour.StartMove(jumpBehaviour.StartCube, targetCube);
                CanJump = false;
                return;
            }
            switch (targetCube.JumperCubeType)
            {
                case BaseCube.CubeType.Void:
                    // A void target is matched against the start cube's four neighbours by
                    // CubeIndex. If the matching side has a barrier, the jumper turns to it, warns
                    // it and stays put. This expects the start cube to be a ScoringCube with its
                    // neighbours set.
                    if (jumpBehaviour.StartCube.BottomLeft.CubeIndex == targetCube.CubeIndex)
                    {
                        var cube = (ScoringCube)jumpBehaviour.StartCube;
                        if (cube.BottomLeftBarrier != null)
                        {
                            cube.BottomLeftBarrier.WarnJumper();
                            ReactToBarrier(cube.BottomLeftBarrier.transform.position);
                            return;
                        }
                    }
                    else if (jumpBehaviour.StartCube.BottomRight.CubeIndex == targetCube.CubeIndex)
                    {
                        var cube = (ScoringCube)jumpBehaviour.StartCube;
                        if (cube.BottomRightBarrier != null)
                        {
                            cube.BottomRightBarrier.WarnJumper();
                            ReactToBarrier(cube.BottomRightBarrier.transform.position);
                            return;
                        }
                    }
                    else if (jumpBehaviour.StartCube.TopLeft.CubeIndex == targetCube.CubeIndex)
                    {
                        var cube = (ScoringCube)jumpBehaviour.StartCube;
                        if (cube.TopLeftBarrier != null)
                        {
                            cube.TopLeftBarrier.WarnJumper();
                            ReactToBarrier(cube.TopLeftBarrier.transform.position);
                            return;
                        }
                    }
                    else if (jumpBehaviour.StartCube.TopRight.CubeIndex == targetCube.CubeIndex)
                    {
                        var cube = (ScoringCube)jumpBehaviour.StartCube;
                        if (cube.TopRightBarrier != null)
                        {
                            cube.TopRightBarrier.WarnJumper();
                            ReactToBarrier(cube.TopRightBarrier.transform.position);
                            return;
                        }
                    }
                    // No barrier, so the jumper falls: the timer stops, IsFalling blocks hazard
                    // deaths, and physics takes over before the fall behaviour starts.
                    GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.StopTimer();
                    IsFalling = true;
                    TurnOffIsKinematic();
                    jumpBehaviour.TargetCube = targetCube;

                    // Never-ending levels use the event-horizon fall, and every other level type
                    // uses the void fall. Each fall is given a condition: the event-horizon fall
                    // gets its own enabled flag, and the void fall gets whether gravity is on.
                    if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.NeverEnding)
                    {
                        eventHorizonFallBehaviour.SetTargetCube(targetCube);
                        eventHorizonFallBehaviour.StartBehaviour(() => eventHorizonFallBehaviour.enabled);
                    }
                    else
                    {
                        voidCubeJumpBehaviour.SetTargetCube(targetCube);
                        voidCubeJumpBehaviour.StartBehaviour(() => RigidBody.useGravity);
                    }
                    CanJump = false;
                    break;
                case BaseCube.CubeType.PushButton:
                    var cubePushButton = (PushButtonPlatformController)targetCube;
                    // The push-button platform records which cube the jump came from before the
                    // normal jump starts.
                    cubePushButton.CubeIndexJumpedFrom = jumpBehaviour.StartCube.CubeIndex;
                    jumpBehaviour.StartMove(jumpBehaviour.StartCube, targetCube);
                    CanJump = false;
                    break;
                default:
                    jumpBehaviour.StartMove(jumpBehaviour.StartCube, targetCube);
                    CanJump = false;
                    break;
            }
        }

        void ReactToBarrier(Vector3 barrierPosition)
        {
            // Flattening the barrier's height to the jumper's keeps the turn horizontal, so the
            // jumper faces the barrier without tilting.
            var relativePos = new Vector3(barrierPosition.x, transform.position.y, barrierPosition.z) - transform.position;
            transform.rotation = Quaternion.LookRotation(relativePos, Vector3.up);
            AnimationController.Play(JumperTokens.BarrierReactionAnimationName);
        }

        /// <summary>
        /// While paused the jump and animator run on scaled time so they freeze; on unpause they go
        /// back to unscaled time; the jumper keeps a release that came during the pause, else gets
        /// back the CanJump it had when the pause came.
        /// </summary>
        public void OnPauseEvent()
        {
            canJumpBeforePause = CanJump;
            CanJump = false;
            jumpBehaviour.UnScaledTime = false;
            AnimationController.updateMode = AnimatorUpdateMode.Normal;
        }

        public void OnUnPauseEvent()
        {
            // Example: CanJump true at pause and false during it comes back true. CanJump false at
            // pause but set true during the pause stays true.
            CanJump = CanJump || canJumpBeforePause;
            jumpBehaviour.UnScaledTime = true;
            AnimationController.updateMode = AnimatorUpdateMode.UnscaledTime;
        }

        public bool CheckIfMoveCanBeMade(BaseCube targetCube)
        {
           return jumpBehaviour.CheckIfMoveCanBeMade(targetCube);
        }


        public void OnDeathAnimationComplete()
        {
            // With no lives left, the still-death animation is played; otherwise nothing happens
            // here.
            if(GameManagerController<CubeJumperGameManager>.Instance.Lives <= 0)
            {
                AnimationController.Play(JumperTokens.StillDeathAnimationName);
            }
        }
    }
}
