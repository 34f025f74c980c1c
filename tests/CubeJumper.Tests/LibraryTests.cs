/*
 * Exercises the shared library pieces the game builds on, one fact per component: the event bus,
 * the game manager's two state stacks, the object pooler, the node graph's path search, Bézier
 * curves, trajectory solving, SVG rasterising, theme colours and the level XML serializer. Each
 * test runs on the EngineTest base and uses its Host to step frames and load registered scenes.
 * Tests that touch static state reset it first (PlainFirst.Exits) or put it back in a finally
 * block (the current culture), so they do not leak into one another.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using CubeJumper.Scripts.LevelXml;
using CubeJumper.Scripts.Theme;
using DormeNix.Common.Events;
using DormeNix.Common.GameManager;
using DormeNix.Common.Graphing;
using DormeNix.Common.Math.Curves;
using DormeNix.Common.Math.Trajectory;
using DormeNix.Common.Optimized;
using DormeNix.Common.Svg;
using UnityEngine;
using Xunit;

namespace CubeJumper.Tests
{
    public class LibraryTests : EngineTest
    {
        /// <summary>
        /// A concrete manager type, so the generic GameManagerController can be added as a
        /// component; it adds no members.
        /// </summary>
        public class TestManager : GameManagerController<TestManager> { }
        /// <summary>
        /// Two empty MonoState types give SetMonoState distinct types to create; each comes with a
        /// GameObject whose active flag shows whether the state is shown.
        /// </summary>
        public class FirstState : MonoState { }
        public class SecondState : MonoState { }

        /// <summary>
        /// A plain IState with no GameObject; the static Exits counter records ExitState calls, so
        /// a test can tell whether this state, rather than the one above it, was exited.
        /// </summary>
        public class PlainFirst : IState
        {
            public static int Exits;
            public GameObject GetGameObject() { return null; }
            public void EnterState() { }
            public void ExitState() { Exits++; }
            public IState StateInstance() { return this; }
            public void SetActive(bool active) { }
        }

        /// <summary>
        /// A second plain state with no side effects, stacked above PlainFirst.
        /// </summary>
        public class PlainSecond : IState
        {
            public GameObject GetGameObject() { return null; }
            public void EnterState() { }
            public void ExitState() { }
            public IState StateInstance() { return this; }
            public void SetActive(bool active) { }
        }

        [Fact]
        public void EventManagerDeliversUntilUnsubscribed()
        {
            int heard = 0;
            // Subscribe returns a token that UnSubscribe needs to remove the handler; the first
            // Publish raises heard to 1 and the second must find no handler, so the count stays 1.
            var token = EventManager.Subscribe(7, () => heard++);
            EventManager.Publish(7);
            EventManager.UnSubscribe(7, token);
            EventManager.Publish(7);
            Assert.Equal(1, heard);
        }

        [Fact]
        public void ExitMonoStateBringsBackAndShowsThePreviousState()
        {
            // The manager is a component, so it needs a GameObject to live on.
            var manager = new GameObject("Manager").AddComponent<TestManager>();
            manager.SetMonoState<FirstState>();
            IState first = manager.CurrentMonoState;
            manager.SetMonoState<SecondState>();
            // Setting a second state hides the one below it rather than destroying it, so the
            // saved reference stays usable once a frame has been stepped.
            Host.Step();
            Assert.False(first.GetGameObject().activeSelf);

            // ExitMonoState pops the top state, so the same first instance must come back as
            // current and be active again.
            manager.ExitMonoState();

            Assert.Same(first, manager.CurrentMonoState);
            Assert.True(first.GetGameObject().activeSelf);

            // Exiting the last state leaves none current.
            manager.ExitMonoState();
            Assert.Null(manager.CurrentMonoState);

            // A scene change drops the states it destroys, so exiting the next one leaves none.
            Host.RegisterScene("Blank", () => { });
            manager.SetMonoState<FirstState>();
            // The stepped frame lets the scene change happen, so SecondState is pushed onto a
            // stack that no longer holds FirstState, and exiting it leaves nothing.
            manager.ChangeScene("Blank");
            Host.Step();
            manager.SetMonoState<SecondState>();
            manager.ExitMonoState();
            Assert.Null(manager.CurrentMonoState);
        }

        [Fact]
        public void ExitStateResumesTheStateBelow()
        {
            var manager = new GameObject("Manager").AddComponent<TestManager>();
            // Exits is static and shared by every PlainFirst, so it is zeroed to count only this
            // test's exits.
            PlainFirst.Exits = 0;
            manager.SetState<PlainFirst>();
            manager.SetState<PlainSecond>();

            // After the first exit the depth in States drops from 2 to 1; PlainSecond's ExitState
            // does nothing, so Exits still reads 0 at this point.
            manager.ExitState();
            Assert.Equal(1, manager.States);
            manager.ExitState();

            // The second exit reaches the first state, not the one already exited.
            Assert.Equal(1, PlainFirst.Exits);
            Assert.Equal(0, manager.States);
        }

        [Fact]
        public void ObjectPoolerHandsBackARecycledObject()
        {
            var pooler = new ObjectPooler();
            // LoadPrefab registers a template under a key, and every object Get hands out for that
            // key carries a PoolComponent.
            pooler.LoadPrefab("cube", new GameObject("Cube"));
            GameObject first = pooler.Get("cube");
            Assert.NotNull(first.GetComponent<PoolComponent>());

            pooler.Recycle(first);

            // After Recycle, the next Get for the same key returns that very object; with the pool
            // empty again, a further Get must build a new one.
            Assert.Same(first, pooler.Get("cube"));
            Assert.NotSame(first, pooler.Get("cube"));
        }

        [Fact]
        public void NodeGraphFindsThePathAlongTheEdges()
        {
            var graph = new NodeGraph<string>();
            // AddPath links two nodes by a named edge; GetPath fills the list passed by ref with
            // the nodes from start to goal inclusive.
            graph.AddPath("a", "b", "ab");
            graph.AddPath("b", "c", "bc");
            graph.AddPath("a", "d", "ad");
            var path = new List<string>();

            // Only one route reaches c, a to b to c, so the result is exactly those three nodes.
            graph.GetPath("a", "c", ref path);

            Assert.Equal(new[] { "a", "b", "c" }, path);

            // The goal first reached along the longer branch (a b c e) is reached again by a d e.
            graph.AddPath("c", "e", "ce");
            graph.AddPath("d", "e", "de");
            // The same list is reused, and the expected result is exactly a, d, e, so the call
            // must replace the earlier path rather than append to it.
            graph.GetPath("a", "e", ref path);
            Assert.Equal(new[] { "a", "d", "e" }, path);
        }

        [Fact]
        public void CurveBezierAndDistance()
        {
            // Four control points make a cubic curve, which must start and end on the first and
            // last points at t of 0 and 1.
            var points = new[] { new Vector3(0, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0), new Vector3(1, 0, 0) };
            Assert.Equal(points[0], Curve.Bezier(points, 0));
            Assert.Equal(points[3], Curve.Bezier(points, 1));
            // At t = 0.5 the weights are 1/8, 3/8, 3/8, 1/8: x = 3/8·1 + 1/8·1 = 0.5 and y = 3/8·1
            // + 3/8·1 = 0.75.
            Assert.Equal(new Vector3(0.5f, 0.75f, 0), Curve.Bezier(points, 0.5f));

            // The points lie in order along the x axis at 0, 1, 3 and 6, so the length from first
            // to last is 1 + 2 + 3 = 6, checked to four decimal places.
            var straight = new[] { Vector3.zero, new Vector3(1, 0, 0), new Vector3(3, 0, 0), new Vector3(6, 0, 0) };
            Assert.Equal(6f, Curve.GetDistance(straight), 4);
        }

        [Fact]
        public void TrajectoryForceLandsOnTheTarget()
        {
            var start = new Vector3(1, 2, 3);
            var target = new Vector3(4, 1, -2);
            // GetForce solves the launch vector from start to target for the given third argument;
            // GetPoint with the same force, start and argument must come back to the target within
            // 1e-4, so the two share one motion model.
            Vector3 force = TrajectoryCalculation.GetForce(start, target, 1.2f);

            Vector3 landing = TrajectoryCalculation.GetPoint(force, start, 1.2f);

            Assert.True(Vector3.Distance(target, landing) < 1e-4f, landing.ToString());
        }

        [Fact]
        public void TrajectoryImpactPointIsWhereTheArcMeetsTheFloor()
        {
            // Centre y of -0.5 with height 1 puts the floor's top face at y = 0, over a 100 by 100
            // area; the launch starts just above it at 0.01.
            var floor = new GameObject("Floor").AddComponent<BoxCollider>();
            floor.center = new Vector3(0, -0.5f, 0);
            floor.size = new Vector3(100, 1, 100);
            Vector3 force = TrajectoryCalculation.GetForce(new Vector3(0, 0.01f, 0), new Vector3(6, 0, 3), 1.2f);

            // GetImpactPoint returns whether the sampled arc hits a collider and gives the hit
            // through the out parameter; here it must land within 0.1 of the target.
            Assert.True(TrajectoryCalculation.GetImpactPoint(force, new Vector3(0, 0.01f, 0), out Vector3 hit));

            Assert.True(Vector3.Distance(new Vector3(6, 0, 3), hit) < 0.1f, hit.ToString());

            // A landing that falls exactly on a sample is found too.
            force = TrajectoryCalculation.GetForce(new Vector3(0, 3, 0), new Vector3(-2, 0, 8), 1f);
            Assert.True(TrajectoryCalculation.GetImpactPoint(force, new Vector3(0, 3, 0), out hit));
            Assert.True(Vector3.Distance(new Vector3(-2, 0, 8), hit) < 0.01f, hit.ToString());
        }

        [Fact]
        public void SvgConverterDrawsAFilledStrokedEllipseTheRightWayUp()
        {
            // A 9 by 9 viewBox with a circle of radius 4 at (4, 4), red fill and a blue stroke of
            // width 1; the centre pixel is fill and the corners fall outside the shape.
            const string svg = "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 9 9\">" +
                "<ellipse cx=\"4\" cy=\"4\" rx=\"4\" ry=\"4\" fill=\"#FF0000\" stroke=\"#0000FF\" stroke-width=\"1\"/></svg>";

            Texture2D texture = new SvgConverter().ConvertSvgAssetToTexture(new TextAsset(svg));

            Assert.Equal(Color.red, texture.GetPixel(4, 4));
            Assert.Equal(Color.clear, texture.GetPixel(0, 0));
            Assert.Equal(Color.clear, texture.GetPixel(8, 8));
            // The stroke on the SVG's first and last rows lands on the texture's top and bottom rows.
            Assert.Equal(Color.blue, texture.GetPixel(4, 8));
            Assert.Equal(Color.blue, texture.GetPixel(4, 0));

            // A named colour is not drawn, and a fractional size reads the same in every culture.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The de-DE culture uses a comma as its decimal separator, so a parse that followed
            // the current culture would misread 9.4.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The viewBox becomes 9.4 by 9.4 and the hex fill becomes a named colour.
                texture = new SvgConverter().ConvertSvgAssetToTexture(new TextAsset(svg.Replace("0 0 9 9", "0 0 9.4 9.4").Replace("#FF0000", "purple")));
            }
            finally
            {
                // Restored in finally, so a failing conversion cannot leave the culture changed
                // for later tests.
                CultureInfo.CurrentCulture = culture;
            }
            // A 9.4 wide viewBox gives a 9 pixel wide texture, and the centre stays clear because
            // the named fill is not drawn.
            Assert.Equal(9, texture.width);
            Assert.Equal(Color.clear, texture.GetPixel(4, 4));
        }

        [Fact]
        public void GenericThemeConvertsItsHexColours()
        {
            // Colours are stored as hex strings and converted on request; #00FF00 gives opaque
            // green, and the list converts to an array in the same order.
            var theme = new GenericTheme { Background = "#FF0000", CubeSide = "#00FF00", CubeCompletedColors = new List<string> { "#0000FF", "#FFFFFF" } };

            Assert.Equal(Color.red, theme.GetBackgroundColor());
            Assert.Equal(new Color(0, 1, 0, 1), theme.GetCubeSideColor());
            Assert.Equal(new[] { Color.blue, new Color(1, 1, 1, 1) }, theme.CubeCompletedColorsToArray());
        }

        [Fact]
        public void LevelSerializerReadsLevelsWithVectorAttributes()
        {
            // xsi:type chooses the Level subclass for each element, and vectors are written as x,
            // y and z attributes rather than child elements.
            const string xml = "<ArrayOfLevel xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" +
                "<Level xsi:type=\"TapAndMoveLevel\"><Number>1</Number><CameraPanPath><Vector3 x=\"1\" y=\"2\" z=\"3\"/><Vector3 x=\"4\" y=\"5\" z=\"6\"/></CameraPanPath>" +
                "<JumperSpawnPoint x=\"0\" y=\"7\" z=\"0\"/><ThemeId>2</ThemeId></Level>" +
                "<Level xsi:type=\"StaircaseLevel\"><Number>2</Number><CameraPanTitle>Stairs</CameraPanTitle></Level></ArrayOfLevel>";

            // GetSerializer supplies a serializer set up for the derived level types that the
            // xsi:type values name.
            XmlSerializer serializer = LevelReader.GetSerializer();
            var levels = (List<Level>)serializer.Deserialize(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

            Assert.IsType<TapAndMoveLevel>(levels[0]);
            Assert.Equal(new Vector3(4, 5, 6), levels[0].CameraPanPath[1]);
            Assert.Equal(7f, levels[0].JumperSpawnPoint.y);
            Assert.Equal(2, levels[0].ThemeId);
            // The second level has no path, spawn point or theme and still deserializes as a
            // StaircaseLevel.
            Assert.IsType<StaircaseLevel>(levels[1]);
            Assert.Equal("Stairs", levels[1].CameraPanTitle);
        }
    }
}
