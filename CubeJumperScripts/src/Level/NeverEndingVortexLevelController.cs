/*
 * Runs an endless climbing level in which a black hole rises beneath the jumper, a fixed ring of
 * cube groups is reused as successive flights, and the backdrop walls leapfrog upward. Each frame,
 * Update chooses the black hole speed, moves the black hole, passes its height to the backdrop
 * shader and, once it passes the highest wall, moves the lowest wall above it. OnCubeGroupChanged
 * advances the flight counter, collapses the group just left and snapshots the score, while
 * AddNextCubeGroup writes a new, higher flight into the next ring slot. OnTravelingPlatformStarted
 * speeds up the black hole and starts a theme blend, and OnThemeLerpingComplete restores the speed
 * and raises difficulty. RebuildCurrentCubeGroupAndRespawnJumper rebuilds the current flight and
 * restores the snapshot score.
 */
using System.Collections.Generic;
using CubeJumper.Scripts.Blackhole;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Level.NeverEndingVortex;
using CubeJumper.Scripts.LevelXml;
using CubeJumper.Scripts.States;
using DormeNix.Common.GameManager;
using UnityEngine;
using CubeJumper.Scripts.FloatingBomber;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Level
{
    public class NeverEndingVortexLevelController : PowerUpLevelController
    {
        private const string flightNameFormat = "Flight.{0}";
        private const float travelingPlatformBlackholeSpeedModifier = 6f;
        public Transform[] WallTransforms;
        public Transform BlackholeTransform;
        /// <summary>
        /// Used as a ring indexed by flight number modulo its length, so slot currentFlightIndex %
        /// Groups.Length holds the current flight.
        /// </summary>
        public NeverEndingCubeGroup[] Groups;
        public float BlackholeSpeed;
        private LerpThemeBehaviour lerpThemeBehaviour;
        private Vector3 wallOffset;
        private int bottomIndex;
        private int topIndex;
        private Renderer[] backdropWallRenders;
        private int currentFlightIndex;
        private int currentThemeIndex;
        /// <summary>
        /// Base speed that Update and the theme callbacks fall back to; AddNextCubeGroup raises it
        /// by 1% per added flight, up to 0.02.
        /// </summary>
        private float targetBlackholeSpeed;
        /// <summary>
        /// Highest flight index created so far; it starts at Groups.Length - 1, so the first
        /// AddNextCubeGroup creates flight Groups.Length in slot 0.
        /// </summary>
        private int flightCount;
        private GameObject flightPrefab;
        /// <summary>
        /// Set by RebuildCurrentCubeGroupAndRespawnJumper and consumed by the next
        /// OnCubeGroupChanged, which then neither collapses a group nor advances the flight.
        /// </summary>
        private bool isRespawning;
        /// <summary>
        /// Total score captured when a group is left; a respawn restores both scores from it.
        /// </summary>
        private JumperScore scoreAfterLastGroup;

        protected override void Awake()
        {
            base.Awake();
            this.lerpThemeBehaviour = this.GetComponent<LerpThemeBehaviour>();
            // Spacing between consecutive walls, taken from the first two; a recycled wall is
            // placed this far above the current top wall.
            this.wallOffset = WallTransforms[1].position - WallTransforms[0].position;
            // -1 means no flight has been entered yet; the first OnCubeGroupChanged raises it to 0
            // without collapsing anything.
            this.currentFlightIndex = -1;
            this.currentThemeIndex = 0;
            this.bottomIndex = 0;
            // Walls start ordered bottom to top, with index 0 lowest and index 2 highest.
            this.topIndex = 2;
            this.flightCount = this.Groups.Length - 1;
            this.targetBlackholeSpeed = BlackholeSpeed;
            this.flightPrefab = Resources.Load(BlackholeToken.BlackholeStaircaseGroupName) as GameObject;
            this.scoreAfterLastGroup = new JumperScore();
        }

        public override void SetLevelDefinition<T>(T level)
        {
            // Does not call the base setup; it fetches the game manager itself and performs all
            // level setup here.
            gameManager = GameManagerController<CubeJumperGameManager>.Instance;
            SetPowerUpParameters();
            this.LevelType = LevelType.NeverEnding;
            // Twelve slots match the 3 containers × 4 walls that GetBackdropObjects returns.
            backdropWallRenders = new Renderer[12];
            genericTheme = gameManager.Themes[0];
            this.gameManager.LevelHud.UpdateCubeInstructionSideColor(genericTheme.GetCubeSideColor());
            this.gameManager.LevelHud.UpdateCubeInstructionTopColors(genericTheme.CubeCompletedColorsToArray());
            int index = 0;
            foreach (var backdropObject in GetBackdropObjects())
            {
                backdropWallRenders[index] = backdropObject.GetComponent<Renderer>();
                index++;
            }
            ChangeBackdropColor(genericTheme.GetBackgroundColor());

            foreach (var group in Groups)
            group.ApplyTheme();
			slinkySetup = new SlinkySetup ();
			electronSetup = new ElectronSetup ();
			electronSetup.SeedCount = 8;
			// Expects the current state to be a PanLevelState; it receives the level and starts
			// its pan.
			PanLevelState levelState = this.gameManager.CurrentMonoState as PanLevelState;
			levelState.currentLevel = level;
			levelState.Pan ();
            // The HUD numbers flights from 1, matching currentFlightIndex + 1 used later.
            this.gameManager.LevelHud.UpdateSpecialMessage(string.Format(UITokens.NeverEndingFlightLevelFormat, 1));
        }

        protected override void Update()
        {
            base.Update();
            // While the jumper travels, the speed OnTravelingPlatformStarted set holds until the
            // theme blend completes.
            if (this.gameManager.Lives > 0 && !this.lerpThemeBehaviour.enabled)
            {
                if (this.gameManager.ActiveGroup != null)
                {
                    // If the active group is more than 5 units above the black hole, the speed
                    // doubles so it catches up; otherwise it uses the base speed.
                    if (this.gameManager.ActiveGroup.transform.position.y > BlackholeTransform.transform.position.y + 5f)
                    {
                        BlackholeSpeed = targetBlackholeSpeed * 2f;
                    }
                    else
                    {
                        BlackholeSpeed = targetBlackholeSpeed;
                    }
                }
                else
                {
                    BlackholeSpeed = targetBlackholeSpeed;
                }
            }
            else if (this.gameManager.Lives <= 0)
            {
                // With no lives left, the black hole stops.
                BlackholeSpeed = 0f;
            }

                // Movement is speed × 10 per second; for example, a target of 0.02 gives 0.2
                // units/s, 0.4 when catching up and 2 while a traveling platform runs.
                BlackholeTransform.position += Vector3.up * BlackholeSpeed * 10f * Time.deltaTime;
    
            for (int index = 0; index < backdropWallRenders.Length; index++)
            {
                var item = backdropWallRenders[index];
                // The shader band runs from 100 to 30 units below the black hole and is recomputed
                // every frame as it rises.
                item.material.SetFloat(BlackholeToken.LowYShaderProperty, BlackholeTransform.position.y - 100f);
                item.material.SetFloat(BlackholeToken.HighYShaderProperty, BlackholeTransform.position.y - 30f);
            }

            // Leapfrog example with three walls: passing wall 2 moves wall 0 to wall 2 plus the
            // offset, bottom becomes 1 and top wraps to 0, so the next check is against wall 0. At
            // most one wall moves per frame.
            if (this.BlackholeTransform.position.y > WallTransforms[this.topIndex].position.y)
            {
                this.WallTransforms[this.bottomIndex].position = WallTransforms[this.topIndex].position + this.wallOffset;
                this.bottomIndex++;
                this.topIndex++;
                if (this.bottomIndex >= this.WallTransforms.Length)
                {
                    this.bottomIndex = 0;
                }

                if (this.topIndex >= this.WallTransforms.Length)
                {
                    this.topIndex = 0;
                }
            }
        }

        protected override List<GameObject> GetBackdropObjects()
        {
            // Collects walls in container order, then wall order, from 3 named containers with 4
            // children each.
            List<GameObject> objs = new List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                GameObject backdropWallContainer = GameObject.Find(string.Format(LevelToken.NeverEndingBackdropNameFormat, i));
                for (int j = 0; j < 4; j++)
                {
                    objs.Add(backdropWallContainer.transform.Find(string.Format(LevelToken.BackdropWallStringFormat, j)).gameObject); 
                }

            }

            return objs;
        }

        internal void ChangeBackdropColor(Color color)
        {
            for (int index = 0; index < backdropWallRenders.Length; index++)
            {
                // A property block recolors each renderer without editing the shared material;
                // reading the existing block first keeps values already set on it.
                MaterialPropertyBlock props = new MaterialPropertyBlock();
                backdropWallRenders[index].GetPropertyBlock(props);
                props.SetColor("_Color", color);
                backdropWallRenders[index].SetPropertyBlock(props);
            }
        }

        public override void OnCubeGroupChanged()
        {
            this.IsLevelActive = true;
            int index = 0;
            // Skipped on the first call and during a respawn; otherwise it collapses the group
            // being left and snapshots the score for a later respawn.
            if (!this.isRespawning && this.currentFlightIndex > -1)
            {
                index = this.currentFlightIndex % this.Groups.Length;
                var group = this.Groups[index];
                this.scoreAfterLastGroup = JumperScore.Clone(gameManager.TotalScore);
                StartCoroutine(group.CollapseRestOfGroup());
            }

            // A respawn keeps the same flight index.
            if (!isRespawning)
            {
                this.currentFlightIndex++;
            }
            this.isRespawning = false;
            index = this.currentFlightIndex % this.Groups.Length;
            if(this.BomberInstance != null)
            {
                this.BomberInstance.StartMovingToNewCubeGroup();
            }

            this.gameManager.ClearElectronSpawnTrigger();
            this.gameManager.ClearSlinkSpawnTrigger();
            // Even flights get slinky spawn cubes and odd flights get electron spawn cubes; both
            // triggers are cleared above, so only one kind is armed.
            if (this.currentFlightIndex % 2 == 0)
            {
                SetSlinkySpawnCubes(Groups[index]);
            }
            else
            {
                SetElectronSpawnCubes(Groups[index]);
            }
        }

        public NeverEndingCubeGroup GetNextCubeGroup()
        {
            // % binds before +, so this is the slot after the current one, wrapping: with 3
            // groups, flight 2 gives 3, which becomes 0; before any flight, -1 % 3 is -1, giving
            // 0.
            int index = this.currentFlightIndex % this.Groups.Length + 1;
            if (index >= this.Groups.Length)
            {
                index = 0;
            }

            return this.Groups[index];
        }

        public override void OnTravelingPlatformStarted(float travelTime)
        {
            // Ten times the base speed for the trip; Update leaves this value alone while the
            // theme blend is enabled.
            this.BlackholeSpeed = targetBlackholeSpeed * 10f;
            this.lerpThemeBehaviour.TotalTime = travelTime;
            lerpThemeBehaviour.SourceTheme = this.gameManager.Themes[this.currentThemeIndex];
            // The theme index cycles through every theme and wraps to 0; genericTheme follows the
            // target theme.
            this.currentThemeIndex++;

            if (this.currentThemeIndex >= this.gameManager.Themes.Count)
            {
                this.currentThemeIndex = 0;
            }

            this.lerpThemeBehaviour.TargetTheme = this.genericTheme = this.gameManager.Themes[this.currentThemeIndex];

            this.lerpThemeBehaviour.StartBehaviour();
        }

        public void OnThemeLerpingComplete()
        {
            // Records each cube's blended side color as its OriginalSideColor.
            for (int i = 0; i < Groups.Length; i++)
            {
                NeverEndingCubeGroup group = Groups[i];
                for (int j = 0; j < group.Count; j++)
                {
                    NeverEndingScoringCube cube = group.GetNeverEndingCube(j);
                    cube.OriginalSideColor = cube.SideColor;
                }
            }
            this.BlackholeSpeed = this.targetBlackholeSpeed;
            this.gameManager.IncrementTimeScaleDifficulty();
            this.gameManager.LevelHud.UpdateSpecialMessage(string.Format(UITokens.NeverEndingFlightLevelFormat, this.currentFlightIndex + 1));

            // Unlocks only when signed in, not already unlocked, and the flight index has reached
            // the service's target.
            if (gameManager.AchievementsService.IsSignedIn && !this.gameManager.AchievementsService.CheckIfAchievementIsUnlocked(AchievementToken.MileHighClub)
                && this.currentFlightIndex >= this.gameManager.AchievementsService.MileHighClubTarget)
            {
                this.gameManager.AchievementsService.UnlockAchievement(AchievementToken.MileHighClub);
            }
        }

        public override void SpawnFloatingBomber()
        {
            // Debug builds spawn no bomber unless DebugAllowFloatingBomber is set.
            if (Debug.isDebugBuild && !this.DebugAllowFloatingBomber)
            {
                return;
            }

            var bomber = Resources.Load(FloatingBomberToken.GameObjectName) as GameObject;
            var bomberObject = GameObject.Instantiate(bomber);
            bomberObject.name = FloatingBomberToken.GameObjectName;
            this.bomberSetup = new FloatingBomberSetup()
            {
                ShotInterval = this.CalculateBomberShotInterval(),
                RascalInterval = this.CalculateRascalInterval()
            };

            BomberInstance = bomberObject.GetComponent<FloatingBomberMainController>();
            // Spawns 45 units above the jumper at x and z zero.
            BomberInstance.SpawnPoint = new Vector3(0f, this.gameManager.Jumper.transform.position.y + 45f, 0f);
            BomberInstance.Spawn(this.bomberSetup);
        }

        public override bool CheckIfGoalIsComplete()
        {
            // The level has no goal; it continues until lives run out.
            return false;
        }

        public void RebuildCurrentCubeGroupAndRespawnJumper()
        {
            this.gameManager.ClearSlinkSpawnTrigger();
            this.gameManager.ClearElectronSpawnTrigger();
            // Makes the next OnCubeGroupChanged keep the flight index and skip the collapse.
            this.isRespawning = true;
            BlackholeTransform.gameObject.GetComponent<BlackHoleController>().HasJumperBeenConsumed = false;


            //get last group
            var index = this.currentFlightIndex % this.Groups.Length;
            // The current flight's slot gets a fresh instance with the same flight number, so its
            // height and flip match the destroyed one.
            var group = this.Groups[index];
            for (int i = 0; i < group.Count; i++)
            {
                Destroy(group.gameObject);
            }

            Destroy(group.gameObject);
            this.Groups[index] = CreateNewCubeGroup(currentFlightIndex);
            this.gameManager.ActiveGroup = this.Groups[index];
            // Places the black hole 16 units below the rebuilt group.
            BlackholeTransform.position = Groups[index].transform.position + Vector3.up * -16f;
            // Before any group has been left, the snapshot is the empty score created in Awake.
            this.LevelScore = JumperScore.Clone(this.scoreAfterLastGroup);
            this.gameManager.TotalScore = JumperScore.Clone(this.scoreAfterLastGroup);
            this.gameManager.CurrentLevel.UpdateLevelProgress();

            this.gameManager.Jumper.dead = false;
            this.gameManager.Jumper.ReleaseToStartLevel();
        }

        private NeverEndingCubeGroup CreateNewCubeGroup(int flightIndex)
        {
            var obj = GameObject.Instantiate(flightPrefab);
            obj.name = string.Format(flightNameFormat, flightIndex);
            var group = obj.GetComponent<NeverEndingCubeGroup>();
            group.FlightIndex = flightIndex;
            // Each flight sits 8 units above the previous one; odd flights are rotated 180° at z 4
            // and even ones sit at x -1, z -5, so for example flight 3 lands at (0, 24, 4),
            // flipped.
            var height = 8 * flightIndex;
            group.transform.parent = gameObject.transform;
            if (flightIndex % 2 == 1)
            {
                //flip cube group
                group.transform.Rotate(new Vector3(0f, 180f, 0f));
                group.transform.position = new Vector3(0f, height, 4f);
            }
            else
            {
                group.transform.position = new Vector3(-1f, height, -5f);
            }

            // Called after placement so the recorded positions are the final ones.
            group.SetOriginalPositions();
            return group;
        }

        public void AddNextCubeGroup()
        {
            // Example with 3 groups: flightCount goes from 2 to 3 and slot 0 receives flight 3 at
            // height 24.
            this.flightCount++;
            int index = this.flightCount % this.Groups.Length;
            this.Groups[index] = CreateNewCubeGroup(this.flightCount);

            // Grows by 1% while below 0.02, then clamps: 0.0198 → 0.019998 → 0.0201978 → 0.02.
            if (this.targetBlackholeSpeed < .02f)
            {
                this.targetBlackholeSpeed *= 1.01f;
            }
            else
            {
                this.targetBlackholeSpeed = .02f;
            }
        }


        protected override void ResetEnemyTriggersAfterCleanUp(CubeGroup group)
        {
            //do nothing
        }

        /// <summary>
        /// Overrides OnDestroy with an empty body, so the base teardown does not run.
        /// </summary>
        protected override void OnDestroy()
        {
        }
    }
}
