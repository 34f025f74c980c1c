/*
 * Drives the example's standard level scenes through a test host, making the jumper hop between
 * cubes and asserting how the moving groups, platforms, timer and level progression respond. Group
 * looks up a cube group of the open scene by name. JumpTo waits until the jumper is ready, jumps,
 * and waits again until it has landed and is ready, so consecutive JumpTo calls chain safely.
 * CompleteTheLevel finishes every scoring cube directly and waits for the intermission screen,
 * which the run tests use to step from level to level.
 */
using System.Linq;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Level;
using CubeJumper.Scripts.States;
using UnityEngine;
using Xunit;

namespace CubeJumper.Tests
{
    /// <summary>The standard levels' platforms, on the example's scenes.</summary>
    public partial class LevelTests
    {
        /// <summary>
        /// First throws when no group has that name, so a renamed group fails the test at the
        /// lookup.
        /// </summary>
        private static CubeGroup Group(string name) { return Manager.GetCurrentCubeGroups().First(g => g.name == name); }

        /// <summary>Jumps to that cube and waits until the jumper stands on it.</summary>
        private static void JumpTo(BaseCube cube)
        {
            // Waiting for CanJump first keeps a jump from being issued while the jumper is still
            // moving; the RunUntil result is asserted, so a timeout fails the test instead of
            // letting it continue.
            Assert.True(Host.RunUntil(() => Manager.Jumper.CanJump, 6));
            Manager.Jumper.JumpToNextTarget(cube);
            // Both conditions are required, because the next JumpTo expects the jumper to be
            // standing on the cube and ready to jump again.
            Assert.True(Host.RunUntil(() => Manager.Jumper.GetCurrentCube() == cube && Manager.Jumper.CanJump, 6));
        }

        [Fact]
        public void CogsPushButtonTurnsTheHandsAndCarriesTheSpringboardToTheOtherHand()
        {
            Open("CogLevel");
            TakeAwayTheBomber();
            var cog = (CogLevelController)Manager.CurrentLevel;
            CubeGroup right = Group("Group1"), control = Group("ControlGroup"), left = Group("LeftHandGroup");
            // Over the springboard to the control group and onto the push button; the jumper comes
            // back onto cube 0 once the groups have turned.
            void TurnFrom(BaseCube cube)
            {
                // The springboard delivers the jumper to control[3], not to the target passed in,
                // so the wait is on the landing cube rather than a JumpTo.
                Manager.Jumper.JumpToNextTarget(cog.SpringboardPlatform, 1.2f);
                Assert.True(Host.RunUntil(() => Manager.Jumper.GetCurrentCube() == control[3], 6));
                JumpTo(control[1]);
                JumpTo(control[0]);
                Manager.Jumper.JumpToNextTarget(cog.PushButtonController, 1.2f);
                // Waiting for the group to start moving, and only then for it to stop, keeps the
                // second wait from passing before the turn has begun.
                Assert.True(Host.RunUntil(() => right.IsMoving, 4));
                Assert.True(Host.RunUntil(() => !right.IsMoving && Manager.Jumper.GetCurrentCube() == control[0], 8));
                JumpTo(control[1]);
                JumpTo(control[3]);
                Manager.Jumper.JumpToNextTarget(cog.SpringboardPlatform, 1.2f);
                // After the turn the springboard lands on the cube passed in, which sits on the
                // hand that has just come round.
                Assert.True(Host.RunUntil(() => Manager.Jumper.GetCurrentCube() == cube, 6));
            }

            JumpTo(right[21]);
            // The offset from the control group's centre, recorded before the turn, should come
            // out negated once the hand has gone half way round.
            Vector3 fromCentre = right[0].transform.position - control.transform.position;
            TurnFrom(left[13]);
            // The hand has come half round the control group.
            Assert.True(Vector3.Distance(right[0].transform.position - control.transform.position, -fromCentre) < 0.01f);
            // After the turn the springboard is the bottom-left side of left[13], and right[21]'s
            // top-right side becomes one of the group's void cubes.
            Assert.Same(cog.SpringboardPlatform, left[13].BottomLeft);
            Assert.Same(right.VoidCubes[17], right[21].TopRight);

            // Turning back restores each hand's sides as they were.
            TurnFrom(right[21]);
            // Once the hands have turned back, each side is expected to return to what it held
            // before the first turn.
            Assert.Same(left.VoidCubes[10], left[13].BottomLeft);
            Assert.Same(cog.SpringboardPlatform, right[21].TopRight);
            // Checks that the host recorded no exceptions at any point during the test.
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheElevatorCarriesItsGroupToTheTopFloor()
        {
            Open("ElevatorLevel");
            TakeAwayTheBomber();
            var elevator = (ElevatorLevelController)Manager.CurrentLevel;
            JumpTo(elevator.BottomFloor[8]);
            Manager.Jumper.JumpToNextTarget(elevator.BottomSpringboardPlatform, 1.2f);
            Assert.True(Host.RunUntil(() => Manager.Jumper.GetCurrentCube() == elevator.ElevatorGroup[0], 6));
            JumpTo(elevator.ElevatorGroup[1]);
            JumpTo(elevator.ElevatorGroup[3]);
            // The elevator's starting height, so the later check can require a rise of more than 7
            // units.
            float bottom = elevator.ElevatorGroup.transform.position.y;
            Manager.Jumper.JumpToNextTarget(elevator.PushButtonPlatform, 1.2f);
            Assert.True(Host.RunUntil(() => elevator.ElevatorGroup.IsMoving, 4));
            // This wait has a longer limit than the jumps because it covers the whole ride and the
            // jumper ending up back on ElevatorGroup[3].
            Assert.True(Host.RunUntil(() => !elevator.ElevatorGroup.IsMoving && Manager.Jumper.GetCurrentCube() == elevator.ElevatorGroup[3], 10));
            Assert.True(elevator.ElevatorGroup.transform.position.y > bottom + 7);
            // The top springboard stands clear of the ride: the top floor never had the jumper.
            Assert.DoesNotContain(elevator.TopFloor.Cubes, c => (c.Occupant & (int)CubeOccupantType.Jumper) != 0);
            JumpTo(elevator.ElevatorGroup[1]);
            JumpTo(elevator.ElevatorGroup[0]);
            Manager.Jumper.JumpToNextTarget(elevator.TopSpringboardPlatform, 1.2f);
            Assert.True(Host.RunUntil(() => Manager.Jumper.GetCurrentCube() == elevator.TopFloor[0], 6));
            Assert.Empty(Host.Exceptions);
        }
    
        [Fact]
        public void DoubleSwitchButtonsTurnTheirWheelsAndTheTimerRuns()
        {
            Open("DoubleSwitchLevel");
            TakeAwayTheBomber();
            CubeGroup master = Group("Group1");
            Host.RunSeconds(1.5f);
            // After 1.5 seconds of play the level timer must already be below 240.
            Assert.True(Manager.CurrentLevel.TimeRemaining < 240);

            // Landing on the platform to the top-right of master[0] sets VerticalGroup0 turning,
            // and the jumper ends back on master[0].
            Manager.Jumper.JumpToNextTarget(master[0].TopRight, 1.2f);
            Assert.True(Host.RunUntil(() => Group("VerticalGroup0").transform.rotation != Quaternion.identity, 4));
            Assert.True(Host.RunUntil(() => Manager.Jumper.GetCurrentCube() == master[0] && Manager.Jumper.CanJump, 8));
            // The cast throws if that side is not a springboard, which fails the test.
            var springboard = (SpringboardPlatformController)master[32].TopLeft;
            // The springboard's targets must be exactly these two cubes, in this order.
            Assert.Equal(new BaseCube[] { master[32], Group("VerticalGroup1")[0] }, springboard.TargetCubes);
            // The traveling platform now joins the connected vertical and horizontal groups.
            Assert.IsType<TravelingPlatformController>(Group("VerticalGroup1")[18].TopRight);
            Assert.Same(Group("VerticalGroup1")[18].TopRight, Group("HorizontalGroup0")[21].TopRight);

            JumpTo(master[1]);
            JumpTo(master[7]);
            JumpTo(master[14]);
            JumpTo(master[21]);
            JumpTo(master[28]);
            Manager.Jumper.JumpToNextTarget(master[28].TopRight, 1.2f);
            // The exact y == 0 test requires HorizontalGroup1 to finish its move precisely at
            // height zero.
            Assert.True(Host.RunUntil(() => Manager.Jumper.GetCurrentCube() == master[28] && Manager.Jumper.CanJump && Group("HorizontalGroup1").transform.position.y == 0, 10));
            // After the second switch the same traveling platform is shared with HorizontalGroup1
            // instead of HorizontalGroup0.
            Assert.Same(Group("VerticalGroup1")[18].TopRight, Group("HorizontalGroup1")[21].TopRight);
            Assert.Empty(Host.Exceptions);
        }

        /// <summary>Completes every cube of the level as landings would, then runs to its intermission.</summary>
        private static void CompleteTheLevel()
        {
            // Iterates a copy, so changes to the current groups while cubes complete do not
            // disturb the enumeration.
            foreach (CubeGroup group in Manager.GetCurrentCubeGroups().ToList())
            {
                // The foreach casts every cube to ScoringCube, and contact is repeated until the
                // cube reports complete, since one contact may not be enough.
                foreach (ScoringCube cube in group.Cubes)
                {
                    while (!cube.IsCubeComplete) cube.OnJumperContact();
                }
            }
            Assert.IsType<CompleteLevelState>(Manager.CurrentMonoState);
            // Waits until the Intermission object exists and the total score has moved off zero.
            Assert.True(Host.RunUntil(() => GameObject.Find("Intermission") != null && Text("TotalScoreSum") != "TOTAL SCORE 0", 10));
        }

        [Fact]
        public void TheStandardRunGoesThroughTheFiveLevelsThenWrapsFasterWithTheNextTheme()
        {
            StartStandardGame();
            int firstTheme = Manager.CurrentLevel.GenericTheme.Id;
            var scenes = new System.Collections.Generic.List<string>();
            var speeds = new System.Collections.Generic.List<float>();
            for (int level = 1; level <= 5; level++)
            {
                // The scene and the time scale are recorded at the start of each level, before it
                // is completed.
                scenes.Add(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                speeds.Add(Time.timeScale);
                Assert.Equal("LEVEL " + level, Text("LevelText"));
                CompleteTheLevel();
                Assert.StartsWith("LEVEL SCORE ", Text("LevelScoreSum"));
                session.Run("click NextButton");
                Play();
            }

            // The five levels must run in this fixed order, and the sixth must wrap back to the
            // first scene.
            Assert.Equal(new[] { "UpsideDownPyramidLevel", "StaircaseLevel", "CogLevel", "ElevatorLevel", "DoubleSwitchLevel" }, scenes);
            Assert.Equal("UpsideDownPyramidLevel", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal("LEVEL 6", Text("LevelText"));
            // Zip pairs each speed with the next one; for speeds 1, 1.1 and 1.2 the pairs are (1,
            // 1.1) and (1.1, 1.2), both rising, so the speed must increase strictly from level to
            // level.
            Assert.True(speeds.Zip(speeds.Skip(1), (a, b) => b > a).All(faster => faster));
            Assert.True(Time.timeScale > speeds.Last());
            // Three themes: the sixth level has the third.
            Assert.NotEqual(firstTheme, Manager.CurrentLevel.GenericTheme.Id);
            foreach (string level in new[] { "STAIRCASE", "COG", "ELEVATOR", "DOUBLE_SWITCH" })
            {
                // Each of the four levels after the first must report progress 100 for its
                // achievement id.
                Assert.Equal(100, GooglePlayGames.PlayGamesPlatform.Instance.Progress("ACHIEVEMENT_ID_" + level + "_LEVEL"));
            }
        }

        [Fact]
        public void EveryGameOfARunStartsWithTheSameThemeAndARetryKeepsTheSpeed()
        {
            StartStandardGame();
            int firstTheme = Manager.CurrentLevel.GenericTheme.Id;
            CompleteTheLevel();
            session.Run("click NextButton");
            Play();
            float speed = Time.timeScale;
            // The second level is lost on time, so the Next click here retries it rather than
            // advancing.
            RunOutOfTime();
            session.Run("click NextButton");
            Play();
            Assert.Equal("StaircaseLevel", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // The retry must stay on StaircaseLevel with the same time scale as the failed
            // attempt.
            Assert.Equal(speed, Time.timeScale);

            // Pausing, exiting and starting again begins a new game, which must open with the same
            // theme as the first game.
            session.Run("click PauseButton");
            session.Run("click ExitButton");
            session.Run("click StartButton");
            Play();
            Assert.Equal(firstTheme, Manager.CurrentLevel.GenericTheme.Id);
        }
}
}
