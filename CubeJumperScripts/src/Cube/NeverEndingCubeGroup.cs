/*
 * Runs one group of never-ending scoring cubes that the black hole pulls apart, and links that
 * group to a traveling platform that carries the jumper on to the next group. Awake caches the
 * child cubes and sets the rumble volume to zero. Each cube rip-away raises DestroyedCubeCount,
 * whose setter lowers CubeShakingCount, and that setter re-derives the rumble volume. A cube
 * hitting the inner horizon is swapped for a void cube that its neighbours then link to, and
 * CallinTravelingPlatform starts the call-in behaviour at most once. CollapseRestOfGroup rips the
 * remaining cubes away one by one, and DestroyCubeGroup asks the level for the next group before
 * this one is removed.
 */
using CubeJumper.Scripts.Cube.Behaviours;
using CubeJumper.Scripts.Level;
using CubeJumper.Scripts.LevelXml;
using DormeNix.Common.GameManager;
using System.Collections;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Cube
{
    public class NeverEndingCubeGroup : CubeGroup
    {
        /// <summary>
        /// Fetched in Awake; CallinTravelingPlatform starts it.
        /// </summary>
        private NeverEndingCubeGroupCallinPlatformBehaviour callinPlatformBehaviour;
        /// <summary>
        /// The AudioSource components on this object, read by position: index 0 is the rumble loop
        /// and index 1 is the rip-away sound.
        /// </summary>
        private AudioSource[] audioSources;
        /// <summary>
        /// Latch set on the first call-in. A completed group and a cube reaching the inner horizon
        /// both request the platform, and the latch lets the behaviour start only once.
        /// </summary>
        private bool hasCalledTravelingPlatform;
        /// <summary>
        /// Group indices in the order CollapseRestOfGroup rips the cubes away, filled in Awake.
        /// </summary>
        private int[] collapsingOrder;

        private const int maxShakingVolumeInfluence = 5;
        private const int rumblingAudioIndex = 0;
        private const int rippedAwayAudioIndex = 1;

        public Transform[] TravelingPlatformCurve;
        public Transform[] TravelingPlatformCameraCurve;
        public TravelingPlatformController TravelingPlatform;

        public int FlightIndex = 0;

        private int cubeShakingCount;
        /// <summary>
        /// Every assignment also lowers CubeShakingCount by one. RipAwayIntoEventHorizon does ++ on
        /// this property, so each removed cube takes one step off the rumble.
        /// </summary>
        public int DestroyedCubeCount
        {
            get { return destroyedCubeCount; }
            set
            {
                destroyedCubeCount = value;
                CubeShakingCount--;
            }
        }

        /// <summary>
        /// The setter recomputes the rumble volume as 0.01 × count × the user's sound-effects
        /// volume. For example, 4 shaking cubes at a setting of 0.5 give 0.01 × 4 × 0.5 = 0.02.
        /// User settings are loaded on demand because the formula reads them.
        /// </summary>
        public int CubeShakingCount
        {
            get
            {
                return cubeShakingCount;
            }
            set
            {
                cubeShakingCount = value;
                if (GameManagerController<CubeJumper.Scripts.CubeJumperGameManager>.Instance.UserSettings == null)
                {
                    GameManagerController<CubeJumper.Scripts.CubeJumperGameManager>.Instance.LoadUserSettings();
                }
                // Guards setter calls made before Awake has fetched the audio sources.
                if (audioSources != null && audioSources[rumblingAudioIndex] != null)
                {
                    audioSources[rumblingAudioIndex].volume = 0.01f * cubeShakingCount * GameManagerController<CubeJumper.Scripts.CubeJumperGameManager>.Instance.UserSettings.SoundEffectsVolume;
                }
            }
        }

        private int destroyedCubeCount;
        private NeverEndingScoringCube[] neverEndingCubes;

        protected override void Awake()
        {
			base.Awake();

            callinPlatformBehaviour = GetComponent<NeverEndingCubeGroupCallinPlatformBehaviour>();
            audioSources = GetComponents<AudioSource>();
            // There are 22 entries covering indices 0–21 in descending runs (3–0, 8–4, 12–9,
            // 17–13, 21–18).
            collapsingOrder = new int[] { 3, 2, 1, 0, 8, 7, 6, 5, 4, 12, 11,
                                          10, 9, 17, 16, 15, 14, 13, 21, 20,
                                          19, 18 };
            // Sized to the group's Count. A child that is not a NeverEndingScoringCube leaves a
            // null entry because of the as-cast.
            neverEndingCubes = new NeverEndingScoringCube[Count];
            for (int i = 0; i < neverEndingCubes.Length; i++)
            {
                neverEndingCubes[i] = this[i] as NeverEndingScoringCube;
            }

            // Setting zero here mutes the rumble, since 0.01 × 0 × volume is 0.
            CubeShakingCount = 0;
        }

        /// <summary>
        /// Re-captures every cube's current position as OriginalPosition.
        /// ReplaceWithVoidCubeAndRemap places the void cube there, not at the cube's shaken or
        /// pulled position.
        /// </summary>
        public void SetOriginalPositions()
        {
            for (int i = 0; i < neverEndingCubes.Length; i++)
            {
                neverEndingCubes[i].OriginalPosition = neverEndingCubes[i].transform.position;
            }
        }

        public NeverEndingScoringCube GetNeverEndingCube(int index)
        {
            return neverEndingCubes[index];
        }

        /// <summary>
        /// Needs the current level to be a NeverEndingVortexLevelController and
        /// TravelingPlatformCurve to hold at least four points: source, two handles and target.
        /// Cube 18 gets the platform as its TopLeft neighbour. The single path ends at cube 3 of
        /// the level's next group. ChangeOscilationTarget re-centres the platform's bob band on its
        /// current height.
        /// </summary>
        internal void AssignTravelingPlatform()
        {
            var neverEndingLevel = GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel as NeverEndingVortexLevelController;
            var nextCubeGroup = neverEndingLevel.GetNextCubeGroup();
            this[18].TopLeft = TravelingPlatform;
            var travelingPlatform = new TravelingPlatformPath();
            travelingPlatform.Source = new TravelingPlatformDestination();
            travelingPlatform.Source.Position = TravelingPlatformCurve[0].position;
            travelingPlatform.HandleOne = TravelingPlatformCurve[1].position;
            travelingPlatform.HandleTwo = TravelingPlatformCurve[2].position;
            travelingPlatform.Target = new TravelingPlatformDestination();
            travelingPlatform.Target.Position = TravelingPlatformCurve[3].position;
            travelingPlatform.Target.Targets.Add(new PlatformCubeTarget { Group = nextCubeGroup.name, CubeIndex = 3, Mapping = Constants.MappingType.None });
            TravelingPlatform.ChangeOscilationTarget();
            TravelingPlatform.AddDestinations(new System.Collections.Generic.List<TravelingPlatformPath> { travelingPlatform }, true);
            TravelingPlatform.gameObject.GetComponent<TravelingPlatformTravelBehaviour>().Level = neverEndingLevel;
            // Moves the platform's connection highlight to cube 18.
            TravelingPlatform.NotifyAvailableConnection(neverEndingCubes[18]);
        }

        public void CallinTravelingPlatform()
        {
            if (hasCalledTravelingPlatform)
            {
                return;
            }
            hasCalledTravelingPlatform = true;
            callinPlatformBehaviour.StartBehaviour();
        }

        /// <summary>
        /// Spawns a void cube from Resources as a child of the group at the removed cube's
        /// OriginalPosition. Each neighbour that is itself a never-ending cube gets its opposite
        /// link pointed at the void cube; neighbours of other types keep their old link. All four
        /// neighbour references are read, so each must be set.
        /// </summary>
        public void ReplaceWithVoidCubeAndRemap(NeverEndingScoringCube cube)
        {
            var voidCubePrefab = Resources.Load(CubeToken.VoidCubeResourceName) as GameObject;
            var voidCubeGameObject = Object.Instantiate(voidCubePrefab);
            voidCubeGameObject.transform.parent = gameObject.transform;
            VoidCube voidCube = voidCubeGameObject.GetComponent<VoidCube>();
            voidCube.transform.position = cube.OriginalPosition;
            if (cube.TopLeft.JumperCubeType == BaseCube.CubeType.NeverEnding)
            {
                cube.TopLeft.BottomRight = voidCube;
            }
            if (cube.TopRight.JumperCubeType == BaseCube.CubeType.NeverEnding)
            {
                cube.TopRight.BottomLeft = voidCube;
            }
            if (cube.BottomLeft.JumperCubeType == BaseCube.CubeType.NeverEnding)
            {
                cube.BottomLeft.TopRight = voidCube;
            }
            if (cube.BottomRight.JumperCubeType == BaseCube.CubeType.NeverEnding)
            {
                cube.BottomRight.TopLeft = voidCube;
            }
        }

        /// <summary>
        /// Coroutine. Cubes already ripped away are skipped with no wait. Each other cube is ripped
        /// and then followed by a 0.2 s real-time pause, which Time.timeScale does not affect. If
        /// cubes 3 and 2 are already gone, cube 1 goes at once and cube 0 goes 0.2 s later.
        /// </summary>
        public IEnumerator CollapseRestOfGroup()
        {
            for (int i = 0; i < collapsingOrder.Length; i++)
            {
                NeverEndingScoringCube cube = this[collapsingOrder[i]] as NeverEndingScoringCube;
                if (cube.HasBeenRippedAway == true)
                {
                    continue;
                }
                cube.RipAwayIntoEventHorizon();
                yield return new WaitForSecondsRealtime(.2f);
            }
        }

        /// <summary>
        /// The next group is requested before Destroy. Unity removes the object at the end of the
        /// frame, so the rest of this frame still sees it.
        /// </summary>
        public void DestroyCubeGroup()
        {
            var level = GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel as NeverEndingVortexLevelController;
            level.AddNextCubeGroup();
            Destroy(gameObject);
        }

        /// <summary>
        /// Plays the rip-away source (index 1) at full scale through the game manager.
        /// </summary>
        public void PlayCubeRippedAwayAudio()
        {
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(audioSources[rippedAwayAudioIndex], 1f);
        }
    }
}
