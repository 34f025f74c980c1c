/*
 * Abstract base for a level's Unity component. SetLevelDefinition applies a level definition: it
 * themes the backdrop and cube groups, counts cubes into both the level score and the game-wide
 * score, marks random enemy spawn-trigger cubes, strips disallowed bomber positions and hands the
 * level to the pan state. Update runs a countdown in unscaled time, refreshes the HUD clock and
 * calls OnTimeExpired once time is up; pause and unpause events stop and resume it.
 * UpdateLevelProgress refreshes the HUD and, once the goal is met, stops the timer, banks the time
 * bonus once and switches to the complete state. CleanUpLevel destroys spawned enemies and
 * registered objects and re-seeds spawn triggers, while subclasses change timing, rascal and
 * bomber rules through the virtual members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CubeJumper.Scripts.AtomMan;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Cube.Behaviours;
using CubeJumper.Scripts.FloatingBomber;
using CubeJumper.Scripts.Jumper;
using CubeJumper.Scripts.LevelXml;
using CubeJumper.Scripts.Slinky;
using CubeJumper.Scripts.States;
using CubeJumper.Scripts.Theme;
using DormeNix.Common.Events;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.Level
{
    public abstract class LevelController : MonoBehaviour
    {
        /// <summary>
        /// Tokens from the pause and unpause subscriptions made in SetLevelDefinition; OnDestroy
        /// passes them back to EventManager to unsubscribe.
        /// </summary>
        private Guid pauseEventToken;
        private Guid unPauseEventToken;

        /// <summary>
        /// Last time-scale text sent to the HUD; Update compares against it so the special message
        /// is rewritten only when the text changes.
        /// </summary>
        private string lastTimeScaleMessage;
        protected GenericTheme genericTheme;
        /// <summary>
        /// Objects registered through AddCleanUpObject; CleanUpLevel destroys the ones still alive
        /// and then empties the list.
        /// </summary>
        protected List<GameObject> cleanUpObjects;
        protected SlinkySetup slinkySetup;
        protected ElectronSetup electronSetup;
        protected FloatingBomberSetup bomberSetup;
        protected CubeJumperGameManager gameManager;
        protected float previousUpdateTime;
        /// <summary>
        /// Update counts down only while IsTimed, hasTimerStarted and this flag are all true;
        /// StopTimer, a pause and expiry clear it.
        /// </summary>
        protected bool isTimerAlive;
        /// <summary>
        /// Copy of isTimerAlive taken at the last pause so the unpause handler can turn the clock
        /// back on only if it was running.
        /// </summary>
        private bool isTimerAliveBeforePause;
        protected bool hasTimerStarted;
        /// <summary>
        /// Set when the goal is reached or time expires; UpdateLevelProgress checks it so the time
        /// bonus and the switch to CompleteLevelState each happen once per level definition.
        /// </summary>
        protected bool isLevelComplete;

        //debug config
        public JumperScore LevelScore;

        /// <summary>
        /// A value above zero replaces the computed rascal interval in CalculateRascalInterval;
        /// zero or below uses the time-scale formula.
        /// </summary>
        public int DebugRascalInteval;
        /// <summary>
        /// In debug builds a value above zero replaces the starting time, while TotalTimeAllowed
        /// stays at 180.
        /// </summary>
        public float DebugTimeAllowed;
        public bool DebugAllowSlinky;
        public bool DebugAllowElectron;
        /// <summary>
        /// In debug builds, false makes SpawnFloatingBomber return without spawning anything.
        /// </summary>
        public bool DebugAllowFloatingBomber;

        /// <summary>
        /// In debug builds Update writes the current Time.timeScale into the HUD special message,
        /// replacing the level subtitle.
        /// </summary>
        public bool ShowTimeScale;
        /// <summary>
        /// When set, Update overwrites Time.timeScale with DebugTimeScale every frame, in any
        /// build.
        /// </summary>
        public bool AllowTimeScaleManipulation;
        public float DebugTimeScale;

        /// <summary>
        /// Creates the cleanup list and a score before SetLevelDefinition runs; SetLevelDefinition
        /// calls Clear on the list, so it needs Awake to have run first.
        /// </summary>
        protected virtual void Awake()
        {
            cleanUpObjects = new List<GameObject>();
            LevelScore = new JumperScore();
        }

        public bool LevelComplete
        {
            get { return isLevelComplete; }
        }

        public bool IsLevelActive { get; set; }

        public GenericTheme GenericTheme
        {
            get { return genericTheme; }
        }

        public bool IsTimed { get; protected set; }
        public float TimeRemaining { get; protected set; }

        public float TotalTimeAllowed { get; protected set; }

        /// <summary>
        /// When false, SetLevelDefinition leaves bomberSetup.RascalInterval as the level definition
        /// supplied it.
        /// </summary>
        public virtual bool IsRascalAllowed
        {
            get { return true; }
        }

        public virtual bool CanEnemiesExplode
        {
            get { return false; }
        }

        public LevelType LevelType { get; protected set; }

        public SlinkyMainController SlinkyInstance { get; private set; }

        public AtomManMainController AtomInstance { get; private set; }

        public FloatingBomberMainController BomberInstance { get; protected set; }

        public int CompletedCubeCount
        {
            // Reads through to LevelScore, so the score replaced in SetLevelDefinition also
            // replaces this count.
            get { return LevelScore.TotalCompletedCubeCount; }
            set { LevelScore.TotalCompletedCubeCount = value; }
        }

        /// <summary>
        /// Assigns gameManager, which the timer, cleanup, spawn and score methods all use, so this
        /// call must come before them. The level definition must supply a GenericTheme, because it
        /// is used without a null check.
        /// </summary>
        public virtual void SetLevelDefinition<T>(T level)
            where T : LevelXml.Level
        {
            hasTimerStarted = false;
            isLevelComplete = false;
            // Only the per-level score starts over; gameManager.TotalScore is never reset here and
            // keeps adding up across levels.
            LevelScore = new JumperScore();

            // Each call adds a fresh subscription and overwrites the saved tokens, so only the
            // latest pair is removed in OnDestroy. Play restarts the timer only if it ran before the
            // pause, so an expired or stopped timer stays stopped.
            pauseEventToken = EventManager.Subscribe(EventKey.PauseEvent, () => { isTimerAliveBeforePause = isTimerAlive; isTimerAlive = false; });
            unPauseEventToken = EventManager.Subscribe(EventKey.UnPauseEvent, () => { isTimerAlive = isTimerAlive || isTimerAliveBeforePause; });
            // Only forgets earlier entries; nothing in the list is destroyed here.
            cleanUpObjects.Clear();

            genericTheme = level.GenericTheme;
            LevelType = level.LevelType;
            ChangeBackdropColor(GetBackdropObjects(), genericTheme.GetBackgroundColor());

            var groups = GameManagerController<CubeJumperGameManager>.Instance.GetCurrentCubeGroups();

            gameManager = GameManagerController<CubeJumperGameManager>.Instance;
            // Summed per group in the loop below. Example: groups of 28 and 21 cubes give
            // TotalCubeCount 49, and the game-wide count grows by 49 on top of whatever it already
            // held.
            LevelScore.TotalCubeCount = 0;

            gameManager.LevelHud.UpdateCubeInstructionSideColor(genericTheme.GetCubeSideColor());
            gameManager.LevelHud.UpdateCubeInstructionTopColors(genericTheme.CubeCompletedColorsToArray());
            slinkySetup = level.Slinky;
            electronSetup = level.Electron;

            // Runs before the loop so the trigger cubes marked there come only from this level's
            // setup.
            gameManager.ClearSlinkSpawnTrigger();
            gameManager.ClearElectronSpawnTrigger();
            foreach (var c in groups)
            {
                c.ApplyTheme();
                LevelScore.TotalCubeCount += c.Count;
                gameManager.TotalScore.TotalCubeCount += c.Count;
                if (slinkySetup != null)
                    SetSlinkySpawnCubes(c);

                if (electronSetup != null)
                    SetElectronSpawnCubes(c);
            }

            bomberSetup = level.FloatingBomber;
            if (bomberSetup != null)
            {
                // Set before any bomber is spawned, because SpawnFloatingBomber passes this same
                // bomberSetup to the bomber.
                bomberSetup.ShotInterval = CalculateBomberShotInterval();

                if (IsRascalAllowed)
                    bomberSetup.RascalInterval = CalculateRascalInterval();

                // Each invalid Index refers to a slot in the group's original BomberPositions
                // order. All invalid objects are gathered before any removal, so removing one does
                // not shift the indexes of the others; an index outside the list throws
                // ArgumentOutOfRangeException.
                for (var i = 0; i < groups.Count; i++)
                {
                    var positions = groups[i].BomberPositions.ToList();
                    var invalidPositions = new List<GameObject>();
                    foreach (var invalid in
                        bomberSetup.InvalidPositions.Where(p => p.GroupName == groups[i].name))
                    {
                        invalidPositions.Add(positions[invalid.Index]);
                    }
                    foreach (var invalid in invalidPositions)
                    {
                        positions.Remove(invalid);
                        // The position objects are destroyed as well as dropped from the array, so
                        // they are gone from the scene.
                        Destroy(invalid);
                    }

                    groups[i].BomberPositions = positions.ToArray();
                }
            }

            // Requires the current mono state to be a PanLevelState; otherwise the as-cast yields
            // null and the next line throws a NullReferenceException.
            var panMono = gameManager.CurrentMonoState as PanLevelState;
            panMono.currentLevel = level;
            panMono.Pan();
            // Also clears isTimerAlive, so the clock stays stopped until SetAndStartTimer is
            // called.
            SetIsTimedLevel();

            if (!IsTimed)
                gameManager.LevelHud.HideTimeText();

            if (LevelType == LevelType.Standard)
                gameManager.LevelHud.UpdateSpecialMessage(level.SubTitle);
            else
            {
                gameManager.LevelHud.UpdateSpecialMessage(string.Empty);
            }
            gameManager.RascalCount = 0;
        }

        /// <summary>
        /// Default rule: only Standard levels are timed, and the clock is left stopped.
        /// </summary>
        protected virtual void SetIsTimedLevel()
        {
            isTimerAlive = false;
            IsTimed = LevelType == LevelType.Standard;
        }

        /// <summary>
        /// Does nothing on untimed levels. Example: in a debug build with DebugTimeAllowed 30,
        /// TimeRemaining starts at 30 while TotalTimeAllowed stays 180.
        /// </summary>
        public virtual void SetAndStartTimer()
        {
            if (!IsTimed)
                return;

            TimeRemaining = TotalTimeAllowed = 180;

            if (Debug.isDebugBuild && DebugTimeAllowed > 0)
                TimeRemaining = DebugTimeAllowed;

            previousUpdateTime = TimeRemaining;
            hasTimerStarted = true;
            isTimerAlive = true;
        }

        /// <summary>
        /// t maps CurrentTimeScale from the range 1 to MaxTimeScale onto 0 to 1, with values below
        /// 1 clamped to 0. Example: MaxTimeScale 2 and CurrentTimeScale 1.5 give t 0.5, so the
        /// result lies halfway between FloatingBomberShotInterval.Max and Min.
        /// </summary>
        protected virtual float CalculateBomberShotInterval()
        {
            var t = Mathf.Clamp01((gameManager.CurrentTimeScale - 1f)/(gameManager.MaxTimeScale - 1f));
            var value = Mathf.Lerp(FloatingBomberShotInterval.Max, FloatingBomberShotInterval.Min, t);
            return value;
        }

        /// <summary>
        /// Uses the same t as the shot interval, but lerps between the RascalInterval bounds.
        /// Convert.ToInt32 rounds a float to the nearest whole number with ties going to the even
        /// one, so 4.5 becomes 4 and 5.5 becomes 6.
        /// </summary>
        protected virtual int CalculateRascalInterval()
        {
            var value = DebugRascalInteval;

            if (DebugRascalInteval <= 0)
            {
                var t = Mathf.Clamp01((gameManager.CurrentTimeScale - 1f)/(gameManager.MaxTimeScale - 1f));
                value = Convert.ToInt32(Mathf.Lerp(RascalInterval.Max, RascalInterval.Min, t));
            }

            return value;
        }

        /// <summary>
        /// Marks the level active and tells a bomber that already exists to move to the new group;
        /// if none exists, only the flag changes.
        /// </summary>
        public virtual void OnCubeGroupChanged()
        {
            IsLevelActive = true;
            if (BomberInstance != null)
            {
                BomberInstance.StartMovingToNewCubeGroup();
            }
        }

        /// <summary>
        /// Standard and Training levels show completed of total cubes, NeverEnding levels show the
        /// completed count only, and any other type sends an empty string.
        /// </summary>
        public virtual void UpdateLevelProgress()
        {
            var s = string.Empty;
            switch (LevelType)
            {
                case LevelType.Standard:
                case LevelType.Training:
                    s = string.Format(UITokens.CompletedFormat, LevelScore.TotalCompletedCubeCount, LevelScore.TotalCubeCount);
                    break;
                case LevelType.NeverEnding:
                    s = string.Format(UITokens.NeverEndingCompletedFormat, LevelScore.TotalCompletedCubeCount);
                    break;
            }

            GameManagerController<CubeJumperGameManager>.Instance.LevelHud.UpdateProgress(s);
            // Every level shows the running game total live.
            GameManagerController<CubeJumperGameManager>.Instance.DisplayScore = GameManagerController<CubeJumperGameManager>.Instance.TotalScore.GetTotalScore();

            //check our goal. 
            if (CheckIfGoalIsComplete())
            {
                // Stops the clock as soon as the goal is met, even on repeat calls.
                StopTimer();
                // The time bonus is added to the game total only on the first completion of a
                // timed level. If OnTimeExpired already set isLevelComplete, no bonus is added.
                if (IsTimed && !isLevelComplete)
                {
                    LevelScore.TimeRemaining = TimeRemaining;
                    gameManager.TotalScore.TimeRemaining = gameManager.TotalScore.TimeRemaining + LevelScore.GetTimeScore();
                }

                if (!isLevelComplete)
                {
                    // Set before the state change so a call made during or after the switch cannot
                    // enter CompleteLevelState again.
                    isLevelComplete = true;
                    GameManagerController<CubeJumperGameManager>.Instance.SetMonoState<CompleteLevelState>();
                }
            }
        }

        /// <summary>
        /// Loads the prefab from Resources on every call and spawns it at (0, 45, 0) with this
        /// level's bomberSetup. BomberInstance is overwritten without destroying any earlier
        /// bomber.
        /// </summary>
        public virtual void SpawnFloatingBomber()
        {
            if (Debug.isDebugBuild && DebugAllowFloatingBomber == false)
                return;

            var resource = Resources.Load(FloatingBomberToken.GameObjectName) as GameObject;
            var obj = Instantiate(resource);
            obj.name = FloatingBomberToken.GameObjectName;
            BomberInstance = obj.GetComponent<FloatingBomberMainController>();
            BomberInstance.SpawnPoint = new Vector3(0f, 45f, 0f);
            BomberInstance.Spawn(bomberSetup);
        }

        public void AddCleanUpObject(GameObject gameObject)
        {
            cleanUpObjects.Add(gameObject);
        }

        /// <summary>
        /// Clears occupants and trigger flags on every cube, then calls
        /// ResetEnemyTriggersAfterCleanUp on the same groups, so a retry of the level gets newly
        /// randomised triggers. StopAllCoroutines stops only the coroutines started on this
        /// component.
        /// </summary>
        public virtual void CleanUpLevel()
        {
            IsLevelActive = false;

            foreach (var o in cleanUpObjects)
            {
                // Unity's overloaded null check also skips objects that were already destroyed
                // elsewhere.
                if (o != null)
                    Destroy(o);
            }

            var cubeGroups = gameManager.GetCurrentCubeGroups();

            for (var i = 0; i < cubeGroups.Count; i++)
            {
                var group = cubeGroups[i];
                for (var j = 0; j < group.Count; j++)
                {
                    var cube = group[j];
                    cube.Occupant = (int)CubeOccupantType.None;
                    cube.IsSlinkySpawnTrigger = false;
                    cube.IsElectronSpawnTrigger = false;
                }

                ResetEnemyTriggersAfterCleanUp(group);
            }

            // The instance properties are not cleared here; they keep the references after
            // Destroy.
            if (SlinkyInstance != null)
                Destroy(SlinkyInstance.gameObject);

            if (AtomInstance != null)
                Destroy(AtomInstance.gameObject);

            if (BomberInstance != null)
                Destroy(BomberInstance.gameObject);

            gameManager.RascalCount = 0;
            cleanUpObjects.Clear();
            StopAllCoroutines();
        }

        /// <summary>
        /// Default behaviour marks new trigger cubes for each enemy type that has a setup in the
        /// current level.
        /// </summary>
        protected virtual void ResetEnemyTriggersAfterCleanUp(CubeGroup group)
        {
            if (slinkySetup != null)
                SetSlinkySpawnCubes(group);

            if (electronSetup != null)
                SetElectronSpawnCubes(group);
        }

        /// <summary>
        /// Does nothing when the level has no slinky setup. Otherwise it uses fixed timings of 1
        /// second for slinking and 0.7 seconds for rotating and hopping.
        /// </summary>
        public void SpawnSlinky(VoidCube voidCube, BaseCube targetCube)
        {
            if (slinkySetup != null)
            {
                var resource = Resources.Load(SlinkyToken.HeadPrefabPath) as GameObject;
                var obj = Instantiate(resource);
                SlinkyInstance = obj.GetComponent<SlinkyMainController>();
                SlinkyInstance.SetGroupConnections(slinkySetup.GroupConnections);
                SlinkyInstance.SlinkTime = 1f;
                SlinkyInstance.RotateTime = 0.7f;
                SlinkyInstance.HopTime = 0.7f;
                SlinkyInstance.CreateSlinky(voidCube, targetCube, false);
            }
        }

        /// <summary>
        /// Unlike SpawnSlinky, this does not check for an electron setup. It also needs a scene
        /// object with the jumper name, because GameObject.Find returns null otherwise and
        /// GetComponent would then throw.
        /// </summary>
        public void SpawnElectron(ScoringCube cube)
        {
            var resource = Resources.Load(AtomToken.PrefabPath) as GameObject;
            var obj = Instantiate(resource);
            obj.name = "Atom";
            AtomInstance = obj.GetComponent<AtomManMainController>();
            AtomInstance.Difficulty = electronSetup.Difficulty;
            AtomInstance.Group = cube.Group;
            AtomInstance.Jumper = GameObject.Find(JumperTokens.GameObjectName).GetComponent<JumperMainController>();
            AtomInstance.Spawn(cube);
        }

        /// <summary>
        /// Marks half of the cubes that can spawn a slinky, rounded down: 7 eligible cubes give 3
        /// triggers, and 1 eligible cube gives none.
        /// </summary>
        protected void SetSlinkySpawnCubes(CubeGroup group)
        {
            var eligibleCubes = group.Cubes.Where(c => c.CanSpawnSlinky).ToList();
            var seedCount = eligibleCubes.Count / 2;
            foreach (var seed in GenerateRandomSeeds(seedCount, eligibleCubes.Count))
            {
                eligibleCubes[seed].IsSlinkySpawnTrigger = true;
            }
        }

        /// <summary>
        /// Picks SeedCount distinct cubes from the whole group, capped at the group's size by
        /// GenerateRandomSeeds.
        /// </summary>
        protected void SetElectronSpawnCubes(CubeGroup group)
        {
            foreach (var seed in GenerateRandomSeeds(electronSetup.SeedCount, group.Count))
            {
                group[seed].IsElectronSpawnTrigger = true;
            }
        }

        /// <summary>
        /// A lazy iterator: it yields min(seedsNeeded, totalCubeCount) distinct integers in the
        /// range 0 to totalCubeCount - 1, since UnityEngine.Random.Range excludes the upper bound
        /// for ints. Zero needed, or an empty group, yields nothing.
        /// </summary>
        private IEnumerable<int> GenerateRandomSeeds(int seedsNeeded, int totalCubeCount)
        {
            int i;
            var seeds = new int[Mathf.Min(seedsNeeded, totalCubeCount)];
            // Empty slots hold -1 instead of the default 0, so Contains cannot mistake an unfilled
            // slot for a real pick of index 0.
            for (i = 0; i < seeds.Length; i++)
                seeds[i] = -1;

            for (i = 0; i < seeds.Length;)
            {
                var seed = UnityEngine.Random.Range(0, totalCubeCount);
                // A duplicate pick is simply drawn again. When every cube must be chosen, the last
                // picks can take many retries.
                if (seeds.Contains(seed)) continue;
                seeds[i] = seed;
                ++i;
                yield return seed;
            }
        }

        /// <summary>
        /// Hooks the platform's travel behaviour back to this level and gives the controller every
        /// path from the setup as a destination.
        /// </summary>
        protected TravelingPlatformController CreateTravelingPlatform(TravelingPlatformSetup platformSetup)
        {
            var resource = Resources.Load(CubeToken.TravelingPlatformPrefabPath) as GameObject;
            var obj = Instantiate(resource);
            var controller = obj.GetComponent<TravelingPlatformController>();
            obj.GetComponent<TravelingPlatformTravelBehaviour>().Level = this;
            controller.AddDestinations(platformSetup.Paths, true);
            foreach (var path in platformSetup.Paths)
            {
                foreach (var platformTarget in path.Source.Targets)
                {
                    var group = gameManager.GetCurrentCubeGroups().FirstOrDefault(g => g.name == platformTarget.Group);
                }

                foreach (var platformTarget in path.Target.Targets)
                {
                    var group = gameManager.GetCurrentCubeGroups().FirstOrDefault(g => g.name == platformTarget.Group);
                }
            }

            return controller;
        }

        /// <summary>
        /// Collects four walls by formatted index 0 to 3 under the walls parent, then the floor,
        /// then the ceiling only if the scene has one. A missing wall child throws when .gameObject
        /// is read.
        /// </summary>
        protected virtual List<GameObject> GetBackdropObjects()
        {
            var backdrops = new List<GameObject>();
            var parent = GameObject.Find(LevelToken.BackdropWallsGameObjectName);
            for (var i = 0; i < 4; i++)
            {
                backdrops.Add(parent.transform
                    .Find(string.Format(LevelToken.BackdropWallStringFormat, i))
                    .gameObject);
            }

            backdrops.Add(GameObject.Find(LevelToken.BackdropFloorGameObjectName));
            var ceiling = GameObject.Find(LevelToken.BackdropCeilingGameObjectName);
            if (ceiling != null)
            {
                backdrops.Add(ceiling);
            }

            return backdrops;
        }

        /// <summary>
        /// Targets whose group name matches no current group are skipped. For each found cube, the
        /// controller is stored in the neighbour slot named by Mapping; any other mapping value
        /// only adds the cube to TargetCubes.
        /// </summary>
        public void CreateSpringboardPlatform(SpringboardPlatformSetup platformSetup)
        {
            var resource = Resources.Load(CubeToken.SpringboardPlatformPrefabPath) as GameObject;
            var obj = Instantiate(resource);
            obj.transform.position = platformSetup.Position;
            var controller = obj.GetComponent<SpringboardPlatformController>();
            controller.TargetCubes = new List<BaseCube>();
            foreach (var target in platformSetup.Targets)
            {
                var group = gameManager.GetCurrentCubeGroups().FirstOrDefault(g => g.name == target.Group);
                if (group != null)
                {
                    var cube = @group[target.CubeIndex];
                    controller.TargetCubes.Add(cube);
                    switch (target.Mapping)
                    {
                        case MappingType.BottomLeft:
                            cube.BottomLeft = controller;
                            break;
                        case MappingType.BottomRight:
                            cube.BottomRight = controller;
                            break;
                        case MappingType.TopLeft:
                            cube.TopLeft = controller;
                            break;
                        case MappingType.TopRight:
                            cube.TopRight = controller;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// A MaterialPropertyBlock sets _Color per renderer without creating material instances.
        /// Reading the existing block first keeps any other overrides already on it.
        /// </summary>
        private void ChangeBackdropColor(List<GameObject> backdrops, Color color)
        {
            for (var i = 0; i < backdrops.Count; i++)
            {
                var back = backdrops[i];
                var propertyBlock = new MaterialPropertyBlock();
                var renderer = back.GetComponent<Renderer>();
                renderer.GetPropertyBlock(propertyBlock);
                propertyBlock.SetColor("_Color", color);
                renderer.SetPropertyBlock(propertyBlock);
            }
        }

        /// <summary>
        /// Empty hook for subclasses.
        /// </summary>
        public virtual void OnTravelingPlatformStarted(float travelTime)
        {
        }

        /// <summary>
        /// Counts the stomp in both the level and game scores. The achievement is checked only
        /// outside Standard levels, when signed in and from the third stomp in this level onwards;
        /// it is unlocked only if not already unlocked.
        /// </summary>
        public virtual void OnStompRascal()
        {
            LevelScore.RascalStomp++;
            gameManager.TotalScore.RascalStomp++;

            //achievement unlock checks
            if (LevelType != LevelType.Standard && gameManager.AchievementsService.IsSignedIn)
            {
                if (LevelScore.RascalStomp >= 3)
                {
                    if (!gameManager.AchievementsService.CheckIfAchievementIsUnlocked(AchievementToken.NotSoFastRascal))
                    {
                        gameManager.AchievementsService.UnlockAchievement(AchievementToken.NotSoFastRascal);
                    }
                }
            }
        }

        /// <summary>
        /// For each of the four neighbours that is a void cube, builds a barrier at that
        /// neighbour's active target position. All four neighbour references must be set, because
        /// each one is read without a null check.
        /// </summary>
        protected void SetupBarriers(ScoringCube cube, GameObject resource)
        {
            if (cube == null)
                return;

            if (cube.BottomLeft.JumperCubeType == BaseCube.CubeType.Void)
            {
                cube.BottomLeftBarrier = BaseCube.SetupBarrier(resource, cube, cube.BottomLeft.ActiveTarget.transform.position);
            }

            if (cube.BottomRight.JumperCubeType == BaseCube.CubeType.Void)
            {
                cube.BottomRightBarrier = BaseCube.SetupBarrier(resource, cube, cube.BottomRight.ActiveTarget.transform.position);
            }

            if (cube.TopLeft.JumperCubeType == BaseCube.CubeType.Void)
            {
                cube.TopLeftBarrier = BaseCube.SetupBarrier(resource, cube, cube.TopLeft.ActiveTarget.transform.position);
            }

            if (cube.TopRight.JumperCubeType == BaseCube.CubeType.Void)
            {
                cube.TopRightBarrier = BaseCube.SetupBarrier(resource, cube, cube.TopRight.ActiveTarget.transform.position);
            }
        }

        /// <summary>
        /// Uses &gt;=, so a level with zero cubes counts as complete on the first check.
        /// </summary>
        public virtual bool CheckIfGoalIsComplete()
        {
            return CompletedCubeCount >= LevelScore.TotalCubeCount;
        }

        public virtual void UpdateAchievementProgress()
        {
        }

        protected virtual void Update()
        {
            //debug setting. Allow for manipulation of time in editor remotely.
            if (AllowTimeScaleManipulation)
            {
                Time.timeScale = DebugTimeScale;
            }

            if (IsTimed && hasTimerStarted && isTimerAlive)
            {
                // Unscaled time keeps the countdown in real seconds whatever Time.timeScale is,
                // including the debug override above.
                TimeRemaining -= Time.unscaledDeltaTime;
                var newUpdateTime = Mathf.Round(TimeRemaining);
                // True only while the fractional part is above one half, so the HUD is rewritten
                // on every frame in the upper half of each second. Example: 125.6 rounds to 126
                // and shows 2 minutes 6 seconds, while 125.3 rounds to 125 and changes nothing.
                if (TimeRemaining < newUpdateTime)
                {
                    var mins = 0f;
                    var seconds = 0f;

                    // Once the time is negative, the HUD shows zero minutes and zero seconds.
                    if (TimeRemaining >= 0)
                    {
                        mins = Mathf.Floor(newUpdateTime/60);
                        seconds = newUpdateTime%60;
                    }

                    UpdateTimeOnLevelHud(string.Format(UITokens.TimeRemainingFormat, mins, seconds));
                }
                // Expiry waits until the jumper can be killed; until then TimeRemaining keeps
                // falling below zero. Clearing isTimerAlive first means OnTimeExpired runs only
                // once.
                if (TimeRemaining <= 0 && gameManager.Jumper.CanBeKilled)
                {
                    //expire time. 
                    isTimerAlive = false;
                    OnTimeExpired();
                }
            }

            if (Debug.isDebugBuild && ShowTimeScale)
            {
                var message = string.Format(UITokens.SpecialMessageTimeScaleFormat, Time.timeScale);
                if (message != lastTimeScaleMessage)
                {
                    lastTimeScaleMessage = message;
                    gameManager.LevelHud.UpdateSpecialMessage(message);
                }
            }
        }

        protected virtual void UpdateTimeOnLevelHud(string timeText)
        {
            gameManager.LevelHud.UpdateTime(timeText);
        }

        /// <summary>
        /// Costs a life and marks the level complete, which also blocks a later time bonus. Game
        /// over happens only when lives run out on a non-Standard level; a Standard level goes to
        /// CompleteLevelState even at zero lives.
        /// </summary>
        protected virtual void OnTimeExpired()
        {
            gameManager.Lives--;
            isLevelComplete = true;
            if (gameManager.Lives <= 0 && gameManager.CurrentLevel.LevelType != LevelType.Standard)
            {
                gameManager.SetMonoState<GameOverState>();
            }
            else
            {
                gameManager.SetMonoState<CompleteLevelState>();
            }
        }

        public virtual void StopTimer()
        {
            isTimerAlive = false;
        }

        /// <summary>
        /// Turns the clock back on without checking it; Update still needs IsTimed and
        /// hasTimerStarted before it counts. The SpawnSwan achievement requires the jumper to be
        /// spawning on a Standard level whose goal is already met.
        /// </summary>
        public virtual void ReStartTimer()
        {
            IsLevelActive = true;
            isTimerAlive = true;

            //achievement unlock checks
            if (gameManager.Jumper.IsSpawning && LevelType == LevelType.Standard && CheckIfGoalIsComplete() &&
                gameManager.AchievementsService.IsSignedIn)
            {
                if (!gameManager.AchievementsService.CheckIfAchievementIsUnlocked(AchievementToken.SpawnSwan))
                {
                    gameManager.AchievementsService.UnlockAchievement(AchievementToken.SpawnSwan);
                }
            }
        }

        /// <summary>
        /// Removes only the tokens saved by the most recent SetLevelDefinition call.
        /// </summary>
        protected virtual void OnDestroy()
        {
            EventManager.UnSubscribe(EventKey.PauseEvent, pauseEventToken);
            EventManager.UnSubscribe(EventKey.UnPauseEvent, unPauseEventToken);
        }

        /// <summary>
        /// Empty hooks for subclasses to react to enemy spawns.
        /// </summary>
        public virtual void OnSlinkySpawn()
        {
        }

        public virtual void OnElectronSpawn()
        {
        }
    }
}
