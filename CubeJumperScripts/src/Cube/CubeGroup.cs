/*
 * Holds a group of scoring cubes and registers it with the game manager on Awake, unregistering it
 * on destroy. On Start it builds a node graph from each cube's four diagonal neighbours, collects
 * bomber targets and applies the current level's theme. Path queries are delegated to the graph,
 * bomber target lists are filtered by shot type, and ExplodeBarriers walks the cubes in
 * round-robin order. Setting IsActive to true notifies the current level.
 */
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.LevelXml;
using System;

namespace CubeJumper.Scripts.Cube
{
    using DormeNix.Common.GameManager;
    using System.Collections.Generic;
    using UnityEngine;
    using DormeNix.Common.Graphing;
    using System.Linq;

    public class CubeGroup : MonoBehaviour
    {
        #region Component References
        /// <summary>
        /// Index of the next cube whose barriers ExplodeBarriers will trigger; it wraps around
        /// Cubes.
        /// </summary>
        private int explodeIndex;
        private bool isActive;
        /// <summary>
        /// Created in Awake but only filled in Start, so paths requested before Start find no
        /// edges.
        /// </summary>
        private NodeGraph<BaseCube> cubeGraph;
        private ScoringCube[] bomberTargets;
        public List<ScoringCube> Cubes;
        public List<VoidCube> VoidCubes;
        public GameObject[] BomberPositions;
        public Transform SpawnTransform;
        #endregion
        #region Runtime State
        public bool IsMoving;
        #endregion
        #region Properties
        /// <summary>
        /// Counts only Cubes; VoidCubes are not included.
        /// </summary>
        public int Count
        {
            get
            {
                return Cubes.Count;
            }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
                // Only activation notifies the level; setting false just stores the flag.
                if (value)
                {

                    GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.OnCubeGroupChanged();
                }
            }
        }

        public ScoringCube this[int index]
        {
            get { return Cubes[index]; }
            set { Cubes[index] = value; }
        }
        #endregion
        #region Unity Components
        protected virtual void Awake()
        {
            // Registration happens in Awake, so the game manager instance must already exist when
            // any group wakes.
            GameManagerController<CubeJumperGameManager>.Instance.AddCubeGroup(this);

            cubeGraph = new NodeGraph<BaseCube>();
        }

        private void Start()
        {
            // The array is sized by all bomber-target cubes, but only scoring or NeverEnding ones
            // are stored, so any remaining slots stay null.
            bomberTargets = new ScoringCube[Cubes.Count(c => c.IsBomberTarget)];
            int count = 0;

            for (int i = 0; i < Count; i++)
            {
                var cube = this[i];
                // Empty slots in Cubes are skipped both here and in ApplyTheme.
                if (cube != null)
                {
                    // Each edge is labelled with the neighbour direction it follows.
                    AddPossibleNodePath(cube, cube.TopLeft, "TopLeft");
                    AddPossibleNodePath(cube, cube.TopRight, "TopRight");
                    AddPossibleNodePath(cube, cube.BottomLeft, "BottomLeft");
                    AddPossibleNodePath(cube, cube.BottomRight, "BottomRight");

                    if (cube.JumperCubeType == BaseCube.CubeType.ScoringCube || cube.JumperCubeType == BaseCube.CubeType.NeverEnding)
                    {
                        if (cube.IsBomberTarget)
                            bomberTargets[count++] = cube;
                    }
                }
            }

            ApplyTheme();
        }

        /// <summary>
        /// An edge is added only toward scoring or NeverEnding cubes, so voids and platforms cannot
        /// be pathed onto.
        /// </summary>
        private void AddPossibleNodePath(BaseCube cube, BaseCube connection, string targetName)
        {
            if (connection != null)
            {
                if (connection.JumperCubeType == BaseCube.CubeType.ScoringCube || connection.JumperCubeType == BaseCube.CubeType.NeverEnding)
                {
                    cubeGraph.AddPath(cube, connection, targetName);
                }
            }
        }

        public void ApplyTheme()
        {
            // Nothing changes unless both a current level and its theme exist.
            if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel != null &&
                GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.GenericTheme != null)
            {

                for (int i = 0; i < Count; i++)
                {
                    ScoringCube cube = this[i];
                    if (cube != null)
                    {
                        cube.OriginalSideColor = GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.GenericTheme.GetCubeSideColor();
                        cube.UpdateSideColor();

                        cube.TopColor = GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.GenericTheme.GetCubeCompletedColor(0);
                        // With four completed colors a cube needs three steps, starting from color
                        // 0.
                        cube.StepTargetCount = GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.GenericTheme.CubeCompletedColors.Count - 1;
                        // Reapplying the theme also resets each cube's score value and step
                        // progress.
                        cube.ScoringValue = 10;
                        cube.StepsCompleted = 0;

                        cube.UpdateTopColor();

                    }
                }
            }
        }

        public void Path(BaseCube start, BaseCube finish, ref List<BaseCube> path)
        {
            // Forwards to GetPath; the caller's list is filled by the graph.
            GetPath(start, finish, ref path);
        }

        public void GetPath(BaseCube start, BaseCube Finish, ref List<BaseCube> path)
        {
            cubeGraph.GetPath(start, Finish, ref path);
        }

        public List<ScoringCube> GetBomberTargets(FloatingBomberShotType shotType)
        {
            switch (shotType)
            {
                case FloatingBomberShotType.Rascal:
                    {
                        if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.NeverEnding)
                        {
                            // In NeverEnding levels every target except the one sharing the index
                            // of the cube at position 18 qualifies, so the group must hold at
                            // least 19 cubes.
                            return bomberTargets.Where(c => c.CubeIndex != this[18].CubeIndex).ToList();
                        }
                        else
                        {
                            return bomberTargets.Where(c =>
                            {
                                // In other levels only cubes whose two top neighbours are both
                                // voids qualify.
                                return c.TopLeft.JumperCubeType == BaseCube.CubeType.Void && c.TopRight.JumperCubeType == BaseCube.CubeType.Void;

                            }).ToList();
                        }
                    }
                case FloatingBomberShotType.CubeDestroyer:
                default:
                    {
                        // CubeDestroyer and any other shot type get a new list of all bomber
                        // targets.
                        return bomberTargets.ToList();
                    }
            }
        }

        private void OnDestroy()
        {
            GameManagerController<CubeJumperGameManager>.Instance.RemoveCubeGroup(this);
        }
        #endregion

        public void ExplodeBarriers()
        {
            this[explodeIndex].ExplodeBarriers();
            // For example, with 20 cubes the index runs from 0 to 19 and then returns to 0.
            explodeIndex = (explodeIndex + 1) % Cubes.Count;
        }
    }
}
