/*
 * Replaces a never-ending scoring cube with an exploding copy when the blackhole consumes it.
 */
using CubeJumper.Scripts.Blackhole;
using UnityEngine;
using CubeJumper.Scripts.Constants;


namespace CubeJumper.Scripts.Cube.Behaviours
{
    public class CubeEventHorizonBehaviour : EventHorizonBehaviour
    {
        private NeverEndingScoringCube scoringCube;

        protected override void Awake()
        {
            base.Awake();
            scoringCube = GetComponent<NeverEndingScoringCube>();
        }

        protected override void GetConsumedByBlackhole()
        {
            // The copy takes both colors, the blackhole's position, and this cube's rotation and
            // scale before Explode runs. Resources.Load returns null for a missing prefab, which
            // makes Instantiate throw.
            var prefab = Resources.Load(CubeToken.DestructableCubeName) as GameObject;
            var explodingCube = Instantiate(prefab).GetComponent<DestructableCube>();
            explodingCube.TopColor = scoringCube.TopColor;
            explodingCube.SideColor = scoringCube.SideColor;
            explodingCube.transform.position = blackhole.transform.position;
            explodingCube.transform.rotation = transform.rotation;
            explodingCube.transform.localScale = transform.localScale;
            scoringCube.StopRendering();
            scoringCube.enabled = false;
            explodingCube.enabled = true;
            explodingCube.Explode();
            enabled = false;
            Destroy(gameObject);
        }
    }
}
