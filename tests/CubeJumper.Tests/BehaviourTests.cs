/*
 * Tests the timed behaviour base classes through small subclasses that record every progress value
 * passed to TimedUpdate or to a stage function, and count OnComplete calls. Each test adds one of
 * them to a new GameObject and starts it. It then advances the host with RunSeconds or Step and
 * checks the recorded values, the completion count and whether the component disabled itself.
 * IRecorder gives the three single-stage subclasses one shape, so a single theory can drive them
 * all.
 */
using System.Collections.Generic;
using System.Linq;
using DormeNix.Common.Behaviours;
using DormeNix.Common.Behaviours.Movement;
using UnityEngine;
using Xunit;

namespace CubeJumper.Tests
{
    public class BehaviourTests : EngineTest
    {
        /// <summary>
        /// A common view of Timed, LateTimed and Smooth, so the theory can cast whichever type it
        /// adds.
        /// </summary>
        public interface IRecorder
        {
            List<float> Seen { get; }
            int Completes { get; }
            void Begin(float totalTime);
        }

        public class Timed : TimedBehaviour<Transform>, IRecorder
        {
            public List<float> Seen { get; } = new List<float>();
            public int Completes { get; private set; }
            /// <summary>
            /// TotalTime is set before StartBehaviour, so each run uses the length passed in.
            /// </summary>
            public void Begin(float totalTime) { TotalTime = totalTime; StartBehaviour(); }
            protected override void TimedUpdate(float pct) { Seen.Add(pct); }
            protected override void OnComplete() { Completes++; }
            protected override void OnStartBehaviour() { }
        }

        public class LateTimed : LateTimedBehaviour<Transform>, IRecorder
        {
            public List<float> Seen { get; } = new List<float>();
            public int Completes { get; private set; }
            public void Begin(float totalTime) { TotalTime = totalTime; StartBehaviour(); }
            protected override void TimedUpdate(float pct) { Seen.Add(pct); }
            protected override void OnComplete() { Completes++; }
            protected override void OnStartBehaviour() { }
        }

        public class Smooth : SmoothTimedBehaviour<Transform>, IRecorder
        {
            public List<float> Seen { get; } = new List<float>();
            public int Completes { get; private set; }
            public void Begin(float totalTime) { TotalTime = totalTime; StartBehaviour(); }
            protected override void TimedUpdate(float pct) { Seen.Add(pct); }
            protected override void OnComplete() { Completes++; }
            protected override void OnStartBehaviour() { }
        }

        public class Staged : StateTimedBehaviour<Transform>
        {
            /// <summary>
            /// Each list collects the progress values of one stage. Their Add methods are passed
            /// straight in as the stage functions.
            /// </summary>
            public readonly List<float> First = new List<float>(), Second = new List<float>();
            public int Completes;
            /// <summary>
            /// Two stages of 0.3 each, the first driven from Update and the second from LateUpdate.
            /// The test expects them to run in array order.
            /// </summary>
            protected override StateFunction[] CreateStateFunctions()
            {
                return new[]
                {
                    new StateFunction { Function = First.Add, TotalTime = 0.3f, FunctionType = StateFunctionType.Update },
                    new StateFunction { Function = Second.Add, TotalTime = 0.3f, FunctionType = StateFunctionType.LateUpdate }
                };
            }
            protected override void OnStartBehaviour() { }
            protected override void OnComplete() { Completes++; }
        }

        public class Repeating : WhileBehaviour<Transform>
        {
            /// <summary>
            /// Remaining starts at 3, so the first round gives 3 updates. The restart from
            /// completion sets 2, for 5 updates and 2 completions in all.
            /// </summary>
            public int Updates, Completes, Remaining = 3;
            public override void WhileUpdate() { Updates++; Remaining--; }
            protected override void OnStartBehaviour() { }
            /// <summary>
            /// The Completes == 1 guard restarts only once. The second completion would otherwise
            /// restart again with Remaining = 2, and the behaviour would never stop.
            /// </summary>
            protected override void OnComplete()
            {
                // Runs a second round from its own completion.
                if (++Completes == 1) { Remaining = 2; StartBehaviour(() => Remaining > 0); }
            }
        }

        [Theory]
        [InlineData(typeof(Timed))]
        [InlineData(typeof(LateTimed))]
        [InlineData(typeof(Smooth))]
        public void TimedBehavioursRiseToOneCompleteOnceAndRestartTheirClock(System.Type type)
        {
            // AddComponent takes the Type from the theory data. The cast works because all three
            // types implement IRecorder.
            var behaviour = (IRecorder)new GameObject("Timed").AddComponent(type);
            behaviour.Begin(0.5f);
            // One second is twice the 0.5 total, so the run has surely finished.
            Host.RunSeconds(1f);

            // The last value must be exactly 1. Zip pairs each value with the next one, so the
            // sequence must never fall.
            Assert.Equal(1f, behaviour.Seen.Last());
            Assert.True(behaviour.Seen.Zip(behaviour.Seen.Skip(1), (a, b) => a <= b).All(x => x));
            Assert.Equal(1, behaviour.Completes);
            Assert.False(((Behaviour)behaviour).enabled);

            // Calling Begin again 0.3 into a run restarts its clock. At 0.3 after the restart, 0.3
            // < 0.5, so the count is still 1. After another 0.3, 0.6 ≥ 0.5, and the second
            // completion arrives.
            behaviour.Begin(0.5f);
            Host.RunSeconds(0.3f);
            behaviour.Begin(0.5f);
            Host.RunSeconds(0.3f);
            Assert.Equal(1, behaviour.Completes);
            Host.RunSeconds(0.3f);
            Assert.Equal(2, behaviour.Completes);
        }

        [Fact]
        public void SmoothTimedEasesIn()
        {
            var smooth = new GameObject("Smooth").AddComponent<Smooth>();
            smooth.Begin(1f);
            Host.RunSeconds(0.25f);
            // Linear progress would read 0.25 at a quarter of the time. An eased start must read
            // between 0.01 and 0.15.
            Assert.InRange(smooth.Seen.Last(), 0.01f, 0.15f);
        }

        [Fact]
        public void StateTimedRunsEachUpdateAndLateUpdateStageToOneThenCompletes()
        {
            var staged = new GameObject("Staged").AddComponent<Staged>();
            staged.StartBehaviour();
            // One second covers both 0.3 stages in turn.
            Host.RunSeconds(1f);

            Assert.Equal(1f, staged.First.Last());
            // The LateUpdate stage starts from its own progress, not the first stage's 1.
            Assert.True(staged.Second.First() < 1f);
            // Both stages must end at exactly 1, with one completion, and the component disables
            // itself.
            Assert.Equal(1f, staged.Second.Last());
            Assert.Equal(1, staged.Completes);
            Assert.False(staged.enabled);
        }

        [Fact]
        public void WhileBehaviourCanRestartFromItsCompletion()
        {
            var repeating = new GameObject("Repeating").AddComponent<Repeating>();
            repeating.StartBehaviour(() => repeating.Remaining > 0);
            // Ten steps is more than the 5 updates the two rounds need. The rest of the steps
            // prove that nothing runs after the second completion.
            Host.Step(10);

            Assert.Equal(5, repeating.Updates);
            Assert.Equal(2, repeating.Completes);
            Assert.False(repeating.enabled);
        }
    }
}
