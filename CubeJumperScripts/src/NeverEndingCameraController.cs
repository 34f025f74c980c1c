/*
 * Camera controller for endless mode. When the jumper rides a platform, it switches off the
 * point-to-target effect and hands the camera to a platform transition effect running between the
 * source and target cubes. That transition always uses a TotalTime of 3, whatever time is passed
 * in.
 */
using CubeJumper.Scripts.Cube;
using UnityEngine;

namespace CubeJumper.Scripts
{
    public class NeverEndingCameraController : CubeJumperCameraController
    {
        private CameraEffects.NeverEndingPlatformTransitionEffect followPlatformEffect;
        
        protected override void Awake()
        {
            base.Awake();
            // The transition effect must be on the same GameObject, or this lookup finds nothing.
            followPlatformEffect = GetComponent<CameraEffects.NeverEndingPlatformTransitionEffect>();
        }

        public override void FollowJumperOnPlatform(CubeJumper.Scripts.Cube.BaseCube sourceCube, CubeJumper.Scripts.Cube.BaseCube targetCube, float time)
        {
            pointToTarget.enabled = false;
            followPlatformEffect.SourceCube = sourceCube;
            // Both cubes are set before StartBehaviour, so the effect starts with the current pair
            // and not the one from the previous ride.
            followPlatformEffect.TargetCube = targetCube;
            
            followPlatformEffect.TotalTime = 3;
            followPlatformEffect.StartBehaviour();
        }
    }
}
