using System.Linq;
using CubeJumper.Scripts.Blackhole;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Level;
using CubeJumper.Scripts.Slinky;
using CubeJumper.Scripts.States;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace CubeJumper.Tests
{
    /// <summary>The never-ending vortex, on the example's NeverEndingLevel scene.</summary>
    public partial class LevelTests
    {
        private static NeverEndingVortexLevelController Vortex { get { return (NeverEndingVortexLevelController)Manager.CurrentLevel; } }

        private static Transform BlackHole { get { return Vortex.BlackholeTransform; } }

        /// <summary>NeverEnding from the menu, with the main game unlocked: 1 life, on the first flight.</summary>
        private void StartNeverEnding()
        {
            OpenMenu(3);
            session.Run("click NeverEndingButton");
            Assert.Equal("NeverEndingLevel", SceneManager.GetActiveScene().name);
            Play();
            Assert.Equal(1, Manager.Lives);
        }

        /// <summary>Completes the jumper's flight as landings would, then rides its platform to the next flight's cube 3.</summary>
        private static NeverEndingCubeGroup ClimbAFlight()
        {
            var flight = (NeverEndingCubeGroup)Manager.ActiveGroup;
            foreach (ScoringCube cube in flight.Cubes)
            {
                while (!cube.IsCubeComplete) cube.OnJumperContact();
            }
            JumpTo(flight[18]);
            Assert.True(Host.RunUntil(() => flight[18].TopLeft == flight.TravelingPlatform, 4));
            var next = Vortex.GetNextCubeGroup();
            Manager.Jumper.JumpToNextTarget(flight.TravelingPlatform);
            Assert.True(Host.RunUntil(() => Manager.Jumper.GetCurrentCube() == next[3] && Manager.Jumper.CanJump, 10));
            return next;
        }

        [Fact]
        public void FlightsAreClimbedOneAfterAnotherAndTheOldOneFallsIntoTheBlackHole()
        {
            StartNeverEnding();
            Assert.Equal("FLIGHT LEVEL 1", Text("SpecialMessage"));
            Assert.Equal("Flight.0", Manager.ActiveGroup.name);
            // Even flights get slinky spawns, odd ones electrons.
            Assert.Contains(Manager.ActiveGroup.Cubes, c => c.IsSlinkySpawnTrigger);
            Assert.DoesNotContain(Manager.ActiveGroup.Cubes, c => c.IsElectronSpawnTrigger);
            Color firstSides = Manager.ActiveGroup[0].OriginalSideColor;

            NeverEndingCubeGroup second = ClimbAFlight();
            Assert.Equal("Flight.1", second.name);
            Assert.Equal(8, Manager.ActiveGroup[3].transform.position.y, 1);
            Assert.Contains(second.Cubes, c => c.IsElectronSpawnTrigger);
            Assert.DoesNotContain(second.Cubes, c => c.IsSlinkySpawnTrigger);
            Assert.True(Host.RunUntil(() => Text("SpecialMessage") == "FLIGHT LEVEL 2", 4));
            Assert.NotEqual(firstSides, second[0].OriginalSideColor);
            // The bomber has moved on to a stopping point beside the new flight.
            Assert.True(Host.RunUntil(() => Vortex.BomberInstance.transform.position.y > 8, 10));

            // The first flight is torn away into the black hole; its platform falling in adds the
            // fourth flight in its slot, 8 above the third.
            Assert.True(Host.RunUntil(() => Vortex.Groups[0].name == "Flight.3", 15));
            Assert.Equal(24, Vortex.Groups[0].transform.position.y);
            Assert.Null(GameObject.Find("Flight.0"));
            Assert.Same(Vortex.Groups[2], Vortex.GetNextCubeGroup());

            ClimbAFlight();
            Assert.True(Host.RunUntil(() => Text("SpecialMessage") == "FLIGHT LEVEL 3", 4));
            Assert.Same(Vortex.Groups[0], Vortex.GetNextCubeGroup());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheBlackHoleRisesFasterBelowAFarFlightAndDuringTheClimb()
        {
            StartNeverEnding();
            // 16 below the jumper's flight it runs at double speed.
            BlackHole.position = new Vector3(0, -16, 0);
            Host.RunSeconds(1);
            float far = Vortex.BlackholeSpeed;
            Assert.Equal(-16 + far * 10, BlackHole.position.y, 1);

            // While the platform carries the jumper, ten times the base speed holds until the new
            // theme has blended in.
            Vortex.OnTravelingPlatformStarted(2f);
            Host.RunSeconds(1);
            Assert.Equal(far * 5, Vortex.BlackholeSpeed);
            Host.RunSeconds(1.5f);
            Assert.Equal(far, Vortex.BlackholeSpeed);

            // Within 5 of the flight, it runs at the base speed.
            BlackHole.position = new Vector3(0, -4, 0);
            Host.Step();
            Assert.Equal(far / 2, Vortex.BlackholeSpeed);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void WallSegmentsLeapfrogTheRisingBlackHoleInTurn()
        {
            StartNeverEnding();
            Transform[] walls = Vortex.WallTransforms;
            float[] heights = walls.Select(w => w.position.y).ToArray();
            // Past the top segment, the bottom one jumps a segment above the top one, then the next.
            BlackHole.position = new Vector3(0, heights[2] + 1, 0);
            Host.Step();
            Assert.Equal(heights[2] + 16, walls[0].position.y);
            Assert.Equal(heights[1], walls[1].position.y);
            BlackHole.position = new Vector3(0, walls[0].position.y + 1, 0);
            Host.Step();
            Assert.Equal(heights[2] + 32, walls[1].position.y);
            BlackHole.position = new Vector3(0, walls[1].position.y + 1, 0);
            Host.Step();
            Assert.Equal(heights[2] + 48, walls[2].position.y);
        }

        [Fact]
        public void TheRisingBlackHoleTearsTheFlightAwayAndConsumesTheJumper()
        {
            StartNeverEnding();
            var flight = (NeverEndingCubeGroup)Manager.ActiveGroup;
            // Within the outer horizon the cubes shake.
            BlackHole.position = new Vector3(0, -11, 0);
            Assert.True(Host.RunUntil(() => flight.Cubes.Cast<NeverEndingScoringCube>().Any(c => c.IsShaking), 2));
            // A slinky comes out of the top step.
            ScoringCube trigger = flight.Cubes.First(c => c.CanSpawnSlinky);
            RaiseSlinky(trigger);
            Assert.True(Host.RunUntil(() => Vortex.SlinkyInstance != null, 6));
            var slinky = Vortex.SlinkyInstance;

            // The black hole climbs to the flight and tears it away, the slinky and the jumper
            // with it.
            BlackHole.position = new Vector3(0, -5, 0);
            Assert.True(Host.RunUntil(() => Manager.CurrentMonoState is GameOverState, 30));
            Assert.True(Host.RunUntil(() => slinky == null, 10));
            Assert.Equal("FallingBackwards", Manager.Jumper.AnimationController.CurrentState);
            Assert.True(((NeverEndingScoringCube)flight[0]).HasBeenRippedAway);
            Assert.True(BlackHole.GetComponent<BlackHoleController>().HasJumperBeenConsumed);
            Assert.Equal(0, Manager.Lives);
            // What reached the singularity exploded there.
            Assert.NotNull(Object.FindObjectOfType<DestructableCube>());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void ASlinkyWhoseNextCubeIsTornAwayWhileItTurnsFallsWithoutSlinkingOntoIt()
        {
            StartNeverEnding();
            TakeAwayTheBomber();
            ScoringCube trigger = Manager.ActiveGroup.Cubes.First(c => c.CanSpawnSlinky);
            RaiseSlinky(trigger);
            Assert.True(Host.RunUntil(() => Vortex.SlinkyInstance != null, 6));
            var slinky = Vortex.SlinkyInstance;
            var turn = slinky.GetComponent<RotateToTargetBehaviour>();
            // The jumper steps aside, so the slinky has to turn on its way down.
            JumpTo(Manager.ActiveGroup[1]);
            Assert.True(Host.RunUntil(() => turn.enabled, 20));

            // Its next cube is torn away while it turns toward it.
            var next = (NeverEndingScoringCube)Manager.ActiveGroup.Cubes.First(c => c.ActiveTarget.transform.position == turn.LookAtTarget);
            next.RipAwayIntoEventHorizon();
            var slink = slinky.GetComponent<SlinkingBehaviour>();
            var horizon = slinky.GetComponent<SlinkyEventHorizonBehaviour>();
            Assert.True(Host.RunUntil(() => horizon.enabled || slink.enabled, 10));
            Assert.True(horizon.enabled);
            Assert.False(slink.enabled);
        }

        [Fact]
        public void AJumperFallingOffItsArrivalCubeIsNotCarriedByThePlatformFallingAway()
        {
            StartNeverEnding();
            NeverEndingCubeGroup next = ClimbAFlight();
            // Straight off the front of cube 3, the pulled jumper overtakes the platform it came on.
            Manager.Jumper.JumpToNextTarget(next[3].BottomRight);
            Assert.True(Host.RunUntil(() => Manager.CurrentMonoState is GameOverState, 30));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AnAdContinuesOnTheRebuiltFlightWithTheScoreOfTheLastFlight()
        {
            StartNeverEnding();
            ClimbAFlight();
            // The first flight's 22 cubes, then more on the second.
            int afterFirstFlight = 22 * 10;
            JumpTo(Manager.ActiveGroup[2]);
            Assert.Equal(afterFirstFlight + 20, Manager.TotalScore.GetTotalScore());
            UnityEngine.Monetization.Monetization.SetReady("rewardedVideo", UnityEngine.Monetization.ShowResult.Finished);
            // Off the side into the void: the fall ends in the black hole.
            Manager.Jumper.JumpToNextTarget(Manager.ActiveGroup[0].TopRight);
            Assert.True(Host.RunUntil(() => GameObject.Find("WatchAdDialog") != null, 30));

            session.Run("click YesButton");
            Assert.Equal(1, Manager.Lives);
            Assert.Equal(afterFirstFlight, Manager.TotalScore.GetTotalScore());
            Assert.Equal(afterFirstFlight, Vortex.LevelScore.GetTotalScore());
            Assert.Equal("Flight.1", Vortex.Groups[1].name);
            Assert.Same(Vortex.Groups[1], Manager.ActiveGroup);
            Assert.Equal(Vortex.Groups[1].transform.position.y - 16, BlackHole.position.y, 1);
            Play();
            Assert.Same(Vortex.Groups[1][0], Manager.Jumper.GetCurrentCube());

            // The black hole now rises off the vortex's axis, and still the platform that climbs
            // on falls into its singularity and a flight is added.
            ClimbAFlight();
            Assert.True(Host.RunUntil(() => Vortex.Groups[1].name == "Flight.4", 15));
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void WithNoAdTheGameEndsAndQuitPostsTheNeverEndingScore()
        {
            StartNeverEnding();
            Manager.Jumper.JumpToNextTarget(Manager.ActiveGroup[0].TopRight);
            Assert.True(Host.RunUntil(() => GameObject.Find("Intermission") != null, 30));
            Assert.Equal("GAME OVER", Text("LevelCompleteTitle"));

            session.Run("click NextButton");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal(new long[] { 10 }, GooglePlayGames.PlayGamesPlatform.Instance.Scores["LEADERBOARD_ID_NEVER_ENDING_HIGH_SCORE"]);
        }
    }
}
