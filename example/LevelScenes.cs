/*
 * Assembles every level scene in code from empty game objects, adding and wiring their components
 * by hand. RegisterLevels hands Host a factory per scene name. Each factory calls BuildLevel,
 * which makes the shared roots in order (structure with its level controller, cube group, jumper,
 * camera, HUD, backdrop), runs the level's own callback, then activates the roots. BuildGroup
 * places cubes on the grid and, in a second pass, links each to its four neighbours, creating void
 * cubes for empty cells. BuildCamera stores the new camera in the static levelCamera, and
 * RegisterPrefabs builds the reusable objects and registers them by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CubeJumper.Scripts;
using CubeJumper.Scripts.Blackhole;
using CubeJumper.Scripts.CameraEffects;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Cube.Behaviours;
using CubeJumper.Scripts.Jumper;
using CubeJumper.Scripts.Level;
using CubeJumper.Scripts.UI;
using DigitalRuby.ThunderAndLightning;
using UnityEngine;
using UnityEngine.UI;

namespace CubeJumper.Example
{
    /// <summary>
    /// The level scenes: one shared builder makes what every level scene holds, and each level adds
    /// only what its controller reads. Cubes sit on a grid 1.5 apart: a cube's TopLeft neighbour is
    /// at +x, TopRight at -z, BottomLeft at +z and BottomRight at -x, as the camera sees them.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Distance between neighbouring cube centres on both x and z: cell (2, 1) sits at local
        /// (3, 0, 1.5).
        /// </summary>
        private const float Spacing = 1.5f;

        /// <summary>
        /// Each scene is registered as a lambda, so none of its objects exist until Host invokes
        /// that factory, and each invocation builds a fresh set.
        /// </summary>
        private static void RegisterLevels()
        {
            // Three columns by three rows, nine cubes, plus the four tap indicator buttons that
            // BuildTapAndMove adds.
            Host.RegisterScene("TapAndMoveLevel", () => BuildLevel<TapAndMoveLevelController>(3, 3, BuildTapAndMove));
            // The extra cell (3, 1) lies one step past the last column at x = 4.5, as the TopLeft
            // neighbour of (2, 1). It becomes the tenth cube, Cube.9, with void cells around it at
            // (3, 0), (3, 2) and (4, 1).
            Host.RegisterScene("WatchYourStepLevel", () => BuildLevel<WatchYourStepLevelController>(3, 3, BuildWatchYourStep, new[] { (3, 1) }));
            // 20 cubes: its power up comes at 160 points, 16 cubes, with cubes still to go.
            Host.RegisterScene("UpsideDownPyramidLevel", () => BuildLevel<UpsidedownPyramidController>(4, 5, (controller, group) => { }));
            RegisterPlatformLevels();
            RegisterEnemyLevels();
            RegisterPowerUpLevels();
            RegisterStandardLevels();
            RegisterNeverEndingLevel();
            // The prefabs, by contrast, are built and registered once, during this call.
            RegisterPrefabs();
        }

        /// <summary>
        /// Builds a level scene around a rows x columns group of cubes (plus extra cells), with void
        /// cubes on every free side, then lets the level add its own parts.
        /// </summary>
        private static void BuildLevel<T>(int columns, int rows, Action<T, CubeGroup> addLevelParts, (int, int)[] extraCells = null) where T : LevelController
        {
            EnsureGameManager();
            var roots = new List<GameObject>();

            // The structure root carries the level controller T; the callback later receives this
            // object to attach level-specific components and buttons.
            GameObject structure = Make("LevelStructure");
            T controller = structure.AddComponent<T>();
            roots.Add(structure);

            List<(int x, int z)> cells = Grid(columns, rows);
            // Extra cells are appended after the grid, so they come last in group.Cubes. The first
            // cube, the spawn target, stays at grid cell (0, 0) whenever the grid is not empty.
            if (extraCells != null) cells.AddRange(extraCells);
            CubeGroup group = BuildGroup("Group1", cells);
            roots.Add(group.gameObject);

            roots.Add(BuildJumper());
            // BuildCamera runs before addLevelParts below, so by then levelCamera already holds
            // this scene's camera.
            roots.Add(BuildCamera<CubeJumperCameraController, PlatformTransitionEffect>());
            roots.Add(BuildHud());
            roots.AddRange(BuildBackdrop());

            // The callback gets the same controller and group made above; levels with nothing to
            // add pass an empty lambda.
            addLevelParts(controller, group);
            // Every root, including the backdrop pieces, is set active only after the level's own
            // parts are in place.
            foreach (GameObject root in roots) root.SetActive(true);
        }

        /// <summary>The cells of a columns x rows grid, column by column: cube i of a 4x4 grid sits at (i / 4, i % 4).</summary>
        private static List<(int x, int z)> Grid(int columns, int rows)
        {
            var cells = new List<(int x, int z)>();
            for (int x = 0; x < columns; x++)
            {
                for (int z = 0; z < rows; z++) cells.Add((x, z));
            }
            return cells;
        }

        /// <summary>
        /// The plain case: a CubeGroup of ScoringCube cubes placed directly under the group object.
        /// </summary>
        private static CubeGroup BuildGroup(string name, List<(int x, int z)> cells, Transform parent = null)
        {
            return BuildGroup<CubeGroup, ScoringCube>(name, cells, parent, null);
        }

        /// <summary>A group of that type with cubes of that type, under the group or under its child cubesParent when one is named.</summary>
        private static TGroup BuildGroup<TGroup, TCube>(string name, List<(int x, int z)> cells, Transform parent, string cubesParent) where TGroup : CubeGroup where TCube : ScoringCube
        {
            GameObject groupObject = Make(name, parent);
            var group = groupObject.AddComponent<TGroup>();
            // With no cubesParent the cubes go straight under the group; otherwise they go under a
            // new child of that name. Void cubes, bomber stops and the spawn point stay direct
            // children of the group either way.
            Transform cubeParent = cubesParent == null ? groupObject.transform : Make(cubesParent, groupObject.transform).transform;
            // Fresh lists replace whatever the component starts with; their Counts then number the
            // names Cube.0, Cube.1 and Void.0, Void.1 as items are added.
            group.Cubes = new List<ScoringCube>();
            group.VoidCubes = new List<VoidCube>();
            // Where the floating bomber hovers beside the group.
            group.BomberPositions = new[] { new Vector3(-4, 5, 4), new Vector3(7, 5, -4) }.Select((p, i) =>
            {
                // Each stop is a child of the group named by its index, BomberPosition.0 and
                // BomberPosition.1, so the positions move with the group.
                GameObject stop = Make("BomberPosition." + i, groupObject.transform);
                stop.transform.localPosition = p;
                return stop;
            }).ToArray();
            group.SpawnTransform = Make("SpawnPoint", groupObject.transform).transform;
            // Six units above the group's origin, which is the position of cell (0, 0), the cell
            // the grid lists first.
            group.SpawnTransform.localPosition = new Vector3(0, 6, 0);

            // Holds real cubes and, once Neighbour runs, void cubes too, so an empty cell next to
            // two cubes gets one shared void cube. With the extra cell (3, 1), for example, the
            // void at (3, 0) is both the TopLeft of (2, 0) and the TopRight of (3, 1).
            var cubes = new Dictionary<(int, int), BaseCube>();
            foreach (var cell in cells)
            {
                // The name uses the count before the add, so cube i of the cell list is named
                // Cube.i.
                ScoringCube cube = MakeScoringCube<TCube>("Cube." + group.Cubes.Count, cubeParent, Position(cell));
                cube.Group = group;
                group.Cubes.Add(cube);
                cubes[cell] = cube;
            }
            // The first listed cell is the spawn target; an empty cell list leaves nothing at
            // index 0, and the List indexer throws here.
            group.Cubes[0].IsSpawnTarget = true;
            // Linking waits for a second pass so that every real cube is already in the
            // dictionary. Linking during the first pass would put void cubes in cells that later
            // cubes should fill.
            foreach (var cell in cells)
            {
                var cube = cubes[cell];
                cube.TopLeft = Neighbour(cubes, group, (cell.x + 1, cell.z));
                cube.TopRight = Neighbour(cubes, group, (cell.x, cell.z - 1));
                cube.BottomLeft = Neighbour(cubes, group, (cell.x, cell.z + 1));
                cube.BottomRight = Neighbour(cubes, group, (cell.x - 1, cell.z));
                // The bomber aims at the top edge; pills then jump down the group.
                ((ScoringCube)cube).IsBomberTarget = cube.TopLeft is VoidCube || cube.TopRight is VoidCube;
            }
            return group;
        }

        /// <summary>
        /// Cells map to a flat layer at y = 0; cells outside the grid, such as (-1, 0), give
        /// negative coordinates, here x = -1.5.
        /// </summary>
        private static Vector3 Position((int x, int z) cell) { return new Vector3(cell.x * Spacing, 0, cell.z * Spacing); }

        /// <summary>The cube in that cell, or a void cube made for it.</summary>
        private static BaseCube Neighbour(Dictionary<(int, int), BaseCube> cubes, CubeGroup group, (int x, int z) cell)
        {
            // An empty cell gets its void cube on the first request and keeps it, because the new
            // cube is stored under the same cell.
            if (!cubes.TryGetValue(cell, out BaseCube cube))
            {
                VoidCube voidCube = MakeVoidCube("Void." + group.VoidCubes.Count, group.transform);
                // Placed by the same cell-to-position rule as real cubes, but always under the
                // group itself.
                voidCube.transform.localPosition = Position(cell);
                group.VoidCubes.Add(voidCube);
                cubes[cell] = cube = voidCube;
            }
            return cube;
        }

        /// <summary>
        /// A void cube with its landing target, its type and target set as a scene or prefab saves
        /// them: a new one may be used before its Start sets them again.
        /// </summary>
        private static VoidCube MakeVoidCube(string name, Transform parent)
        {
            GameObject voidObject = Make(name, parent);
            voidObject.AddComponent<MeshRenderer>();
            GameObject target = Make("TargetTop", voidObject.transform);
            // 0.8 above the centre, the same height as a scoring cube's landing Target.
            target.transform.localPosition = new Vector3(0, 0.8f, 0);
            var voidCube = voidObject.AddComponent<VoidCube>();
            voidCube.JumperCubeType = BaseCube.CubeType.Void;
            voidCube.ActiveTarget = target;
            return voidCube;
        }

        /// <summary>A cube: layer 9, a unit box with its top and bottom button renderers and a landing target.</summary>
        public static T MakeScoringCube<T>(string name, Transform parent, Vector3 position) where T : ScoringCube
        {
            GameObject cubeObject = Make(name, parent);
            cubeObject.layer = 9;
            cubeObject.tag = "ScoringCube";
            cubeObject.transform.localPosition = position;
            cubeObject.AddComponent<MeshRenderer>();
            cubeObject.AddComponent<BoxCollider>();
            // Plain named children with renderers; this method keeps no reference to them.
            Make("ButtonTop", cubeObject.transform).AddComponent<MeshRenderer>();
            Make("ButtonBottom", cubeObject.transform).AddComponent<MeshRenderer>();
            GameObject target = Make("Target", cubeObject.transform);
            target.transform.localPosition = new Vector3(0, 0.8f, 0);
            // Added before T, so it is already on the object when the cube component is attached.
            cubeObject.AddComponent<BlendScoringCubeColorBehaviour>().TotalTime = 0.4f;
            var cube = cubeObject.AddComponent<T>();
            cube.ActiveTarget = target;
            return cube;
        }

        private static GameObject BuildJumper()
        {
            // Same name as JumperTokens.GameObjectName.
            GameObject jumper = Make("JumperGameObject");
            jumper.layer = (int)Layer.Jumper;
            jumper.tag = "Player";
            jumper.AddComponent<MeshRenderer>();
            // A 0.6 box, smaller than the unit cubes it lands on.
            jumper.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
            jumper.AddComponent<Rigidbody>();
            // Clip names match the JumperTokens animation names. Each event fires at its time into
            // the clip: the stomp contact comes 0.8 into the 1-long HardStomp, and the death
            // completion 0.9 into the 1-long Death clip.
            jumper.AddComponent<Animator>().runtimeAnimatorController = Controller(
                Clip("Spawn", 1f), Clip("FrontFlip", 1f), Clip("BackFlip", 1f), Clip("BarrierReaction", 0.6f), Clip("Surfing", 1f),
                Clip("FallingBackwards", 1f), Clip("HardStomp", 1f, new AnimationEvent { functionName = "OnStompRascalContact", time = 0.8f }), Clip("Electricuted", 1.5f),
                Clip("Death", 1f, new AnimationEvent { functionName = "OnDeathAnimationComplete", time = 0.9f }));
            // Jump, spring, platform, death, fall, ripped-away and thud sounds, by index.
            for (int i = 0; i < 7; i++) jumper.AddComponent<AudioSource>().clip = AudioClip.Create("JumperSound." + i, 0.5f);
            jumper.AddComponent<LightningMeshSurfaceScript>();
            // The smoke of an electric death.
            jumper.AddComponent<ParticleSystem>();
            jumper.AddComponent<JumperMainController>().JumpTime = 0.5f;
            // The plain jump and fall come before the behaviours derived from them, so
            // GetComponent finds them first.
            jumper.AddComponent<JumpBehaviour>();
            jumper.AddComponent<StompRascalBehaviour>();
            jumper.AddComponent<VoidCubeJumpBehaviour>();
            jumper.AddComponent<EventHorizonFallBehaviour>();
            jumper.AddComponent<MenuCubeBehaviour>();
            jumper.AddComponent<FallToFloorDeathBeahviour>();
            jumper.AddComponent<DeathByContactBehaviour>().TotalTime = 1.5f;
            jumper.AddComponent<DeathByElectricBehaviour>();
            // The spawn drop lasts its clip.
            jumper.AddComponent<SpawnBehaviour>().TotalTime = 1f;
            // Names the asset that RegisterPrefabs registers as DestructableJumper, which is also
            // JumperTokens.DestructableJumperName.
            jumper.AddComponent<DeathByEventHorizonBehaviour>().ResourceName = "DestructableJumper";
            // Saved in the scene above the far corner; a level's own spawn point takes over.
            jumper.transform.position = new Vector3(3, 6, 3);
            return jumper;
        }

        /// <summary>The camera of the level scene being built, for the level parts that point at it.</summary>
        private static GameObject levelCamera;

        /// <summary>
        /// The type parameters let a level choose its camera controller and transition effect;
        /// BuildLevel uses the base types.
        /// </summary>
        private static GameObject BuildCamera<TController, TTransition>() where TController : CubeJumperCameraController where TTransition : PlatformTransitionEffect
        {
            // Each call overwrites the static levelCamera, so it always refers to the camera of
            // the scene built last.
            GameObject cameraObject = levelCamera = Make("Main Camera");
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(-8, 10, 8);
            cameraObject.AddComponent<Camera>();
            cameraObject.AddComponent<Animator>();
            cameraObject.AddComponent<PlayPauseHandlingBehaviour>();
            var controller = cameraObject.AddComponent<TController>();
            controller.Distance = 9;
            controller.Lighting = Make("Lighting", cameraObject.transform);
            // The pointer uses the same distance, 9, as the camera controller. It is disabled
            // right after being added, so it stays idle until something enables it.
            cameraObject.AddComponent<PointToTarget>().Distance = 9;
            cameraObject.GetComponent<PointToTarget>().enabled = false;
            cameraObject.AddComponent<PanLevel>();
            cameraObject.AddComponent<CameraShakeBahaviour>();
            cameraObject.AddComponent<CameraCelebrateBehaviour>();
            cameraObject.AddComponent<TTransition>();
            cameraObject.AddComponent<CameraRumbleBehaviour>();
            return cameraObject;
        }

        private static Text MakeText(string name, Transform parent)
        {
            return Make(name, parent).AddComponent<Text>();
        }

        /// <summary>
        /// A statistics row with three Text children named after the row plus .Category, .Level and
        /// .Total. The field names are passed as strings, which the compiler does not check against
        /// StatisticsRow.
        /// </summary>
        private static StatisticsRow MakeRow(string name, Transform parent, string category)
        {
            GameObject row = Make(name, parent);
            var statistics = row.AddComponent<StatisticsRow>();
            Inspector.Set(statistics, "categoryText", MakeText(name + ".Category", row.transform));
            statistics.CategoryText = category;
            Inspector.Set(statistics, "levelScoreText", MakeText(name + ".Level", row.transform));
            Inspector.Set(statistics, "totalScoreText", MakeText(name + ".Total", row.transform));
            return statistics;
        }

        /// <summary>
        /// The level HUD: a LevelHudViewModel whose text, button, life and instruction fields are
        /// filled through Inspector.Set, plus the intermission panel and the ad dialog, both linked
        /// back into the model.
        /// </summary>
        private static GameObject BuildHud()
        {
            GameObject hud = Make("LevelHud");
            var model = hud.AddComponent<LevelHudViewModel>();
            Transform t = hud.transform;
            GameObject lifeQueue = Make("ExtraLives", t);
            Inspector.Set(model, "extraLifeQueue", lifeQueue);
            // Three life icons, ExtraLife1 to ExtraLife3, under the ExtraLives queue, with the
            // overflow text beside them in the same queue.
            Inspector.Set(model, "extraLifeNodes", new[] { 1, 2, 3 }.Select(i => Make("ExtraLife" + i, lifeQueue.transform).AddComponent<Image>()).ToArray());
            Inspector.Set(model, "extraLifeOverflowText", MakeText("ExtraLifeOverflow", lifeQueue.transform));
            Inspector.Set(model, "scoreText", MakeText("ScoreText", t));
            Inspector.Set(model, "levelText", MakeText("LevelText", t));
            Inspector.Set(model, "progressText", MakeText("ProgressText", t));
            Inspector.Set(model, "timeText", MakeText("TimeText", t));
            Inspector.Set(model, "cameraPanTitleText", MakeText("CameraPanTitle", t));
            Inspector.Set(model, "subTitleText", MakeText("SubTitle", t));
            Inspector.Set(model, "specialMessageText", MakeText("SpecialMessage", t));

            // Only the pause button gets a RectTransform, anchored to the top right: 12% of the
            // width and 7% of the height.
            Button pause = MakeButton("PauseButton", t, model.OnPauseButtonClickedEvent);
            RectTransform pauseRect = pause.gameObject.AddComponent<RectTransform>();
            pauseRect.anchorMin = new Vector2(0.88f, 0.93f);
            pauseRect.anchorMax = new Vector2(1f, 1f);
            Inspector.Set(model, "pauseButton", pause);
            Inspector.Set(model, "playButton", MakeButton("PlayButton", t, model.OnPlayButtonClickedEvent));
            Inspector.Set(model, "exitButton", MakeButton("ExitButton", t, model.OnExitButtonClicked));

            GameObject instructions = Make("CubeInstructions", t);
            Inspector.Set(model, "cubeInstructionPanel", instructions);
            Inspector.Set(model, "cubeInstructionSides", new[] { Make("InstructionSide", instructions.transform).AddComponent<Image>() });
            Inspector.Set(model, "cubeInstructionTops", new[] { 1, 2 }.Select(i => Make("InstructionTop" + i, instructions.transform).AddComponent<Image>()).ToArray());

            GameObject panel = Make("Intermission", t);
            var intermission = panel.AddComponent<IntermissionViewModel>();
            // The header row has an empty category; the other four rows carry their labels.
            Inspector.Set(intermission, "headerRow", MakeRow("HeaderRow", panel.transform, ""));
            Inspector.Set(intermission, "cubesCompletedRow", MakeRow("CubesCompletedRow", panel.transform, "CUBES COMPLETED"));
            Inspector.Set(intermission, "enemiesExplodedRow", MakeRow("EnemiesExplodedRow", panel.transform, "ENEMIES EXPLODED"));
            Inspector.Set(intermission, "rascalsStompedRow", MakeRow("RascalsStompedRow", panel.transform, "RASCALS STOMPED"));
            Inspector.Set(intermission, "timeBonusRow", MakeRow("TimeBonusRow", panel.transform, "TIME BONUS"));
            Inspector.Set(intermission, "totalScoreSumText", MakeText("TotalScoreSum", panel.transform));
            Inspector.Set(intermission, "levelScoreSumText", MakeText("LevelScoreSum", panel.transform));
            // The quit field takes the button's GameObject, not the Button.
            Inspector.Set(intermission, "quitButton", MakeButton("QuitButton", panel.transform, intermission.OnQuitButtonClick).gameObject);
            intermission.LevelCompleteTitle = MakeText("LevelCompleteTitle", panel.transform);
            intermission.LevelCompleteTitle.text = "LEVEL COMPLETE";
            Button next = MakeButton("NextButton", panel.transform, intermission.OnNextLevelButtonClick);
            intermission.NextLevelButtonText = MakeText("NextButtonText", next.transform);
            intermission.NextLevelButtonText.text = "Next";
            // One source with a 0.1-long ScoreTick clip.
            intermission.AudioSources = new[] { panel.AddComponent<AudioSource>() };
            intermission.AudioSources[0].clip = AudioClip.Create("ScoreTick", 0.1f);

            GameObject dialog = Make("WatchAdDialog", t);
            var ad = dialog.AddComponent<WatchAdDialogViewModel>();
            // The dialog and the intermission panel point at each other: the dialog gets the panel
            // here, and the panel gets the dialog below, after the dialog is made inactive.
            Inspector.Set(ad, "IntermissionDialogViewModel", intermission);
            MakeButton("YesButton", dialog.transform, ad.OnYesButtonClicked);
            MakeButton("NoButton", dialog.transform, ad.OnNoButtonClicked);
            dialog.SetActive(false);
            Inspector.Set(intermission, "watchAdDialog", dialog);
            Inspector.Set(model, "intermissionPanel", intermission);
            Inspector.Set(model, "adDialog", ad);
            return hud;
        }

        /// <summary>
        /// Three roots: four wall renderers under one parent, the visible floor at y = -30 and the
        /// death floor at y = -8.
        /// </summary>
        private static IEnumerable<GameObject> BuildBackdrop()
        {
            GameObject walls = Make("BackdropWalls");
            for (int i = 0; i < 4; i++) Make("Backdrop." + i, walls.transform).AddComponent<MeshRenderer>();
            GameObject floor = Make("BackdropFloor");
            floor.AddComponent<MeshRenderer>();
            floor.transform.position = new Vector3(0, -30, 0);
            GameObject deathFloor = Make("DeathFloor");
            deathFloor.transform.position = new Vector3(0, -8, 0);
            // A 200 by 200 slab placed between the cube layer, built at y = 0, and the floor at
            // -30, so a jumper falling off the cubes meets it well above the visible floor.
            deathFloor.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
            deathFloor.AddComponent<DeathFloor>();
            return new[] { walls, floor, deathFloor };
        }

        /// <summary>
        /// Adds the indicator behaviour to the level structure and four hidden tap buttons,
        /// TapIndicator1 to TapIndicator4, under it.
        /// </summary>
        private static void BuildTapAndMove(TapAndMoveLevelController controller, CubeGroup group)
        {
            controller.gameObject.AddComponent<TapAndMoveIndicatorBehaviour>();
            var indicators = new Image[4];
            for (int i = 0; i < 4; i++)
            {
                // Copies the loop variable: a lambda capturing i itself would see its final value
                // 4, while index keeps 0 to 3 for the four buttons.
                int index = i;
                Button button = MakeButton("TapIndicator" + (i + 1), controller.transform, () => controller.OnIndicatorPressed(index));
                indicators[i] = button.gameObject.AddComponent<Image>();
                button.gameObject.SetActive(false);
            }
            // The Image on each button, in index order, becomes the controller's indicators array.
            Inspector.Set(controller, "indicators", indicators);
        }

        private static void BuildWatchYourStep(WatchYourStepLevelController controller, CubeGroup group)
        {
            // Hands the controller the whole group, the extra cell included.
            controller.WatchYourStepGroup = group;
        }

        /// <summary>The floating bomber on its hoverboard with the cannon it throws between its hands.</summary>
        private static GameObject BuildFloatingBomber()
        {
            GameObject root = Make("FloatingBomber");
            // Five sounds on the root, named BomberSound.0 to BomberSound.4.
            for (int i = 0; i < 5; i++) root.AddComponent<AudioSource>().clip = AudioClip.Create("BomberSound." + i, 0.5f);
            var controller = root.AddComponent<CubeJumper.Scripts.FloatingBomber.FloatingBomberMainController>();
            controller.Bomber = Make("Bomber", root.transform);
            // Each throw event fires 0.1 into its 1-long clip with a float parameter of 0.6, which
            // equals the gap from the throw to the catch at 0.7.
            controller.Bomber.AddComponent<Animator>().runtimeAnimatorController = Controller(
                Clip("IdleLeft", 2f),
                Clip("JumpRightToLeft", 1f, new AnimationEvent { functionName = "OnThrowCannonRightToLeft", time = 0.1f, floatParameter = 0.6f },
                    new AnimationEvent { functionName = "OnCatchCannonRightToLeft", time = 0.7f }),
                Clip("JumpLeftToRight", 1f, new AnimationEvent { functionName = "OnThrowCannonLeftToRight", time = 0.1f, floatParameter = 0.6f },
                    new AnimationEvent { functionName = "OnCatchCannonLeftToRight", time = 0.7f }));
            // The bomber and cannon animation controllers both get the root as a back-reference,
            // under their own field names.
            controller.Bomber.AddComponent<CubeJumper.Scripts.FloatingBomber.BomberAnimationController>().FloatingBommer = root;
            controller.Cannon = Make("Cannon", root.transform);
            controller.Cannon.AddComponent<Animator>().runtimeAnimatorController = Controller(
                Clip("Fire", 0.5f, new AnimationEvent { functionName = "OnShotFired", time = 0.2f }));
            controller.Cannon.AddComponent<CubeJumper.Scripts.FloatingBomber.CannonAnimationController>().FloatingBomber = root;
            controller.Hoverboard = Make("Hoverboard", root.transform);
            controller.HandsNormalTransform = Make("HandsNormal", root.transform).transform;
            controller.CannonTopHandle = Make("CannonTopHandle", controller.Cannon.transform).transform;
            controller.CannonBackHandle = Make("CannonBackHandle", controller.Cannon.transform).transform;
            controller.CannonBarrell = Make("CannonBarrell", controller.Cannon.transform).transform;
            // Named children one unit either side of the root; nothing here stores a reference to
            // them.
            Make("RightCatchPosition", root.transform).transform.localPosition = new Vector3(1, 0, 0);
            Make("LeftCatchPosition", root.transform).transform.localPosition = new Vector3(-1, 0, 0);
            root.AddComponent<CubeJumper.Scripts.FloatingBomber.SpawnBehaviour>().TotalTime = 2f;
            root.AddComponent<CubeJumper.Scripts.FloatingBomber.AimAndShootBehaviour>();
            // The bomber moves at speed 8 both between groups and between stopping points.
            root.AddComponent<CubeJumper.Scripts.FloatingBomber.MoveToNextGroupBehaviour>().Speed = 8f;
            root.AddComponent<CubeJumper.Scripts.FloatingBomber.IdleOsicilationBehaviour>();
            root.AddComponent<CubeJumper.Scripts.FloatingBomber.ThrowCannonBehaviour>();
            root.AddComponent<CubeJumper.Scripts.FloatingBomber.MoveToNextStoppingPointBehaviour>().Speed = 8f;
            // Bombing it is worth 25 points.
            AddExplosion(root, CubeJumper.Scripts.PowerUp.BombPowerUp.EnemyExplodeBehavior.ExplodeEnemyType.FloatingBomber, 25);
            return root;
        }

        public static RuntimeAnimatorController Controller(params AnimationClip[] clips)
        {
            // Wraps the clips in the order given; the level scenes build each animator this way.
            return new RuntimeAnimatorController { animationClips = clips };
        }

        public static AnimationClip Clip(string name, float length, params AnimationEvent[] events)
        {
            // With no events passed, params supplies an empty array, so events is never null here.
            return new AnimationClip { name = name, length = length, events = events };
        }

        /// <summary>Four resting pieces that a death or an explosion sets flying.</summary>
        private static GameObject BuildDestructable(string name)
        {
            return BuildDestructable<DestructableItem>(name).gameObject;
        }

        /// <summary>
        /// Makes the shattered object generic over the item type; the non-generic form above uses
        /// DestructableItem itself.
        /// </summary>
        private static T BuildDestructable<T>(string name) where T : DestructableItem
        {
            GameObject shattered = Make(name);
            var pieces = new Rigidbody[4];
            for (int i = 0; i < pieces.Length; i++)
            {
                GameObject piece = Make("Piece." + i, shattered.transform);
                // The pieces form a 2 by 2 square 0.3 apart: piece 3 sits at (0.3, 0, 0.3), and
                // piece 1 at (0.3, 0, 0).
                piece.transform.localPosition = new Vector3(i % 2 * 0.3f, 0, i / 2 * 0.3f);
                piece.AddComponent<MeshRenderer>();
                pieces[i] = piece.AddComponent<Rigidbody>();
                // Kinematic and without gravity, so the pieces rest in place until something
                // releases them.
                pieces[i].isKinematic = true;
                pieces[i].useGravity = false;
            }
            var destructable = shattered.AddComponent<T>();
            destructable.RigidBodies = pieces;
            return destructable;
        }

        /// <summary>The prefabs the level flow loads by name.</summary>
        private static void RegisterPrefabs()
        {
            GameObject barrier = Make("Barrier");
            barrier.AddComponent<MeshRenderer>();
            // Pulled into the black hole when its cube is torn away.
            barrier.AddComponent<Rigidbody>().isKinematic = true;
            barrier.AddComponent<EventHorizonBehaviour>();
            var barrierController = barrier.AddComponent<CubeBarrierMainController>();
            barrier.AddComponent<ChangeBarrierColorBehaviour>();
            // Hidden pieces that fly apart when a rascal hatches beside the barrier; then it is destroyed.
            var explode = barrierController.explodeBehaviour = barrier.AddComponent<BarrierExplodeBehaviour>();
            explode.TotalTime = 1f;
            explode.BarrierPieces = new List<Rigidbody>();
            explode.Renderers = new List<MeshRenderer>();
            // Two pieces, with renderers off and bodies kinematic. Since both lists start empty,
            // index i is always the entry just added.
            for (int i = 0; i < 2; i++)
            {
                GameObject piece = Make("BarrierPiece." + i, barrier.transform);
                explode.Renderers.Add(piece.AddComponent<MeshRenderer>());
                explode.Renderers[i].enabled = false;
                explode.BarrierPieces.Add(piece.AddComponent<Rigidbody>());
                explode.BarrierPieces[i].isKinematic = true;
            }
            Host.RegisterAsset("Barrier", barrier);

            Host.RegisterAsset("DestructableJumper", BuildDestructable("DestructableJumper"));

            Host.RegisterAsset("FloatingBomber", BuildFloatingBomber());

            // A slinky may set off from a new one before its Start runs.
            Host.RegisterAsset("VoidCube", MakeVoidCube("VoidCube", null).gameObject);
        }
    }
}
