/*
 * Tests AtomMan and the slinky on training levels started through StartTrainingLevel. The spawn
 * helpers tap a fixed route until the enemy appears and the level timer is showing.
 * TakeAwayTheBomber then removes the floating bomber and its pills, so only the enemy under test
 * can harm the jumper. Each test advances the host with Host.RunUntil, which polls a condition up
 * to a time limit, and checks the jumper's death, the game state or how the enemy moves.
 */
using System.Linq;
using CubeJumper.Scripts.AtomMan;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.FloatingBomber;
using CubeJumper.Scripts.Slinky;
using CubeJumper.Scripts.States;
using UnityEngine;
using Xunit;

namespace CubeJumper.Tests
{
    /// <summary>AtomMan and the slinky, on the example's training scenes.</summary>
    public partial class LevelTests
    {
        /// <summary>HighVoltage from the menu, over an electron trigger and off it: AtomMan spawns and the timer starts.</summary>
        private AtomManMainController SpawnAtomMan()
        {
            // The five taps are a fixed route over the level's cubes. If the layout or the tap
            // order changes, AtomInstance stays null and the NotNull assertion fails.
            StartTrainingLevel(6, 7);
            foreach (var tap in new[] { "TL", "TL", "BL", "BR", "BR" }) session.Run("tap " + tap);
            AtomManMainController atom = Manager.CurrentLevel.AtomInstance;
            Assert.NotNull(atom);
            // The "TIME 0:" prefix shows that the level timer started once AtomMan appeared.
            Assert.StartsWith("TIME 0:", Text("ProgressText"));
            return atom;
        }

        private static void TakeAwayTheBomber()
        {
            // The bomber and every pill go, so no pill can kill the jumper or take a cube while
            // the enemy test runs.
            Object.Destroy(Object.FindObjectOfType<FloatingBomberMainController>().gameObject);
            foreach (var pill in Pills()) Object.Destroy(pill.gameObject);
        }

        [Fact]
        public void AtomManHopsOntoTheJumperBesideItAndShocksIt()
        {
            AtomManMainController atom = SpawnAtomMan();
            TakeAwayTheBomber();
            // The movement checks below need every electron active first, so the test waits up to
            // 3 for that.
            Assert.True(Host.RunUntil(() => atom.Electrons.All(e => e.gameObject.activeSelf), 3));
            // After the hop each electron spreads out on its own side of AtomMan's new cube.
            Assert.True(Host.RunUntil(() => atom.orbitExpandBehaviour.enabled, 10));
            // The electron's side is measured from a point half a unit above its orbit cube's
            // target. One frame later the dot product with the new offset must be positive, so the
            // electron has not swung across to the opposite side.
            Electron electron = atom.Electrons[0];
            Host.Step();
            Vector3 centre = electron.OrbitPoint.ActiveTarget.transform.position + Vector3.up * .5f;
            Vector3 side = electron.transform.position - centre;
            Host.Step();
            Assert.True(Vector3.Dot(side, electron.transform.position - centre) > 0);
            Assert.True(Host.RunUntil(() => atom.moveBehaviour.CurrentCube != Cube(7), 10));
            // The test waits until AtomMan has left Cube.7, then takes the first of its new cube's
            // four neighbours that is a scoring cube. First throws if none of them is.
            BaseCube next = atom.moveBehaviour.CurrentCube;
            // Beside it, standing still: it hops onto the jumper and shocks it.
            ScoringCube beside = new[] { next.TopLeft, next.TopRight, next.BottomLeft, next.BottomRight }.OfType<ScoringCube>().First(c => c.JumperCubeType == BaseCube.CubeType.ScoringCube);
            // The jumper is sent straight to that cube instead of through a tap, so its route does
            // not depend on the level layout.
            Manager.Jumper.JumpToNextTarget(beside);
            // The null check lets the wait also end if AtomMan is gone. The shock must leave the
            // jumper dead, in the Electricuted animation, and then reach game over.
            Assert.True(Host.RunUntil(() => atom == null || atom.Shocking, 15));
            Assert.True(Manager.Jumper.dead);
            Assert.Equal("Electricuted", Manager.Jumper.AnimationController.CurrentState);
            Assert.True(Host.RunUntil(() => Manager.CurrentMonoState is GameOverState, 10));
            // The shocked jumper is left down on the cubes, where its descent ended.
            Assert.True(Manager.Jumper.transform.position.y < beside.ActiveTarget.transform.position.y + 0.1f);
        }

        [Fact]
        public void AtomManHopsTowardTheJumper()
        {
            AtomManMainController atom = SpawnAtomMan();
            Assert.True(Host.RunUntil(() => atom.Electrons.All(e => e.gameObject.activeSelf), 3));
            ScoringCube jumperCube = (ScoringCube)Manager.Jumper.GetCurrentCube();
            atom.moveBehaviour.CurrentCube = (ScoringCube)jumperCube.TopLeft;

            // The move is asked for directly with 1f, rather than waiting for AtomMan's own
            // timing. Starting one cube off, it must pick the jumper's cube as its target.
            atom.OnMoveToTarget(1f);

            Assert.Same(jumperCube, atom.moveBehaviour.TargetCube);
        }

        [Fact]
        public void HighVoltageIsWonBySurvivingFromTheFirstElectron()
        {
            AtomManMainController atom = SpawnAtomMan();
            TakeAwayTheBomber();
            // With AtomMan destroyed nothing can shock the jumper, so the level has to be won by
            // the timer alone within 32.
            Object.Destroy(atom.gameObject);

            Assert.True(Host.RunUntil(() => Manager.CurrentMonoState is CompleteLevelState, 32));
            Assert.False(Manager.Jumper.dead);
        }

        /// <summary>SlinkyOnTheHunt from the menu, along the top edge over the slinky triggers until one comes out.</summary>
        private SlinkyMainController SpawnSlinky()
        {
            StartTrainingLevel(7, 8);
            TakeAwayTheBomber();
            foreach (var tap in new[] { "TL", "TL", "TL", "TL" })
            {
                // The loop stops at the first tap that brings out a slinky, so the jumper moves no
                // further once the slinky exists.
                session.Run("tap " + tap);
                if (Manager.CurrentLevel.SlinkyInstance != null) break;
            }
            Assert.NotNull(Manager.CurrentLevel.SlinkyInstance);
            Assert.StartsWith("TIME 0:", Text("ProgressText"));
            return Manager.CurrentLevel.SlinkyInstance;
        }

        [Fact]
        public void TheSlinkyComesOutOntoAScoringCubeAndHuntsTheJumperDown()
        {
            SlinkyMainController slinky = SpawnSlinky();
            // The SlinkingBehaviour's TargetCube is the cube the slinky first comes out onto.
            BaseCube first = slinky.GetComponent<SlinkingBehaviour>().TargetCube;
            Assert.Equal(BaseCube.CubeType.ScoringCube, first.JumperCubeType);

            // The jumper is left standing still, so the slinky must reach it and kill it within
            // 20.
            Assert.True(Host.RunUntil(() => Manager.Jumper.dead, 20));
            Assert.True(Host.RunUntil(() => Manager.CurrentMonoState is GameOverState, 10));
        }

        [Fact]
        public void TheUprightSlinkyArcsStraightOverToItsCube()
        {
            SlinkyMainController slinky = SpawnSlinky();
            var slink = slinky.GetComponent<SlinkingBehaviour>();
            Vector3 from = slink.StartCube.transform.position, to = slink.TargetCube.transform.position;
            float farthest = 0, highest = float.MinValue;
            // Every frame the test records the head's sideways distance from the start-to-target
            // line and its greatest height. It stops when SlinkingBehaviour disables itself at the
            // end of the arc. The result is ignored, so a timeout still leads to the checks below.
            Host.RunUntil(() =>
            {
                Vector3 head = slinky.transform.position;
                farthest = System.Math.Max(farthest, DistanceFromLine(head, from, to));
                highest = System.Math.Max(highest, head.y);
                return !slink.enabled;
            }, 5);

            // The arc may stray less than half a unit sideways and must rise more than 2 above the
            // start cube.
            Assert.True(farthest < 0.5f, farthest.ToString());
            Assert.True(highest > from.y + 2, highest.ToString());
        }

        /// <summary>Starts the slinky trigger's spawn, as the jumper's landing elsewhere would.</summary>
        private static void RaiseSlinky(ScoringCube trigger)
        {
            // The private SpawnSlinky is invoked through reflection. If it is renamed, GetMethod
            // returns null and the call throws.
            typeof(ScoringCube).GetMethod("SpawnSlinky", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(trigger, null);
        }

        /// <summary>How far the point lies from the line through a and b, seen from above.</summary>
        private static float DistanceFromLine(Vector3 point, Vector3 a, Vector3 b)
        {
            // Both vectors drop their y part, so the distance is measured in the XZ plane.
            // Subtracting the part of the offset along the line leaves the perpendicular part.
            // Example: a=(0,0,0), b=(2,5,0) and point=(1,9,1) give along=(1,0,0) and
            // offset=(1,0,1); the remainder (0,0,1) has length 1.
            Vector3 along = Vector3.Scale(b - a, new Vector3(1, 0, 1)).normalized;
            Vector3 offset = Vector3.Scale(point - a, new Vector3(1, 0, 1));
            return (offset - along * Vector3.Dot(offset, along)).magnitude;
        }

        [Fact]
        public void SlinkyOnTheHuntIsWonBySurvivingFromTheFirstSlinky()
        {
            SlinkyMainController slinky = SpawnSlinky();
            Object.Destroy(slinky.gameObject);

            // With the slinky destroyed, only surviving the timer can win the level, within 22.
            Assert.True(Host.RunUntil(() => Manager.CurrentMonoState is CompleteLevelState, 22));
            Assert.False(Manager.Jumper.dead);

            // Once the level is won, a slinky trigger raises no cube.
            ScoringCube trigger = Manager.ActiveGroup.Cubes.First(c => c.CanSpawnSlinky);
            // First throws if no cube in the active group can spawn a slinky. The cube's position
            // is kept to check that it never rises.
            Vector3 at = trigger.transform.position;
            RaiseSlinky(trigger);
            Host.RunSeconds(1);
            Assert.Equal(at, trigger.transform.position);
            // A second of play after the spawn must leave the cube where it was and record no
            // exceptions in the host.
            Assert.Empty(Host.Exceptions);
        }
    }
}
