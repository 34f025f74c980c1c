/*
 * Tests the floating bomber, its pills and the rascals on training levels 4–5 and 8–9. Helpers
 * find cubes by their "Cube.N" object names and find the live bomber and pills. Cube Occupant is
 * checked as bit flags of CubeOccupantType. The tests change manager counters such as PillCount
 * directly, or set flags by hand, to force the cases they need. The host then runs until the
 * expected state or time limit.
 */
using System.Linq;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.FloatingBomber;
using CubeJumper.Scripts.Pill;
using CubeJumper.Scripts.Rascal;
using CubeJumper.Scripts.States;
using UnityEngine;
using Xunit;

namespace CubeJumper.Tests
{
    /// <summary>The floating bomber's pills and rascals, on the example's training scenes.</summary>
    public partial class LevelTests
    {
        /// <summary>
        /// GameObject.Find returns null when no object has that name, and then GetComponent throws.
        /// </summary>
        private static ScoringCube Cube(int index) { return GameObject.Find("Cube." + index).GetComponent<ScoringCube>(); }

        private static FloatingBomberMainController Bomber() { return Object.FindObjectOfType<FloatingBomberMainController>(); }

        private static PillMainController[] Pills() { return Object.FindObjectsOfType<PillMainController>(); }

        [Fact]
        public void TheBomberFiresAtATopEdgeCubeAndASkippedCycleDoesNotStopIt()
        {
            StartTrainingLevel(4, 5);
            Assert.True(Host.RunUntil(() => Pills().Length > 0, 10));
            // The first pill's JumpBehaviour target must be a bomber target in the active group.
            // The "as" cast gives null for a cube that is not a ScoringCube, and the next line
            // then throws.
            ScoringCube target = Pills()[0].GetComponent<CubeJumper.Scripts.Pill.JumpBehaviour>().TargetCube as ScoringCube;
            Assert.True(target.IsBomberTarget);
            Assert.Same(Manager.ActiveGroup, target.Group);

            // Two pills out: the cycles go on without firing, and fire again once they are gone.
            Manager.PillCount += 2;
            // The count is taken after PillCount was raised. Waiting for it to pass cycles + 1
            // means at least two more cycles run without firing.
            int cycles = Manager.FloatingBomberShotCount;
            Assert.True(Host.RunUntil(() => Manager.FloatingBomberShotCount > cycles + 1, 20));
            Manager.PillCount -= 2;
            int pills = Pills().Length;
            // Once the extra count is taken back, the pill total must grow again.
            Assert.True(Host.RunUntil(() => Pills().Length > pills, 10));
        }

        [Fact]
        public void APillHopsDownTheGroupAndKillsTheJumperItReaches()
        {
            StartTrainingLevel(4, 5);
            // The test waits for a pill that has landed, which is one whose StartCube is set.
            Assert.True(Host.RunUntil(() => Pills().Any(p => p.GetComponent<CubeJumper.Scripts.Pill.JumpBehaviour>().StartCube != null), 10));
            var hop = Pills()[0].GetComponent<CubeJumper.Scripts.Pill.JumpBehaviour>();
            BaseCube landed = hop.StartCube;
            // The landed cube's Occupant must carry the Pill bit.
            Assert.True((landed.Occupant & (int)CubeOccupantType.Pill) != 0);
            // The wait also ends if the pill is gone. A live pill's next cube must be one of the
            // landed cube's two bottom neighbours.
            Assert.True(Host.RunUntil(() => hop == null || hop.StartCube != landed, 3));
            if (hop != null) Assert.Contains(hop.StartCube ?? hop.TargetCube, new[] { landed.BottomLeft, landed.BottomRight });

            // Standing still on the top edge, a pill lands on the jumper: the training game ends.
            Assert.True(Host.RunUntil(() => Manager.CurrentMonoState is GameOverState, 40));
            Assert.IsType<GameOverState>(Manager.CurrentMonoState);
            // Two frames after game over, no pill may remain and the host must have recorded no
            // exceptions.
            Host.Step(2);
            Assert.Empty(Pills());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void LookOutFromAboveIsWonBySurvivingItsTime()
        {
            OpenMenu(4);
            foreach (var step in new[] { "click TrainingButton", "click TrainingLevel5", "wait 6" }) session.Run(step);
            // Six seconds in, the timer reads 0:29. The waits that follow add 13 + 0.5 + 16 = 29.5
            // seconds, just past what remained.
            Assert.Equal("TIME 0:29", Text("ProgressText"));
            foreach (var step in new[] { "wait 13", "tap BL", "wait 0.5", "tap TL", "wait 16" }) session.Run(step);

            Assert.IsType<CompleteLevelState>(Manager.CurrentMonoState);
            Assert.False(Manager.Jumper.dead);
        }

        /// <summary>StompThatRascal until its first rascal is out on Cube.6, the jumper beside it on Cube.3.</summary>
        private void HatchTheFirstRascal()
        {
            StartTrainingLevel(8, 9);
            // The rascal pill must land on Cube.6 first, with both of that cube's guard barriers
            // marked.
            Assert.True(Host.RunUntil(() => (Cube(6).Occupant & (int)CubeOccupantType.RascalPill) != 0, 10));
            Assert.True(Cube(6).TopLeftBarrier.IsRascalGuard && Cube(6).BottomRightBarrier.IsRascalGuard);
            // One tap, then a wait of up to 5 for the rascal itself, with the count at 1.
            session.Run("tap TL");
            Assert.True(Host.RunUntil(() => Object.FindObjectOfType<RascalMainController>() != null, 5));
            Assert.Equal(1, Manager.RascalCount);
        }

        [Fact]
        public void AJumpOntoARascalStompsIt()
        {
            HatchTheFirstRascal();
            // From Cube.3 a TL tap lands on Cube.6, where the rascal stands.
            session.Run("tap TL");

            Assert.Same(Cube(6), Manager.Jumper.GetTargetCube());
            Assert.False(Manager.Jumper.dead);
            Assert.Null(Object.FindObjectOfType<RascalMainController>());
            Assert.Equal(0, Manager.RascalCount);
            Assert.Equal(1, Manager.CurrentLevel.LevelScore.RascalStomp);
            Assert.Equal("1/3 RASCALS STOMPED", Text("ProgressText"));
            Assert.Equal(55, Manager.TotalScore.GetTotalScore());
        }

        [Fact]
        public void StompThatRascalIsCompletedByItsThirdStomp()
        {
            HatchTheFirstRascal();
            // Starting the count at 2 makes this stomp the third, which meets the 3/3 goal.
            Manager.CurrentLevel.LevelScore.RascalStomp = 2;
            session.Run("tap TL");

            Assert.Equal("3/3 RASCALS STOMPED", Text("ProgressText"));
            Assert.IsType<CompleteLevelState>(Manager.CurrentMonoState);
            Assert.True(Host.RunUntil(() => GameObject.Find("RascalsStompedRow") != null, 8));
        }

        [Fact]
        public void ARascalLandingOnACompletedCubeTakesBackItsCountAndScore()
        {
            HatchTheFirstRascal();
            TakeAwayTheBomber();
            // Round the rascal's far side to Cube.1, out of reach of the completed Cube.5 beside it.
            foreach (var tap in new[] { "BL", "BL", "BR", "TR" }) session.Run("tap " + tap);
            // The jumper must end on Cube.1. The completed count and cube score are recorded
            // before the rascal moves.
            Assert.Equal("Cube.1", JumperCube());
            int completed = Manager.CurrentLevel.CompletedCubeCount;
            int score = Manager.CurrentLevel.LevelScore.TotalCubeScore;

            // The score must be exactly 10 lower at the moment the completed count first drops.
            Assert.True(Host.RunUntil(() => Manager.CurrentLevel.CompletedCubeCount < completed, 15));
            Assert.Equal(score - 10, Manager.CurrentLevel.LevelScore.TotalCubeScore);
        }

        [Fact]
        public void ABomberShotWhileARascalIsOutIsAPill()
        {
            HatchTheFirstRascal();
            // Any pill that is not a RascalSpawnPillMainController counts as a plain pill from the
            // bomber.
            Assert.True(Host.RunUntil(() => Pills().Any(p => !(p is RascalSpawnPillMainController)), 10));
            Assert.Equal(FloatingBomberShotType.Pill, Bomber().CurrentShotType);
        }

        [Fact]
        public void ARascalBoxedInStaysAndACleanUpLeavesNoRascalCounted()
        {
            HatchTheFirstRascal();
            var rascal = Object.FindObjectOfType<RascalMainController>();
            // Every other cube taken: no step, no void, no cube to head for.
            foreach (ScoringCube cube in Manager.ActiveGroup.Cubes.Where(c => c != Cube(6))) cube.Occupant |= (int)CubeOccupantType.PowerUp;
            // The |= sets the PowerUp bit on every other cube and keeps the bits already there.
            // The rascal must run 2 seconds without exceptions and stay on Cube.6.
            Host.RunSeconds(2);
            Assert.Empty(Host.Exceptions);
            Assert.Same(Cube(6), rascal.Group[rascal.CurrentCubeIndex]);

            Manager.CurrentLevel.CleanUpLevel();
            // CleanUpLevel is given two frames before the checks that no rascal object and no
            // rascal count remain.
            Host.Step(2);
            Assert.Null(Object.FindObjectOfType<RascalMainController>());
            Assert.Equal(0, Manager.RascalCount);
        }
    
        [Fact]
        public void APillLandingOnAMovingGroupWaitsForItToStop()
        {
            StartTrainingLevel(4, 5);
            Assert.True(Host.RunUntil(() => Pills().Length > 0, 10));
            var hop = Pills()[0].GetComponent<CubeJumper.Scripts.Pill.JumpBehaviour>();
            // IsMoving is set by hand. For 5 seconds the pill must wait where it landed, with
            // StartCube still its target.
            hop.TargetCube.Group.IsMoving = true;
            Host.RunSeconds(5);
            Assert.Empty(Host.Exceptions);
            Assert.Same(hop.TargetCube, hop.StartCube);

            // Once the group stops, it hops on: down a cube, or off the group.
            hop.TargetCube.Group.IsMoving = false;
            // After the group stops, the pill either hops again with its behaviour enabled, or
            // falls with a non-kinematic Rigidbody.
            Assert.True(Host.RunUntil(() => hop.enabled || !hop.GetComponent<Rigidbody>().isKinematic, 2));
        }
}
}
